/*
 * Drives a boss cannon that fires a fan of artillery shells around its host unit. Setting
 * ShootTarget arms a volley, and UpdateInternal, called once per frame, advances a small state
 * machine until it returns true. In the TurretToTarget state a coroutine turns the boss body,
 * spawns a load effect, computes impact points with GetTargets and hands them to
 * ShowTargetsAndShoot, which marks each point and, after LoadTime, fires a shell at it through
 * ShootAt. The BulletLoading and Shooting states instead build targets and fire shells frame by
 * frame, with UpdateTargets filling m_targets ahead of ThrowBullet. Initialize must run before any
 * update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class CannonCircularShot : BossCannonMonoBehavior
{
    [Header("Common")]
    public float TankLoadScale = 1f;

    /// <summary>
    /// Uniform scale given to each ground target marker.
    /// </summary>
    public float TargetScale = 1f;

    [Header("Specific")]
    public int DamageRadius = 6;

    /// <summary>
    /// Number of rows of targets; 0 means a single row, which TotalBulletCount and UpdateTargets
    /// treat as its own case.
    /// </summary>
    public int LinesCount;

    /// <summary>
    /// Flips the sign of the per-target radial SpiralDistance offset, so successive targets step
    /// toward or away from the unit.
    /// </summary>
    public bool OutwardsSpiral;

    /// <summary>
    /// Radial step in world units between successive targets; when greater than zero,
    /// UpdateTurnTurret also spins the whole body.
    /// </summary>
    public float SpiralDistance;

    public Transform WeaponCannon;

    public Transform WeaponCannon02;

    public Transform WeaponCannon03;

    public Transform CannonHoleBasic;

    public Transform CannonHoleUpgrade;

    private bool m_cannonIdle = true;

    /// <summary>
    /// Degrees between neighbouring targets in a row.
    /// </summary>
    public float AngleBetweenBullet = 10f;

    public int BulletCount = 8;

    /// <summary>
    /// Turn rate in degrees per second; with AngleBetweenBullet it sets the interval between
    /// bullets.
    /// </summary>
    public float RotationSpeed = 300f;

    public int ShootAreaDamage = 100;

    public int ShootDamage = 380;

    /// <summary>
    /// Copied into the unit's ShootTimer after each bullet in ThrowBullet.
    /// </summary>
    public float ShootRate = 1f;

    /// <summary>
    /// Shell lifetime is distance divided by this, e.g. 50 units at 100 gives 0.5 s in flight.
    /// </summary>
    public float BulletSpeedMax = 100f;

    public float BulletScale = 1f;

    /// <summary>
    /// Seconds between a target marker appearing and its shell being fired in ShowTarget.
    /// </summary>
    public float LoadTime = 0.5f;

    private float m_cannonIdleTime;

    /// <summary>
    /// Impact points for the frame-by-frame volley; UpdateTargets appends and ThrowBullet reads
    /// them by m_currentBulletIndex.
    /// </summary>
    private readonly List<Vector3> m_targets = new List<Vector3>();

    private CircularShot.AnimationState m_animationState;

    private BossGenericMonoBehavior m_bossMonoBehavior;

    /// <summary>
    /// Index of the next shell in the frame-by-frame volley, compared against TotalBulletCount.
    /// </summary>
    private int m_currentBulletIndex;

    /// <summary>
    /// One-based row that UpdateTargets is placing targets on.
    /// </summary>
    private int m_currentLine;

    /// <summary>
    /// One-based row ThrowBullet is firing; each row change reverses m_rotationSign.
    /// </summary>
    private int m_currentShootLine;

    /// <summary>
    /// Makes ShootAt start the cannon-move loop sound only on the first shell of a volley;
    /// ShowTargetsAndShoot sets it back.
    /// </summary>
    private bool m_firstShot = true;

    private bool m_initialized;

    /// <summary>
    /// Either 1 or -1 once BulletLoading has run; sets the direction the turret sweeps and targets
    /// advance.
    /// </summary>
    private int m_rotationSign;

    /// <summary>
    /// Ground position captured when ShootTarget is set; all angles and distances are measured
    /// toward it.
    /// </summary>
    private Vector3 m_shootTarget;

    /// <summary>
    /// Seconds per bullet, AngleBetweenBullet / RotationSpeed: 10 / 300 is about 0.033 s.
    /// </summary>
    private float m_timeBetweenBullet;

    private float m_timeSinceLastBullet;

    private float m_timeSinceLastTarget;

    private Unit m_unit;

    private Unit m_unitTarget;

    /// <summary>
    /// False while AnimationRotate runs, so TurretToTarget, called every frame, starts that
    /// coroutine only once per volley.
    /// </summary>
    private bool tempCanDoAgain = true;

    /// <summary>
    /// Rest local position of WeaponCannon02; ShootAt snaps back to it before each recoil, so the
    /// upgrade coroutines refresh it after moving the part.
    /// </summary>
    private Vector3 m_initialPositionWeapon02;

    /// <summary>
    /// Muzzle transform shells start from; Initialize sets the basic one and the upgrade coroutines
    /// set the upgrade one.
    /// </summary>
    private Transform m_cannonHole;

    public override string Name
    {
        get
        {
            return "Boss_initiale_1";
        }
    }

    /// <summary>
    /// Shells in one frame-by-frame volley: LinesCount 3 and BulletCount 8 give 24; LinesCount 0
    /// gives 8.
    /// </summary>
    private int TotalBulletCount
    {
        get
        {
            return (this.LinesCount <= 0) ? this.BulletCount : (this.LinesCount * this.BulletCount);
        }
    }

    /// <summary>
    /// Arms a new volley. Reading value.Position means a null unit throws here; the interval,
    /// bullet index and target list are reset so the previous volley leaves nothing behind.
    /// </summary>
    public override Unit ShootTarget
    {
        set
        {
            this.m_unitTarget = value;
            this.m_shootTarget = value.Position;
            this.m_animationState = CircularShot.AnimationState.TurretToTarget;
            this.m_timeBetweenBullet = this.AngleBetweenBullet / this.RotationSpeed;
            this.m_currentBulletIndex = 0;
            this.m_targets.Clear();
        }
    }

    /// <summary>
    /// Must be called before UpdateInternal, which otherwise logs an error and reports the volley
    /// as finished. WeaponCannon02 must be assigned, since its local position is read here.
    /// </summary>
    public override void Initialize(Unit unit, BossGenericMonoBehavior bossMonoBehavior)
    {
        this.m_cannonHole = this.CannonHoleBasic;
        this.m_unit = unit;
        this.m_bossMonoBehavior = bossMonoBehavior;
        this.InitCannonRotation();
        this.m_initialPositionWeapon02 = this.WeaponCannon02.transform.localPosition;
        this.m_initialized = true;
    }

    public override void PlayUpgradeSound()
    {
        AudioController.Play("Fol_Boss_Gen_Transformation_Cannon");
    }

    /// <summary>
    /// Slides WeaponCannon02 out to local x 6.3, waits 0.25 s, then moves WeaponCannon03 to local z
    /// 0. Only after both tweens have had their time is the new WeaponCannon02 rest position
    /// recorded, so later recoils return to the extended spot.
    /// </summary>
    public override IEnumerator UpgradeCannon(bool isInGame)
    {
        if (!isInGame)
        {
            AudioController.Play("Gui_Boss_Menu_Upgrade_Cannon_OUT");
        }

        const float scaleTime = 0.15f;
        this.m_cannonHole = this.CannonHoleUpgrade;
        TweenPosition.Begin(this.WeaponCannon02.gameObject, scaleTime, new Vector3(6.3f, this.WeaponCannon02.localPosition.y, this.WeaponCannon02.localPosition.z));

        yield return new WaitForSeconds(scaleTime + 0.1f);
        TweenPosition.Begin(this.WeaponCannon03.gameObject, scaleTime, new Vector3(this.WeaponCannon03.localPosition.x, this.WeaponCannon03.localPosition.y, 0));
        yield return new WaitForSeconds(scaleTime);

        this.m_initialPositionWeapon02 = this.WeaponCannon02.transform.localPosition;
    }

    /// <summary>
    /// Plays the retract sound, pulls WeaponCannon03 back to local z -0.4, then WeaponCannon02 to
    /// local x 2.2, and records that as the new rest position.
    /// </summary>
    public override IEnumerator UpgradeCannonReversed()
    {
        AudioController.Play("Gui_Boss_Menu_Upgrade_Cannon_IN");

        const float scaleTime = 0.15f;
        this.m_cannonHole = this.CannonHoleUpgrade;
        TweenPosition.Begin(this.WeaponCannon03.gameObject, scaleTime, new Vector3(this.WeaponCannon03.localPosition.x, this.WeaponCannon03.localPosition.y, -0.4f));

        yield return new WaitForSeconds(scaleTime + 0.1f);
        TweenPosition.Begin(this.WeaponCannon02.gameObject, scaleTime, new Vector3(2.2f, this.WeaponCannon02.localPosition.y, this.WeaponCannon02.localPosition.z));
        yield return new WaitForSeconds(scaleTime);

        this.m_initialPositionWeapon02 = this.WeaponCannon02.transform.localPosition;
    }

    private void InitCannonRotation()
    {
    }

    public override void UpdateIdle()
    {
    }

    private void UpdateCannonIdleState()
    {
    }

    /// <summary>
    /// Returns true once the state reaches None, meaning the volley is done; any other state
    /// returns false so the caller keeps calling each frame.
    /// </summary>
    public override bool UpdateInternal()
    {
        if (!this.m_initialized)
        {
            UnityEngine.Logger.LogError("CircularShot not initialized");

            return true;
        }

        if (this.m_animationState == CircularShot.AnimationState.TurretToTarget)
        {
            this.TurretToTarget();
        }
        else if (this.m_animationState == CircularShot.AnimationState.BulletLoading)
        {
            this.BulletLoading();
        }
        else if (this.m_animationState == CircularShot.AnimationState.Shooting)
        {
            this.UpdateShooting();
        }

        return this.m_animationState == CircularShot.AnimationState.None;
    }

    /// <summary>
    /// Runs every frame in the TurretToTarget state but returns early while a rotation coroutine is
    /// active. If the target is within 0.1 units of the unit on the ground plane it returns without
    /// starting anything, so the state stays TurretToTarget.
    /// </summary>
    private void TurretToTarget()
    {
        if (!this.tempCanDoAgain)
        {
            return;
        }

        Debug.DrawLine(this.m_unit.Position, this.m_shootTarget, Color.red, 3f);
        var distance = this.m_shootTarget - this.m_unit.Position;
        distance.y = 0f;
        float magnitude = distance.magnitude;

        if (magnitude < 0.1f)
        {
            return;
        }

        // Ground-plane heading to the target in degrees; a target straight along +x gives 0.
        var num = Mathf.Atan2(-distance.z, distance.x) * Mathf.Rad2Deg;

        // Upgrade B and C turn the body to heading minus 90 plus the offset; other types add 180
        // plus the offset and subtract the yaw of the body's parent, so the angle becomes local.
        if (this.CannonType == BossMonoBehavior.BossPartCannonType.UpgradeB || this.CannonType == BossMonoBehavior.BossPartCannonType.UpgradeC)
        {
            num += -90 + this.RotationOffsetAngle;
        }
        else
        {
            num += 180 + this.RotationOffsetAngle;
            num -= this.m_bossMonoBehavior.Body.transform.parent.rotation.eulerAngles.y;
        }

        this.WeaponCannon.localRotation = Quaternion.identity;

        base.StartCoroutine(this.AnimationRotate(num, magnitude, this.m_shootTarget));
    }

    /// <summary>
    /// Squashes the body to 95% of its scale over 0.015 s, then tweens it to Vector3.one over
    /// another 0.015 s, so the body ends at unit scale whatever it started at.
    /// </summary>
    private IEnumerator MakeRecoil()
    {
        var v = this.m_shootTarget - this.m_unit.Position;
        v.y = 0;
        v = v.normalized;

        const float factor = 0.015f;

        var scale = Vector3.one;
        TweenScale.Begin(this.m_bossMonoBehavior.Body.gameObject, factor, this.m_bossMonoBehavior.Body.transform.localScale * 0.95f);
        yield return new WaitForSeconds(factor);
        TweenScale.Begin(this.m_bossMonoBehavior.Body.gameObject, factor, scale);
        yield return new WaitForSeconds(factor);
    }

    /// <summary>
    /// Turns the body over 0.4 s and attaches a spinning TankLoad to WeaponCannon02, offset 3 units
    /// along its local x. The 0.41 s wait lets the turn finish before targets are computed from the
    /// new pose. After every shell has fired and another 0.5 s has passed, it re-enables
    /// TurretToTarget and sets the state to None, which ends the volley.
    /// </summary>
    private IEnumerator AnimationRotate(float angle, float distance, Vector3 target)
    {
        AudioController.Play("Fol_Boss_Gen_Body_Turn_Stop");
        AudioController.Stop("Fol_Boss_Gen_Body_Turn");

        this.tempCanDoAgain = false;

        TweenRotation.Begin(this.m_bossMonoBehavior.Body.gameObject, 0.4f, Quaternion.Euler(0f, angle, 0f));
        GameObject tankload = GameObjectExtension.Instantiate("TankLoad", this.WeaponCannon02.position, Quaternion.Euler(0f, 90f, 0f));
        tankload.name = "TankLoad";
        tankload.transform.localScale *= this.TankLoadScale;

        if (this.CannonType == BossMonoBehavior.BossPartCannonType.Basic)
        {
            tankload.transform.localScale *= 1.5f;
        }

        tankload.transform.parent = this.WeaponCannon02;
        tankload.transform.localPosition += new Vector3(3f, 0, 0);
        tankload.AddComponent<TankLoadRotation>();

        yield return new WaitForSeconds(0.41f);
        List<Vector3> targets = this.GetTargets();
        yield return this.StartCoroutine(this.ShowTargetsAndShoot(targets));
        yield return new WaitForSeconds(0.5f);

        this.tempCanDoAgain = true;
        this.m_animationState = CircularShot.AnimationState.None;
    }

    /// <summary>
    /// Starts one ShowTarget per point, 0.05 s apart, so shells land in a staggered sweep; each
    /// ShowTarget runs on its own and fires LoadTime after it starts.
    /// </summary>
    private IEnumerator ShowTargetsAndShoot(List<Vector3> targets)
    {
        for (int i = 0; i < targets.Count; i++)
        {
            this.StartCoroutine(this.ShowTarget(targets[i]));
            yield return new WaitForSeconds(0.05f);
        }

        // Waits LoadTime so every shell has fired, then resets so the next volley's first ShootAt
        // starts the move loop again.
        yield return new WaitForSeconds(this.LoadTime);
        this.m_firstShot = true;
        AudioController.Stop("Fol_Boss_Gen_Cannon_Move_Lp");
    }

    /// <summary>
    /// Spreads BulletCount points on a circle around the unit whose radius is the distance to the
    /// target. The start offset num3 is minus half the fan: 8 bullets at 10 degrees start at -40
    /// degrees, giving -40, -30 up to +30 around the target direction. Adding 90 degrees to the
    /// heading makes (sin, 0, cos) point back along the target direction. Cannon types with no case
    /// here return an empty list.
    /// </summary>
    private List<Vector3> GetTargets()
    {
        Vector3 distance = this.m_shootTarget - this.m_unit.Position;
        distance.y = 0f;
        float num = Mathf.Atan2(-distance.z, distance.x) + 1.57079637f;
        var distanceNormalized = distance.magnitude;
        var list = new List<Vector3>(this.BulletCount);
        float num3 = -((this.BulletCount * this.AngleBetweenBullet) * Mathf.Deg2Rad) / 2f;

        switch (this.CannonType)
        {
            case BossMonoBehavior.BossPartCannonType.Basic:
                for (int k = 0; k < this.BulletCount; k++)
                {
                    float num4 = num + num3 + (k * this.AngleBetweenBullet * Mathf.Deg2Rad);
                    Vector3 item = this.m_unit.Position + (new Vector3(Mathf.Sin(num4), 0f, Mathf.Cos(num4)) * distanceNormalized);
                    list.Add(item);
                }
                break;
            case BossMonoBehavior.BossPartCannonType.UpgradeA:
                for (int l = 0; l < this.LinesCount; l++)
                {
                    for (int m = 0; m < this.BulletCount; m++)
                    {
                        float num5 = num + num3 + (m * this.AngleBetweenBullet * Mathf.Deg2Rad);
                        Vector3 item = this.m_unit.Position + (new Vector3(Mathf.Sin(num5), 0f, Mathf.Cos(num5)) * distanceNormalized);
                        // Shifts each row along the target direction by 10 * (l - 1): rows 0, 1
                        // and 2 sit at -10, 0 and +10 units.
                        item += (10f * (l - 1)) * distance.normalized;
                        list.Add(item);
                    }
                }
                break;
            case BossMonoBehavior.BossPartCannonType.UpgradeB:
                float num6 = 0f;
                for (int n = 0; n < this.BulletCount; n++)
                {
                    float num7 = num + num3 + (n * this.AngleBetweenBullet * Mathf.Deg2Rad);
                    Vector3 vector7 = this.m_unit.Position + (new Vector3(Mathf.Sin(num7), 0f, Mathf.Cos(num7)) * distanceNormalized);
                    // Offset grows by SpiralDistance per point: with 2 it is 0, 2, 4 and so on,
                    // pushed away from the unit unless OutwardsSpiral, which pulls toward it.
                    vector7 += (vector7 - this.m_unit.Position).normalized * ((!this.OutwardsSpiral ? 1 : -1) * num6);
                    num6 += this.SpiralDistance;
                    list.Add(vector7);
                }
                break;
            case BossMonoBehavior.BossPartCannonType.UpgradeC:
                // Offsets start at SpiralDistance * BulletCount and shrink by SpiralDistance each
                // point: 2 and 8 give 16, 14, down to 2.
                float num8 = this.SpiralDistance * this.BulletCount;
                for (int num9 = 0; num9 < this.BulletCount; num9++)
                {
                    float num10 = num + num3 + (num9 * this.AngleBetweenBullet * Mathf.Deg2Rad);
                    Vector3 vector8 = this.m_unit.Position + (new Vector3(Mathf.Sin(num10), 0f, Mathf.Cos(num10)) * distanceNormalized);
                    vector8 += (vector8 - this.m_unit.Position).normalized * num8;
                    num8 -= this.SpiralDistance;
                    list.Add(vector8);
                }
                break;
        }

        return list;
    }

    /// <summary>
    /// Places a marker just above the ground whose lifetime is the sum of its first and third
    /// animation clips, then after LoadTime fires the shell with recoil and, 0.35 s later, plays
    /// the marker's Disappear animation.
    /// </summary>
    private IEnumerator ShowTarget(Vector3 target)
    {
        GameObject go = GameObjectExtension.Instantiate("TargetBossLightCannon", target + new Vector3(0f, 0.1f, 0f), Quaternion.identity);
        go.AddComponent<DestroyDelay>();
        SpriteAnimable component = go.GetComponentInChildren<SpriteAnimable>();
        go.GetComponent<DestroyDelay>().TimeToLive_s = component.Animations[0].AnimDuration + component.Animations[2].AnimDuration;
        component.DefaultAnimation = "TankShoot";
        component.enabled = true;

        go.transform.localScale = new Vector3(this.TargetScale, this.TargetScale, this.TargetScale);

        yield return new WaitForSeconds(this.LoadTime);

        AudioController.Play("Fight_Boss_Gen_Cannon_Shoot");
        this.StartCoroutine(this.MakeRecoil());
        this.StartCoroutine(this.ShootAt(target));
        yield return new WaitForSeconds(0.35f);

        go.GetComponentInChildren<SpriteAnimable>().PlayAnimation("Disappear");
    }

    /// <summary>
    /// Aims and fires one shell at a precomputed point, measuring direction from the muzzle on the
    /// ground plane. Upgrade B and C turn the whole body in 0.1 s; other types turn WeaponCannon
    /// about its local z, correcting for body yaw.
    /// </summary>
    private IEnumerator ShootAt(Vector3 target)
    {
        Vector3 distance = target - this.m_cannonHole.position;
        distance.y = 0f;
        float num = Mathf.Atan2(-distance.z, distance.x) * Mathf.Rad2Deg;

        if (this.m_firstShot)
        {
            AudioController.Play("Fol_Boss_Gen_Cannon_Move_Lp");
        }
        this.m_firstShot = false;

        if (this.CannonType == BossMonoBehavior.BossPartCannonType.UpgradeB || this.CannonType == BossMonoBehavior.BossPartCannonType.UpgradeC)
        {
            num += this.RotationOffsetAngle;
            TweenRotation.Begin(this.m_bossMonoBehavior.Body.gameObject, 0.1f, Quaternion.Euler(0, num, 0));
        }
        else
        {
            num -= this.m_bossMonoBehavior.Body.transform.rotation.eulerAngles.y;
            num += 180 + this.RotationOffsetAngle;
            TweenRotation.Begin(this.WeaponCannon.gameObject, 0.1f, Quaternion.Euler(0, 0, num));
        }
        // Snapping to the rest position first keeps overlapping shots from pushing the barrel
        // further back; it then recoils 2 units along local x and returns after 0.051 s.
        this.WeaponCannon02.localPosition = this.m_initialPositionWeapon02;
        TweenPosition.Begin(this.WeaponCannon02.gameObject, 0.05f, this.WeaponCannon02.transform.localPosition + Vector3.right * 2);
        Vector3 vector2 = distance;
        float distanceMagnitude = distance.magnitude;
        vector2.Normalize();
        Vector3 startPosition = this.m_cannonHole.position;
        // The Bezier path leaves the muzzle toward an anchor 5 units ahead and 2 up, and drops
        // onto the target from an anchor 1 unit short and 8 up.
        var shellPathInfos = new Shell.ShellPathInfos
        {
            PositionStart = this.m_cannonHole.position,
            AnchorStart = this.m_cannonHole.position + (vector2 * 5f) + new Vector3(0f, 2f, 0f),
            PositionEnd = target,
            AnchorEnd = target - vector2 + new Vector3(0f, 8f, 0f)
        };
        GameObject go = PoolManager.Spawn(Resources.Load("Soldiers/Shell1") as GameObject);
        go.transform.position = startPosition;
        go.SetActive(true);
        go.name = "TankBullet" + this.m_currentBulletIndex;
        go.GetComponentInChildren<Renderer>().enabled = true;
        go.GetComponent<Shell>().Target = target;
        go.GetComponent<Shell>().Damage = this.ShootDamage;
        go.GetComponent<Shell>().AreaDamage = this.ShootAreaDamage;
        go.GetComponent<Shell>().PathInfos = shellPathInfos;
        go.GetComponent<Shell>().LifeTime = distanceMagnitude / this.BulletSpeedMax;
        go.GetComponent<Shell>().DamagingAreaRadius = this.DamageRadius;
        go.GetComponent<Shell>().Initialize();
        go.transform.localScale = new Vector3(this.BulletScale, this.BulletScale, this.BulletScale);

        // Shells inherit the squad's macro tile index when the squad has one.
        if (this.m_unit.Squad.MacroItemInformations != null)
        {
            MacroItemInformation macroItemInformation = go.GetOrAddComponent<MacroItemInformation>();
            macroItemInformation.MacroTileIndex = this.m_unit.Squad.MacroItemInformations.MacroTileIndex;
        }

        yield return new WaitForSeconds(0.051f);
        TweenPosition.Begin(this.WeaponCannon02.gameObject, 0.04f, this.m_initialPositionWeapon02);
    }

    /// <summary>
    /// Prepares the frame-by-frame volley and moves the state to Shooting; it returns without
    /// changing state while the target is within 0.1 units.
    /// </summary>
    private void BulletLoading()
    {
        Vector3 distance = this.m_shootTarget - this.m_unit.Position;
        distance.y = 0f;
        float magnitude = distance.magnitude;

        if (magnitude < 0.1f)
        {
            return;
        }
        AudioController.Stop("Fol_Veh_TankGen_Turret_Lp");
        AudioController.Play("Fol_Veh_TankGen_Turret_Stop");
        AudioController.Play("Fight_Veh_Tank03_Shoot");

        Vector3 targetDistance = this.m_unitTarget.Position - this.m_unit.Position;
        Vector3 shootTargetDistance = this.m_shootTarget - this.m_unit.Position;
        // Sign of the cross product of the shoot point and the live target offsets, negated. Shoot
        // point along +x and target along +z give 1, so the sign is -1. A zero result, when the
        // two line up, falls back to 1.
        this.m_rotationSign = Math.Sign(shootTargetDistance.x * targetDistance.z - shootTargetDistance.z * targetDistance.x) * -1;
        this.m_rotationSign = ((this.m_rotationSign != 0) ? this.m_rotationSign : 1);
        // UpdateShooting holds fire until this animation is no longer on the unit.
        this.m_unit.Animations.Add(new TankPrepareShootAnimation());
        this.m_animationState = CircularShot.AnimationState.Shooting;
        Vector3 vector4 = this.m_shootTarget - this.m_cannonHole.position;
        vector4.y = 0f;
        float targetDistanceMagnitude = vector4.magnitude;
        vector4.Normalize();
        GameObject gameObject = GameObjectExtension.Instantiate("TankLoad", this.m_cannonHole.position, Quaternion.Euler(30f, 45f, 0f));
        gameObject.transform.localScale *= this.TankLoadScale;
        gameObject.transform.parent = this.m_cannonHole;

        var pathInfos = new Shell.ShellPathInfos
        {
            PositionStart = this.m_cannonHole.transform.position,
            AnchorStart = this.m_cannonHole.transform.position + (vector4 * 5f) + new Vector3(0f, 2f, 0f),
            PositionEnd = this.m_shootTarget,
            AnchorEnd = this.m_shootTarget - vector4 + new Vector3(0f, 8f, 0f)
        };

        // Marks the arc at t = i / distance for each whole i below the distance: 5.5 units gives i
        // from 1 to 5, t from about 0.18 to 0.91.
        float num = targetDistanceMagnitude;
        for (int i = 1; i < num; i++)
        {
            Vector3 position = VectorLine.GetBezierPoint3D(ref pathInfos.PositionStart, ref pathInfos.AnchorStart, ref pathInfos.PositionEnd, ref pathInfos.AnchorEnd, i / num);
            GameObjectExtension.Instantiate("Feedbacks/ShootLine", position, Quaternion.identity);
        }

        // Ground shadow markers step from the unit along the muzzle direction, one per whole unit
        // of distance, with y forced to 0.
        num = magnitude;
        for (int j = 1; j < num; j++)
        {
            Vector3 v = this.m_unit.Position + (vector4 * j);
            GameObjectExtension.Instantiate("Feedbacks/ShadowLine", new Vector3(v.x, 0, v.z), Quaternion.identity);
        }

        // Seeding both timers with one full interval makes the first target and first shell appear
        // on the first Shooting frame.
        this.m_timeSinceLastTarget = this.m_timeBetweenBullet;
        this.m_timeSinceLastBullet = this.m_timeBetweenBullet;
        this.m_currentBulletIndex = 0;
        this.m_currentLine = 1;
        this.m_currentShootLine = 1;
    }

    /// <summary>
    /// Targets are added every frame, even while the prepare animation plays, so m_targets gets
    /// ahead of the bullets that consume it.
    /// </summary>
    private void UpdateShooting()
    {
        this.UpdateTargets();

        if (this.m_unit.GetAnimation<TankPrepareShootAnimation>() == null)
        {
            this.UpdateTurnTurret();
            this.ThrowBullet();
        }
    }

    /// <summary>
    /// Needs m_targets to hold an entry at m_currentBulletIndex. Subtracting the interval instead
    /// of zeroing keeps the cadence even, though at most one shell leaves per frame.
    /// </summary>
    private void ThrowBullet()
    {
        this.m_timeSinceLastBullet += Time.deltaTime;

        if (this.m_timeSinceLastBullet < this.m_timeBetweenBullet || this.m_currentBulletIndex >= this.TotalBulletCount)
        {
            return;
        }

        this.m_timeSinceLastBullet -= this.m_timeBetweenBullet;
        Vector3 vector = this.m_targets[this.m_currentBulletIndex];
        Vector3 distance = vector - this.m_cannonHole.position;
        distance.y = 0f;
        float distanceMagnitude = distance.magnitude;
        distance.Normalize();
        Vector3 startPosition = this.m_cannonHole.position;
        var pathInfos = new Shell.ShellPathInfos
        {
            PositionStart = this.m_cannonHole.position,
            AnchorStart = this.m_cannonHole.position + (distance * 5f) + new Vector3(0f, 2f, 0f),
            PositionEnd = vector,
            AnchorEnd = vector - distance + new Vector3(0f, 8f, 0f)
        };

        GameObject go = (GameObject)PoolManager.Spawn(Resources.Load("Soldiers/Shell1") as GameObject);
        go.transform.position = startPosition;
        go.SetActive(true);
        go.name = "TankBullet" + this.m_currentBulletIndex;
        go.GetComponentInChildren<Renderer>().enabled = true;
        go.GetComponent<Shell>().Target = vector;
        go.GetComponent<Shell>().Damage = this.ShootDamage;
        go.GetComponent<Shell>().AreaDamage = this.ShootAreaDamage;
        go.GetComponent<Shell>().PathInfos = pathInfos;
        go.GetComponent<Shell>().LifeTime = distanceMagnitude / this.BulletSpeedMax;
        go.GetComponent<Shell>().DamagingAreaRadius = this.DamageRadius;
        go.GetComponent<Shell>().Initialize();
        go.transform.localScale = new Vector3(this.BulletScale, this.BulletScale, this.BulletScale);

        if (this.m_unit.Squad.MacroItemInformations != null)
        {
            MacroItemInformation macroItemInformation = go.GetOrAddComponent<MacroItemInformation>();
            macroItemInformation.MacroTileIndex = this.m_unit.Squad.MacroItemInformations.MacroTileIndex;
        }

        this.m_unit.ShootTimer = this.ShootRate;
        this.m_currentBulletIndex++;

        // With BulletCount 8, the 8th shell makes 8 / 8 = 1 > 0, so row 2 begins and the sweep
        // reverses; the 16th makes 2 > 1 for row 3.
        if (this.LinesCount > 0 && this.m_currentBulletIndex / this.BulletCount > this.m_currentShootLine - 1)
        {
            this.m_currentShootLine++;
            this.m_rotationSign = -this.m_rotationSign;
        }

        // After the last shell the unit's target is cleared and the state set to None, which makes
        // UpdateInternal report completion.
        if (this.m_currentBulletIndex >= this.TotalBulletCount)
        {
            this.m_unit.Target = null;
            this.m_animationState = CircularShot.AnimationState.None;
            this.InitCannonRotation();
        }
    }

    /// <summary>
    /// Turn per frame is RotationSpeed times frame time: 300 at 60 fps is 5 degrees. With a
    /// positive SpiralDistance the body yaw turns in the direction of m_rotationSign; otherwise
    /// UpdateCannonTurn gets the angle.
    /// </summary>
    private void UpdateTurnTurret()
    {
        float rotateSpeed = Time.deltaTime * this.RotationSpeed;

        if (this.SpiralDistance > 0f)
        {
            Vector3 rot = this.m_bossMonoBehavior.Body.transform.localRotation.eulerAngles;
            this.m_bossMonoBehavior.Body.transform.localRotation = Quaternion.Euler(rot.x, rot.y + (rotateSpeed * this.m_rotationSign), rot.z);
        }
        else
        {
            this.UpdateCannonTurn(rotateSpeed);
        }
    }

    private void UpdateCannonTurn(float angle)
    {
    }

    /// <summary>
    /// Adds at most one target per interval and stops at TotalBulletCount, spawning a TargetTank
    /// marker for each.
    /// </summary>
    private void UpdateTargets()
    {
        this.m_timeSinceLastTarget += Time.deltaTime;

        if (!(this.m_timeSinceLastTarget >= this.m_timeBetweenBullet) || this.m_targets.Count >= this.TotalBulletCount)
        {
            return;
        }

        this.m_timeSinceLastTarget -= this.m_timeBetweenBullet;
        Vector3 item = Vector3.zero;

        if (this.LinesCount == 0)
        {
            // In a single row the first target is the shoot point, moved outward by SpiralDistance
            // * BulletCount when OutwardsSpiral, so the inward steps end near the shoot point.
            // Each later target rotates the previous offset about the unit by AngleBetweenBullet
            // in the sweep direction.
            if (this.m_targets.Count == 0)
            {
                item = this.m_shootTarget + (!this.OutwardsSpiral ? Vector3.zero : ((this.m_shootTarget - this.m_unit.Position).normalized * this.SpiralDistance * this.BulletCount));
            }
            else
            {
                item = (Quaternion.Euler(new Vector3(0f, this.AngleBetweenBullet * this.m_rotationSign, 0f)) * (this.m_targets[this.m_targets.Count - 1] - this.m_unit.Position)) + this.m_unit.Position;
            }
        }
        else
        {
            // Rows fan symmetrically: for BulletCount 8 and 10 degrees the angle is (index % 8 -
            // 4) * 10, from -40 to +30, and each row moves 10 units farther along the target
            // direction than the last.
            item = (Quaternion.Euler(new Vector3(0f, (((this.m_targets.Count % this.BulletCount) - (this.BulletCount / 2)) * this.AngleBetweenBullet), 0f)) * (this.m_shootTarget - this.m_unit.Position)) + ((10 * (this.m_currentLine - 1)) * (this.m_shootTarget - this.m_unit.Position).normalized) + this.m_unit.Position;
        }

        // Radial step applied to every target; in a single row it adds to the rotated previous
        // one, so distances go d+2, d+4 with a step of 2, or d+14, d+12 from d+16 when
        // OutwardsSpiral.
        item += (item - this.m_unit.Position).normalized * ((!this.OutwardsSpiral ? 1 : -1) * this.SpiralDistance);

        // Checked before the add: the 8th target (count 7) gives 8 / 8 = 1 > 0, so the 9th goes on
        // row 2.
        if (this.LinesCount > 0 && (this.m_targets.Count + 1) / this.BulletCount > this.m_currentLine - 1)
        {
            this.m_currentLine++;
        }

        GameObject target = GameObjectExtension.Instantiate("TargetTank", item + new Vector3(0f, 0.1f, 0f), Quaternion.identity);
        target.AddComponent<DestroyDelay>();
        target.GetComponent<DestroyDelay>().TimeToLive_s = target.GetComponentInChildren<SpriteAnimable>().Animations[0].AnimDuration + target.GetComponentInChildren<SpriteAnimable>().Animations[2].AnimDuration;
        target.GetComponentInChildren<SpriteAnimable>().DefaultAnimation = "TankShoot";
        target.GetComponentInChildren<SpriteAnimable>().enabled = true;

        target.transform.localScale = new Vector3(this.TargetScale, this.TargetScale, this.TargetScale);

        this.m_targets.Add(item);
    }

    /// <summary>
    /// Volley phases, driven by UpdateInternal; None marks a finished volley.
    /// </summary>
    public enum AnimationState
    {
        None,

        TurretToTarget,

        BulletLoading,

        Shooting
    }
}
