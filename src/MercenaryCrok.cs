/*
 * Defines serialized tuning values and the mercenary that uses them: units of type Turret get a
 * special bullet, and everything else gets the base shot. FindTarget gives priority to a Turret
 * inside the widened range whose cooldown has expired. Otherwise it takes the nearest unit within
 * half the shoot range, and it drops any target that sits behind a wall. Shoot starts that
 * turret's cooldown in m_shootTimers; UpdateInternal counts it down each frame, and the turret's
 * OnDeath handler removes the entry.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MercenaryCrokInfos : MercenaryBehaviorInfos
{
    public int Life = 200;
    /// <summary>
    /// Handed to each BulletAntiTurret as its CorkCooldown.
    /// </summary>
    public int CorkCooldown = 5;
    /// <summary>
    /// Seconds before the same turret can be shot again, stored per turret in m_shootTimers.
    /// </summary>
    public int ShootCooldown = 10;
}
public class MercenaryCrok : Mercenary
{
    public MercenaryCrokInfos Infos;

    /// <summary>
    /// Remaining cooldown per turret that has been shot. An entry exists only after the first shot
    /// at that turret.
    /// </summary>
    private Dictionary<Turret, float> m_shootTimers = new Dictionary<Turret, float>();

    public override int GetInitialLife()
    {
        return Infos.Life;
    }

    public override bool UpdateInternal(bool stopMove)
    {
        // The keys are copied so the loop does not enumerate the dictionary while writing to it. A
        // timer stops changing once it reaches zero or below.
        List<Turret> keys = new List<Turret>(m_shootTimers.Keys);
        foreach (Turret turret in keys)
        {
            if (m_shootTimers[turret] > 0)
                m_shootTimers[turret] -= Time.deltaTime;

        }
        return base.UpdateInternal(stopMove);
    }
    
    public override void FindTarget(List<Squad> squadsInRange)
    {
        // Like the Boomer search, this ignores squadsInRange and fills the shared static list with
        // every enemy unit.
        Soldier.s_unitsToShoot.Clear();
        
        foreach (Squad containingSquad in SoldiersManager.Instance.GetSquadEnemies())
        {
            Soldier.s_unitsToShoot.AddRange(containingSquad.Units.ToArray());
        }
        
        Target = null;
        Vector3 distance = Vector3.zero;
        float distanceMinSqr = float.MaxValue;
        for(int i = 0; i < Soldier.s_unitsToShoot.Count; i++)
        {
            Unit currentUnit = Soldier.s_unitsToShoot[i];
            if(currentUnit == null || currentUnit.IsLeader == false && currentUnit.Life <= 0 || currentUnit is HeliPigment)
                continue;
            Vector3 currentDistance = currentUnit.Position - this.Position;
            currentDistance.y = 0f;
            float distanceSqr = currentDistance.sqrMagnitude;
            float shootRange = this.TeamInformation.ShootRange;
            bool isTurret = IsTurret(currentUnit);

            if (isTurret && distanceSqr < shootRange * Infos.RangeModifierSpecialWeapon * (shootRange * Infos.RangeModifierSpecialWeapon))
            {
                Turret turret = currentUnit as Turret;
                // A turret that is still cooling down is skipped entirely; it is not even kept as
                // an ordinary target.
                if (m_shootTimers.ContainsKey(turret) && m_shootTimers[turret] > 0f)
                {
                    continue;
                }
                distance = currentDistance;
                distanceMinSqr = distanceSqr;
                Target = currentUnit;
                break;
            }
            // Ordinary units count only within half the shoot range. With ShootRange 10 that is 5
            // units, a squared distance under 25.
            if (distanceSqr < shootRange / 2 * (shootRange / 2f))
            {
                if (distanceSqr < distanceMinSqr)
                {
                    distanceMinSqr = distanceSqr;
                    distance = currentDistance;
                    Target = currentUnit;
                }
            }
        }
        this.TimeNextTargetCheck = Time.time + 0.1F;
        if (Target != null)
        {
            // distance holds the offset to the picked target, whether a turret or an ordinary
            // unit.
            Ray sight = new Ray(this.Position, distance);
            bool hasHitWall = Physics.Raycast(sight, Mathf.Sqrt(distanceMinSqr), 1 << LayerMask.NameToLayer("Not Walkable"));
            if (hasHitWall == true)
            {
                Target = null;
                this.TimeNextTargetCheck = Time.time + 0.3F;
            }
        }
    }

    private bool IsTurret(Unit enemy)
    {
        if(enemy is Turret)
        {
            return true;
        }
        return false;
    }

    public override void Shoot()
    {
        if (Target == null || IsDead == true)
            return;
        if (IsTurret(Target) == false)
        {
            base.Shoot();
            ShootTimer = TeamInformation.ShootRate;
            
            AudioController.Play("Fight_Merc_Antitank_Shoot_Rnd");
        }
        else
        {
            if (this.Target is Turret)
            {
                Turret tourelle = this.Target as Turret;
                // Checks the turret's cooldown again before firing.
                if (this.m_shootTimers.ContainsKey(tourelle) && this.m_shootTimers[tourelle] > 0f)
                {
                    return;
                }
            }
            AudioController.Play("Fight_Merc_CrocTourelles_Shoot");
            const bool notMoving = false;
            Vector3 direction = Target.Position - Position;
            direction.Normalize();
            // When waypoints are set the facing is not turned, so the bullet leaves along the
            // current LookDirection.
            if(m_waypoints == null)
                LookAt(direction, notMoving);

            LookDirection.Normalize();
            // The bullet spawns 2 units ahead along the normalized facing and follows the given
            // Target.
            GameObject bulletGoAntiTurret = GameObjectExtension.Instantiate("Soldiers/BulletAntiTurret", Position + LookDirection*2.0f, Quaternion.identity);
            BulletAntiTurret bullet = bulletGoAntiTurret.GetComponent<BulletAntiTurret>();
            bullet.transform.localScale *= 2.0f;
            bullet.CorkCooldown = Infos.CorkCooldown;
            bullet.Target = Target;
            bullet.InitialDirection = LookDirection;
            if (this.Target is Turret)
            {
                Turret tourelle = this.Target as Turret;
                // Starting the cooldown makes FindTarget skip this turret for ShootCooldown
                // seconds.
                this.m_shootTimers[tourelle] = (float)Infos.ShootCooldown;
                tourelle.OnDeath += tourelle_OnDeath;
            }
        }
        Target = null;
        TimeNextTargetCheck = 0f;
    }

    /// <summary>
    /// Drops the dead turret's timer so the dictionary no longer holds it.
    /// </summary>
    void tourelle_OnDeath(Turret t)
    {
        m_shootTimers.Remove(t);
    }
}
