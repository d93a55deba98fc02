/*
 * Drives a boss rocket-launcher part that, once given a target, raises its launcher, fires a
 * volley of missiles at random ground points and then lowers the launcher again. Initialize must
 * run first, then UpdateInternal is polled and works as a small state machine. Setting ShootTarget
 * moves it to PrepareAiming, and the AnimationAiming coroutine carries it through Aiming to
 * Shooting. Missiles are then fired one per interval by ShootingUpdate, or by the ShootUpgradeB
 * coroutine for the UpgradeB cannon type. Both paths end in None, which makes UpdateInternal
 * report the part as done. UpgradeCannon and UpgradeCannonReversed tween the wings and fin between
 * their extended and folded positions.
 */
using System.Collections;
using UnityEngine;

public class CannonBombard : BossCannonMonoBehavior {

    /// <summary>
    /// While in Aiming or ShootingB, UpdateInternal only returns false, so the running coroutine
    /// alone moves the state on.
    /// </summary>
    public enum AnimationState {
        None,
        PrepareAiming,
        Aiming,
        Waiting,
        Shooting,
        ShootingB,
    }

    public int DamageRadius = 1;

    public float BulletScale = 1.0f;
    public float TargetScale = 1.0f;
    public int BulletCount = 10;
    public int MinDistance = 10;
    public int MaxDistance = 80;
    public float TimeBetweenAimingAndShooting = 2.0f;
    public float TimeBitweenRocket = 0.5f;
    public Vector3 ShootingTurretOffset = new Vector3(0, 10, 0);
    public int ShootDamage = 300;
    public float TimeBeforeTargeting = 0.5f;

    public GameObject LeftWing;
    public GameObject RightWing;
    public GameObject Fin;
    public GameObject Launcher;
    public Transform MissileOut;
    public GameObject PrefabSmoke;

    /// <summary>
    /// Time.time after which ShootingUpdate may fire again; the check is strictly less-than, so a
    /// missile fires only once this moment has passed.
    /// </summary>
    float m_nextMissileTime = 0;
    Unit m_unitTarget;

    AnimationState m_animationState;
    Unit m_unit;
    BossGenericMonoBehavior m_bossMonoBehavior;

    bool m_initialized = false;
    /// <summary>
    /// Counts missiles fired by ShootingUpdate only; ShootUpgradeB keeps its own loop counter.
    /// </summary>
    int m_currentBulletIndex;
    public override string Name { get { return "Boss_initiale_5"; } }

    /// <summary>
    /// Assigning a target resets the volley: state back to PrepareAiming, count to zero and the
    /// next missile due immediately.
    /// </summary>
    public override Unit ShootTarget {
        set {
            m_unitTarget = value;
            m_animationState = AnimationState.PrepareAiming;
            m_currentBulletIndex = 0;
            m_nextMissileTime = Time.time;
        }
    }

    public override void UpdateIdle() {
    }

    public override void Initialize(Unit unit, BossGenericMonoBehavior bossMonoBehavior) {
        m_unit = unit;
        m_bossMonoBehavior = bossMonoBehavior;

        m_initialized = true;
    }

    /// <summary>
    /// Returns true when the part is idle (None) or not initialized, and false while a volley is in
    /// progress.
    /// </summary>
    public override bool UpdateInternal() {
        if (!m_initialized) {
            Logger.LogError("Bombard not initialized");
            return true;
        }

        if (m_animationState == AnimationState.PrepareAiming) {
            // StartCoroutine runs AnimationAiming up to its first yield at once, so the state is
            // already Aiming on return and the next poll does not start a second coroutine.
            StartCoroutine(AnimationAiming());
        } else if (m_animationState == AnimationState.Shooting) {
            if (CannonType == BossMonoBehavior.BossPartCannonType.UpgradeB) {
                // The state changes before the coroutine starts so later polls skip this branch
                // and fire no second volley.
                m_animationState = AnimationState.ShootingB;
                StartCoroutine(ShootUpgradeB());
            } else {
                ShootingUpdate();
            }
        } else if (m_animationState == AnimationState.None) {
            return true;
        }
        return false;
    }

    IEnumerator AnimationAiming() {
        m_animationState = AnimationState.Aiming;
        AudioController.Play("Fol_Boss_Gen_RocketLauncher_Move_Up");
        TweenRotation tween = TweenRotation.Begin(Launcher, 0.25f, Quaternion.Euler(300f, 0, 0));
        tween.delay = 0.0f;

        yield return new WaitForSeconds(0.4f);

        AudioController.Play("Fol_Boss_Gen_Body_Turn_Stop");
        AudioController.Stop("Fol_Boss_Gen_Body_Turn");
        m_animationState = AnimationState.Shooting;
    }

    /// <summary>
    /// Rejection sampling: draws a point in the unit disc on the XZ plane and retries until it lies
    /// in the half-plane facing the target (dot product at least zero). If target and unit share a
    /// position, every draw passes at once.
    /// </summary>
    GameObject CreateTarget() {
        Vector3 vectorToCenter;
        Vector2 randCircleVectorToCenter;
        while (true) {
            randCircleVectorToCenter = Random.insideUnitCircle;
            vectorToCenter = new Vector3(randCircleVectorToCenter.x, 0, randCircleVectorToCenter.y);

            Vector3 shootingVector = m_unitTarget.Position - m_unit.Position;

            if (Vector3.Dot(vectorToCenter, shootingVector) >= 0.0f) {
                break;
            }
        }

        // Distance from the unit is MinDistance plus the sample's length (0 to 1) times the range.
        // For example, with 10 and 80 and a sample of length 0.5, the point lands 10 + 35 = 45
        // units away.
        Vector3 targetPosition = vectorToCenter.normalized * MinDistance + vectorToCenter * (MaxDistance - MinDistance) + m_unit.Position;
        
        // About a 20 percent chance (values 0 to 19 of 0 to 99) to aim at the destination of a
        // random unit in squad 0 instead; the integer Random.Range excludes its upper bound, so
        // the index stays below Count.
        if (Random.Range(0, 100) < 20) {
            Squad s = SoldiersManager.Instance.GetSquad(0);
            int randindex = Random.Range(0, s.Count);
            targetPosition = SoldiersManager.Instance.GetSquad(0).Units[randindex].Destination;
        }

        return CreateTarget(targetPosition);
    }

    /// <summary>
    /// Spawns the marker 0.1 above the point and gives it a lifetime equal to the durations of its
    /// sprite's animations 0 and 2 added together.
    /// </summary>
    GameObject CreateTarget(Vector3 targetPosition) {
        GameObject targetObject = GameObjectExtension.Instantiate("TargetTank", targetPosition + new Vector3(0, 0.1f, 0), Quaternion.identity);
                
        targetObject.AddComponent<DestroyDelay>();
        targetObject.GetComponent<DestroyDelay>().TimeToLive_s = targetObject.GetComponentInChildren<SpriteAnimable>().Animations[0].AnimDuration + targetObject.GetComponentInChildren<SpriteAnimable>().Animations[2].AnimDuration;

        targetObject.GetComponentInChildren<SpriteAnimable>().DefaultAnimation = "TankShoot";
        targetObject.GetComponentInChildren<SpriteAnimable>().enabled = true;

        return targetObject;
    }

    void ShootingUpdate() {
        if (m_nextMissileTime < Time.time) {
            GameObject targetObject = CreateTarget();

            Vector3 vectorOut = MissileOut.transform.position;
            // Both Random.Range bounds are integers, so randRange is 0, 1 or 2. The muzzle offset
            // is that distance along a random horizontal angle, turned by the launcher's rotation.
            float randAngle = Random.Range(0, 2 * Mathf.PI);
            float randRange = Random.Range(0, 3);
            Vector3 offset = new Vector3(Mathf.Cos(randAngle) * randRange, 0, Mathf.Sin(randAngle) * randRange);
            offset = Launcher.transform.rotation * offset;

            AudioController.Play("Fight_Boss_Gen_RocketLauncher_Shoot_Rnd");
            Instantiate(PrefabSmoke, vectorOut + offset, Quaternion.identity);
            GameObject missileGameObject = GameObjectExtension.Instantiate("Soldiers/Missile", vectorOut + offset, Quaternion.identity);
            Missile missile = missileGameObject.GetComponent<Missile>();
            missile.TargetGameObject = targetObject;
            missile.Damage = ShootDamage;
            missile.DamagingAreaRadius = DamageRadius;
            missile.TimeBeforeTargeting = TimeBeforeTargeting;
            missile.InitialDirection = Vector3.up;
            missile.BossMode = true;
            // UpgradeC missiles get MineMode on top of the usual boss settings.
            if (CannonType == BossMonoBehavior.BossPartCannonType.UpgradeC) {
                missile.MineMode = true;
            }
            m_currentBulletIndex++;
            m_nextMissileTime = Time.time + TimeBitweenRocket;
        }

        // The count is checked after firing, so the first Shooting poll always fires one missile
        // even when BulletCount is zero or less. The launcher tween back starts 0.4 seconds later.
        if (m_currentBulletIndex >= BulletCount) {
            AudioController.Play("Fol_Boss_Gen_RocketLauncher_Move_Down");
            TweenRotation tween = TweenRotation.Begin(Launcher, 0.25f, Quaternion.Euler(0, 0, 0));
            tween.delay = 0.4f;
            m_animationState = AnimationState.None;
        }
    }

    /// <summary>
    /// Waits one frame and then fires BulletCount missiles TimeBitweenRocket apart, including one
    /// wait after the last before lowering the launcher. Targets are picked as in CreateTarget, but
    /// inline.
    /// </summary>
    IEnumerator ShootUpgradeB() {
        yield return null;
        for (int i = 0; i < BulletCount; i++) {
            Vector3 vectorToCenter;
            Vector2 randCircleVectorToCenter;
            while (true) {
                randCircleVectorToCenter = Random.insideUnitCircle;
                vectorToCenter = new Vector3(randCircleVectorToCenter.x, 0, randCircleVectorToCenter.y);

                Vector3 shootingVector = m_unitTarget.Position - m_unit.Position;

                if (Vector3.Dot(vectorToCenter, shootingVector) >= 0.0f) {
                    break;
                }
            }

            Vector3 targetPosition = vectorToCenter.normalized * MinDistance + vectorToCenter * (MaxDistance - MinDistance) + m_unit.Position;

            // Here the chance of aiming at a squad 0 unit's destination is about 40 percent
            // instead of 20.
            if (Random.Range(0, 100) < 40) {
                Squad s = SoldiersManager.Instance.GetSquad(0);
                int randindex = Random.Range(0, s.Count);
                targetPosition = SoldiersManager.Instance.GetSquad(0).Units[randindex].Destination;
            }

            GameObject targetObject = CreateTarget(targetPosition);

            Vector3 vectorOut = MissileOut.transform.position;
            float randAngle = Random.Range(0, 2 * Mathf.PI);
            float randRange = Random.Range(0, 3);
            Vector3 offset = new Vector3(Mathf.Cos(randAngle) * randRange, 0, Mathf.Sin(randAngle) * randRange);
            offset = Launcher.transform.rotation * offset;

            AudioController.Play("Fight_Boss_Gen_RocketLauncher_Shoot_Rnd");
            Instantiate(PrefabSmoke, vectorOut + offset, Quaternion.identity);
            GameObject missileGameObject = GameObjectExtension.Instantiate("Soldiers/Missile", vectorOut + offset, Quaternion.identity);
            Missile missile = missileGameObject.GetComponent<Missile>();
            missile.TargetGameObject = targetObject;
            missile.Damage = ShootDamage;
            missile.DamagingAreaRadius = DamageRadius;
            missile.TimeBeforeTargeting = TimeBeforeTargeting;
            missile.InitialDirection = Vector3.up;
            missile.BossMode = true;

            if (CannonType == BossMonoBehavior.BossPartCannonType.UpgradeC) {
                missile.MineMode = true;
            }

            yield return new WaitForSeconds(TimeBitweenRocket);
        }

        AudioController.Play("Fol_Boss_Gen_RocketLauncher_Move_Down");
        TweenRotation tween = TweenRotation.Begin(Launcher, 0.25f, Quaternion.Euler(0, 0, 0));
        tween.delay = 0.4f;
        m_animationState = AnimationState.None;
    }

    public override void PlayUpgradeSound() {
        AudioController.Play("Fol_Boss_Gen_Transformation_RocketLauncher");
    }

    /// <summary>
    /// The menu sound plays only outside the game. The wings move out first, and the fin follows
    /// 0.4 seconds later, so the whole sequence lasts about 0.6 seconds.
    /// </summary>
    public override IEnumerator UpgradeCannon(bool isInGame) {
        if (!isInGame) {
            AudioController.Play("Gui_Boss_Menu_Upgrade_RocketLauncher_OUT");
        }

        TweenPosition.Begin(RightWing, 0.2f, new Vector3(2.88f, -1.63f, 3.21f));
        TweenPosition.Begin(LeftWing, 0.2f, new Vector3(-2.58f, -1.63f, 3.21f));

        yield return new WaitForSeconds(0.4f);

        TweenPosition.Begin(Fin, 0.2f, new Vector3(-0.03f, -0.84f, 5.3f));

        yield return new WaitForSeconds(0.2f);
    }

    /// <summary>
    /// Folds both wings and the fin back at once, with no wait between them.
    /// </summary>
    public override IEnumerator UpgradeCannonReversed() {
        AudioController.Play("Gui_Boss_Menu_Upgrade_RocketLauncher_IN");
        TweenPosition.Begin(RightWing, 0.2f, new Vector3(-0.53f, -1.63f, 3.21f));
        TweenPosition.Begin(LeftWing, 0.2f, new Vector3(0.43f, -1.63f, 3.21f));
        TweenPosition.Begin(Fin, 0.2f, new Vector3(-0.03f, -0.84f, 4.49f));

        yield return new WaitForSeconds(0.2f);
    }
}
