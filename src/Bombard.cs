/*
 * Drives one boss bombard volley. Setting ShootTarget switches to Shooting and resets the shot
 * count. Each Update then fires a missile whenever the reload time has passed, until BulletCount
 * missiles are out. Each missile homes on its own marker object, placed at a random ground point
 * on the target's side of the shooter. Initialize must run before Update. Update returns true when
 * the bombard is idle or finished, and false while it is still firing.
 */
using UnityEngine;

public class Bombard : IShoot {

    public enum AnimationState
    {
        None,
        Aiming,
        Waiting,
        Shooting
    }
    
    private BombardMonoBehavior m_bombardMonoBehavior;
    
    private AnimationState m_animationState;

    private float m_nextMissileTime;

    private Unit m_unit;

    private Unit m_unitTarget;

    private BossMonoBehavior m_bossMonoBehavior;

    private bool m_initialized = false;

    private int m_currentBulletIndex;

    /// <summary>
    /// Flips between -1 and +1 after each missile, so launches alternate between the two sides of
    /// the turret.
    /// </summary>
    private int m_side = -1;

    public Bombard(BombardMonoBehavior bombardMonoBehavior)
    {
        m_bombardMonoBehavior = bombardMonoBehavior;
        m_animationState = AnimationState.None;
    }

    public string Name
    {
        get { return m_bombardMonoBehavior.Name; }
    }

    public Unit ShootTarget
    {
        set
        {
            m_unitTarget = value;
            m_animationState = AnimationState.Shooting;
            m_currentBulletIndex = 0;
            // The next shot time is set to now, so the first missile fires on the first later
            // frame whose Time.time is strictly greater.
            m_nextMissileTime = Time.time;
        }
    }

    public void Initialize(Unit unit, BossMonoBehavior bossMonoBehavior)
    {
        m_unit = unit;
        m_bossMonoBehavior = bossMonoBehavior;
        m_initialized = true;
    }

    public bool Update()
    {
        if (!m_initialized)
        {
            Logger.LogError("Bombard not initialized");
            return true;
        }
        // ShootingUpdate runs before the None check, so the frame that fires the last missile
        // already returns true.
        if (m_animationState == AnimationState.Shooting)
        {
            ShootingUpdate();
        }

        if (m_animationState == AnimationState.None)
        {
            return true;
        }

        return false;


    }

    //create a GameObject that will be targeted
    GameObject CreateTarget()
    {
        Vector3 raycast;
        Vector3 relativeTargetPosition;
        // Retries random directions until one does not point away from the target, that is, until
        // the dot product is at least zero; if both units share a position, the dot is zero and
        // the first sample is kept.
        do
        {
            Vector2 randomV2 = Random.insideUnitCircle;
            raycast = new Vector3(randomV2.x, 0, randomV2.y);
            relativeTargetPosition = m_unitTarget.Position - m_unit.Position;
        } while (Vector3.Dot(raycast, relativeTargetPosition) < 0);

        // The sample's length r, from 0 to 1, sets the distance Min + r·(Max−Min); with 10 and 80
        // and r = 0.5, the marker lands 45 units from the unit.
        Vector3 finalTargetPosition = raycast.normalized * m_bombardMonoBehavior.MinDistance +
                                      raycast * (m_bombardMonoBehavior.MaxDistance-m_bombardMonoBehavior.MinDistance) +
                                      m_unit.Position;
        
        
        
        //game object is target, effect, sprite animation, destroydelay
        GameObject GO_target = GameObjectExtension.Instantiate("TargetTank",
            finalTargetPosition + new Vector3(0.0f, 0.1f, 0.0f),
            Quaternion.identity);
        
        GO_target.AddComponent<DestroyDelay>();
        
        
        // The marker lives for the combined length of animations 0 and 2 of its SpriteAnimable, so
        // the prefab needs at least three animations.
        GO_target
            .GetComponent<DestroyDelay>()
            .TimeToLive_s = 
                GO_target.GetComponentInChildren<SpriteAnimable>().Animations[0].AnimDuration +
                GO_target.GetComponentInChildren<SpriteAnimable>().Animations[2].AnimDuration;

        GO_target.GetComponentInChildren<SpriteAnimable>().DefaultAnimation
            = "TankShoot";
        GO_target.GetComponentInChildren<SpriteAnimable>().enabled = true;
        return GO_target;
       
    }

    //shoot several missiles and does animation
    void ShootingUpdate()
    {
        if (m_nextMissileTime < Time.time)
        {

            GameObject GO_target = CreateTarget();



            // The spawn point is the turret position plus ShootingTurretOffset plus 1.5 units to
            // one side, both turned by the turret's rotation; m_side picks the side.
            GameObject bullet =
                GameObjectExtension.Instantiate("Soldiers/Missile",
                    m_bossMonoBehavior.Turret.transform.position +
                    m_bossMonoBehavior.Turret.transform.rotation*m_bombardMonoBehavior.ShootingTurretOffset +
                    m_bossMonoBehavior.Turret.transform.rotation*Vector3.left*1.5f*m_side,
                    Quaternion.identity);
            Missile missile = bullet.GetComponent<Missile>();
            missile.TargetGameObject = GO_target;
            missile.Damage = m_bombardMonoBehavior.ShootDamage;
            missile.DamagingAreaRadius = m_bombardMonoBehavior.DamageRadius;
            missile.TimeBeforeTargeting = m_bombardMonoBehavior.TimeBeforeTargeting;
            missile.InitialDirection = Vector3.up;
            m_side *= -1;
            m_currentBulletIndex++;
            m_nextMissileTime = Time.time + m_bombardMonoBehavior.TimeBitweenRocket;

        }

        // This is checked after a possible shot, so the state drops to None on the same frame the
        // last missile leaves.
        if (m_currentBulletIndex >= m_bombardMonoBehavior.BulletCount)
        {
            m_animationState = AnimationState.None;
        }


    }
}
