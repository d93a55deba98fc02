/*
 * Drives a boss turret through a multi-shot attack that fires bullets onto a widening arc of
 * points around the unit. Setting ShootTarget records the target and starts the sequence, and the
 * host then calls Update each frame. Update runs one state step at a time: the turret turns toward
 * the target, then loading plays effects and sets the sweep direction, then shooting places target
 * markers, fires shells and turns the turret. The timers, the target list and the remaining sweep
 * angle carry the state from one frame to the next. Initialize must run before ShootTarget is set,
 * because the setter reads the boss's RotationSpeed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CircularShot : IShoot
{
    #region Enums


    /// <summary>
    /// States advance TurretToTarget, then BulletLoading, then Shooting, then None; None means the
    /// attack is over or was never started.
    /// </summary>
    public enum AnimationState
    {
        None,
        TurretToTarget,
        BulletLoading,
        Shooting
    }


    #endregion

    #region Private Fields


    private AnimationState m_animationState;


    #endregion

    /// <summary>
    /// Both timers gather frame time and are reduced by m_timeBetweenBullet on each tick, so
    /// leftover time carries into the next interval instead of being lost.
    /// </summary>
    private float m_timeSinceLastTarget = 0f;
    private float m_timeSinceLastBullet = 0f;
    private float m_timeBetweenBullet = 0f;

    /// <summary>
    /// World positions the shells will hit, in firing order; index i is the target of bullet i.
    /// </summary>
    private List<Vector3> m_targets = new List<Vector3>();

    /// <summary>
    /// Index of the next bullet to fire, from 0 up to BulletCount.
    /// </summary>
    private int m_currentBulletIndex;

    private readonly CircularShotMonoBehavior m_circularShotMonoBehavior;
    private Unit m_unit;
    private BossMonoBehavior m_bossMonoBehavior;
    private bool m_initialized;
    private Vector3 m_shootTarget;
    private Vector3 m_lastTarget;

    /// <summary>
    /// Kept so that loading can compare where the target is now with the position recorded when the
    /// attack started.
    /// </summary>
    private Unit m_unitTarget;




    /// <summary>
    /// +1 or -1; gives the direction of both the target spiral and the turret sweep, so they turn
    /// the same way.
    /// </summary>
    private int m_rotationSign = 0;
    private float m_totalRotation = 0f;
    /// <summary>
    /// Degrees of sweep still to turn; starts at m_totalRotation and counts down to zero or below.
    /// </summary>
    private float m_currentTurretRotationAngle = 0f;

    public CircularShot(CircularShotMonoBehavior circularShotMonoBehavior)
    {
        this.m_circularShotMonoBehavior = circularShotMonoBehavior;
        this.m_animationState = AnimationState.None;
    }

    public string Name
    {
        get
        {
            return this.m_circularShotMonoBehavior.Name;
        }
    }

    public Unit ShootTarget
    {
        set
        {
            this.m_unitTarget = value;
            this.m_shootTarget = value.Position;
            this.m_animationState = AnimationState.TurretToTarget;

            // Time for the turret to turn one bullet's angle: with AngleBetweenBullet 10 and
            // RotationSpeed 40 it is 0.25 s, so 8 bullets cover 80 degrees in about 2 s.
            this.m_timeBetweenBullet = this.m_circularShotMonoBehavior.AngleBetweenBullet / this.m_bossMonoBehavior.RotationSpeed;
            this.m_totalRotation = this.m_circularShotMonoBehavior.AngleBetweenBullet * this.m_circularShotMonoBehavior.BulletCount;
            this.m_currentBulletIndex = 0;
            // Clearing the targets lets a new ShootTarget restart a sequence, since UpdateTargets
            // only adds while Count is below BulletCount.
            this.m_targets.Clear();

            this.m_currentTurretRotationAngle = this.m_totalRotation;
        }
    }

    /// <summary>
    /// Returns true when the shot is finished or cannot run, and false while a state is still in
    /// progress.
    /// </summary>
    public bool Update()
    {
        if (!this.m_initialized)
        {
            Logger.LogError("CircularShot not initialized", LogLevel.Error, "NONE");
            return true;
        }

        if (this.m_animationState == AnimationState.TurretToTarget)
        {
            this.TurretToTarget();
        }
        else if (this.m_animationState == AnimationState.BulletLoading)
        {
            this.BulletLoading();
        }
        else if (this.m_animationState == AnimationState.Shooting)
        {
            this.UpdateShooting();
        }

        // The state is checked again after the step, so a step that just finished reports true on
        // that same frame.
        if (this.m_animationState == AnimationState.None)
        {
            // Tourelle centrée
            return true;
        }

        return false;
    }

    public void Initialize(Unit unit, BossMonoBehavior bossMonoBehavior)
    {
        this.m_unit = unit;
        this.m_bossMonoBehavior = bossMonoBehavior;
        this.m_initialized = true;
    }

    private void TurretToTarget()
    {
        var direction = this.m_shootTarget - this.m_unit.Position;
        direction.y = 0;

        var distance = direction.magnitude;

        // With the target under 0.1 units away on the ground plane, no aim direction can be found;
        // the step returns and the state stays the same, so Update keeps returning false.
        if (distance < 0.1f)
        {
            return;
        }

        var rotation = m_circularShotMonoBehavior.transform.rotation;
        Vector3 eulers = rotation.eulerAngles;

        // The look yaw is made relative to this behaviour's transform by subtracting its Euler
        // angles, because the turret is turned through its local rotation.
        var q = Quaternion.LookRotation(direction);
        Vector3 eulers2 = q.eulerAngles;
        eulers2 -= eulers;

        // Turns at up to RotationSpeed degrees per second until the turret is within 5 degrees of
        // the wanted yaw; only then does loading begin.
        if (Mathf.Abs(Mathf.DeltaAngle(eulers2.y, this.m_bossMonoBehavior.Turret.transform.localRotation.eulerAngles.y)) > 5)
        {
            this.m_bossMonoBehavior.Turret.transform.localRotation = Quaternion.RotateTowards(this.m_bossMonoBehavior.Turret.transform.localRotation, Quaternion.Euler(eulers2), Time.deltaTime * this.m_bossMonoBehavior.RotationSpeed);
        }
        else
        {
            this.m_animationState = AnimationState.BulletLoading;
        }
    }

    private void BulletLoading()
    {
        var direction = this.m_shootTarget - this.m_unit.Position;
        direction.y = 0;

        var distance = direction.magnitude;

        if (distance < 0.1f)
        {
            return;
        }

        AudioController.Stop("Fol_Veh_TankGen_Turret_Lp");
        AudioController.Play("Fol_Veh_TankGen_Turret_Stop");
        AudioController.Play("Fight_Veh_Tank0" + this.m_bossMonoBehavior.TankLevel + "_Shoot");

        // The sweep turns toward the side the target has moved to since it was recorded. The sign
        // is taken from the vertical part of the cross product of the two horizontal directions.
        // For example, a recorded direction (0,0,1) and a current direction (1,0,0) give +1, and
        // positive yaw turns +z toward +x.
        var targetDirection = this.m_unitTarget.Position - this.m_unit.Position;
        var shootTargetDirection = m_shootTarget - m_unit.Position;

        // Sens de rotation de la tourelle
        m_rotationSign = Math.Sign(shootTargetDirection.x * targetDirection.z - shootTargetDirection.z * targetDirection.x) * -1;
        // A target that has not moved, or has moved straight along the line, gives 0, which
        // becomes a clockwise default of +1.
        m_rotationSign = (m_rotationSign != 0) ? m_rotationSign : 1;

        // UpdateShooting holds back firing for as long as this animation is on the unit.
        m_unit.Animations.Add(new TankPrepareShootAnimation());
        m_animationState = AnimationState.Shooting;


        direction = this.m_shootTarget - this.m_unit.Position;
        direction.y = 0;
        direction.Normalize();
        // The loading effect is made a child of the cannon so it follows the turret, then scaled
        // and offset in the cannon's local space.
        var vehicleInstance = GameObjectExtension.Instantiate("TankLoad", this.m_bossMonoBehavior.CanonPosition.position, Quaternion.Euler(30, 45, 0));
        vehicleInstance.transform.localScale = vehicleInstance.transform.localScale * this.m_circularShotMonoBehavior.TankLoadScale;
        vehicleInstance.transform.parent = this.m_bossMonoBehavior.CanonPosition;
        vehicleInstance.transform.localPosition = vehicleInstance.transform.localPosition + this.m_bossMonoBehavior.TankLoadOffset;

        Shell.ShellPathInfos shellPathInfos2;
        // The Bezier path starts 6 units forward and 3 + HeightShoot up, and arcs through raised
        // anchors to the target.
        shellPathInfos2.PositionStart = this.m_unit.Position + direction * 6 + new Vector3(0, 3 + this.m_bossMonoBehavior.HeightShoot, 0);
        shellPathInfos2.AnchorStart = shellPathInfos2.PositionStart + direction * 5f + new Vector3(0, 2f, 0);
        shellPathInfos2.PositionEnd = this.m_shootTarget;
        shellPathInfos2.AnchorEnd = shellPathInfos2.PositionEnd - direction + new Vector3(0, 8f, 0); ;

        // One arrow marker per whole unit of distance, placed by Bezier fraction: distance 4.5
        // gives i = 1..4 at t = 0.22, 0.44, 0.67, 0.89.
        float count = distance;
        for (int i = 1; i < count; i++)
        {
            Vector3 pos = Vectrosity.VectorLine.GetBezierPoint3D(ref shellPathInfos2.PositionStart, ref shellPathInfos2.AnchorStart, ref shellPathInfos2.PositionEnd, ref shellPathInfos2.AnchorEnd, (float)i / count);

            // Feedback flêche
            GameObjectExtension.Instantiate("Feedbacks/ShootLine", pos, Quaternion.identity);
        }
        count = distance;
        // Shadow markers lie on the ground at 1-unit steps along the straight line, pinned to y =
        // 0.
        for (int i = 1; i < count; i++)
        {
            var shadowPos = m_unit.Position + direction * ((float)i);
            GameObjectExtension.Instantiate("Feedbacks/ShadowLine", new Vector3(shadowPos.x, 0, shadowPos.z), Quaternion.identity);
        }

        // Starting both timers at a full interval makes the first target and the first bullet come
        // on their first check instead of one interval later.
        m_timeSinceLastTarget = m_timeBetweenBullet;
        m_timeSinceLastBullet = m_timeBetweenBullet;
        m_currentBulletIndex = 0;

        m_lastTarget = Quaternion.Euler(new Vector3(0, (m_circularShotMonoBehavior.BulletCount - 1) * m_circularShotMonoBehavior.AngleBetweenBullet, 0)) * (this.m_shootTarget - this.m_unit.Position) + this.m_unit.Position;
    }

    private void UpdateShooting()
    {
        // Targets are placed every frame, even while the prepare animation holds firing, so the
        // target list stays ahead of the bullets.
        UpdateTargets();

        if (this.m_unit.GetAnimation<TankPrepareShootAnimation>() == null)
        {
            ThrowBullet();
            UpdateTurnTurret();
        }
    }

    private void ThrowBullet()
    {
        m_timeSinceLastBullet += Time.deltaTime;
        // Fires at most one bullet per frame and stops once BulletCount bullets have gone.
        if (m_timeSinceLastBullet < m_timeBetweenBullet || m_currentBulletIndex >= this.m_circularShotMonoBehavior.BulletCount)
        {
            return;
        }

        m_timeSinceLastBullet -= m_timeBetweenBullet;

        // Relies on UpdateTargets having added an entry for this index; its timer starts at the
        // same value and counts from the first Shooting frame, while this one counts only after
        // the prepare animation ends.
        var target = m_targets[m_currentBulletIndex];


        var targetDirection = this.m_targets[m_currentBulletIndex] - this.m_unit.Position;
        targetDirection.y = 0;
        var distance = targetDirection.magnitude;
        targetDirection.Normalize();

        // Feu
        Vector3 emitterPosition = m_unit.Position + new Vector3(0, m_bossMonoBehavior.HeightShoot, 0);

        Shell.ShellPathInfos shellPathInfos;
        shellPathInfos.PositionStart = this.m_unit.Position + targetDirection * 6 + new Vector3(0, 3 + this.m_bossMonoBehavior.HeightShoot, 0);
        shellPathInfos.AnchorStart = shellPathInfos.PositionStart + targetDirection * 5f + new Vector3(0, 2f, 0);
        shellPathInfos.PositionEnd = target;
        shellPathInfos.AnchorEnd = shellPathInfos.PositionEnd - targetDirection + new Vector3(0, 8f, 0); ;

        var shell = PoolManager.Spawn(Resources.Load("Soldiers/Shell1") as GameObject);
        shell.transform.position = emitterPosition;
        shell.SetActive(true);
        shell.name = "TankBullet" + m_currentBulletIndex;
        shell.GetComponentInChildren<Renderer>().enabled = true;
        shell.GetComponent<Shell>().Target = target;
        shell.GetComponent<Shell>().Damage = this.m_unit.TeamInformation.ShootDamage;
        shell.GetComponent<Shell>().AreaDamage = this.m_unit.TeamInformation.ShootAreaDamage;
        shell.GetComponent<Shell>().PathInfos = shellPathInfos;
        // Flight time grows with ground distance: 50 units at BulletSpeedMax 100 gives 0.5 s.
        shell.GetComponent<Shell>().LifeTime = distance / this.m_circularShotMonoBehavior.BulletSpeedMax;
        shell.GetComponent<Shell>().DamagingAreaRadius = this.m_circularShotMonoBehavior.DamageRadius;
        shell.GetComponent<Shell>().Initialize();


       
        shell.transform.localScale = new Vector3(m_circularShotMonoBehavior.BulletScale, m_circularShotMonoBehavior.BulletScale, m_circularShotMonoBehavior.BulletScale);

        if (this.m_unit.Squad.MacroItemInformations != null)
        {
            var macroItemInformation = shell.GetOrAddComponent<MacroItemInformation>();
            macroItemInformation.MacroTileIndex = this.m_unit.Squad.MacroItemInformations.MacroTileIndex;
        }

        this.m_unit.ShootTimer = this.m_unit.TeamInformation.ShootRate;

        m_currentBulletIndex++;
        // After the last bullet the attack ends at once, even if the turret sweep has angle left
        // to turn.
        if (m_currentBulletIndex >= this.m_circularShotMonoBehavior.BulletCount)
        {
            m_unit.Target = null;
            this.m_animationState = AnimationState.None;
        }
    }

    private void UpdateTurnTurret()
    {
        if (m_currentTurretRotationAngle > 0)
        {
            // Turns by the same degrees per second used to size m_timeBetweenBullet, so one
            // bullet's worth of angle passes between shots.
            var turretRotationAngle = Time.deltaTime * this.m_bossMonoBehavior.RotationSpeed;
            var eulers = this.m_bossMonoBehavior.Turret.transform.localRotation.eulerAngles;
            this.m_bossMonoBehavior.Turret.transform.localRotation = Quaternion.Euler(eulers.x, eulers.y + turretRotationAngle * m_rotationSign, eulers.z);
            m_currentTurretRotationAngle -= turretRotationAngle;
        }
        else
        {
            // Ending the sweep also ends the attack, even if bullets are still waiting to fire.
            m_animationState = AnimationState.None;
        }
    }
    private void UpdateTargets()
    {
        m_timeSinceLastTarget += Time.deltaTime;
        if (m_timeSinceLastTarget >= m_timeBetweenBullet && m_targets.Count < this.m_circularShotMonoBehavior.BulletCount)
        {
            m_timeSinceLastTarget -= m_timeBetweenBullet;

            // The first target is the recorded aim point; each later one is the previous target
            // rotated about the unit by AngleBetweenBullet in the sweep direction.
            var tagetPos = (m_targets.Count == 0) ? this.m_shootTarget : (Quaternion.Euler(new Vector3(0, this.m_circularShotMonoBehavior.AngleBetweenBullet * m_rotationSign, 0)) * (m_targets[m_targets.Count - 1] - this.m_unit.Position) + this.m_unit.Position);
            // Each point is then pushed outward by SpiralDistance, so the targets spiral away:
            // aiming 20 units out with SpiralDistance 2 gives 22, then 24 at the next angle, then
            // 26.
            tagetPos = tagetPos + (tagetPos - this.m_unit.Position).normalized * this.m_circularShotMonoBehavior.SpiralDistance;

            var instance = GameObjectExtension.Instantiate("TargetTank", tagetPos + new Vector3(0, 0.1f, 0), Quaternion.identity);
            instance.AddComponent<DestroyDelay>();
            // The marker lives for the length of its first and third sprite animations, then
            // DestroyDelay removes it.
            instance.GetComponent<DestroyDelay>().TimeToLive_s = instance.GetComponentInChildren<SpriteAnimable>().Animations[0].AnimDuration + instance.GetComponentInChildren<SpriteAnimable>().Animations[2].AnimDuration;
            instance.GetComponentInChildren<SpriteAnimable>().DefaultAnimation = "TankShoot";
            instance.GetComponentInChildren<SpriteAnimable>().enabled = true;
            instance.transform.localScale = new Vector3(m_circularShotMonoBehavior.TargetScale, m_circularShotMonoBehavior.TargetScale, m_circularShotMonoBehavior.TargetScale);

            m_targets.Add(tagetPos);
        }
    }
}
