using UnityEngine;

/// <summary>
/// Decoy mercenary: a sniper tower in range aims at it before any other soldier (SniperLaser), and
/// it soaks the shots: a direct hit or a hit beside it costs it life and makes it flinch, and the
/// squad around it is spared.
/// </summary>
public class MercenaryTarget : Mercenary
{
    public MercenaryTargetInfos Infos;

    public override int GetInitialLife()
    {
        return Infos.Life;
    }

    /// <summary>
    /// The sniper hit the decoy itself.
    /// </summary>
    public void TakeDirectShoot()
    {
        if (IsDead)
        {
            return;
        }
        Hit(Infos.DirectShootDamage);
        if (GetAnimation("POW") == null)
        {
            Animations.Add(new UnitAnimationWink("POW", 0.5f, 0.2f, 15f));
        }
        Flinch();
    }

    /// <summary>
    /// The sniper's shot landed next to the decoy.
    /// </summary>
    public void TakeCollateralShoot()
    {
        if (IsDead)
        {
            return;
        }
        Hit(Infos.CollateralShootDamage);
        Flinch();
    }

    private void Flinch()
    {
        if (IsDead || GetAnimation("TargetBump") != null)
        {
            return;
        }
        UnitBumpSniperXYAnimation bump = new UnitBumpSniperXYAnimation("TargetBump", Infos.BumpDuration, Infos.BumpValue, Color.white);
        bump.Initialise(this);
        Animations.Add(bump);
    }
}
