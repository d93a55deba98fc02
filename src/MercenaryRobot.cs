/*
 * Defines the anti-tank mercenary: FindTarget prefers a tank within an extended range and
 * otherwise the nearest enemy within half the normal range, then drops targets blocked by Not
 * Walkable geometry. Shoot spawns a BulletAntiTank at tanks and uses the ordinary base shot on
 * everything else, clearing the target afterwards so a new search follows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MercenaryRobot : Mercenary
{
    public MercenaryNONOInfos Infos;

    public override int GetInitialLife()
    {
        return Infos.Life;
    }

    public override void FindTarget(List<Squad> squadsInRange)
    {
        Soldier.s_unitsToShoot.Clear();
        foreach (Squad squad in SoldiersManager.Instance.GetSquadEnemies())
        {
            Soldier.s_unitsToShoot.AddRange(squad.Units.ToArray());
        }

        Target = null;
        Vector3 direction = Vector3.zero;

        float minDistance = float.MaxValue;
        for (int i = 0; i < Soldier.s_unitsToShoot.Count; i++)
        {
            Unit enemy = Soldier.s_unitsToShoot[i];
            // Helicopters are never targeted, nor dead non-leaders.
            if (enemy == null || (enemy.IsLeader == false && enemy.Life <= 0) || enemy is HeliPigment)
                continue;

            Vector3 offset = enemy.Position - Position;
            offset.y = 0;
            float magnitude = offset.sqrMagnitude;
            float range = TeamInformation.ShootRange;
            // The first tank found within ShootRange times RangeModifierSpecialWeapon wins at
            // once, even over a nearer unit picked earlier; with range 10 and modifier 2 that is
            // 20 units. Other enemies, tanks included, compete by distance within half the range,
            // 5 units.
            if (IsTank(enemy) == true && magnitude < range * Infos.RangeModifierSpecialWeapon * (range * Infos.RangeModifierSpecialWeapon))
            {
                // minDistance and direction are kept so the sight check can cast toward this
                // target over its distance.
                minDistance = magnitude;
                direction = offset;
                Target = enemy;
                break;
            }

            if (magnitude < range / 2 * (range / 2) && magnitude < minDistance)
            {
                minDistance = magnitude;
                direction = offset;
                Target = enemy;
            }
        }

        TimeNextTargetCheck = Time.time + 0.1f;

        // A line-of-sight check against the "Not Walkable" layer drops the target and delays the
        // next check by 0.3 s; the ray follows the chosen target's offset and distance.
        if (Target != null)
        {
			Ray ray = new Ray(Position, direction);
            if (Physics.Raycast(ray, Mathf.Sqrt(minDistance), 1 << LayerMask.NameToLayer("Not Walkable")) == true)
            {
                Target = null;
                TimeNextTargetCheck = Time.time + 0.3f;
            }
        }
    }

    /// <summary>
    /// A tank is any Tank or a GenericUnit marked as the AntiTank mercenary's target.
    /// </summary>
    bool IsTank(Unit enemy)
    {
        if (enemy is Tank)
            return true;

        if (enemy is GenericUnit && (enemy as GenericUnit).TargetOfMercenary == MercenaryType.AntiTank)
            return true;

        return false;
    }

    public override void Shoot()
    {
        if (Target == null || IsDead == true)
        {
            return;
        }

        if (IsTank(Target) == false)
        {
            base.Shoot();
            ShootTimer = TeamInformation.ShootRate;
        }
        else
        {
            AudioController.Play("Fight_Merc_Antitank_Shoot_Rnd");

            Vector3 direction = Target.Position - Position;
            direction.Normalize();
            // Turns to face the tank only when no waypoints are set; the bullet starts 2 units
            // along the normalised LookDirection and is given the target.
            if (m_waypoints == null)
                LookAt(direction, false);

            LookDirection.Normalize();
            GameObject gameObject = GameObjectExtension.Instantiate("Soldiers/BulletAntiTank", Position + LookDirection * 2, Quaternion.identity);
            BulletAntiTank bullet = gameObject.GetComponent<BulletAntiTank>();
            bullet.Target = Target;
            bullet.InitialDirection = LookDirection;

            ShootTimer = TeamInformation.ShootRate;
        }

        // Clearing the target and zeroing the check time makes the next update search again.
        Target = null;
        TimeNextTargetCheck = 0;
    }
}
