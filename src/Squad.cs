/*
 * Squad keeps a list of units and drives them each frame through Update. Update ticks the
 * behaviour tree and gathers enemy squads whose rectangle, widened by shoot range, overlaps this
 * squad's rectangle. It then walks the units backward: it rebuilds the min/max bounds, resolves
 * contact kills for team 0, runs the leader capture and revival timers, steps each unit and fires.
 * The count of moving units decides when the presence grid is built or dropped and when the box
 * collider is refitted. The range test reads this squad's bounds from the previous Update, before
 * they are rebuilt. Center of mass is recomputed after each Add or Remove and at the end of each
 * Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Squad : IScriptOwner
{
    public const float ONE_FRAME_FREQUENCY = 0.016f;
    /// <summary>
    /// Team 0 is the one that gets the on-screen squad UI, the contact-kill checks, the player
    /// footstep audio and the warnings aimed at it.
    /// </summary>
    public const int Player = 0;

    private bool m_focusable = true;

    public BehaviorTree AITree;

    public bool DisableShoot = false;

    public string FormationName;
    public int InitialCount;

    public float MoveTimer;

    /// <summary>
    /// Update overwrites this with the horizontal direction from the center of mass to the average
    /// destination. When that vector is zero, the previous value is kept, so the unnormalized
    /// default can survive until the squad first moves.
    /// </summary>
    public Vector3 LastDirection = new Vector3(1, 0, 1);

    public Squad TargetSquad;

    public int Team;

    public TeamInformation TeamInformation;
    private bool m_invulnerable = false;
    /// <summary>
    /// The setter pushes the value only to units already in the list; units added later through Add
    /// keep their own setting.
    /// </summary>
    public bool Invulnerable
    {
        get { return m_invulnerable; }
        set
        {
            m_invulnerable = value;

            foreach (Unit unit in m_units)
            {
                unit.Invulnerable = m_invulnerable;
            }
        }
    }

    private bool m_invulnerableTuto = false;
    public bool InvulnerableTuto
    {
        get { return m_invulnerableTuto; }
        set
        {
            m_invulnerableTuto = value;

            foreach (Unit unit in m_units)
            {
                unit.InvulnerableTuto = m_invulnerableTuto;
            }
        }
    }

    private bool m_enabled = false;
    public bool Enabled
    {
        get { return m_enabled; }
        set { m_enabled = value; }
    }

    /// <summary>
    /// True to disable movement.
    /// </summary>
    private bool m_paused = false;
    /// <summary>
    /// While true, Update stops right after the AI tick and target cleanup, so units are not
    /// stepped, bounds are not rebuilt and nobody fires.
    /// </summary>
    public bool Paused
    {
        get { return m_paused; }
        set { m_paused = value; }
    }

    private bool m_resume = false;
    public bool Resume
    {
        get { return m_resume; }
        set { m_resume = value; }
    }

    public bool ForceDontUsePathfinding = false;

    #region Array like access

    public Vector3 DeathPosition = new Vector3();
    public string DailyQuestWhenDead;
    public System.Action OnDeath;
    public bool ForceKillUnits
    {
        get { return m_forceKillunit; }
        set { m_forceKillunit = value; }
    }

    private bool m_powerUpConsumed;
    public bool PowerUpConsumed
    {
        get { return m_powerUpConsumed; }
        set { m_powerUpConsumed = value; }
    }

    #region New Shoot System
    /// <summary>
    /// Si la squad est arreté ou non pour tirer
    /// </summary>
    public bool IsStoppedToFire = false;
    
    #endregion

    /// <summary>
    /// Units exposes this same list, so edits made through it skip the owner assignment and
    /// center-of-mass refresh that Add and Remove do.
    /// </summary>
    private readonly List<Unit> m_units = new List<Unit>();

    public List<Unit> Units
    {
        get { return m_units; }
    }

    private bool m_forceKillunit = false;

    public int Count
    {
        get { return m_units.Count; }
    }

    /// <summary>
    /// Writing through the indexer neither sets the unit's Squad nor recomputes the center of mass.
    /// </summary>
    public Unit this[int key]
    {
        get { return m_units[key]; }
        set { m_units[key] = value; }
    }

    /// <summary>
    /// Spacing and Radius both read the first unit and return 0 for an empty squad.
    /// </summary>
    public float Spacing
    {
        get
        {
            if (m_units.Count == 0)
            {
                return (0);
            }

            return (m_units[0].Spacing);
        }
    }

    public float Radius
    {
        get
        {
            if (m_units.Count == 0)
            {
                return (0);
            }

            return (m_units[0].Radius);
        }
    }
    #endregion

    public bool RepositionSquad;

    public Unit Leader;

    /// <summary>
    /// Warning.
    /// </summary>
    public bool ShowWarningUI = false;
    public bool PersistantWarningUI = false;

    public string ShowWarningUITexture;

    private GameObject m_warningGo;
    private bool m_warningUIShown = false;

    private TweenScale m_warningTween;

    public LineNormal CurrentLine;
    public bool DontActiveDestroyHistory;

    public Vector3 LeaderPosition;

    /// <summary>
    /// The target position (used for normal solidiers at least).
    /// </summary>
    private Vector3 m_lastDestination = Vector3.one * float.MaxValue;
    public Vector3 LastDestination
    {
        get { return m_lastDestination; }
        set
        {
            m_lastDestination = value;
        }
    }

    /// <summary>
    /// Holds the previous frame's count of moving units until Update overwrites it. Comparing the
    /// old and new counts triggers the presence-grid changes.
    /// </summary>
    public int CurrentlyMoving { get; set; }

    private readonly GameObject m_playerUi;

    private readonly GameObject m_squadCollider;
    private static UnityEngine.Object m_squadColliderPrefab;
    public GameObject SquadCollider
    {
        get { return m_squadCollider; }
    }

    public Unit SpecialUnit;

    public bool DisableSelection = false;

    private Vector3 m_centerOfMass;
    public Vector3 CenterOfMass
    {
        get
        {
            return m_centerOfMass;
        }
    }

    /// <summary>
    /// Averages the two units around the middle index and shifts one index past a Mercenary. With 5
    /// units the indices are 2 and 1; if unit 2 is a Mercenary the result averages units 3 and 1,
    /// and if unit 1 is one it averages 2 and 3. Below 3 units it returns unit 1, or unit 0 when
    /// there is one unit or unit 1 is a Mercenary.
    /// </summary>
    public Vector3 MiddleOfSoldierSquad
    {
        get
        {
            int tmpIdx1 = m_units.Count / 2;
            int tmpIdx2 = tmpIdx1 - 1;
            if (m_units.Count < 3)
            {
                if (m_units.Count < 2 || m_units[1] is Mercenary)
                    return m_units[0].Position;
                else
                    return m_units[1].Position;
            }
            else
            {
                if(m_units[tmpIdx1] is Mercenary)
                {
                    tmpIdx1++;
                }
                else if (m_units[tmpIdx2] is Mercenary)
                {
                    tmpIdx2 = tmpIdx1 + 1;
                }

                return (m_units[tmpIdx1].Position + m_units[tmpIdx2].Position) * 0.5f;
            }
        }
    }

    public Unit FirstUnit
    {
        get
        {
            if (m_units.Count == 0)
            {
                return null;
            }

            return m_units[0];
        }
    }

    /// <summary>
    /// Adds 0.8 on x and z to the box collider's size on top of the squad's bounds.
    /// </summary>
    private static Vector3 s_squadColliderSizeCorrection = new Vector3(0.8f, 0, 0.8f);

    private Vector3 m_squadCenter;
    /// <summary>
    /// Bounds on x and z only, with y kept at 0. Update resets them to inverted extremes before
    /// rebuilding. An empty squad keeps min at float.MaxValue and max at float.MinValue, which
    /// fails every range overlap test in both directions.
    /// </summary>
    public Vector3 m_max;
    public Vector3 Max
    {
        get { return m_max; }
    }
    public Vector3 m_min;
    public Vector3 Min
    {
        get { return m_min; }
    }

    public bool FollowerSquad = false;
    public bool KillSquad = false;
    /// <summary>
    /// Makes the KillSquad sequence in Update run only once.
    /// </summary>
    private bool m_squadKilled = false;

    #region PowerUps
    private bool m_rotateAllSquad;
    public bool RotateAllSquad
    {
        get { return m_rotateAllSquad; }
        set { m_rotateAllSquad = value; }
    }
    #endregion

    /// <summary>
    /// Reused each Update and cleared before the range scan, so it only holds enemies found this
    /// frame.
    /// </summary>
    private readonly List<Squad> squadsInRange = new List<Squad>();

    private float m_lastAttackTime = 0;
    public bool IsAttacking
    {
        // True for 0.3 s after the last frame in which a unit fired while it had a target.
        get { return Time.time - m_lastAttackTime < 0.3f; }
    }

    /// <summary>
    /// Null means every position counts as free in IsPositionFree.
    /// </summary>
    private PresenceGrid m_presences;

    private static Object m_prisonnerPrefab;
    /// <summary>
    /// Set while a dead leader is held as prisoner. It stops the 1 s capture timer from being reset
    /// each frame, and it is cleared only after the post-revival wait runs out.
    /// </summary>
    public bool m_removing;
    private readonly Vector3 prisonnerOffset = new Vector3(0f, 0f, 0f);
    /// <summary>
    /// Countdown decremented in Update. It is set to float.MaxValue during capture and to 0.2 on
    /// revival, and each unit's UpdateInternal receives true while it is positive.
    /// </summary>
    public float m_waitForMove;

    private GameObject m_squadContainer;
    public GameObject SquadContainer
    {
        get { return m_squadContainer; }
    }

    private MacroItemInformationUnit m_macroItemInformations;
    /// <summary>
    /// Created on first read with MacroTileIndex -1, which the contact check treats as having no
    /// macro tile.
    /// </summary>
    public MacroItemInformationUnit MacroItemInformations
    {
        get
        {
            if (m_macroItemInformations == null)
            {
                m_macroItemInformations = new MacroItemInformationUnit();
                m_macroItemInformations.MacroTileIndex = -1;
            }
            return m_macroItemInformations;
        }
        set { m_macroItemInformations = value; }
    }

    /// <summary>
    /// Builds a squad with an initial count of 1.
    /// </summary>
    public Squad(int team) : this(team, 1)
    {
    }

    /// <summary>
    /// The prefabs are loaded once into static fields and shared by all squads. With
    /// noSquadCollider set, m_squadCollider stays null and Update skips collider refitting.
    /// </summary>
    public Squad(int team, int count, bool noSquadCollider = false)
    {
        if (Team == 0)
        {
            CurrentLine = new LineNormal();
        }

        Team = team;
        InitialCount = count;

        if (m_squadColliderPrefab == null)
        {
            m_squadColliderPrefab = Resources.Load("Soldiers/SquadCollider");
        }

        if(m_prisonnerPrefab == null)
        {
            m_prisonnerPrefab = Resources.Load("Prisonner");
        }

        if (!noSquadCollider)
        {
            // The collider is spawned at float.MaxValue on every axis and stays there until an
            // Update with moving units positions and sizes it.
            m_squadCollider = Object.Instantiate(m_squadColliderPrefab, new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), Quaternion.identity) as GameObject;
            m_squadCollider.GetComponent<SquadCollider>().Squad = this;
        }

        // Only team 0 gets the player squad UI, and only when a WarningsParent object exists in
        // the scene.
        if (team == 0)
        {
            var warningsParent = GameObject.Find("WarningsParent");
            if (warningsParent != null)
            {
                m_playerUi = GameObjectExtension.Instantiate("Feedbacks/PlayerSquadUI", Vector3.zero, Quaternion.identity);
                m_playerUi.GetComponent<PlayerSquadUI>().Squad = this;
                GenericTool.SetParentNGUI(m_playerUi, warningsParent);
            }
            else
            {
                Debug.LogError("pas de parent pour les squads");
            }
        }

        if (m_squadContainer == null && team == 102)
        {
            m_squadContainer = new GameObject();
            m_squadContainer.name = "SquadContainerTeam" + team;
        }

        RotateAllSquad = false;
        m_powerUpConsumed = false;
    }

    /// <summary>
    /// Destroys the spawned UI and collider objects, then invokes OnDeath if it is set.
    /// </summary>
    public void OnDestroy()
    {
        if (m_playerUi != null)
        {
            Object.Destroy(m_playerUi);
        }

        if (m_squadCollider != null)
        {
            Object.Destroy(m_squadCollider);
        }

        if (OnDeath != null)
        {
            OnDeath();
        }
    }

    internal void LateUpdate()
    {
        foreach (Unit unit in m_units)
        {
            unit.LateUpdate();
        }
    }

    internal void Update()
    {
        if (ShowWarningUI)
        {
            // A non-persistent warning is checked only until it has been shown once; a persistent
            // one is checked every frame.
            if (!m_warningUIShown || PersistantWarningUI)
            {
                CheckShowWarning(PersistantWarningUI);
            }
        }

        if (AITree != null)
        {
            AITree.Update();
        }

        // Drops the target as soon as the target squad has no units left.
        if (TargetSquad != null && TargetSquad.Count == 0)
        {
            TargetSquad = null;
        }

        if (Paused)
        {
            return;
        }

        {
            Vector3 tmp = ComputeCenterOfDestination() - CenterOfMass;

            tmp.y = 0;

            if (tmp != Vector3.zero)
            {
                LastDirection = tmp.normalized;
            }
        }

        MoveTimer += Time.deltaTime;
        m_waitForMove -= Time.deltaTime;

        var movingCount = 0;

        squadsInRange.Clear();

        // The rectangle overlap test widens this squad's bounds by shoot range. For example, with
        // min.x 10, range 5 and other max.x 4, 10 - 5 = 5 > 4, so the other squad is skipped.
        float shootRange = TeamInformation.ShootRange;
        for (int j = 0; j < SoldiersManager.Instance.SquadCount; j++)
        {
            Squad otherSquad = SoldiersManager.Instance.GetSquad(j);
            if (!TeamInformations.Instance.IsEnemyTeam(otherSquad.Team, Team))
            {
                continue;
            }

            if (m_min.x - shootRange > otherSquad.Max.x || m_min.z - shootRange > otherSquad.Max.z || m_max.x + shootRange < otherSquad.Min.x || m_max.z + shootRange < otherSquad.Min.z)
            {
                continue;
            }

            squadsInRange.Add(otherSquad);
        }

        m_min = new Vector3(float.MaxValue, 0f, float.MaxValue);
        m_max = new Vector3(float.MinValue, 0f, float.MinValue);

        //On reconstruit les bornes de la squad
        //Et on gère les find target. 
        int i = Count - 1;
        // Walks from the last unit to the first, and null entries skip every per-unit step.
        for (; i >= 0; i--)
        {
            Unit unit = m_units[i];

            if (unit == null)
            {
                continue;
            }

            if (unit.Position.x < m_min.x)
                m_min.x = unit.Position.x;

            if (unit.Position.z < m_min.z)
                m_min.z = unit.Position.z;

            if (unit.Position.x > m_max.x)
                m_max.x = unit.Position.x;

            if (unit.Position.z > m_max.z)
                m_max.z = unit.Position.z;

            // Contact checks run for living team 0 units and are spread over 4 frames. A unit with
            // Index 6 checks only on frames where frameCount % 4 == 2.
            if (Team == 0 && !unit.IsDead && Time.frameCount % 4 == unit.Index % 4)
            {
                float minDist = float.MaxValue;
                for (int j = 0; j < squadsInRange.Count; ++j)
                {
                    Squad otherSquad = squadsInRange[j];
                    int enemyUnitCount = otherSquad.Units.Count;
                    for (int k = 0; k < enemyUnitCount; ++k)
                    {
                        Unit enemyUnit = otherSquad.Units[k];

                        // Dead leaders pass this filter so they can still be chosen as targets;
                        // the check at the contact test below excludes them from contact kills.
                        if ((enemyUnit.IsDead && !enemyUnit.IsLeader) || unit.IsDead || !enemyUnit.KillOnTouch || enemyUnit.Inactive)
                        {
                            continue;
                        }

                        var dist = (unit.Position - enemyUnit.Position).sqrMagnitude;
                        // Targets are picked by squared distance, and Mercenary units are never
                        // given a target here.
                        if ((dist < minDist) && enemyUnit.Focusable && !(unit is Mercenary))
                        {
                            minDist = dist;
                            unit.Target = enemyUnit;
                        }


                        // Contact means the squared distance is under the enemy's squared radius.
                        // The break stops scanning that enemy squad after one contact is resolved.
                        if (dist < (enemyUnit.Radius * enemyUnit.Radius))
                        {
                            if (!enemyUnit.IsDead || !enemyUnit.IsLeader)
                            {
                                var macroItem = enemyUnit.Squad.MacroItemInformations;
                                if (macroItem.MacroTileIndex != -1)
                                {
                                    GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(1, macroItem.MacroTileIndex);
                                    // DisableLoseSoldier stays true only across the kill that
                                    // follows; both branches reset it to false.
                                    GameHistoriesManager.Instance.DisableLoseSoldier = true;
                                }
                                // This only fires when the enemy squad has no macro tile
                                // (the getter's default index of -1).
                                if (macroItem.MacroTileIndex == -1 && !(enemyUnit is BossGeneric) && PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.Invincibility)
                                {
                                    enemyUnit.Kill(true, 0f);
                                    enemyUnit.HardDeath = true;
                                    GameHistoriesManager.Instance.DisableLoseSoldier = false;
                                    break;
                                }
                                else
                                {
                                    // Outside the Invincibility case, the player unit is the one
                                    // that dies on contact.
                                    unit.Kill(true, 0f);
                                    unit.HardDeath = true;
                                }
                                GameHistoriesManager.Instance.DisableLoseSoldier = false;
                                break;
                            }
                        }
                    }

                    // Once the player unit has died, the remaining enemy squads are not scanned
                    // for it.
                    if (unit.IsDead)
                    {
                        break;
                    }
                }
            }

            if (KillSquad == false)
            {
                //remove bubble si leader mort plus longtemps.
                if (unit.IsLeader && unit.IsDead)
                {
                    // The capture lasts about 1 s. The first dead frame sets the timer below,
                    // later frames count it down, and RemoveBubble revives the leader once it
                    // drops below 0.
                    unit.PrisonnerTimer -= Time.deltaTime;
                    if (unit.PrisonnerTimer < 0)
                    {
                        RemoveBubble(unit);
                    }
                }

                if (unit.IsLeader)
                {
                    LeaderPosition = unit.Position;
                }

                //On a perdu le leader
                if (unit.IsLeader && unit.IsDead)
                {
                    if (unit.Prisonner == null)
                    {
                        AudioController.Play("Gui_BubbleCaptureLeader_Intro");

                        // Places the bubble on the UI camera at the leader's screen spot. The
                        // world point goes through the main camera's viewport with z zeroed, then
                        // back into UI-camera world space.
                        Vector3 position = Camera.main.WorldToViewportPoint(LeaderPosition + prisonnerOffset);
                        position.z = 0;
                        position = UI.Instance.CameraUI.ViewportToWorldPoint(position);

                        var prisonners = GameObject.Find("PrisonnersParent");
                        unit.Prisonner = GameObjectExtension.Instantiate("Feedbacks/Prisonner", position, Quaternion.identity);
                        GenericTool.SetParentNGUI(unit.Prisonner, prisonners);
                    }

                    unit.Hide();
                    unit.Flag.renderer.enabled = false;

                    unit.Prisonner.GetComponent<PrisonnerSoldier>().Squad = this;

                    // Setting the timer only on the first captured frame keeps the countdown
                    // running instead of restarting it each frame.
                    if (!m_removing)
                    {
                        unit.PrisonnerTimer = 1.0f;
                    }
                    m_removing = true;
                    m_waitForMove = float.MaxValue;
                    // The break ends the walk for this frame, so units at lower indices are not
                    // stepped, bounded or fired.
                    break;
                }
            }

            // Ends capture mode once the 0.2 s post-revival wait has run out.
            if (unit.IsLeader && m_waitForMove < 0f && m_removing)
            {
                m_removing = false;
            }

            // A MercenaryGatling that is defending is not counted as moving.
            if (unit.UpdateInternal(m_waitForMove > 0f))
            {
                MercenaryGatling gat = unit as MercenaryGatling;

                if (gat == null || !gat.IsDefending())
                {
                    movingCount++;
                }
            }

            // Firing is skipped when Life is below 0, so a Life of exactly 0 still reaches the
            // firing step.
            if (DisableShoot || unit.Life < 0 || !unit.Focusable)
            {
                continue;
            }

            // Target search and Shoot run only once ShootTimer has reached 0 or below. Target
            // search is further limited by TimeNextTargetCheck.
            if (unit.ShootTimer > 0)
            {
                unit.ShootTimer -= Time.deltaTime;
            }
            else
            {
                if (unit.TimeNextTargetCheck <= Time.time)
                {
                    unit.FindTarget(squadsInRange);
                }

                if (unit.Target != null)
                {
                    m_lastAttackTime = Time.time;
                }

                unit.Shoot();
            }
        }

        // An empty squad returns here, leaving CurrentlyMoving, the center of mass and the
        // collider as they were.
        if (m_units.Count == 0)
        {
            return;
        }

        if (CurrentlyMoving > 0)
        {
            // The grid is built on the frame movement drops from some units to none. The else
            // branch clears it when movement starts from none.
            if (movingCount == 0)
            {
                BuildPresenceGrid();
            }

            //Lancer l'audio des pas des soldats.
            if (Team == 0)
            {
                AudioController.Play("Fol_Ply_Run_GroupSmall_Lp");
            }
        }
        else
        {
            if (movingCount > 0)
            {
                ClearPresenceGrid();
            }

            if (Team == 0)
            {
                AudioController.Stop("Fol_Ply_Run_GroupSmall_Lp");
            }
        }

        CurrentlyMoving = movingCount;

        ComputeCenterOfMass();

        // The collider is refitted only while units move. It is centered on the bounds at y 0 with
        // a height of 2.
        if (CurrentlyMoving > 0 && m_squadCollider != null)
        {
            m_squadCenter = new Vector3((m_max.x + m_min.x) * 0.5f, 0f, (m_max.z + m_min.z) * 0.5f);
            m_squadCollider.transform.position = m_squadCenter;
            m_squadCollider.GetComponent<BoxCollider>().size = s_squadColliderSizeCorrection + new Vector3(m_max.x - m_min.x, 2, m_max.z - m_min.z);
        }

        // The mass kill runs once and is blocked while InvulnerableTuto is set. Units are ordered
        // by UnitDistanceComparer from LeaderPosition and get death delays stepped by 0.05 s, so 4
        // units get 0, 0.05, 0.10 and 0.15.
        if (KillSquad && (!m_squadKilled && !InvulnerableTuto))
        {
            m_squadKilled = true;

            UnitDistanceComparer comparer = new UnitDistanceComparer();
            comparer.StartPosition = LeaderPosition;
            m_units.Sort(comparer);

            float deathTimer = 0.0f;

            foreach (Unit unit in m_units)
            {
                unit.Kill(true, deathTimer);
                deathTimer += 0.05f;
            }

            // Only non-player squads report the kill to the combo system.
            if (Team != 0)
            {
                ClassicGameplay.Instance.SquadKilledToCombo(LeaderPosition);
            }
        }
    }

    /// <summary>
    /// Revives a captured leader with Life 1 and stops its bubble. The 0.2 s wait it sets is the
    /// one that ends capture mode in Update.
    /// </summary>
    public void RemoveBubble (Unit unit)
    {
        if (unit.IsLeader)
        {
            unit.Show();

            if (unit.Prisonner != null)
            {
                unit.Prisonner.GetComponent<PrisonnerSoldier>().Stop();
            }
            unit.Prisonner = null;
            
            unit.Life = 1;
            unit.IsDead = false;
            m_waitForMove = 0.2f;
        }
    }

    private void CheckShowWarning(bool keepWarning = false)
    {
        bool showWarning = false;

        foreach (Squad playerSquad in SoldiersManager.Instance.GetSquads(0) )
        {
            // Horizontal squared distance compared with 100 * 100, so any player squad center
            // within 100 units shows the warning.
            var distance = GenericTool.GetDistanceWithoutYSq(playerSquad.CenterOfMass, CenterOfMass);
            if (distance < 100 * 100)
            {
                showWarning = true;
                break;
            }
        }

        if (showWarning && m_warningGo == null)
        {
            var warningsParent = GameObject.Find("WarningsParent");

            m_warningGo = GameObjectExtension.Instantiate("Feedbacks/WarningUI", Vector3.zero, Quaternion.identity);
            m_warningTween = m_warningGo.GetComponent<TweenScale>();

            Warning warningScript = m_warningGo.GetComponent<Warning>();
            warningScript.Squad = this;
            warningScript.FrontSprite.spriteName = ShowWarningUITexture;

            // With a texture set, the front sprite gets depth 5 and, unless the warning is
            // persistent, a 4 s RemoveTimer.
            if (!string.IsNullOrEmpty(ShowWarningUITexture))
            {
                warningScript.FrontSprite.depth = 5;
                if (!keepWarning)
                {
                    m_warningGo.GetComponent<RemoveTimer>().Timer = 4.0f;
                }
            }
            GenericTool.SetParentNGUI(warningScript.gameObject, warningsParent);
            
            warningScript.Initialize();
            m_warningUIShown = true;
        }
        else if (showWarning && !m_warningTween.enabled)
        {
            m_warningTween.Reset();
            m_warningTween.enabled = true;
        }
    }

    public void Select()
    {
        foreach (var unit in m_units)
        {
            unit.Select();
        }
    }

    public void UnSelect()
    {
        foreach (var unit in m_units)
        {
            unit.UnSelect();
        }
    }

    /// <summary>
    /// Returns false for an empty squad.
    /// </summary>
    public bool IsMoving()
    {
        bool isMoving = false;

        foreach (Unit unit in Units)
        {
            if (unit.IsMoving())
            {
                isMoving = true;
                break;
            }
        }

        return isMoving;
    }

    #region List encapsulation
    /// <summary>
    /// Add and AddRange set the unit's owner before inserting it, then refresh the center of mass.
    /// </summary>
    public void Add(Unit unit)
    {
        unit.Squad = this;
        m_units.Add(unit);
        ComputeCenterOfMass();
    }

    public void AddRange(IEnumerable<Unit> units)
    {
        foreach (Unit newUnit in units)
        {
            newUnit.Squad = this;
        }
        m_units.AddRange(units);
        ComputeCenterOfMass();
    }

    public void Remove(Unit unit)
    {
        m_units.Remove(unit);
        ComputeCenterOfMass();
    }

    public void RemoveAt(int index)
    {
        m_units.RemoveAt(index);
        ComputeCenterOfMass();
    }

    /// <summary>
    /// Clear does not recompute, so CenterOfMass keeps its last value.
    /// </summary>
    public void Clear()
    {
        m_units.Clear();
    }
    #endregion

    public void Stop()
    {
        foreach (Unit unit in m_units)
        {
            unit.Stop();
        }
    }

    #region Computation
    /// <summary>
    /// Averages TargetPosition, not Position, skipping null units and IgnoreCenterOfMass units. A
    /// lone unit always counts, even when it is ignored. For 3 units with one ignored and targets
    /// (0,0,0) and (4,0,2), the result is (2,0,1). An empty squad keeps the previous value.
    /// </summary>
    public void ComputeCenterOfMass()
    {
        if (Count == 0)
        {
            return;
        }

        int nullCount = 0;
        Vector3 newCOM = Vector3.zero;
        for (int i = 0; i < m_units.Count; i++)
        {
            Unit unit = m_units[i];

            if (unit == null ||
                (m_units[i].IgnoreCenterOfMass && m_units.Count > 1))
            {
                Debug.LogWarning("s can't be null");
                nullCount++;
                continue;
            }
            else
            {
                newCOM += unit.TargetPosition;
            }
        }
        newCOM /= Count - nullCount;

        m_centerOfMass = newCOM;
    }

    /// <summary>
    /// Uses the same skipping rule over Destination. It returns zero for an empty squad and falls
    /// back to CenterOfMass whenever the average is exactly the zero vector.
    /// </summary>
    public Vector3 ComputeCenterOfDestination()
    {
        if (Count <= 0)
        {
            return (Vector3.zero);
        }

        int nullCount = 0;
        Vector3 result = Vector3.zero;
        for(int i = 0; i < m_units.Count; ++i)
        {
            if(m_units[i] == null || (m_units[i].IgnoreCenterOfMass && m_units.Count > 1))
            {
                nullCount = nullCount + 1;
            }
            else
            {
                result = result + m_units[i].Destination;
            }
        }
        result /= (Count - nullCount);

        return (result == Vector3.zero ? CenterOfMass : result);
    }
    #endregion

    #region Script
    /// <summary>
    /// Returns quietly when the script is not found. The frequency only takes effect if this call
    /// creates the tree.
    /// </summary>
    public void AddAI(string xmlFileName, float frequency = 0.2f)
    {
        ScriptAsset script = ScriptAssetsManager.GetScript(xmlFileName);

        if (script == null)
        {
            return;
        }

        foreach (var item in script.Actions)
        {
            AddBehaviorNode(item.Copy(), frequency);
        }

        foreach (var item in script.RootSequences)
        {
            AddRootSequence(item.Copy() as RootSequence);
        }
    }

    public void AddBehaviorNode(BehaviorNode node, float frequency = 0.2f)
    {
        if (AITree == null)
        {
            AITree = new BehaviorTree(this, frequency);
        }

        AITree.AddChild(node);
    }

    /// <summary>
    /// A tree created here always ticks at 0.2, whatever frequency a later AddAI passes.
    /// </summary>
    public void AddRootSequence(RootSequence root)
    {
        if (AITree == null)
        {
            AITree = new BehaviorTree(this, 0.2f);
        }

        AITree.AddRootSequence(root);
    }

    #endregion

    /// <summary>
    /// Divides each squared distance by Count as it adds them. Two units at squared distances 4 and
    /// 16 give 2 + 8 = 10. An empty squad returns float.MaxValue.
    /// </summary>
    public float GetAverageDistanceSquared(Vector3 pos)
    {
        if (Count <= 0)
        {
            return (float.MaxValue);
        }

        float result = 0f;
        foreach (Unit unit in m_units)
        {
            result += Vector3.SqrMagnitude(unit.Position - pos) / Count;
        }

        return (result);
    }

    /// <summary>
    /// Returns the smallest squared distance, or float.MaxValue for an empty squad.
    /// </summary>
    public float ClosestDistanceAroundSq(Vector3 pos)
    {
        float result = float.MaxValue;

        foreach (Unit unit in m_units)
        {
            float distance = Vector3.SqrMagnitude(unit.Position - pos);

            if (distance < result)
            {
                result = distance;
            }
        }

        return (result);
    }

    /// <summary>
    /// Returns null for an empty squad. On ties the earlier unit in the list is kept.
    /// </summary>
    public Unit ClosestUnitAroundSq(Vector3 pos)
    {
        float minDistance = float.MaxValue;
        Unit res = null;
        foreach (var unit in m_units)
        {
            var distance = Vector3.SqrMagnitude(unit.Position - pos);
            if (distance < minDistance)
            {
                minDistance = distance;
                res = unit;
            }
        }
        return (res);
    }

    /// <summary>
    /// Needs at least one unit, because FirstUnit is null on an empty squad.
    /// </summary>
    public void SortUnits()
    {
        UnitDistanceComparer comparer = new UnitDistanceComparer();
        comparer.StartPosition = FirstUnit.Position;
        m_units.Sort(comparer);
    }

    #region PresenceGrid System
    public void BuildPresenceGrid()
    {
        m_presences = new PresenceGrid(this);
    }

    public void ClearPresenceGrid()
    {
        m_presences = null;
    }

    internal bool IsPositionFree(Vector3 pos)
    {
        return (m_presences == null || m_presences.IsFree(pos));
    }
    #endregion
}
