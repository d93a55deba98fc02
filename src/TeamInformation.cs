using System;

/// <summary>
/// Combat statistics shared by the units of a team (or of one of its alternatives): shooting,
/// speed, life and how hard shots push units back. Units that tune their own copy build it with the
/// copy constructor.
/// </summary>
[Serializable]
public class TeamInformation
{
    public string Name = "Default";

    /// <summary>
    /// Which alternative of its team this is (for the player: 0 attack, 1 mercenaries).
    /// </summary>
    public int AlternativeIndex;

    public float ShootRange = 20f;
    /// <summary>
    /// Mean seconds between two shots of a unit.
    /// </summary>
    public float ShootRate = 1f;
    public int ShootDamage = 10;
    public int ShootAreaDamage;
    /// <summary>
    /// Subtracted from every hit taken, which still deals at least 1.
    /// </summary>
    public int ShootProtection;
    public bool StopToFire = true;

    public float SoldierSpeed = 8f;
    public int Life = 100;
    public int LeaderLife = 300;

    public float PushBaseForce = 10f;
    public float PushDuration = 0.2f;
    /// <summary>
    /// Units within this distance of a hit unit are pushed too, less the further they are.
    /// </summary>
    public float PushAroundDistance = 3f;
    /// <summary>
    /// How fast a pushed unit is pulled back to its place.
    /// </summary>
    public float PushBackSpeed = 1f;

    /// <summary>
    /// Sprite name used instead of the team's soldier pictures, or empty.
    /// </summary>
    public string TextureOverride = string.Empty;

    public TeamInformation()
    {
    }

    public TeamInformation(TeamInformation other)
    {
        Name = other.Name;
        AlternativeIndex = other.AlternativeIndex;
        ShootRange = other.ShootRange;
        ShootRate = other.ShootRate;
        ShootDamage = other.ShootDamage;
        ShootAreaDamage = other.ShootAreaDamage;
        ShootProtection = other.ShootProtection;
        StopToFire = other.StopToFire;
        SoldierSpeed = other.SoldierSpeed;
        Life = other.Life;
        LeaderLife = other.LeaderLife;
        PushBaseForce = other.PushBaseForce;
        PushDuration = other.PushDuration;
        PushAroundDistance = other.PushAroundDistance;
        PushBackSpeed = other.PushBackSpeed;
        TextureOverride = other.TextureOverride;
    }
}
