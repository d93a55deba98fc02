/*
 * Turns the boss body toward a stored target point, shows aim markers and a loading effect, then
 * fires one or more shells once the loading animation has ended. Setting ShootTarget enters
 * Aiming, and each UpdateInternal call advances Aiming to Shooting to None, returning true once
 * back at None. CannonType selects the pattern: one shell for Basic, None and UpgradeA, five
 * spread points for UpgradeB, and three points along the shot line for UpgradeC, fired one per
 * frame. UpgradeA shells scatter five bouncing mines when they explode. Initialize must run first,
 * because the aiming and shooting steps read the unit and boss body it stores.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class CannonSingleShot : BossCannonMonoBehavior
{
    /// <summary>
    /// Phases of one shot cycle; None means idle or finished.
    /// </summary>
    public enum AnimationState
    {
        None,
        Aiming,
        Shooting,
    }
    [Header("Specific")]
    public float TankLoadScale = 1;
    /// <summary>
    /// Passed to each shell as DamagingAreaRadius.
    /// </summary>
    public int DamageRadius = 1;
    public float BulletScale = 1;
    public float TargetScale = 1;
    /// <summary>
    /// Maximum body turn in degrees per second, because it is multiplied by Time.deltaTime and
    /// given to Quaternion.RotateTowards.
    /// </summary>
    public float RotationSpeed = 5.0f;

    [Header("Common")]
    public float BulletLifeTime = 0.4f;
    /// <summary>
    /// Used both as the length of the unit's prepare animation and as the load sprite's animation
    /// length, so it sets the delay between finishing the aim and firing.
    /// </summary>
    public float LoadLifeTime = 0.5f;
    public float HeightShoot = 6.0f;
    public int ShootDamage = 380;
    public int ShootAreaDamage = 100;
    /// <summary>
    /// Written into the unit's ShootTimer after every shot.
    /// </summary>
    public float ShootRate = 1.0f;

    [Header("UpgradeB")]
    public float UpgradeBDistanceBetweenShoot = 25.0f;
    public float UpgradeBDistanceShootBefore = 10.0f;

    [Header("UpgradeC")]
    public float UpgradeCDistanceBetweenShoot = 25.0f;

    // ----- FeedBack ----------------------
    public Transform CannonHole;
    /// <summary>
    /// Indexed at 0 and 1 by the upgrade tweens, so it needs at least two entries.
    /// </summary>
    public GameObject[] UpgradeDecos;
    public GameObject BigCannon_Basic;
    public GameObject BigCannon;
    // -------------------------------------

    private AnimationState m_animationState = AnimationState.None;  

    private Unit m_unit = null;
    private BossGenericMonoBehavior m_bossMonoBehavior = null;
    /// <summary>
    /// Bezier path used only to place the aiming preview markers; each shell builds its own path in
    /// SpawnBullet.
    /// </summary>
    private Shell.ShellPathInfos m_shellPathInfos = new Shell.ShellPathInfos();

    private bool m_initialized = false;

    /// <summary>
    /// A copy of the target's position taken when ShootTarget is set, so the shot does not follow
    /// the target unit if it moves later.
    /// </summary>
    private Vector3 m_shootTarget;

    // ------------- Interface -----------
    public override Unit ShootTarget { 
        // Write-only; setting it restarts aiming even in the middle of a shot cycle.
        set
        { 
            m_shootTarget = value.Position;
            m_animationState = AnimationState.Aiming;
        }
    }
    public override string Name
    {
        get { return "Boss_initiale_1"; }
    }

    public override void UpdateIdle() { }

    public override void Initialize(Unit unit, BossGenericMonoBehavior bossMonoBehavior)
    {
        m_unit = unit;
        m_bossMonoBehavior = bossMonoBehavior;

        m_initialized = true;
    }

    /// <summary>
    /// Returns true when the cannon has nothing left to do; when not initialized it logs an error
    /// and also reports done.
    /// </summary>
    public override bool UpdateInternal()
    {
        if (m_initialized == false)
        {
            Logger.LogError("SingleShot not initialized", LogLevel.ERROR, "NONE");
            return true;
        }

        if (m_animationState == AnimationState.Aiming)
        {
            UpdateAiming();
        }
        else if (m_animationState == AnimationState.Shooting)
        {
            UpdateShooting();
        }

        return m_animationState == AnimationState.None;
    }

    // ------------------ Private -------------------------

    private void UpdateAiming()
    {
        // Distance is measured on the ground plane; under 0.1 the method returns and the state
        // stays Aiming, so the check runs again on the next update.
        Vector3 direction = m_shootTarget - m_unit.Position;
        direction.y = 0;
        float distance = direction.magnitude;

        if (distance < 0.1f)
        {
            return;
        }

        RotationOffsetAngle = 0;

        // Combines the cannon's local yaw, a 90 degree offset, the boss's world yaw and both
        // offsets; subtracting it from the look yaw gives the local yaw the body needs.
        float angle = transform.localRotation.eulerAngles.y + 90 + m_bossMonoBehavior.transform.rotation.eulerAngles.y + OffsetAngle + RotationOffsetAngle;
        Quaternion quaternion = Quaternion.LookRotation(direction);
        Vector3 euler = quaternion.eulerAngles;
        euler.y = euler.y - angle;

        // A body within 5 degrees of the wanted yaw counts as aimed; otherwise it turns one step
        // and this branch waits for a later frame.
        if (Mathf.Abs(Mathf.DeltaAngle(euler.y, m_bossMonoBehavior.Body.transform.localRotation.eulerAngles.y)) > 5)
        {
            m_bossMonoBehavior.Body.transform.localRotation = Quaternion.RotateTowards(m_bossMonoBehavior.Body.transform.localRotation, Quaternion.Euler(euler), Time.deltaTime * RotationSpeed);
        }
        else
        {
            AudioController.Play("Fol_Boss_Gen_Body_Turn_Stop");
            AudioController.Stop("Fol_Boss_Gen_Body_Turn");

            // The Shooting phase waits until this animation is no longer on the unit, which takes
            // LoadLifeTime.
            TankPrepareShootAnimation tankAnimation = new TankPrepareShootAnimation();
            tankAnimation.AnimationLenght = LoadLifeTime;
            m_unit.Animations.Add(tankAnimation);

            m_animationState = AnimationState.Shooting;

            // Recomputed and normalized because the marker offsets and the path anchors need a
            // unit-length ground direction.
            direction = m_shootTarget - m_unit.Position;
            direction.y = 0;
            direction.Normalize();

            // Markers use the same point generators as ThrowBullet, so each marker sits where a
            // shell will land.
            if (CannonType == BossMonoBehavior.BossPartCannonType.UpgradeB)
            {
                foreach (Vector3 hitPosition in GetUpgradeBPositions(m_shootTarget, direction))
                {
                    CreateTarget(hitPosition);
                }
            }
            else if (CannonType == BossMonoBehavior.BossPartCannonType.UpgradeC)
            {
                foreach (Vector3 hitPosition in GetUpgradeCPositions(m_shootTarget, direction))
                {
                    CreateTarget(hitPosition);
                }
            }
            else
            {
                CreateTarget(m_shootTarget);
            }

            AudioController.Play("Fight_Boss_Gen_HeavyCannon_Load");

            // Parenting to CannonHole keeps the load effect attached to the muzzle while the body
            // moves.
            GameObject canonLoad = GameObjectExtension.Instantiate("TankLoad", CannonHole.position, Quaternion.Euler(30, 45, 0));

            exSpriteAnimState animation = canonLoad.GetComponent<exSpriteAnimation>().GetCurrentAnimation();
            animation.length = LoadLifeTime;
            canonLoad.transform.localScale *= TankLoadScale;
            canonLoad.transform.parent = CannonHole;

            m_shellPathInfos.PositionStart = CannonHole.position;
            // The start anchor lies 5 units ahead and 2 up, and the end anchor 1 unit back and 8
            // up, matching SpawnBullet so the preview follows the real shell arc.
            m_shellPathInfos.AnchorStart = m_shellPathInfos.PositionStart + direction * 5 + new Vector3(0, 2, 0);
            m_shellPathInfos.PositionEnd = m_shootTarget;
            m_shellPathInfos.AnchorEnd = m_shellPathInfos.PositionEnd - direction + new Vector3(0, 8, 0);

            if (CannonType != BossMonoBehavior.BossPartCannonType.UpgradeB && CannonType != BossMonoBehavior.BossPartCannonType.UpgradeC)
            {
                // One marker per whole unit of ground distance: for a distance of 4.5, i runs from
                // 1 to 4 at t = 0.22, 0.44, 0.67 and 0.89.
                float numLines = distance;
                for (int i = 1; i < numLines; i++)
                {
                    Vector3 position = VectorLine.GetBezierPoint3D(ref m_shellPathInfos.PositionStart, ref m_shellPathInfos.AnchorStart, ref m_shellPathInfos.PositionEnd, ref m_shellPathInfos.AnchorEnd, i / numLines);
                    GameObjectExtension.Instantiate("Feedbacks/ShootLine", position, Quaternion.identity);
                }

                // Shadow markers are measured from the muzzle rather than the unit and are
                // flattened to y = 0, again about one per unit.
                direction = m_shootTarget - m_shellPathInfos.PositionStart;
                direction.y = 0;
                distance = direction.magnitude;
                direction.Normalize();

                numLines = distance;
                for (int i = 1; i < numLines; i++)
                {
                    Vector3 position = m_shellPathInfos.PositionStart + direction * i;
                    GameObjectExtension.Instantiate("Feedbacks/ShadowLine", new Vector3(position.x,0,position.z), Quaternion.identity);
                }
            }           
        }
    }

    /// <summary>
    /// Places a target marker just above the ground so it does not overlap the floor.
    /// </summary>
    private void CreateTarget(Vector3 position)
    {
        GameObject targetTankPrefab = GameObjectExtension.Instantiate("TargetTank", position + new Vector3(0, 0.1f, 0), Quaternion.identity);

        targetTankPrefab.AddComponent<DestroyDelay>();
        // Lifetime is the sum of the first and third animation durations, so the child
        // SpriteAnimable needs at least three animations.
        targetTankPrefab.GetComponent<DestroyDelay>().TimeToLive_s = targetTankPrefab.GetComponentInChildren<SpriteAnimable>().Animations[0].AnimDuration +
        targetTankPrefab.GetComponentInChildren<SpriteAnimable>().Animations[2].AnimDuration;
        targetTankPrefab.GetComponentInChildren<SpriteAnimable>().DefaultAnimation = "TankShoot";
        targetTankPrefab.GetComponentInChildren<SpriteAnimable>().enabled = true;

        targetTankPrefab.transform.localScale = Vector3.one * TargetScale;
    }

    private void UpdateShooting()
    {
        // A null result means the prepare animation added during aiming has finished and been
        // removed.
        if (m_unit.GetAnimation<TankPrepareShootAnimation>() == null)
        {
            AudioController.Play("Fight_Boss_Gen_HeavyCannon_Shoot");

            ThrowBullet();
            m_animationState = AnimationState.None;
        }
    }

    private void ThrowBullet()
    {
        // Recoil runs as a separate coroutine while the shells are spawned in the same frame.
        StartCoroutine(MakeRecoil());

        Vector3 direction = m_shootTarget - m_unit.Position;
        direction.y = 0;
        direction.Normalize();


        // These three types fire a single shell at the stored target.
        if (CannonType == BossMonoBehavior.BossPartCannonType.Basic || CannonType == BossMonoBehavior.BossPartCannonType.None || CannonType == BossMonoBehavior.BossPartCannonType.UpgradeA)
        {
            SpawnBullet(m_shootTarget);
        }
        else if (CannonType == BossMonoBehavior.BossPartCannonType.UpgradeB)
        {
            foreach (Vector3 hitPosition in GetUpgradeBPositions(m_shootTarget, direction))
            {
                SpawnBullet(hitPosition);
            }
        }
        else if (CannonType == BossMonoBehavior.BossPartCannonType.UpgradeC)
        {
            StartCoroutine(UpgradeShootC(direction));
        }

        // Clears the unit's target and restarts its cooldown from ShootRate.
        m_unit.Target = null;
        m_unit.ShootTimer = ShootRate;
    }

    /// <summary>
    /// Moves the body 3 units along the ground direction to the target and rolls it to AngleSign *
    /// -7 degrees over 0.1 s, then tweens it back over another 0.1 s.
    /// </summary>
    private IEnumerator MakeRecoil()
    {        
        Vector3 direction = m_shootTarget - m_unit.Position;
        direction.y = 0;
        direction.Normalize();

        float time = 0.1f;
        // The pose is saved before the tweens so the second half can return to it.
        Quaternion rotation = m_bossMonoBehavior.Body.transform.localRotation;
        Vector3 position = m_bossMonoBehavior.Body.transform.localPosition;

        TweenPosition.Begin(m_bossMonoBehavior.Body.gameObject, time, m_bossMonoBehavior.Body.transform.localPosition + direction * 3);
        TweenRotation.Begin(m_bossMonoBehavior.Body.gameObject, time, Quaternion.Euler(
            m_bossMonoBehavior.Body.transform.localRotation.eulerAngles.x,
            m_bossMonoBehavior.Body.transform.localRotation.eulerAngles.y,
            AngleSign * -7));

        yield return new WaitForSeconds(time);

        // Only the saved yaw is kept; pitch and roll are reset to zero.
        rotation.eulerAngles = new Vector3(0, rotation.eulerAngles.y, 0);

        TweenPosition.Begin(m_bossMonoBehavior.Body.gameObject, time, position);
        TweenRotation.Begin(m_bossMonoBehavior.Body.gameObject, time, rotation);

        yield return new WaitForSeconds(time);
    }

    /// <summary>
    /// Spawns one shell per frame, starting with the point farthest past the target.
    /// </summary>
    private IEnumerator UpgradeShootC(Vector3 direction)
    {       
        foreach (Vector3 hitPosition in GetUpgradeCPositions(m_shootTarget, direction))
        {
            SpawnBullet(hitPosition);

            yield return 0;
        }
    }

    private IEnumerable GetUpgradeBPositions(Vector3 position, Vector3 direction)
    {
        float mDistBetween = UpgradeBDistanceBetweenShoot;
        float mDistBefore = UpgradeBDistanceShootBefore;

        // A ground-plane perpendicular to the shot direction; for a direction of (1,0,0) it is
        // (0,0,1).
        Vector3 left = new Vector3(-direction.z, 0, direction.x);

        yield return position - direction * mDistBefore/2;
        yield return position + left * mDistBetween/2;
        yield return position - left * mDistBetween/2;
        yield return position + direction * mDistBetween + left * mDistBetween;
        yield return position + direction * mDistBetween - left * mDistBetween;
    }

    private IEnumerable GetUpgradeCPositions(Vector3 position, Vector3 direction)
    {
        float mDistBetween = UpgradeCDistanceBetweenShoot;

        yield return position + direction * mDistBetween * 2;
        yield return position + direction * mDistBetween * 1;
        yield return position + direction * mDistBetween * 0;
    }

    /// <summary>
    /// Builds a path for one shell from the muzzle to the destination; the anchor direction is
    /// measured from the unit's position, not from the muzzle.
    /// </summary>
    private void SpawnBullet(Vector3 destination)
    {
        Vector3 startPosition = CannonHole.position;

        Vector3 direction = destination - m_unit.Position;
        direction.y = 0;
        float distance = direction.magnitude;
        direction.Normalize();

        Shell.ShellPathInfos pathInfos = new Shell.ShellPathInfos();
        pathInfos.PositionStart = CannonHole.position;
        pathInfos.AnchorStart = pathInfos.PositionStart + direction * 5 + new Vector3(0, 2, 0);
        pathInfos.PositionEnd = destination;
        pathInfos.AnchorEnd = pathInfos.PositionEnd - direction + new Vector3(0, 8, 0);

        // Loads the prefab and takes an instance from the pool on every call, then positions and
        // activates it before configuring it.
        GameObject bullet = PoolManager.Spawn(Resources.Load("Soldiers/Shell1") as GameObject);
        bullet.transform.position = startPosition;
        bullet.SetActive(true);
        bullet.name = "TankBullet";
        bullet.GetComponentInChildren<Renderer>().enabled = true;
        bullet.GetComponent<Shell>().NoExplosion = CannonType == BossMonoBehavior.BossPartCannonType.UpgradeA;
        // Every shell receives the main target as Target, even when its path ends at an offset
        // destination.
        bullet.GetComponent<Shell>().Target = m_shootTarget;
        bullet.GetComponent<Shell>().Damage = ShootDamage;
        bullet.GetComponent<Shell>().AreaDamage = ShootAreaDamage;
        bullet.GetComponent<Shell>().PathInfos = pathInfos;
        bullet.GetComponent<Shell>().LifeTime = BulletLifeTime;
        bullet.GetComponent<Shell>().DamagingAreaRadius = DamageRadius;
        bullet.GetComponent<Shell>().Initialize();
        bullet.transform.localScale = Vector3.one * BulletScale;

        if (CannonType == BossMonoBehavior.BossPartCannonType.UpgradeA)
        {
            // UpgradeA shells get the mine scatter handler, one subscription per spawned shell.
            bullet.GetComponent<Shell>().OnExplode += OnExplode;
        }
    }

    private void OnExplode(Vector3 position)
    {
        List<ShellFieldBehavior> shells = new List<ShellFieldBehavior>();

        // Starting angle is a random value between 0 and pi radians.
        float orientation = UnityEngine.Random.Range(0, Mathf.PI);

        for (int i = 0; i < 5; i++)
        {
            // The integer overload of Random.Range excludes the maximum, so each mine lands 12 to
            // 19 units away.
            float missileDistance = UnityEngine.Random.Range(12, 20);

            GameObject missile = GameObjectExtension.Instantiate("Soldiers/HeliShell", position, Quaternion.identity);

            ShellFieldBehavior shell = missile.GetComponent<ShellFieldBehavior>();
            shell.enabled = true;
            shell.Duration = 5f;
            shell.EmitterMacroIndex = -1;
            shell.transform.position = position;
            shell.Damage = 300;
            shell.DamagingArea = 4f;

            // Each mine's end point lies on a circle around the explosion, 0.5 units above it.
            Vector3 otherposition = position + new Vector3(Mathf.Cos(orientation) * missileDistance, 0.5f, Mathf.Sin(orientation) * missileDistance);

            BossBoucingMine mine = missile.AddComponent<BossBoucingMine>();
            mine.EndPosition = otherposition;

            shells.Add(shell);

            // A smoke effect is created for each mine, so five effects stack at the same spot.
            GameObject smoke = GameObjectExtension.Instantiate("Feedbacks/MissileSmoke", position + Vector3.up * 2, Quaternion.identity);
            smoke.transform.localScale *= 10;
            ParticleSystem particleSystem = smoke.GetComponent<ParticleSystem>();
            particleSystem.maxParticles = 100;
            particleSystem.emissionRate = 500;

            // Integer division gives 72 degrees, about 1.257 rad, plus up to 0.2 rad of jitter, so
            // the five mines spread around the circle.
            orientation += 360 / 5 * Mathf.Deg2Rad + UnityEngine.Random.Range(0, 0.2f);
        }

        foreach (ShellFieldBehavior shell in shells)
        {
            // Skips shells whose objects have already been destroyed, which Unity reports as equal
            // to null.
            if (shell == null)
            {
                continue;
            }

            shell.EnableAnimation(false);
        }
    }

    public override void PlayUpgradeSound()
    {
        AudioController.Play("Fol_Boss_Gen_Transformation_HeavyCannon");
    }


    /// <summary>
    /// Slides the two decorations outward, then moves the basic cannon and the big cannon in turn;
    /// the waits add up to 0.7 s, and the menu sound plays only outside the game.
    /// </summary>
    public override IEnumerator UpgradeCannon(bool isInGame)
    {
        if (!isInGame)
        {
            AudioController.Play("Gui_Boss_Menu_Upgrade_HeavyCannon_OUT");
        }

        TweenPosition.Begin(UpgradeDecos[0], 0.3f, new Vector3(4.25f, 0.0f, 4.0f));
        TweenPosition.Begin(UpgradeDecos[1], 0.3f, new Vector3(4.25f, 0.0f, -4.0f));

        yield return new WaitForSeconds(0.2f);

        TweenPosition.Begin(BigCannon_Basic, 0.2f, new Vector3(4.19f, 0f, -0.08351684f));

        yield return new WaitForSeconds(0.2f);

        TweenPosition.Begin(BigCannon, 0.2f, new Vector3(5.9f, 0f, -0.08351684f));

        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// Plays the upgrade steps in reverse order with a total wait of 0.8 s.
    /// </summary>
    public override IEnumerator UpgradeCannonReversed()
    {
        AudioController.Play("Gui_Boss_Menu_Upgrade_HeavyCannon_IN");

        TweenPosition.Begin(UpgradeDecos[0], 0.3f, new Vector3(4.25f, 0.0f, 2.0f));
        TweenPosition.Begin(UpgradeDecos[1], 0.3f, new Vector3(4.25f, 0.0f, -2.47f));

        yield return new WaitForSeconds(0.3f);

        TweenPosition.Begin(BigCannon, 0.2f, new Vector3(3.86f, 0f, -0.08f));

        yield return new WaitForSeconds(0.2f);

        TweenPosition.Begin(BigCannon_Basic, 0.2f, new Vector3(5.9f, 0f, -0.08351684f));

        yield return new WaitForSeconds(0.3f);
    }
}
