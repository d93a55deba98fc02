/*
 * Turns the boss body toward a target point, then throws mine objects in a pattern chosen by the
 * cannon type. Setting ShootTarget starts Aiming. UpdateInternal then rotates the body until it is
 * within 5 degrees of the target, queues a prepare animation, and fires in ThrowBullet once that
 * animation is gone; it returns true when the state is back to None. ThrowBullet plays recoil
 * tweens and spawns mines through SpawnBullet at points from the V, circle or rectangle
 * generators. Spawned mines go into a queue capped at MaxMinesCount, which EndPhase1 empties;
 * Initialize must run before UpdateInternal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BossPartCannonType = BossMonoBehavior.BossPartCannonType;

public class CannonMineLauncher : BossCannonMonoBehavior
{
    [Header("Specific")]
    public float TankLoadScale = 1;
    public Transform CannonHole;
    public Transform WeaponBase;
    public int DamageRadius = 1;
    public float BulletScale = 1;
    public float TargetScale = 1;
    public float RotationSpeed = 5;
    /// <summary>
    /// Indices 3 to 5 are moved by the upgrade coroutines and ThrowBullet walks up to
    /// m_canonsCount, so the array needs at least six entries once upgraded.
    /// </summary>
    public GameObject[] Canons;
    public int MaxMinesCount = 25;
    /// <summary>
    /// If a new target lies closer than this to the previous shot point, ThrowBullet moves the
    /// target 3 to 9 units in a random direction.
    /// </summary>
    public float DistanceMinBetweenShot = 10;

    [Header("Common")]
    public float BulletSpeedMax = 65;
    public float HeightShoot = 6;
    public int ShootDamage = 380;
    public int ShootAreaDamage = 100;
    public float ShootRate = 1;

    /// <summary>
    /// Despite the names, these two values set the spacing of the V pattern in GetVPositions.
    /// </summary>
    public float UpgradeBDistanceBetweenShoot = 25;
    public float UpgradeBDistanceShootBefore = 10;
    [Header("UpgradeB")]
    public int CircleMinesCount = 15;

    /// <summary>
    /// Mines in spawn order, so the oldest is dequeued first when the cap is exceeded.
    /// </summary>
    private Queue<MineFieldBehavior> m_mines;

    /// <summary>
    /// How many Canons entries recoil on each shot: 3 by default, 6 after UpgradeCannon.
    /// </summary>
    int m_canonsCount = 3;

    public enum AnimationState
    {
        None,
        Aiming,
        Shooting
    }

    private AnimationState m_animationState;

    private Unit m_unit;

    private BossGenericMonoBehavior m_bossMonoBehavior;

    Shell.ShellPathInfos m_shellPathInfos;

    private bool m_initialized;

    private Vector3 m_shootTarget;

    /// <summary>
    /// Starts at the origin, so a first target within DistanceMinBetweenShot of the origin is also
    /// shifted.
    /// </summary>
    private Vector3 m_lastPosition;

    /// <summary>
    /// Only a snapshot of the unit's position is kept, so the shot does not follow the unit after
    /// this point.
    /// </summary>
    public override Unit ShootTarget
    {
        set
        {
            m_shootTarget = value.Position;
            m_animationState = AnimationState.Aiming;
        }
    }

    public override string Name
    {
        get { return "Boss_initiale_2"; }
    }


    public override void UpdateIdle()
    {
    }
    //Upgrades

    public override void PlayUpgradeSound()
    {
        AudioController.Play("Fol_Boss_Gen_Transformation_MineLauncher");
    }

    bool m_upgrading;

    /// <summary>
    /// The count is set to 6 before any tween, so a shot fired during the 0.3 second slide already
    /// animates all six cannons. The base slides to x 0 first, then cannons 3 to 5 slide to x 3.
    /// </summary>
    public override IEnumerator UpgradeCannon(bool isInGame)
    {
        m_canonsCount = 6;


        if (!isInGame)
            AudioController.Play("Gui_Boss_Menu_Upgrade_MineLauncher_OUT");
        float dur = 0.15f;

        TweenPosition.Begin(WeaponBase.gameObject, dur, new Vector3(0.0f, WeaponBase.localPosition.y, WeaponBase.localPosition.z));
        yield return new WaitForSeconds(dur);

        TweenPosition.Begin(Canons[3].gameObject, dur, new Vector3(3.0f, Canons[3].transform.localPosition.y, Canons[3].transform.localPosition.z));
        TweenPosition.Begin(Canons[4].gameObject, dur, new Vector3(3.0f, Canons[4].transform.localPosition.y, Canons[4].transform.localPosition.z));
        TweenPosition.Begin(Canons[5].gameObject, dur, new Vector3(3.0f, Canons[5].transform.localPosition.y, Canons[5].transform.localPosition.z));
        yield return new WaitForSeconds(dur);


    }

    /// <summary>
    /// Runs the upgrade in reverse order: cannons 3 to 5 go back to x 1, then the base returns to x
    /// 0.17.
    /// </summary>
    public override IEnumerator UpgradeCannonReversed()
    {
        AudioController.Play("Gui_Boss_Menu_Upgrade_MineLauncher_IN");

        m_canonsCount = 3;
        float dur = 0.15f;

        TweenPosition.Begin(Canons[3].gameObject, dur, new Vector3(1.0f, Canons[3].transform.localPosition.y, Canons[3].transform.localPosition.z));
        TweenPosition.Begin(Canons[4].gameObject, dur, new Vector3(1.0f, Canons[4].transform.localPosition.y, Canons[4].transform.localPosition.z));
        TweenPosition.Begin(Canons[5].gameObject, dur, new Vector3(1.0f, Canons[5].transform.localPosition.y, Canons[5].transform.localPosition.z));
        yield return new WaitForSeconds(dur);

        TweenPosition.Begin(WeaponBase.gameObject, dur, new Vector3(0.17f, WeaponBase.localPosition.y, WeaponBase.localPosition.z));
        yield return new WaitForSeconds(dur);
    }
    //UPgrades



    public override void Initialize(Unit unit, BossGenericMonoBehavior bossMonoBehavior)
    {
        m_unit = unit;
        m_bossMonoBehavior = bossMonoBehavior;
        m_initialized = true;
        m_mines = new Queue<MineFieldBehavior>();
    }

    /// <summary>
    /// Returning true when not initialized lets the caller treat the cannon as finished instead of
    /// waiting on it.
    /// </summary>
    public override bool UpdateInternal()
    {
        if (!m_initialized)
        {
            Logger.LogError("SingleShot not initialized");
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

    /// <summary>
    /// When the target is within 0.1 units on the ground plane, the state stays Aiming and the
    /// check repeats on the next update.
    /// </summary>
    private void UpdateAiming()
    {
     
        Vector3 delta = m_shootTarget - m_unit.Position;
        delta.y = 0.0f;
        float distance = delta.magnitude;

        if (distance < 0.1f)
        {
            return;
        }
        RotationOffsetAngle = 0;
        var localEulerAngles = transform.localRotation.eulerAngles;

        // The offset sums this part's local yaw, 90 degrees, the boss yaw and OffsetAngle, and
        // subtracting it turns the world look yaw into the Body's local yaw. Example: with a
        // target due east (look yaw 90) and every other term 0, the offset is 90 and the local yaw
        // is 0.
        var offsetAngle = localEulerAngles.y + 90 + m_bossMonoBehavior.transform.rotation.eulerAngles.y + OffsetAngle + RotationOffsetAngle;

        var lookRotation = Quaternion.LookRotation(delta).eulerAngles;
        lookRotation.y -= offsetAngle;

        // The shortest signed angle is used for the 5-degree test, so a body at 359 degrees
        // facing a look angle of 1 degree gives 2 and fires.
        if (Mathf.Abs(Mathf.DeltaAngle(lookRotation.y, m_bossMonoBehavior.Body.transform.localRotation.eulerAngles.y)) > 5)
        {
            // RotateTowards limits the step to deltaTime * RotationSpeed degrees, so RotationSpeed
            // is degrees per second; 5 at 60 frames per second gives about 0.083 degrees a frame.
            m_bossMonoBehavior.Body.transform.localRotation = Quaternion.RotateTowards(m_bossMonoBehavior.Body.transform.localRotation, Quaternion.Euler(lookRotation), Time.deltaTime * RotationSpeed);
        }
        else
        {
            AudioController.Play("Fol_Boss_Gen_Body_Turn_Stop");
            AudioController.Stop("Fol_Boss_Gen_Body_Turn");

            // The 0.5 second length is the delay before firing, because UpdateShooting waits until
            // this animation is no longer on the unit.
            var anim = new TankPrepareShootAnimation();
            anim.AnimationLenght = 0.5f;
            m_unit.Animations.Add(anim);
            m_animationState = AnimationState.Shooting;
        }
    }

    private void CreateTarget(Vector3 position)
    {
    }

    private void UpdateShooting()
    {
        if (m_unit.GetAnimation<TankPrepareShootAnimation>() == null)
        {
            AudioController.Play("Fight_Boss_Gen_MineLauncher_Shoot");
            ThrowBullet();
            m_animationState = AnimationState.None;
        }
    }
    private void ThrowBullet()
    {
        // This distance is taken before any random shift of the target and is the radius of the
        // UpgradeB circle.
        Vector3 delta = m_shootTarget - m_unit.Position;
        delta.y = 0.0f;
        float distance = delta.magnitude;
        delta.Normalize();


        // Recoil: the unit is pitched to 5 degrees and tweened back to its saved rotation over 0.1
        // seconds.
        var canonRot = m_unit.GameObject.transform.rotation;
        m_unit.GameObject.transform.rotation = Quaternion.Euler(5, m_unit.GameObject.transform.rotation.eulerAngles.y, m_unit.GameObject.transform.rotation.eulerAngles.z);
        TweenRotation.Begin(m_unit.GameObject, 0.1f, canonRot);

        Vector3 bodypos = m_bossMonoBehavior.Body.transform.localPosition;
        // The Body is pushed one unit opposite the shot direction, then tweened back to its saved
        // local position over 0.5 seconds.
        m_bossMonoBehavior.Body.transform.position -= delta;
        TweenPosition.Begin(m_bossMonoBehavior.Body.gameObject, 0.5f, bodypos);


        Quaternion bodyRot = m_bossMonoBehavior.Body.transform.localRotation;
        m_bossMonoBehavior.Body.transform.localRotation = Quaternion.Euler(-5, m_bossMonoBehavior.Body.transform.localRotation.eulerAngles.y, m_bossMonoBehavior.Body.transform.localRotation.eulerAngles.z);

        // The tween ends at pitch and roll 0 with the yaw kept, which undoes the -5 degree kick.
        bodyRot.eulerAngles = new Vector3(0, bodyRot.eulerAngles.y, 0);
        TweenRotation.Begin(m_bossMonoBehavior.Body.gameObject, 0.2f, bodyRot);


        for (int i = 0; i < m_canonsCount; i++)
        {
            // Each active cannon is snapped in to x 1 and slid out to x 3 over 0.2 seconds.
            Canons[i].gameObject.transform.localPosition = new Vector3(1, Canons[i].gameObject.transform.localPosition.y, Canons[i].gameObject.transform.localPosition.z);
            TweenPosition.Begin(Canons[i].gameObject, 0.2f, new Vector3(3.0f, Canons[i].transform.localPosition.y, Canons[i].transform.localPosition.z));

        }

        TweenRotation.Begin(WeaponBase.gameObject, 0.2f, Quaternion.Euler(WeaponBase.transform.localRotation.eulerAngles.x + 120.0f, WeaponBase.transform.localRotation.eulerAngles.y, WeaponBase.transform.localRotation.eulerAngles.z));

        if ((m_lastPosition - m_shootTarget).sqrMagnitude < DistanceMinBetweenShot * DistanceMinBetweenShot)
        {
            // Both arguments are ints, so Unity's integer overload returns a whole number from 3
            // to 9. Example: last (0,0,0), target (4,0,3) gives a distance of 5, below 10, so the
            // target is shifted.
            float dist = UnityEngine.Random.Range(3, 10);
            float angle = UnityEngine.Random.Range(0, 2 * Mathf.PI);
            m_shootTarget = m_shootTarget + new Vector3(Mathf.Cos(angle) * dist, 0, Mathf.Sin(angle) * dist);
        }

        // The shifted point is stored, so the next comparison uses where this shot actually went.
        m_lastPosition = m_shootTarget;

        // UpgradeA and BossCannonWeapon both use the V pattern. UpgradeB rings the boss unit at
        // the target's distance. UpgradeC frames squad 0. Any other type spawns nothing but still
        // resets the timer.
        if (CannonType == BossPartCannonType.UpgradeA)
        {
            foreach (var position in GetVPositions(m_shootTarget, delta))
            {
                SpawnBullet((Vector3)position);
            }
        }
        else if (CannonType == BossPartCannonType.BossCannonWeapon)
        {
            foreach (var position in GetVPositions(m_shootTarget, delta))
            {
                SpawnBullet((Vector3)position);
            }
        }
        else if (CannonType == BossPartCannonType.UpgradeB)
        {
            foreach (var position in GetCirclePositions(m_unit.Position, distance))
            {
                SpawnBullet((Vector3)position);
            }
        }
        else if(CannonType == BossPartCannonType.UpgradeC)
        {
            foreach(var position in GetRectanglePositions())
            {
                SpawnBullet((Vector3)position);
            }
        }

        m_unit.Target = null;
        m_unit.ShootTimer = ShootRate;
    }

    /// <summary>
    /// rot is direction turned 90 degrees in the ground plane. Example: position at the origin,
    /// direction (0,0,1), spacing 25 and 10 give (0,0,-5), (-12.5,0,0), (12.5,0,0), (-25,0,25) and
    /// (25,0,25).
    /// </summary>
    IEnumerable GetVPositions(Vector3 position, Vector3 direction)
    {
        float dist = UpgradeBDistanceBetweenShoot;
        float behind = UpgradeBDistanceShootBefore;

        Vector3 rot = new Vector3(-direction.z, 0, direction.x);

        yield return position - direction * behind / 2;
        yield return position + rot * dist / 2;
        yield return position - rot * dist / 2;

        yield return position + direction * dist + rot * dist;
        yield return position + direction * dist - rot * dist;
    }

    IEnumerable GetCirclePositions(Vector3 position, float distance)
    {
        // Example: 15 mines gives steps of 2π/15, which is 24 degrees; each point keeps the
        // centre's height.
        float angle = 2 * Mathf.PI / CircleMinesCount;
        for (int i = 0; i < CircleMinesCount; i++)
        {
            yield return position + new Vector3(Mathf.Cos(angle * i) * distance, 0, Mathf.Sin(angle * i) * distance);
        }

    }

    /// <summary>
    /// UpgradeC
    /// </summary>
    public static IEnumerable GetRectanglePositions()
    {
        var squad = SoldiersManager.Instance.GetSquad(0);
        float minX = squad.Min.x;
        float minZ = squad.Min.z;
        float maxX = squad.Max.x;
        float maxZ = squad.Max.z;

        minX -= 10;
        minZ -= 10;
        maxX += 10;
        maxZ += 10;

        float deltaX = maxX - minX;
        float deltaZ = maxZ - minZ;

        if (deltaX < 30)
        {
            minX -= 5;
            maxX += 5;
            deltaX += 10;
        }

        if (deltaZ < 30)
        {
            minZ -= 5;
            maxZ += 5;
            deltaZ += 10;
        }

        float sizeX = deltaX / 4;
        float sizeZ = deltaZ / 4;

        for (int i = 0; i < 5; i++)
        {
            var origin = new Vector3(minX, 0, minZ);
            yield return origin + new Vector3(sizeX * i, 0, 0);
        }

        for (int i = 0; i < 5; i++)
        {
            var origin = new Vector3(minX, 0, maxZ);
            yield return origin + new Vector3(sizeX * i, 0, 0);
        }

        for (int i = 1; i < 4; i++)
        {
            var origin = new Vector3(minX, 0, minZ);
            yield return origin + new Vector3(0, 0, sizeZ * i);
        }
        for (int i = 1; i < 4; i++)
        {
            var origin = new Vector3(maxX, 0, minZ);
            yield return origin + new Vector3(0, 0, sizeZ * i);
        }
    }


    private void SpawnBullet(Vector3 destination)
    {
        Vector3 position = CannonHole.position;
        // Distance and direction are measured from the unit, not from CannonHole. Example: 65
        // units at BulletSpeedMax 65 gives a LifeTime of 1 second.
        Vector3 delta = destination - m_unit.Position;
        delta.y = 0.0f;
        float distance = delta.magnitude;
        delta.Normalize();

        Shell.ShellPathInfos pathInfos = new Shell.ShellPathInfos();
        pathInfos.PositionStart = CannonHole.position;
        // The start anchor sits 5 units toward the target and 2 up; the end anchor sits 1 unit
        // back and 8 up, which shapes the arc.
        pathInfos.AnchorStart = pathInfos.PositionStart + delta * 5.0f + new Vector3(0, 2, 0);
        pathInfos.PositionEnd = destination;
        pathInfos.AnchorEnd = pathInfos.PositionEnd - delta + new Vector3(0, 8, 0);


        var c = Resources.Load("Field/Mines") as GameObject;
        var go = PoolManager.Spawn(c);
        ThrowableObject shell = go.AddComponent<ThrowableObject>();
        shell.transform.position = position;
        shell.PathInfos = pathInfos;
        shell.LifeTime = distance / BulletSpeedMax;
        shell.Visual = shell.transform.GetChild(0).gameObject;
        shell.OnGround += OnGround;

        // The mine stays disabled while in flight; OnGround enables it on landing.
        go.GetComponent<MineFieldBehavior>().Disable();
        // The forced level follows the cannon type: 4 for UpgradeA, 2 for UpgradeB, 0 otherwise.
        if (CannonType == BossPartCannonType.UpgradeA)
        {
            go.GetComponent<MineFieldBehavior>().ForceLevel(4);
        }
        else if (CannonType == BossPartCannonType.UpgradeB)
        {
            go.GetComponent<MineFieldBehavior>().ForceLevel(2);
        }
        else
        {
            go.GetComponent<MineFieldBehavior>().ForceLevel(0);
        }



        m_mines.Enqueue(go.GetComponent<MineFieldBehavior>());
        // With a cap of 25, the 26th spawn destroys the oldest mine. The null check skips mines
        // already destroyed elsewhere.
        if (m_mines.Count > MaxMinesCount)
        {
            var m = m_mines.Dequeue();
            if (m != null)
                m.DestroyTrap();
        }
    }

    private void OnGround(ThrowableObject obj)
    {
        Vector3 s = obj.transform.localScale;
        // The mine lands at half scale and tweens back over 0.25 seconds. The extra curve keys
        // make it overshoot to 1.1 before settling.
        obj.transform.localScale = obj.transform.localScale / 2;
        var t = TweenScale.Begin(obj.gameObject, 0.25f, s);
        t.animationCurve.AddKey(0.5f, 0.9f);
        t.animationCurve.AddKey(0.8f, 1.1f);
        t.animationCurve.AddKey(0.9f, 0.95f);

        obj.GetComponent<MineFieldBehavior>().Enable();
    }

    private void OnExplode(Vector3 position)
    {
        List<ShellFieldBehavior> shellFields = new List<ShellFieldBehavior>();
        for (int i = 0; i < 5; ++i)
        {
            // These are Unity integer ranges, so each offset is a whole number from -10 to 9.
            Vector3 pos = position + new Vector3(Random.Range(-10, 10), 0, Random.Range(-10, 10));
            GameObject shellField = GameObjectExtension.Instantiate("Soldiers/HeliShell", pos, Quaternion.identity);
            ShellFieldBehavior shell = shellField.GetComponent<ShellFieldBehavior>();
            shell.enabled = true;
            shell.Duration = 5.0f;
            shell.EmitterMacroIndex = -1;
            shell.transform.position = pos;
            shell.Damage = 300;
            shell.DamagingArea = 4.0f;
            shellFields.Add(shell);
        }

        foreach (ShellFieldBehavior shellField in shellFields)
        {
            if (shellField == null)
            {
                continue;
            }

            shellField.EnableAnimation(false);
        }
    }

    /// <summary>
    /// Drains the whole queue, destroying every mine that still exists.
    /// </summary>
    public override void EndPhase1()
    {
        while (m_mines.Count > 0)
        {
            var m = m_mines.Dequeue();
            if (m != null)
                m.DestroyTrap();
        }
    }
}
