/// <summary>
/// Upgrade values of a boss cannon slot, as stored in BossMonoBehavior.BossPartCannonType.
/// </summary>
public static class UpgradeItem
{
    /// <summary>
    /// The slot carries no upgrade.
    /// </summary>
    public const BossMonoBehavior.BossPartCannonType None = BossMonoBehavior.BossPartCannonType.None;
}
