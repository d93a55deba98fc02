/*
 * Drives a boss turret through a single aimed shot. Setting ShootTarget records the target
 * position and starts aiming. Update, called each frame, turns the turret until it is lined up,
 * then plays effects and builds the shell path. It waits for the prepare animation to end, fires
 * one shell with recoil, and reports completion. The Bezier path is stored in a field between
 * aiming and firing, so the shell follows the same arc that the feedback markers showed.
 */
using UnityEngine;

public class SingleShot : IShoot
{
    #region Enums


    public enum AnimationState
    {
        None, 
        Aiming,
        Shooting
    }


    #endregion


    #region Private Fields


    private AnimationState m_animationState;

    private Unit m_unit;
    private BossMonoBehavior m_bossMonoBehavior;

    private SingleShotMonoBehavior m_singleShotMonoBehavior;

    /// <summary>
    /// Filled when aiming ends and read by ThrowBullet, so the shell uses the previewed path.
    /// </summary>
    private Shell.ShellPathInfos m_shellPathInfos;

    private bool m_initialized;

    private Vector3 m_shootTarget;

    #endregion


    #region Constructor


    public SingleShot(SingleShotMonoBehavior singleShotMonoBehavior)
    {
        this.m_singleShotMonoBehavior = singleShotMonoBehavior;
        this.m_animationState = AnimationState.None;
    }


    #endregion


    #region Implement IShoot interface


    /// <summary>
    /// Shoot a target
    /// </summary>
    public Unit ShootTarget
    {
        set
        {
            // Only the position is kept, so the shot lands where the target stood when it was
            // chosen, not where it moves to.
            this.m_shootTarget = value.Position;

            this.m_animationState = AnimationState.Aiming;
        }
    }


    /// <summary>
    /// Initialize the shoot IA
    /// </summary>
    public void Initialize(Unit unit, BossMonoBehavior bossMonoBehavior)
    {
        this.m_unit = unit;
        this.m_bossMonoBehavior = bossMonoBehavior;

        this.m_initialized = true;
    }


    /// <summary>
    /// Update SingleShot AI
    /// </summary>
    public bool Update()
    {
        if (!this.m_initialized)
        {
            Logger.LogError("SingleShot not initialized", LogLevel.Error, "NONE");
            return true;
        }

        if (this.m_animationState == AnimationState.Aiming)
        {
            this.UpdateAiming();
        }
        else if (this.m_animationState == AnimationState.Shooting)
        {
            this.UpdateShooting();
        }

        if (this.m_animationState == AnimationState.None)
        {
            // Tourelle centrée
            return true;
        }

        return false;
    }

    #endregion


    #region Private Methods


    private void UpdateAiming()
    {
        var direction = this.m_shootTarget - this.m_unit.Position;
        direction.y = 0;

        var distance = direction.magnitude;

        // When the target is within 0.1 units on the ground plane, the step does nothing and the
        // state stays Aiming.
        if (distance < 0.1f)
        {
            return;
        }

        var rotation = m_singleShotMonoBehavior.transform.rotation;
        Vector3 eulers = rotation.eulerAngles;

        var q = Quaternion.LookRotation(direction);
        Vector3 eulers2 = q.eulerAngles;
        // The wanted yaw is made relative to this behaviour's transform, because the turret is
        // turned through its local rotation.
        eulers2 -= eulers;

        // Turns at up to RotationSpeed degrees per second until the turret is within 5 degrees of
        // the target yaw; only then is the shot committed.
        if (Mathf.Abs(Mathf.DeltaAngle(eulers2.y, this.m_bossMonoBehavior.Turret.transform.localRotation.eulerAngles.y)) > 5)
        {
            this.m_bossMonoBehavior.Turret.transform.localRotation = Quaternion.RotateTowards(this.m_bossMonoBehavior.Turret.transform.localRotation, Quaternion.Euler(eulers2), Time.deltaTime * this.m_bossMonoBehavior.RotationSpeed);
        }
        else
        {
            AudioController.Stop("Fol_Veh_TankGen_Turret_Lp");
            AudioController.Play("Fol_Veh_TankGen_Turret_Stop");
            AudioController.Play("Fight_Veh_Tank0" + this.m_bossMonoBehavior.TankLevel + "_Shoot");

            var instance = GameObjectExtension.Instantiate("TargetTank", this.m_shootTarget + new Vector3(0, 0.1f, 0), Quaternion.identity);
            instance.AddComponent<DestroyDelay>();
            // The target marker lives for the length of its first and third sprite animations,
            // then it is removed.
            instance.GetComponent<DestroyDelay>().TimeToLive_s = instance.GetComponentInChildren<SpriteAnimable>().Animations[0].AnimDuration + instance.GetComponentInChildren<SpriteAnimable>().Animations[2].AnimDuration;
            instance.GetComponentInChildren<SpriteAnimable>().DefaultAnimation = "TankShoot";
            instance.GetComponentInChildren<SpriteAnimable>().enabled = true;
            instance.transform.localScale = new Vector3(m_singleShotMonoBehavior.TargetScale, m_singleShotMonoBehavior.TargetScale, m_singleShotMonoBehavior.TargetScale);

            // UpdateShooting waits until this animation has left the unit before firing.
            this.m_unit.Animations.Add(new TankPrepareShootAnimation());
            this.m_animationState = AnimationState.Shooting;

            direction = this.m_shootTarget - this.m_unit.Position;
            direction.y = 0;
            direction.Normalize();
            var vehicleInstance = GameObjectExtension.Instantiate("TankLoad", this.m_bossMonoBehavior.CanonPosition.position, Quaternion.Euler(30, 45, 0));
            vehicleInstance.transform.localScale = vehicleInstance.transform.localScale * this.m_singleShotMonoBehavior.TankLoadScale;
            vehicleInstance.transform.parent = this.m_bossMonoBehavior.CanonPosition;
            vehicleInstance.transform.localPosition = vehicleInstance.transform.localPosition + this.m_bossMonoBehavior.TankLoadOffset;

            // The path starts 6 units forward and 3 + HeightShoot up, and its anchors raise the
            // arc near both ends.
            this.m_shellPathInfos.PositionStart = this.m_unit.Position + direction * 6 + new Vector3(0, 3 + this.m_bossMonoBehavior.HeightShoot, 0);
            this.m_shellPathInfos.AnchorStart = this.m_shellPathInfos.PositionStart + direction * 5f + new Vector3(0, 2f, 0);
            this.m_shellPathInfos.PositionEnd = this.m_shootTarget;
            this.m_shellPathInfos.AnchorEnd = this.m_shellPathInfos.PositionEnd - direction + new Vector3(0, 8f, 0); ;

            float count = distance;
            // One arrow marker per whole unit of distance along the arc, at fractions i /
            // distance, so 3.2 units gives markers at t = 0.31, 0.63, 0.94.
            for (int i = 1; i < count; i++)
            {
                Vector3 pos = Vectrosity.VectorLine.GetBezierPoint3D(ref this.m_shellPathInfos.PositionStart, ref this.m_shellPathInfos.AnchorStart, ref this.m_shellPathInfos.PositionEnd, ref this.m_shellPathInfos.AnchorEnd, (float)i / count);

                // Feedback flêche
                GameObjectExtension.Instantiate("Feedbacks/ShootLine", pos, Quaternion.identity);
            }

            count = distance;
            for (int i = 1; i < count; i++)
            {
                var shadowPos = this.m_unit.Position + direction * ((float)i);
                GameObjectExtension.Instantiate("Feedbacks/ShadowLine", new Vector3(shadowPos.x, 0, shadowPos.z), Quaternion.identity);
            }

        }
    }


    private void UpdateShooting()
    {
        if (this.m_unit.GetAnimation<TankPrepareShootAnimation>() == null)
        {
            ThrowBullet();
            // The shot is done right after firing, so Update returns true on that same frame.
            this.m_animationState = AnimationState.None;
        }
    }


    private void ThrowBullet()
    {
        var direction = this.m_shootTarget - this.m_unit.Position;
        direction.y = 0;

        var distance = direction.magnitude;
        direction.Normalize();

        // Recoil: the unit is tipped 5 degrees on x, then tweened back to its saved rotation over
        // 0.1 s.
        var unitRotation = this.m_unit.GameObject.transform.rotation;
        this.m_unit.GameObject.transform.rotation = Quaternion.Euler(5, this.m_unit.GameObject.transform.rotation.eulerAngles.y, this.m_unit.GameObject.transform.rotation.eulerAngles.z);
        TweenRotation.Begin(this.m_unit.GameObject, 0.1f, unitRotation);

        // The turret is pushed one unit back along the shot direction, then tweened toward
        // Vector3.zero over 0.5 s.
        this.m_bossMonoBehavior.Turret.transform.position = this.m_bossMonoBehavior.Turret.transform.position - direction;
        TweenPosition.Begin(this.m_bossMonoBehavior.Turret, 0.5f, Vector3.zero);

        var turretRotation = this.m_bossMonoBehavior.Turret.transform.localRotation;
        this.m_bossMonoBehavior.Turret.transform.localRotation = Quaternion.Euler(-5, this.m_bossMonoBehavior.Turret.transform.localRotation.eulerAngles.y, this.m_bossMonoBehavior.Turret.transform.localRotation.eulerAngles.z);
        // The tween goal keeps only the turret's yaw, so the -5 degree kick settles level over 0.2
        // s.
        turretRotation.eulerAngles = new Vector3(0, turretRotation.eulerAngles.y, 0);
        TweenRotation.Begin(this.m_bossMonoBehavior.Turret, 0.2f, turretRotation);

        // Feu
        Vector3 emitterPosition = this.m_unit.Position + new Vector3(0, this.m_bossMonoBehavior.HeightShoot, 0);

        var shell = PoolManager.Spawn(Resources.Load("Soldiers/Shell1") as GameObject);
        shell.transform.position = emitterPosition;
        shell.SetActive(true);
        shell.name = "TankBullet";
        shell.GetComponentInChildren<Renderer>().enabled = true;
        shell.GetComponent<Shell>().Target = this.m_shootTarget;
        shell.GetComponent<Shell>().Damage = this.m_unit.TeamInformation.ShootDamage;
        shell.GetComponent<Shell>().AreaDamage = this.m_unit.TeamInformation.ShootAreaDamage;
        shell.GetComponent<Shell>().PathInfos = this.m_shellPathInfos;
        // Flight time is ground distance divided by BulletSpeedMax, for example 65 units at the
        // default 65 gives 1 s.
        shell.GetComponent<Shell>().LifeTime = distance / m_singleShotMonoBehavior.BulletSpeedMax;
        shell.GetComponent<Shell>().DamagingAreaRadius = m_singleShotMonoBehavior.DamageRadius;
        shell.GetComponent<Shell>().Initialize();

        shell.transform.localScale = new Vector3(m_singleShotMonoBehavior.BulletScale, m_singleShotMonoBehavior.BulletScale, m_singleShotMonoBehavior.BulletScale);

        if (this.m_unit.Squad.MacroItemInformations != null)
        {
            var macroItemInformation = shell.GetOrAddComponent<MacroItemInformation>();
            macroItemInformation.MacroTileIndex = this.m_unit.Squad.MacroItemInformations.MacroTileIndex;
        }

        // Clearing the unit target and resetting ShootTimer to ShootRate starts the unit's
        // cooldown after the shot.
        this.m_unit.Target = null;
        this.m_unit.ShootTimer = this.m_unit.TeamInformation.ShootRate;
    }


    #endregion
}
