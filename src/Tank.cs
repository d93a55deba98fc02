/// <summary>
/// Enemy tank: a GenericUnit driven by its prefab's settings, which anti-tank mercenaries pick
/// before any other target.
/// </summary>
public class Tank : GenericUnit
{
    public Tank()
    {
        TargetOfMercenary = MercenaryType.AntiTank;
    }
}
