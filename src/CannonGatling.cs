/*
 * Drives a boss gatling cannon through a small per-frame state machine: UpdateInternal runs
 * aiming, then shooting, and reports completion once the state reaches None. Setting ShootTarget
 * stores a ground position and restarts aiming; UpdateAiming computes a body yaw and launches
 * AnimationRotateAndLoad, which turns the body, spins up the barrels and then calls StartShooting.
 * StartShooting creates muzzle sprites and ThrowBullet, which picks a firing pattern from
 * CannonType; each pattern runs ShootAction coroutines that place explosions along lines and hit
 * nearby units. ShootEnd stops the loops, settles the barrels, removes the muzzles and sets None.
 * Initialize must be called before any update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CannonGatling : BossCannonMonoBehavior
{
    [Header("Common")]
    public Transform CannonHoleLeft;
    public Transform CannonHoleCenter;
    public Transform CannonHoleRight;

    public Transform CannonBlockLeft;
    public Transform CannonBlockRight;

    public Transform CannonLeft;
    public Transform CannonCenter;
    public Transform CannonRight;

    public float BulletScale = 1;
    public float DistanceBetweenSources = 4;
    public float DistanceBetweenShots = 2;

    [Header("Specific")]
    public float UpgradeCMaxDistanceFactor = 1.5f;

    /// <summary>
    /// Delay between consecutive shots of one line; with ShootCount 30 a line takes 30 * 0.05 = 1.5
    /// s, which also sets the recoil length.
    /// </summary>
    public float ShootCooldwon = 0.05f;

    public float RotationSpeed = 5f;

    public int ShootCount = 30;

    /// <summary>
    /// Number of parallel lines in the base pattern and number of alternating sweeps in UpgradeC.
    /// </summary>
    public int SourcesCount = 2;

    public float LoadDuration = 0.75f;

    /// <summary>
    /// True while AnimationRotateAndLoad runs, so UpdateAiming does not start a second copy of that
    /// coroutine on later frames.
    /// </summary>
    private bool _animLoad = false;
    private Vector3 _targetDirecton = Vector3.zero;

    /// <summary>
    /// Barrel spin in degrees per second during the Shooting state, accumulated into m_cannonRotX.
    /// </summary>
    private float CannonRotationSpeed = 720f;

    private AnimationState m_animationState = AnimationState.Aiming;

    private BossGenericMonoBehavior m_bossMonoBehavior;

    private bool m_initialized = false;

    private Vector3 m_muzzleDirection;

    private Shell.ShellPathInfos m_shellPathInfos;

    private Vector3 m_shootTarget;

    private float m_cannonRotX;
    
    /// <summary>
    /// Null whenever no muzzle is shown; StartShooting creates them only if null and DeleteMuzzle
    /// removes them and resets them to null.
    /// </summary>
    private Sprite m_spriteMuzzleLeft = null;
    private Sprite m_spriteMuzzleCenter = null;
    private Sprite m_spriteMuzzleRight = null;

    private Unit m_unit;

    /// <summary>
    /// Copies the unit's position at assignment, so later movement of that unit does not change the
    /// aim; value must not be null.
    /// </summary>
    public override Unit ShootTarget
    {
        set
        {
            m_shootTarget = value.Position;
            m_animationState = AnimationState.Aiming;
        }
    }

    public override string Name { get { return "Boss_initiale_3"; } }

    public override void UpdateIdle()
    {
       

    }

    /// <summary>
    /// Until this runs, UpdateInternal logs an error and returns true instead of animating.
    /// </summary>
    public override void Initialize(Unit unit, BossGenericMonoBehavior bossMonoBehavior)
    {
        m_unit = unit;
        m_bossMonoBehavior = bossMonoBehavior;
        m_initialized = true;
    }

    public override void PlayUpgradeSound()
    {
        AudioController.Play("Fol_Boss_Gen_Transformation_Gateling");
    }

    /// <summary>
    /// The side blocks slide to local y 0 together; the extra 0.1 s wait lets them finish before
    /// the center cannon slides out to x 4.3, about 0.4 s in total.
    /// </summary>
    public override IEnumerator UpgradeCannon(bool isInGame)
    {
        float duration = 0.15f;
        
        if (!isInGame)
            AudioController.Play("Gui_Boss_Menu_Upgrade_Gateling_OUT");

        TweenPosition.Begin(CannonBlockLeft.gameObject, duration, new Vector3(CannonBlockLeft.localPosition.x, 0, CannonBlockLeft.localPosition.z));
        TweenPosition.Begin(CannonBlockRight.gameObject, duration, new Vector3(CannonBlockRight.localPosition.x, 0, CannonBlockRight.localPosition.z));

        yield return new WaitForSeconds(duration + 0.1f);

        TweenPosition.Begin(CannonCenter.gameObject, duration, new Vector3(4.3f, CannonCenter.localPosition.y, CannonCenter.localPosition.z)); 
        yield return new WaitForSeconds(duration);

    }

    /// <summary>
    /// Runs the upgrade backwards: the center cannon returns to x -2 first, then the blocks go back
    /// to y 1.85 and -1.85.
    /// </summary>
    public override IEnumerator UpgradeCannonReversed()
    {
        AudioController.Play("Gui_Boss_Menu_Upgrade_Gateling_IN");

        float duration = 0.15f;

        TweenPosition.Begin(CannonCenter.gameObject, duration, new Vector3(-2, CannonCenter.localPosition.y, CannonCenter.localPosition.z));

        yield return new WaitForSeconds(duration + 0.1f);

        TweenPosition.Begin(CannonBlockLeft.gameObject, duration, new Vector3(CannonBlockLeft.localPosition.x, 1.85f, CannonBlockLeft.localPosition.z));
        TweenPosition.Begin(CannonBlockRight.gameObject, duration, new Vector3(CannonBlockRight.localPosition.x, -1.85f, CannonBlockRight.localPosition.z));

        yield return new WaitForSeconds(duration);
    }
    /// <summary>
    /// Slow-start curve: at half the time only a quarter of the turn is done, the rest comes in the
    /// last half.
    /// </summary>
    private AnimationCurve GetCannonRotationStartEaseCurve()
    {
        AnimationCurve curve = new AnimationCurve();
        curve.AddKey(0, 0);
        curve.AddKey(0.25f, 0.15f);
        curve.AddKey(0.5f, 0.25f);
        curve.AddKey(0.75f, 0.5f);
        curve.AddKey(1, 1);
        return curve;
    }

    /// <summary>
    /// Reaches 1 at 0.3, drops back to 0.5 at 0.65 and returns to 1, giving a bounce as the barrels
    /// settle.
    /// </summary>
    private AnimationCurve GetCannonRotationEndEaseCurve()
    {
        AnimationCurve curve = new AnimationCurve();
        curve.AddKey(0, 0);
        curve.AddKey(0.3f, 1);
        curve.AddKey(0.65f, 0.5f);
        curve.AddKey(1, 1);
        return curve;
    }

    /// <summary>
    /// The body tween (0.4 s) and the one-second barrel spin run together. The state is switched to
    /// Shooting before the 0.2 s pause, so UpdateShooting already spins the barrels during it and
    /// UpdateAiming is no longer called.
    /// </summary>
    private IEnumerator AnimationRotateAndLoad(float angle)
    {
        _animLoad = true;
        var bodyAngle = m_bossMonoBehavior.Body.transform.rotation.eulerAngles;
        TweenRotation.Begin(m_bossMonoBehavior.Body.gameObject, 0.4f, Quaternion.Euler(bodyAngle.x, angle, bodyAngle.z));

        AudioController.Play("Fol_Boss_Gateling_Rotate_Lp");
        var curve = GetCannonRotationStartEaseCurve();
        // One full extra turn past the current pitch, e.g. 0 becomes 360, scaled by the eased
        // fraction each frame.
        var targetAngle = CannonLeft.localRotation.eulerAngles.x + 360;
        var time = 0f;
        var duration = 1f;
        while (time <= duration)
        {
            var lerpPercent = curve.Evaluate(time / duration);
            CannonLeft.localRotation = Quaternion.Euler(targetAngle * lerpPercent, 0, 0);
            CannonRight.localRotation = Quaternion.Euler(targetAngle * lerpPercent, 0, 0);
            CannonCenter.localRotation = Quaternion.Euler(targetAngle * lerpPercent, 0, 0);
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        AudioController.Play("Fol_Boss_Gen_Body_Turn_Stop");
        AudioController.Stop("Fol_Boss_Gen_Body_Turn");
        m_animationState = AnimationState.Shooting;
        _animLoad = false;
        yield return new WaitForSeconds(0.2f);

        StartShooting();
    }

    /// <summary>
    /// Tweens the barrels to 360 over 0.75 s with the bounce curve; the center barrel is left alone
    /// on BaseCannon, matching UpdateShooting, which does not spin it there.
    /// </summary>
    private void EndCannonsRotation()
    {
        TweenRotation anim;

        anim = TweenRotation.Begin(CannonLeft.gameObject, 0.75f, Quaternion.Euler(360, 0, 0));
        anim.animationCurve = GetCannonRotationEndEaseCurve();
        anim = TweenRotation.Begin(CannonRight.gameObject, 0.75f, Quaternion.Euler(360, 0, 0));
        anim.animationCurve = GetCannonRotationEndEaseCurve();

        if (CannonType != BossMonoBehavior.BossPartCannonType.BaseCannon)
        {
            anim = TweenRotation.Begin(CannonCenter.gameObject, 0.75f, Quaternion.Euler(360, 0, 0));
            anim.animationCurve = GetCannonRotationEndEaseCurve();
        }
    }

    /// <summary>
    /// Muzzle flicker runs every frame whatever the state; the return value is true only once the
    /// cycle has finished (state None).
    /// </summary>
    public override bool UpdateInternal()
    {
        
        if (!m_initialized)
        {
            Logger.LogError("Gatling not initialized", LogLevel.ERROR);
            return true;
        }

        UpdateMuzzleFlash();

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

    /// <summary>
    /// Direction is flattened to the ground plane; a target closer than 0.1 leaves the state at
    /// Aiming and the check repeats next frame.
    /// </summary>
    private void UpdateAiming()
    {
        if(_animLoad)
            return;
        _targetDirecton = m_shootTarget - m_unit.Position;
        _targetDirecton.y = 0;


        var d = _targetDirecton.magnitude;

        if (d < .1f)
            return;
        // Example: a target along +x gives atan2(0, 1) = 0, so 180 + offset; one along +z gives
        // -90, so 90 + offset. The parent's yaw is then subtracted to get a body-local angle.
        float angle = (Mathf.Atan2(-_targetDirecton.z, _targetDirecton.x) * Mathf.Rad2Deg) ;
        angle += 180 + RotationOffsetAngle;
        angle -= m_bossMonoBehavior.Body.transform.parent.rotation.eulerAngles.y;

        StartCoroutine(AnimationRotateAndLoad(angle));
    }

    /// <summary>
    /// The center muzzle is skipped on BaseCannon; existing sprites are reused rather than
    /// duplicated.
    /// </summary>
    private void StartShooting()
    {    
        AudioController.Play("Fight_Boss_Gateling_Shoot_Lp");

        _targetDirecton = m_shootTarget - m_unit.Position;
        _targetDirecton.y = 0;
        _targetDirecton.Normalize();

        if (CannonType != BossMonoBehavior.BossPartCannonType.BaseCannon && m_spriteMuzzleCenter == null)
        {
            m_spriteMuzzleCenter = CreateMuzzleFlash(_targetDirecton, CannonHoleCenter);
        }

        if (m_spriteMuzzleLeft == null)
        {
            m_spriteMuzzleLeft = CreateMuzzleFlash(_targetDirecton, CannonHoleLeft);
        }

        if (m_spriteMuzzleRight == null)
        {
            m_spriteMuzzleRight = CreateMuzzleFlash(_targetDirecton, CannonHoleRight);
        }

        this.ThrowBullet();
    }

    /// <summary>
    /// The final position is the hole plus the table offset from AngleToFixDirection; the sprite
    /// starts at 4 x 4 in opaque black, the same look UpdateMuzzleFlash uses on every third frame.
    /// </summary>
    private Sprite CreateMuzzleFlash(Vector3 direction, Transform cannonHole)
    {
        var SHELL_MUZZLE_FRONT_OFFSET = 1f;

        // Atan2(x, z) measures the heading from +z toward +x.
        direction = AngleToFixDirection(Mathf.Atan2(direction.x, direction.z));

        m_muzzleDirection = direction;

        Sprite sprite = SoldiersManager.Instance.SpriteBatchInfos.AddSprite(3.5f, 3.5f, "Machine_Gun_0002", cannonHole.position + Vector3.down * 0.4f + m_muzzleDirection * SHELL_MUZZLE_FRONT_OFFSET);
        sprite.Anchor = Sprite.EnumAnchor.Center;
        sprite.SetPosition(cannonHole.position + m_muzzleDirection * SHELL_MUZZLE_FRONT_OFFSET, true);
        sprite.SetDrawLayerFromPosition(cannonHole.position + m_muzzleDirection * SHELL_MUZZLE_FRONT_OFFSET);
        sprite.hidden = false;
        sprite.SetColor(Color.black);
        sprite.SetSizeXY(4, 4);
        return sprite;
    }

    /// <summary>
    /// Shifts the heading by 45 degrees, wraps values below -PI, then picks one of fixed offsets by
    /// 45-degree sectors. Example: heading PI becomes 3PI/4, which falls between 5PI/8 and 7PI/8
    /// and returns (-0.45, 0, -1.2); heading PI/4 becomes 0 and returns (0.2, 0, 0.35).
    /// </summary>
    private Vector3 AngleToFixDirection(float angle)
    {
        angle -= Mathf.PI / 4;

        if (angle < -Mathf.PI)
            angle += Mathf.PI * 2;

        if (angle >= 0)
        {
            if (angle < Mathf.PI / 8)
            {
                return new Vector3(0.2f, 0f, 0.35f);
            }
            else if (angle < Mathf.PI * 3 / 8)
            {
                return new Vector3(0.2f, 0f, -0.55f);
            }
            else if (angle < Mathf.PI * 5 / 8)
            {
                return new Vector3(0.0f, 0f, -0.95f);
            }
            else if (angle < Mathf.PI * 7 / 8)
            {
                return new Vector3(-0.45f, 0f, -1.2f);
            }
            else
            {
                return new Vector3(-1.2f, 0f, -1.05f);
            }
        }
        else
        {
            if (angle > -Mathf.PI / 8)
            {
                return new Vector3(0.2f, 0f, 0.35f);
            }
            else if (angle > -Mathf.PI * 3 / 8)
            {
                return new Vector3(-0.50f, 0f, 0.20f);
            }
            else if (angle > -Mathf.PI * 5 / 8)
            {
                return new Vector3(-0.85f, 0f, -0.05f);
            }
            else if (angle > -Mathf.PI * 7 / 8)
            {
                return new Vector3(-1.1f, 0f, -0.45f);
            }
            else
            {
                return new Vector3(-1.2f, 0f, -1.05f);
            }
        }
    }

    /// <summary>
    /// At 720 degrees per second a 0.016 s frame adds about 11.5 degrees; center stays still on
    /// BaseCannon.
    /// </summary>
    private void UpdateShooting()
    {
        if (m_unit.GetAnimation<TankPrepareShootAnimation>() == null)
        {
        }

        m_cannonRotX += Time.deltaTime * CannonRotationSpeed;
        if (CannonType != BossMonoBehavior.BossPartCannonType.BaseCannon)
        {
            CannonCenter.localRotation = Quaternion.Euler(m_cannonRotX, 0, 0);
        }
        CannonLeft.localRotation = Quaternion.Euler(m_cannonRotX, 0, 0);
        CannonRight.localRotation = Quaternion.Euler(m_cannonRotX, 0, 0);
    }

    private void UpdateMuzzleFlash()
    {
        UpdateMuzzleFlash(m_spriteMuzzleLeft);
        UpdateMuzzleFlash(m_spriteMuzzleCenter);
        UpdateMuzzleFlash(m_spriteMuzzleRight);
    }

    /// <summary>
    /// Two frames out of three draw the flash at 6 x 6 and 0.8 alpha, every third frame at 4 x 4
    /// opaque, producing a flicker; a null sprite, such as the absent center on BaseCannon, is
    /// ignored.
    /// </summary>
    private void UpdateMuzzleFlash(Sprite sprite)
    {
        if (sprite != null)
        {
            if (Time.frameCount % 3 != 0)
            {
                sprite.SetSizeXY(6, 6);
                sprite.SetColor(new Color(0, 0, 0, 0.8f));
            }
            else
            {
                sprite.SetSizeXY(4, 4);
                sprite.SetColor(Color.black);
            }
        }
    }

    /// <summary>
    /// Recoil runs alongside the chosen pattern; the unit's Target is cleared right after the
    /// pattern is started.
    /// </summary>
    private void ThrowBullet()
    {
        Vector3 direction = m_shootTarget - m_unit.Position;
        direction.y = 0;
        direction.Normalize();

        StartCoroutine(MakeRecoil(direction));

        if(CannonType == BossMonoBehavior.BossPartCannonType.UpgradeB)
        {
            // The UpgradeB source is five shot spacings ahead of the unit, 5 * 2 = 10 units with
            // the defaults.
            StartCoroutine(UpgradeBShootAction(direction,  m_unit.Position + direction * 5 * DistanceBetweenShots));
        }
        else if (CannonType == BossMonoBehavior.BossPartCannonType.UpgradeC)
        {
            // The UpgradeC source sits half a line's length to the side of the target, 2 * 30 / 2
            // = 30 units, so each sideways sweep spans the target.
            StartCoroutine(UpgradeCShoot(direction, m_shootTarget - Quaternion.Euler(0, 90, 0) * direction * DistanceBetweenShots * ShootCount / 2));
        }
        else
        {
            this.StartCoroutine(BaseShootAction(direction));
        }

        m_unit.Target = null;
    }

    /// <summary>
    /// All but one line start without waiting; waiting on the last one delays ShootEnd until the
    /// lines, which share one duration, have finished. Offsets use integer SourcesCount / 2: with 2
    /// sources the lines sit at -4 and 0 sideways, with 3 at -4, 0 and 4. With 0 sources one line
    /// still fires at -4.
    /// </summary>
    private IEnumerator BaseShootAction(Vector3 direction)
    {

        for (int i = 0; i < SourcesCount - 1; ++i)
        {
            StartCoroutine(ShootAction(direction, m_shootTarget + Quaternion.Euler(0, 90, 0) * direction * DistanceBetweenSources * ((float)i - SourcesCount / 2)));
        }

        yield return StartCoroutine(ShootAction(direction, m_shootTarget + Quaternion.Euler(0, 90, 0) * direction * DistanceBetweenSources * ((float)(SourcesCount - 1 - SourcesCount / 2))));

        ShootEnd();
    }

    /// <summary>
    /// Three waves of paired lines: ±60 degrees at six source widths out, ±30 degrees at three
    /// widths and 1.5 widths ahead, then two straight lines two widths ahead.
    /// </summary>
    private IEnumerator UpgradeBShootAction(Vector3 direction, Vector3 sourcePosition)
    {
        var sourceDistance = Quaternion.Euler(0, 90, 0) * direction * DistanceBetweenSources;
        // With defaults (0.5 + 30 * 0.05) / 2 = 1 s between waves while each line lasts 2 s, so
        // waves overlap; ShootEnd follows the third wait, 3 s after the first wave.
        var shootDuration = (GetShootEndTimer() + ShootCount * ShootCooldwon) / 2;

        StartCoroutine(ShootAction(Quaternion.Euler(0, 60, 0) * direction, sourcePosition + sourceDistance * 6));
        StartCoroutine(ShootAction(Quaternion.Euler(0, -60, 0) * direction, sourcePosition + sourceDistance * -6));

        yield return new WaitForSeconds(shootDuration);

        StartCoroutine(ShootAction(Quaternion.Euler(0, 30, 0) * direction, sourcePosition + sourceDistance * 3 + direction * DistanceBetweenSources * 1.5f));
        StartCoroutine(ShootAction(Quaternion.Euler(0, -30, 0) * direction, sourcePosition + sourceDistance * -3 + direction * DistanceBetweenSources * 1.5f));

        yield return new WaitForSeconds(shootDuration);

        StartCoroutine(ShootAction(direction, sourcePosition + direction * DistanceBetweenSources * 2));
        StartCoroutine(ShootAction(direction, sourcePosition + sourceDistance + direction * DistanceBetweenSources * 2));

        yield return new WaitForSeconds(shootDuration);

        ShootEnd();
    }

    private void ShootEnd()
    {
        AudioController.Play("Fol_Boss_Gateling_Rotate_Stop");
        AudioController.Stop("Fol_Boss_Gateling_Rotate_Lp");
        AudioController.Stop("Fight_Boss_Gateling_Shoot_Lp");
        m_animationState = AnimationState.None;
        EndCannonsRotation();
        DeleteMuzzle();
    }

    /// <summary>
    /// Sweeps alternate sideways direction; with defaults each starts (0.25 + 1.5) * 3 / 4 = 1.3125
    /// s after the previous one, and ShootEnd comes after SourcesCount such waits.
    /// </summary>
    private IEnumerator UpgradeCShoot(Vector3 direction, Vector3 sourcePosition)
    {
        var maxDistance = DistanceBetweenSources * UpgradeCMaxDistanceFactor;

        var sourceDistance = Quaternion.Euler(0, 90, 0) * direction * DistanceBetweenSources;

        int sequence = 0;
        var even = true;
        var duration = (GetShootEndTimer() + ShootCount * ShootCooldwon) * 3 / 4;

        while (sequence < SourcesCount)
        {
            // Odd sequences start a full line-width away. They are offset by ShootCount *
            // DistanceBetweenShots times the sideways unit direction, so that when they sweep back
            // with a negated direction they cover the same band. Each sequence also starts 0.5
            // closer to the boss.
            var shootPosition = even ? sourcePosition + direction * (maxDistance - 0.5f * sequence) : sourcePosition + direction * (maxDistance - 0.5f * sequence) + Quaternion.Euler(0, 90, 0) * direction * (ShootCount * DistanceBetweenShots); 

            StartCoroutine(ShootAction(direction, shootPosition, even));

            yield return new WaitForSeconds(duration);
            even = !even;
            sequence ++;
        }

        ShootEnd();
    }

    /// <summary>
    /// Fires ShootCount shots, one per ShootCooldwon, then waits the end timer. Callers pass
    /// unit-length directions, so distance is 1. Non-UpgradeC lines start two spacings back: i = 0
    /// lands 1 + (-2) * 2 = -3 along the direction, i = 29 lands 55 ahead. UpgradeC steps sideways
    /// instead, flipping side for odd sweeps.
    /// </summary>
    private IEnumerator ShootAction(Vector3 direction, Vector3 sourcePosition, bool evenShoot = true)
    {
        float startAngle = Mathf.Atan2(direction.z, direction.x);
        var distance = direction.magnitude;

        var angles = new List<float>() { -Mathf.PI / 6, Mathf.PI / 6 };
        angles.Sort();

        m_shellPathInfos = new Shell.ShellPathInfos();

        var shootEndTimer = GetShootEndTimer();

        AudioController.Stop("Fol_Merc_Schwarzy_GatlingStatic_Lp");
        AudioController.Play("Fight_Merc_AntiVans_Lp");

        for(int i = 0; i < ShootCount; ++i)
        {
            Vector3 shootTarget;
            if (CannonType == BossMonoBehavior.BossPartCannonType.UpgradeC)
            {
                shootTarget = sourcePosition + Quaternion.Euler(0, 90, 0) * direction * (distance + i * DistanceBetweenShots) * (evenShoot ? 1 : -1); 
            }
            else
            {
                shootTarget = sourcePosition + direction * (distance + (i - 2) * DistanceBetweenShots);
            }
            ShootAt(shootTarget);
            yield return new WaitForSeconds(ShootCooldwon);
        }

        AudioController.Stop("Fight_Merc_AntiVans_Lp");
        AudioController.Play("Fol_Merc_Schwarzy_GatlingStatic_Lp");

        yield return new WaitForSeconds(shootEndTimer);

        _targetDirecton = Vector3.zero;
    }

    /// <summary>
    /// Frame count is truncated: 1.5 / 0.04 = 37.5 gives 37 cycles. Each 0.04 s cycle tilts the
    /// body to z 3 degrees, then back to the rotation captured at the start, matching one line's
    /// firing time.
    /// </summary>
    private IEnumerator MakeRecoil(Vector3 direction)
    {
        direction.Normalize();

        var duration = ShootCooldwon * ShootCount;
        var framesCount = (int)(duration / 0.04f);

        var originalRotation = m_bossMonoBehavior.Body.transform.localRotation;
        for (int i = 0; i < framesCount; i++)
        {
            var bodyAngle = m_bossMonoBehavior.Body.transform.localRotation.eulerAngles;
            float angleFix = 3;
            TweenRotation.Begin(m_bossMonoBehavior.Body.gameObject, 0.02f, Quaternion.Euler(bodyAngle.x, bodyAngle.y, angleFix));
            yield return new WaitForSeconds(0.02f);
            TweenRotation.Begin(m_bossMonoBehavior.Body.gameObject, 0.02f, originalRotation);
            yield return new WaitForSeconds(0.02f);
        }
    }

    /// <summary>
    /// Pause after each line, also used to space UpgradeB waves and UpgradeC sweeps.
    /// </summary>
    private float GetShootEndTimer()
    {
        return CannonType == BossMonoBehavior.BossPartCannonType.UpgradeC ? 0.25f : 0.5f;
    }

    /// <summary>
    /// Nulling each field lets the next StartShooting create fresh sprites.
    /// </summary>
    private void DeleteMuzzle()
    {
        if (m_spriteMuzzleLeft != null)
        {
            SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(m_spriteMuzzleLeft);
            m_spriteMuzzleLeft = null;
        }

        if (m_spriteMuzzleCenter != null)
        {
            SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(m_spriteMuzzleCenter);
            m_spriteMuzzleCenter = null;
        }

        if (m_spriteMuzzleRight != null)
        {
            SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(m_spriteMuzzleRight);
            m_spriteMuzzleRight = null;
        }
    }

    /// <summary>
    /// Spawns a pooled explosion scaled by BulletScale, then hits every unit of squad list 0 within
    /// 2 units on the ground plane, compared as squared distance against 4. The backward loop keeps
    /// remaining indices valid should a hit shrink the list.
    /// </summary>
    private void ShootAt(Vector3 position)
    {
        AudioController.Play("Fight_Merc_Schwarzy_Ricochets");

        GameObject ex = PoolManager.Spawn(Resources.Load("Feedbacks/LittleExplosion") as GameObject, position, Quaternion.identity);
        ex.transform.localScale = Vector3.one * BulletScale;
        ex.GetComponent<SpriteColorSwitcher>().enabled = true ;

        var squads = SoldiersManager.Instance.GetSquads(0);

        foreach (var squad in squads)
        {
            for (int i = squad.Units.Count - 1 ; i >=0 ; i --)
            {
                if (GenericTool.GetDistanceWithoutYSq(squad.Units[i].Position, position) < 2 * 2)
                {
                    squad.Units[i].Hit(1000);
                }
            }
        }
    }

    /// <summary>
    /// None marks a finished cycle, which makes UpdateInternal return true.
    /// </summary>
    public enum AnimationState
    {
        None,
        Aiming,
        Shooting
    }
}
