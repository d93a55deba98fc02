/*
 * Runs the anti-artillery robot's salvo cycle on top of the ordinary mercenary fight.
 * UpdateInternal counts m_salvoTimer down each frame. While it is at or below zero, FindTarget
 * prefers the first live, focusable artillery unit in special range and otherwise falls back to
 * the base search. Shoot then either fires the ordinary shot or restarts the cooldown and launches
 * FireSalvo, a coroutine that spawns homing missiles one by one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Anti-artillery robot: against enemy artillery (units marked for it, and bosses) in its special
/// range it fires a salvo of MissileCount homing missiles, at most every SalvoCoolDown seconds;
/// other enemies get the ordinary shot.
/// </summary>
public class MercenarySuperNono : Mercenary
{
    public MercenarySuperNonoInfos Infos;

    /// <summary>
    /// Seconds until the next salvo is allowed; zero or below means ready.
    /// </summary>
    private float m_salvoTimer;

    public override int GetInitialLife()
    {
        return Infos.Life;
    }

    public override bool UpdateInternal(bool stopMove)
    {
        if (m_salvoTimer > 0f)
        {
            m_salvoTimer -= Time.deltaTime;
        }
        return base.UpdateInternal(stopMove);
    }

    public override void FindTarget(List<Squad> squadsInRange)
    {
        if (m_salvoTimer <= 0f)
        {
            float range = TeamInformation.ShootRange * Infos.RangeModifierSpecialWeapon;
            foreach (Squad squad in SoldiersManager.Instance.GetSquadEnemies())
            {
                foreach (Unit unit in squad.Units)
                {
                    if (unit.IsDead || !unit.Focusable || !IsArtillery(unit))
                    {
                        continue;
                    }
                    // Compares squared distances. For example, a special range of 10 gives a limit
                    // of 100.
                    if (GenericTool.GetDistanceWithoutYSq(unit.Position, Position) < range * range)
                    {
                        Target = unit;
                        TimeNextTargetCheck = Time.time + 0.1f;
                        return;
                    }
                }
            }
        }
        base.FindTarget(squadsInRange);
    }

    public override void Shoot()
    {
        if (Target == null || IsDead)
        {
            return;
        }
        // This covers a non-artillery target from the base search, or any target while the salvo
        // is cooling down.
        if (m_salvoTimer > 0f || !IsArtillery(Target))
        {
            base.Shoot();
            return;
        }

        m_salvoTimer = Infos.SalvoCoolDown;
        Vector3 direction = Target.Position - Position;
        direction.y = 0f;
        if (m_waypoints == null && direction.sqrMagnitude > 0f)
        {
            LookAt(direction.normalized, false);
        }
        // Missiles spawn at Position + LookDirection * 2 and start along LookDirection, so it must
        // be unit length.
        LookDirection.Normalize();

        // The salvo runs on the shared loader, so it goes on if the robot dies meanwhile.
        CommonLoader.Instance.StartCoroutine(FireSalvo(Target));

        ShootTimer = TeamInformation.ShootRate;
        // The target is dropped, so another one has to be picked after the salvo.
        Target = null;
        TimeNextTargetCheck = 0f;
    }

    private static bool IsArtillery(Unit enemy)
    {
        if (enemy is Boss || enemy is BossGeneric)
        {
            return true;
        }
        GenericUnit generic = enemy as GenericUnit;
        // Only bosses and generic units marked AntiArtillery count as artillery.
        return generic != null && generic.TargetOfMercenary == MercenaryType.AntiArtillery;
    }

    private IEnumerator FireSalvo(Unit target)
    {
        for (int i = 0; i < Infos.MissileCount; i++)
        {
            // The target is checked before each missile. With 3 missiles 0.2 s apart, they leave
            // at 0, 0.2 and 0.4 s, and a target dead at 0.3 s receives only two.
            if (target == null || target.IsDead)
            {
                yield break;
            }
            AudioController.Play("Fight_Merc_Antitank_Shoot_Rnd");
            GameObject missile = GameObjectExtension.Instantiate("Soldiers/BulletAntiTank", Position + LookDirection * 2f, Quaternion.identity);
            BulletAntiTank bullet = missile.GetComponent<BulletAntiTank>();
            // Without the component, the missile object exists but gets no target or damage.
            if (bullet != null)
            {
                bullet.Target = target;
                bullet.InitialDirection = LookDirection;
                bullet.Damage = Infos.MissileDamage;
            }
            yield return new WaitForSeconds(Infos.MissileDelay);
        }
    }
}
