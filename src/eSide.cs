/// <summary>
/// Side of a squad; the value is its team number.
/// </summary>
public enum eSide
{
    PLAYER = 0,
    ENEMY = 1
}
