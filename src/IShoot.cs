/// <summary>
/// A boss weapon's shooting logic, bound to its unit by Initialize and driven by Update.
/// </summary>
public interface IShoot
{
    /// <summary>
    /// Starts aiming at the unit's current position.
    /// </summary>
    Unit ShootTarget { set; }

    void Initialize(Unit unit, BossMonoBehavior bossMonoBehavior);

    bool Update();
}
