/// <summary>
/// A weapon MonoBehaviour of a boss: hands out the IShoot that does its shooting.
/// </summary>
public interface IShootBehavior
{
    IShoot GetHandler();
}
