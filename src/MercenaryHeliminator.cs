/*
 * Defines an anti-flyer mercenary that launches smoke clouds at the nearest helicopter while any
 * exist, and otherwise fires its ordinary gun at ground targets. UpdateInternal fires a cloud
 * through SpecialShoot at most once every ShootBetweenDelay seconds and keeps each cloud in
 * m_smokes until the cloud hands itself back through CleanSmoke. Once MaxCloudsCount clouds are
 * alive it stops firing and tells them all to rise. FindTarget and Shoot handle the ordinary gun,
 * and Shoot never fires at flyers.
 */
using System.Collections.Generic;
using UnityEngine;

public class MercenaryHeliminator : Mercenary
{
    public const float Pulse = 5;

    public MercenaryHeliminatorInfos Infos;

    float m_nonMovingTimer;
    bool m_startShooting;

    float m_betweenTimer;

    SpriteBatchInfos m_spriteBatchInfos;
    SpriteAnimable m_animable;

    float m_angle;
    float m_lastShootTime;
    Vector3 m_lastDirection;

    List<SmokeAntiFlyer> m_smokes;

    float m_currentAngle;

    float m_startShootTime;

    float m_lastTime;

    bool m_shooting;
    /// <summary>
    /// The smoke sprite batch is created before base initialisation, and every cloud fired later
    /// shares it.
    /// </summary>
    public override void Initialize()
    {
        m_spriteBatchInfos = SpriteManager.Instance.CreateSpriteBatch("ShootTop", -1);
        base.Initialize();
    }

    public override int GetInitialLife()
    {
        return Infos.Life;
    }

    public float SmokeCount
    {
        get { return m_smokes.Count; }
    }

    public float TotalSmokeCount
    {
        get { return Infos.MaxCloudsCount; }
    }

    public override void FindTarget(List<Squad> squadsInRange)
    {
        // Fills the shared Soldier.s_unitsToShoot list with every enemy unit; dead non-leaders are
        // skipped below.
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
            if (enemy == null || (enemy.IsLeader == false && enemy.Life <= 0))
                continue;

            direction = enemy.Position - Position;
            direction.y = 0;
            float magnitude = direction.sqrMagnitude;
            float range = TeamInformation.ShootRange;
            // A flyer within ShootRange times RangeModifierSpecialWeapon wins at once, but only
            // when ShootBetweenDelay has passed since the last such pick, which restarts that
            // delay. With range 10 and modifier 2, flyers count within 20 units (400 squared) and
            // ground units only within 5 (25 squared), nearest first.
            if (IsFlyer(enemy) == true && Time.time - m_lastShootTime > Infos.ShootBetweenDelay && magnitude < range * Infos.RangeModifierSpecialWeapon * (range * Infos.RangeModifierSpecialWeapon))
            {
                m_lastShootTime = Time.time;
                Target = enemy;
                break;
            }

            if (IsFlyer(enemy) == false && magnitude < range / 2 * (range / 2) && magnitude < minDistance)
            {
                minDistance = magnitude;
                Target = enemy;
            }
        }

        TimeNextTargetCheck = Time.time + 0.1f;
    }

    public override bool UpdateInternal(bool stopMove)
    {
        // Smoke logic runs only while HeliPigment units exist, after the first move and while
        // alive; FindNearestFlyer relies on that list being non-empty.
        if (HeliPigment.Units.Count == 0 || ClassicGameplay.Instance.FirstMoveDone == false || IsDead == true)
        {
            return base.UpdateInternal(stopMove);
        }

        // The cloud list is created lazily on the first frame that passes the guard.
        if (m_smokes == null)
            m_smokes = new List<SmokeAntiFlyer>();

        m_betweenTimer -= Time.deltaTime;
        if (m_startShooting == false)
        {
            m_nonMovingTimer -= Time.deltaTime;
            if (m_nonMovingTimer <= 0)
                m_startShooting = true;
        }
        else if (m_smokes.Count >= Infos.MaxCloudsCount)
        {
            // With the cloud cap reached, firing stops and every live cloud is told to rise.
            m_startShooting = false;

            foreach (SmokeAntiFlyer smoke in m_smokes)
            {
                smoke.RiseSmoke();
            }
        }
        else if (m_betweenTimer < 0)
        {
            m_currentAngle = Mathf.Sin(Time.time * 5);
            FlyingUnit flyer = FindNearestFlyer();
            // The range check uses the full 3D distance to the flyer's transform and needs the
            // flyer on screen; the shot direction is normalised from the unit positions.
            Vector3 direction = flyer.GameObject.transform.position - Position;

            if (direction.magnitude < Infos.SmokeRangeShoot && flyer.IsOnScreen() == true)
            {
                m_betweenTimer = Infos.ShootBetweenDelay;
                Vector3 fix = (flyer.Position - Position).normalized;

                SpecialShoot(fix, flyer);
            }
        }

        return base.UpdateInternal(stopMove);
    }

    /// <summary>
    /// Linear scan of HeliPigment units by horizontal squared distance; returns null for an empty
    /// list.
    /// </summary>
    FlyingUnit FindNearestFlyer()
    {
		FlyingUnit flyer = null;
        float minDistance = float.MaxValue;
        float distance = 0;
		foreach (HeliPigment unit in HeliPigment.Units)
		{
			distance = GenericTool.GetDistanceWithoutYSq(unit.Position, this.Position);
            if (distance < minDistance)
            {
                minDistance = distance;
				flyer = unit;
            }
		}

        return flyer;
    }

    /// <summary>
    /// A flyer is any FlyingUnit or a GenericUnit marked as the AntiFlyer mercenary's target.
    /// </summary>
    bool IsFlyer(Unit enemy)
    {
        if (enemy is FlyingUnit)
            return true;

        if (enemy is GenericUnit && (enemy as GenericUnit).TargetOfMercenary == MercenaryType.AntiFlyer)
            return true;

        return false;
    }

    public override void Shoot()
    {
        if (Target == null || IsDead == true)
        {
            return;
        }

        // Ground targets get the base shot and are released; flyers are only hit by the smoke
        // launches in UpdateInternal.
        if (IsFlyer(Target) == false)
        {
            base.Shoot();
            ShootTimer = TeamInformation.ShootRate;
            Target = null;
        }

        // Zero forces a fresh FindTarget at the next check.
        TimeNextTargetCheck = 0;
    }

    void SpecialShoot(Vector3 direction, FlyingUnit target)
    {
        AudioController.Play("Fight_Merc_Antitank_Shoot_Rnd");

        // The unit turns to face the flyer only when it has no waypoints; the cloud still starts 2
        // units along its current LookDirection.
        if (m_waypoints == null)
            LookAt(direction, false);

        Vector3 position = Position + LookDirection.normalized * 2;
        GameObject gameObject = GameObjectExtension.Instantiate("Soldiers/SmokeAntiFlyer", position , Quaternion.identity);
        SmokeAntiFlyer smoke = gameObject.GetComponent<SmokeAntiFlyer>();

        smoke.Target = target;

        // InstantCloudRise switches the cloud's height animation on or off.
        smoke.HeightAnimation.enabled = Infos.InstantCloudRise;


        smoke.Infos = this.Infos;
        smoke.SpriteBatchInfos = m_spriteBatchInfos;
        smoke.Owner = this;

        smoke.InitialDirection = direction;
        m_smokes.Add(smoke);

        ShootTimer = TeamInformation.ShootRate;

        if (m_animable == null)
            m_animable = gameObject.GetComponent<SpriteAnimable>();
    }

    /// <summary>
    /// Frees a slot under the cloud cap; removing a cloud not in the list does nothing.
    /// </summary>
    public void CleanSmoke(SmokeAntiFlyer smoke)
    {   
        m_smokes.Remove(smoke);
    }

    public void DissipateSmokes()
    {
        foreach (SmokeAntiFlyer smoke in m_smokes)
        {
            smoke.Dissipate();
        }
    }
}
