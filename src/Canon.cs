/*
 * Places an AI-driven cannon that fires along a fixed aim and shows where its shot will land.
 * Create builds a one-unit squad and stores either a free direction or a column and line that name
 * a marker object. It then calls InitializePosition, which reads that aim, turns the cannon and
 * tweens a warning marker out to the end of its range. Each update picks the nearest unit of squad
 * group 0 within reach and redraws the warning line while the marker moves. Shoot spawns a pooled
 * ball flying along the aim. Hits tint the cannon, and death animates it and tears down the
 * feedback objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Canon : Unit {
    /// <summary>
    /// Returns the cannon unit rather than its squad. m_direction is stored before
    /// InitializePosition runs because that method reads it to turn the cannon and place the
    /// marker, and the AI is added only once the unit is positioned.
    /// </summary>
    public static Unit Create(Vector3 position, int itemUpgrade, Vector3? direction = null) {
        // The prefab name carries the upgrade level, so level 2 loads Canon2 here and CanonAI2
        // below.
        Squad squad = SoldiersManager.Instance.CreateASquadOf(Resources.Load("Canon" + itemUpgrade),
                                                              100, Vector3.zero,
                                                              null, 0, true, string.Empty,
                                                              false, false, true, true);
        squad.DisableShoot = true;
        ((Canon)squad.FirstUnit).m_direction = direction;
        squad.FirstUnit.InitializePosition(position);

        squad.AddAI("CanonAI" + itemUpgrade, 0.02f);

        return squad.FirstUnit;
    }

    /// <summary>
    /// Marker position at the last redraw. It starts at the zero vector, so the first call redraws
    /// unless the marker sits exactly at the origin.
    /// </summary>
    private Vector3 m_oldWarningPos = new Vector3();
    /// <summary>
    /// Redraws the warning line only when the marker has moved since the last call. That is every
    /// update during the two-second tween set up in InitializePosition, and none once the marker
    /// stops.
    /// </summary>
    public void InitWarning() {
        if(m_oldWarningPos == m_canonFeedback.WarningObject.transform.position) {
            return;
        }

        float depassement = ShootParameter + 0.5f;

        Vector3 targetPosition = Vector3.zero;
        Vector3 direction;
        if(m_direction == null) {
            direction = m_targetTransform.position - Position;
        } else {
            direction = m_direction.Value;
            targetPosition = Position + direction * 10f;
        }
        direction.y = 0;
        direction.Normalize();
        Vector3 topPosition = Position + direction * depassement;
        topPosition.y = 0;

        m_canonFeedback.Position = this.Position;
        m_canonFeedback.ShootParameter = this.ShootParameter;

        m_oldWarningPos = m_canonFeedback.WarningObject.transform.position;

        // The line ends 4.2 units short of the marker along the aim. With the cannon at the origin
        // aiming along +z and the marker at (0,0,30.5), the end point is (0,0,26.3), flattened to
        // the ground.
        topPosition = m_canonFeedback.WarningObject.transform.position - direction * 4.2f;
        topPosition = new Vector3(topPosition.x, 0f, topPosition.z);
        Vector3 pos = new Vector3(Position.x, 0f, Position.z);
        m_canonFeedback.Initialize(pos, topPosition);
    }

    /// <summary>
    /// Aims at the marker for the given column and line, and returns the whole squad. Column and
    /// line are stored before InitializePosition because it looks the marker up by them.
    /// </summary>
    public static Squad Create(Vector3 position, int itemUpgrade, int column, int line) {
        Squad squad = SoldiersManager.Instance.CreateASquadOf(Resources.Load("Canon" + itemUpgrade),
                                                              100, Vector3.zero,
                                                              null, 0, true, string.Empty,
                                                              false, false, true, true);
        ((Canon)squad.FirstUnit).m_columnToDefend = column;
        ((Canon)squad.FirstUnit).m_lineToDefend = line;
        squad.DisableShoot = true;
        squad.FirstUnit.InitializePosition(position);

        squad.AddAI("CanonAI" + itemUpgrade, 0.02f);

        return squad;
    }

    public override float Spacing {
        get {
            return 2f;
        }
    }

    public override float Radius {
        get {
            return 2f;
        }
    }

    /// <summary>
    /// The cannon stays where it is placed, so it never reports a destination.
    /// </summary>
    public override bool HasDestination {
        get {
            return false;
        }
    }

    /// <summary>
    /// Records the starting life so InternalHit can express damage as a fraction. It then tints the
    /// parts and hands the prefab's line material to the feedback before any line is drawn.
    /// </summary>
    public override void Initialize() {
        m_initialLife = Life;
        SetMaterialColor();

        m_canonFeedback.LineVectorMaterial = m_canon.CanonVectorLineMaterial;
        this.CylinderSize = 2.5f;
    }

    /// <summary>
    /// Each update retargets, with throttling inside FindTarget, then refreshes the warning line.
    /// It always returns false.
    /// </summary>
    public override bool UpdateInternal(bool stopMove) {
        UpdateAnimations();
        List<Squad> squads = SoldiersManager.Instance.GetSquads(0);

        FindTarget(squads);

        InitWarning();

        return false;
    }

    public override void Stop() {
    }

    /// <summary>
    /// Works on a copy of the incoming team values, then overrides range, area damage, damage and
    /// rate with the values set on the cannon's component.
    /// </summary>
    public override void SetTeamInformation(TeamInformation teamInfos) {
        m_teamInformation = new TeamInformation(teamInfos);
        m_teamInformation.ShootRange = m_canon.Range;
        m_teamInformation.ShootAreaDamage = m_canon.ShootAreaDamage;
        m_teamInformation.ShootDamage = m_canon.ShootDamage;
        m_teamInformation.ShootRate = m_canon.ShootRate;
    }

    public override void InitializePosition(Vector3 position) {
        // Fetches the component that this method and the stat, tint, shot and kill code read
        // through m_canon.
        m_canon = GameObject.GetComponent<CanonMonoBehavior>();

        GameObject.transform.position = position;
        this.Position = position;

        // Column -1 with no direction means neither overload set an aim, so no marker is looked up
        // and no warning object is created.
        if(m_columnToDefend == -1 && m_direction == null) {
            return;
        }

        if(m_direction == null) {
            GameObject g = null;
            if(m_columnToDefend == -1) {
                g = GameObject.Find("TargetCanon");
            } else {
                g = GameObject.Find("TargetCanon_" + m_columnToDefend + "_" + m_lineToDefend);
            }

            // The marker lookup falls back from TargetCanon_column_line to TargetCanon_column, and
            // finally, with an error logged, to plain TargetCanon.
            if(g == null) {
                g = GameObject.Find("TargetCanon_" + m_columnToDefend);
            }
            if(g == null) {
                Logger.LogError("can't find TargetCanon_" + m_columnToDefend + "_" + m_lineToDefend, LogLevel.Error, "NONE");
                g = GameObject.Find("TargetCanon");
            }
            m_targetTransform = g.transform;

            // Turns the cannon toward the marker or the given direction, keeping world up as up.
            GameObject.transform.rotation = Quaternion.LookRotation(m_targetTransform.position - Position, Vector3.up);
        } else {
            GameObject.transform.rotation = Quaternion.LookRotation(m_direction.Value, Vector3.up);
        }

        // Spawns the warning marker at the cannon itself; the tween below slides it out to the
        // range end.
        m_canonFeedback.Position = this.Position;
        m_canonFeedback.ShootParameter = this.ShootParameter;
        m_canonFeedback.InitializePosition(Position);

        // warning position
        Vector3 positionToShootAt = m_direction == null ? m_targetTransform.position - Position : m_direction.Value;
        positionToShootAt.y = 0;
        positionToShootAt.Normalize();

        // The marker travels for 2 seconds to half a unit past Range along the flattened aim,
        // raised 0.005 to sit just above the ground. A cannon at the origin with aim (0,0,1) and
        // Range 30 sends it to (0,0.005,30.5).
        float depassement = m_canon.Range + 0.5f;

        Vector3 finalPosition = Position + positionToShootAt * depassement;
        finalPosition.y = 0;

        TweenPosition.Begin(m_canonFeedback.WarningObject, 2, finalPosition + new Vector3(0, 0.005f, 0));
    }

    /// <summary>
    /// Returns the distance from a point to the aim line through the target, measured on the ground
    /// plane; a point too far from the unit or from the range end, or a dead cannon, gives
    /// float.MaxValue.
    /// </summary>
    public float GetDistanceToLine(Vector3 pointPosition) {
        // The aim here is taken from the marker position.
        Vector3 direction = m_targetTransform.position - Position;
        direction.y = 0;
        // Distance of the point to the line through the target along direction: |d x v| / |d|.
        // For direction (1,0,1), target at the origin and point (2,0,0): 2/1.414 ≈ 1.41.
        Vector3 toPoint = pointPosition - m_targetTransform.position;
        float up = Mathf.Abs(direction.x * toPoint.z - direction.z * toPoint.x);
        float down = direction.magnitude;

        direction.Normalize();

        float depassement = m_canon.Range + 0.5f;

        Vector3 finalPosition = Position + direction * depassement;
        Vector3 fpPosition = pointPosition - finalPosition;

        // A point counts only if it lies within Range of the cannon and within Range of the spot
        // Range + 0.5 along the aim. With Range 30, that is the overlap of two 30-unit spheres
        // whose centres are 30.5 apart.
        if(fpPosition.magnitude > m_canon.Range || (pointPosition - this.Position).magnitude > m_canon.Range || this.IsDead) {
            return float.MaxValue;
        }

        float distance = up / down;
        return distance;
    }

    /// <summary>
    /// Recomputes the squad's centre of mass before removing the cannon from it, then tears down
    /// the lines and the warning marker.
    /// </summary>
    protected override void InternalKill() {
        Squad.ComputeCenterOfMass();
        Squad.Remove(this);

        m_canonFeedback.InternalKill();

        // The sound and the death clip are chosen by upgrade level 1 to 3, and the largest model
        // also raises the smoke by one unit. Other levels build a sound name but play no clip.
        AudioController.Play("Fol_Veh_Canon0" + m_canon.UpgradeLevel + "_Death");
        float offsetY = 0;
        if(m_canon.UpgradeLevel == 1) {
            GameObject.GetComponentInChildren<Animation>().Play("TW_ArtillerySmallA@Death_01");
        } else if(m_canon.UpgradeLevel == 2) {
            GameObject.GetComponentInChildren<Animation>().Play("TW_ArtilleryMediumA@Death_01");
        } else if(m_canon.UpgradeLevel == 3) {
            GameObject.GetComponentInChildren<Animation>().Play("TW_ArtilleryBigA@Death_01");
            offsetY = 1;
        }
        // Canon is not a MonoBehaviour, so the smoke coroutine runs on the cannon's component.
        m_canon.StartCoroutine(CreateSmoke(offsetY));

        OnKillArmoredUnit();
        ResetColorVehicle();
    }



    /// <summary>
    /// Waits 0.1 seconds, then spawns smoke one unit off the cannon on both x and z.
    /// </summary>
    IEnumerator CreateSmoke(float offsetY) {
        yield return new WaitForSeconds(0.1f);

        //Smoke
        GameObject o = GameObjectExtension.Instantiate("Feedbacks/Smoke", m_canon.transform.position + new Vector3(1, offsetY, 1), Quaternion.identity);
    }

    /// <summary>
    /// Sets the two shader colours on every cannon part. The second and third barrels are skipped
    /// when a prefab lacks them.
    /// </summary>
    protected void SetMaterialColor() {
        m_canon.Visual.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
        m_canon.Visual.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);

        m_canon.Top.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
        m_canon.Top.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);

        m_canon.Canon.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
        m_canon.Canon.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);

        if(m_canon.Canon2 != null) {
            m_canon.Canon2.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
            m_canon.Canon2.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);
        }
        if(m_canon.Canon3 != null) {
            m_canon.Canon3.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
            m_canon.Canon3.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);
        }
    }

    /// <summary>
    /// Tints the same parts as SetMaterialColor, but the enemy colour's alpha carries the remaining
    /// life fraction, for example 0.3 at 30% life.
    /// </summary>
    protected void SetPaintingPercent(float remainingLifePercent) {
        Color playerColor = GameTools.PlayerColor;
        Color enemyColor = GameTools.EnemyColor;
        enemyColor.a = remainingLifePercent;

        m_canon.Visual.renderer.material.SetColor("_MyColor", playerColor);
        m_canon.Visual.renderer.material.SetColor("_TheirColor", enemyColor);

        m_canon.Top.renderer.material.SetColor("_MyColor", playerColor);
        m_canon.Top.renderer.material.SetColor("_TheirColor", enemyColor);

        m_canon.Canon.renderer.material.SetColor("_MyColor", playerColor);
        m_canon.Canon.renderer.material.SetColor("_TheirColor", enemyColor);

        if(m_canon.Canon2 != null) {
            m_canon.Canon2.renderer.material.SetColor("_MyColor", playerColor);
            m_canon.Canon2.renderer.material.SetColor("_TheirColor", enemyColor);
        }
        if(m_canon.Canon3 != null) {
            m_canon.Canon3.renderer.material.SetColor("_MyColor", playerColor);
            m_canon.Canon3.renderer.material.SetColor("_TheirColor", enemyColor);
        }
    }

    protected override void InternalHit() {
        // Divides current life by the starting life recorded in Initialize: 300 of 1000 gives 0.3.
        float remainingLifePercent = (float)Life / (float)m_initialLife;
        Texture modifiedImage = null;
        SetPaintingPercent(remainingLifePercent);

        // A hit animation is added only when none is running, so rapid hits do not stack several.
        if(GetAnimation<UnitAnimationHit>() == null) {
            Animations.Add(new UnitAnimationHit("Hit"));
        }
    }

    /// <summary>
    /// Returns the marker position when aiming at a marker, and the cannon's own position
    /// otherwise.
    /// </summary>
    public Vector3 GetDestination() {
        if(m_direction == null) {
            return m_targetTransform.position;
        } else {
            return Position;
        }
    }

    public override void Shoot() {
        // The first shot clears Target once and drops the flag; later shots keep their target.
        if(m_test) {
            Target = null;
            m_test = false;
        }

        float range = ShootParameter;
        // Both bounds are 30, so the ball flies at 30 units per second and lives range / 30
        // seconds. A range of 30 gives 1 second.
        float ejectionVelocity = Random.Range(30, 30);
        float lifeTime = range / ejectionVelocity;
        Vector3 o_targetPosition = Vector3.zero;

        Vector3 direction;
        if(m_direction == null) {
            direction = m_targetTransform.position - Position;
        } else {
            direction = m_direction.Value;
            // Only a free direction sets a bullet target, ten units along that direction; marker
            // aims leave it at the zero vector.
            o_targetPosition = Position + direction * 10f;
        }
        direction.y = 0;
        direction.Normalize();

        Vector3 startPosition = Position;
        Vector3 positionGizmo = startPosition + direction * 2;
        Vector3 topPosition = positionGizmo + direction * 3;
        Vector3 targetPosition = startPosition + direction * range;
        Vector3 targetPosition2 = startPosition + direction * (range - 2f);

        targetPosition.y = 0f;

        // The ball starts half a unit above the cannon's base.
        startPosition.y += 0.5f;

        // The bullet comes from a pool, so position, activation, renderers and every bullet field
        // are set on each shot.
        GameObject bullet = PoolManager.Spawn(Resources.Load("Soldiers/CanonBullet") as GameObject);
        bullet.transform.position = startPosition;
        bullet.SetActive(true);

        GameObject model = bullet.transform.FindChild("TW_CannonBallA").gameObject;
        // The ball swaps the colour slots used on the cannon's own parts.
        model.renderer.material.SetColor("_MyColor", GameTools.EnemyColor);
        model.renderer.material.SetColor("_TheirColor", GameTools.PlayerColor);



        MeshRenderer[] meshRenderers = bullet.GetComponentsInChildren<MeshRenderer>();
        foreach(MeshRenderer meshRenderer in meshRenderers) {
            meshRenderer.enabled = true;
        }

        bullet.GetComponent<CanonBullet>().Target = o_targetPosition;
        bullet.GetComponent<CanonBullet>().WarningObject = m_canonFeedback.WarningObject;
        // Damage and area come from TeamInformation, which SetTeamInformation filled from the
        // cannon's component.
        bullet.GetComponent<CanonBullet>().Damage = this.TeamInformation.ShootDamage;
        bullet.GetComponent<CanonBullet>().AreaDamageSqr = this.TeamInformation.ShootAreaDamage;
        bullet.GetComponent<CanonBullet>().Velocity = ejectionVelocity * direction;
        bullet.GetComponent<CanonBullet>().LifeTime = lifeTime;
        bullet.GetComponent<CanonBullet>().ExplosionOffset = new Vector3(-0.5f, 0, -0.45f);
        bullet.GetComponent<CanonBullet>().Initialize();
        // A reused pooled bullet keeps its MacroItemInformation, which is only added once.
        bullet.GetOrAddComponent<MacroItemInformation>().MacroTileIndex = this.Squad.MacroItemInformations.MacroTileIndex;
    }

    List<Unit> m_unitsToShoot = new List<Unit>();
    /// <summary>
    /// Rechecks at most every 0.1 seconds. A current target is kept while it is alive or a leader
    /// and within ShootRange on the ground plane. Otherwise the nearest unit within 1.5 times
    /// ShootRange becomes the target, and Target stays null if none is near.
    /// </summary>
    public override void FindTarget(List<Squad> squadsInRange) {
        if(TimeNextTargetCheck > Time.time) {
            return;
        }
        if(Target != null) {
            if(Target.IsLeader || !Target.IsDead) {
                Vector3 vector = (Target.Position - Position);
                vector.y = 0;
                if(vector.sqrMagnitude < TeamInformation.ShootRange * TeamInformation.ShootRange) {
                    return;
                }
            }
        }
        // The list is a reused field, cleared on each search and refilled with every unit of the
        // given squads.
        m_unitsToShoot.Clear();
        for(int i = 0; i < squadsInRange.Count; i++) {
            m_unitsToShoot.AddRange(squadsInRange[i].Units);
        }
        Target = null;

        //Find new target
        Vector3 vector1 = Vector3.zero;
        Vector3 vectorBestTarget = Vector3.zero;
        float distanceBestTarget = float.MaxValue;

        for(int i = 0; i < m_unitsToShoot.Count; ++i) {
            Unit unit = m_unitsToShoot[i];

            if(unit == null) {
                continue;
            }

            vector1 = unit.Position - Position;
            vector1.y = 0;

            float distanceTarget = vector1.sqrMagnitude;
            // Compares squared distances. With ShootRange 30 the limit is 45 units, so a unit 40
            // away qualifies (1600 < 2025).
            if(distanceTarget < TeamInformation.ShootRange * 1.5f * TeamInformation.ShootRange * 1.5f) {

                if(distanceTarget < distanceBestTarget) {
                    distanceBestTarget = distanceTarget;
                    vectorBestTarget = vector1;
                    Target = unit;
                }
            }
        }

        TimeNextTargetCheck = Time.time + 0.1f;
    }

    private CanonMonoBehavior m_canon;
    /// <summary>
    /// Null means the cannon aims at a marker found by InitializePosition; a value gives a free aim
    /// direction.
    /// </summary>
    private Vector3? m_direction = null;
    CanonFeedback m_canonFeedback = new CanonFeedback();
    /// <summary>
    /// Marker the cannon aims at, set only on the marker path of InitializePosition.
    /// </summary>
    private Transform m_targetTransform;

    private int m_initialLife;
    /// <summary>
    /// Cleared by the first Shoot, together with Target.
    /// </summary>
    private bool m_test = true;

    /// <summary>
    /// -1 means no column was given; InitializePosition then skips the marker lookup unless a
    /// direction is set.
    /// </summary>
    int m_columnToDefend = -1;
    int m_lineToDefend = -1;
}
