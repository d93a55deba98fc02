/*
 * Keeps the scene's list of squads behind a static Instance and acts as the entry point for
 * creating, selecting, moving, splitting, merging and removing them. Squads are built either from
 * a unit prefab or from plain Soldier objects, each placed at a position plus a formation offset.
 * Movement orders clear a squad's presence grid, then go to an even-spacing movement, and fall
 * back to a square-formation movement when that fails. Each frame the Update methods advance every
 * live squad. Empty squads are destroyed and dropped from the list, and destroyed defence items
 * also record history, card drops and daily quest progress. Selection goes through the
 * CurrentSquad setter, so the Select and UnSelect hooks always run in step with the tracked squad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;


public class SoldiersManager : MonoBehaviour
{
	#region Attributes
	
	/// <summary>
	/// Set in Awake and reset to null in OnDestroy, so it is only usable while this component is
	/// alive.
	/// </summary>
	public static SoldiersManager Instance = null;
	/// <summary>
	/// Computed once in Awake from the "Default" layer.
	/// </summary>
	public static int NavmeshPassableMask;

	public bool IsDebug;
	
	public String TextureBottomLeftName;
    public String TextureBottomName;
    public String TextureBottomRightName;
    public String TextureLeftName;
    public String TextureRightName;
    public String TextureTopLeftName;
    public String TextureTopName;
    public String TextureTopRightName;

    /// <summary>
    /// Found lazily by name ("TargetCamera") the first time IsOnScreen runs.
    /// </summary>
    private GameObject m_cameraTarget;

	/// <summary>
	/// Pooled ground markers spawned under new soldiers: the plain cross for team 0, the red cross
	/// for other teams.
	/// </summary>
	private GameObject m_crossPrefab;
	private GameObject m_crossRedPrefab;
	/// <summary>
	/// Backing field for CurrentSquad; assign through the property so the old squad is unselected
	/// and the new one selected.
	/// </summary>
	private Squad m_currentSquad;
	
	/// <summary>
	/// Used when the primary movement refuses a group move, and for every MergeSquads move.
	/// </summary>
	private SoldierMovement m_fallbackMovement;
	private SoldierMovement m_movement;
	
	/// <summary>
	/// Loaded by LoadPrefabs and instantiated as the flag of an enemy leader built by the fallback
	/// path.
	/// </summary>
	private Object m_prefabFlag;
    /// <summary>
    /// Order matters: the Update methods walk it backwards so removal at the current index is
    /// harmless, and FinaliseSplitSquad inserts new squads at the front.
    /// </summary>
    private List<Squad> m_squads;
	private SpriteBatchInfos m_spriteBatchInfos;

	private FeedbacksManager m_feedbacksManager;
	private ShootManager m_shootManager;
	/// <summary>
	/// Looked up lazily by GameObject name the first time a destroyed defence squad is processed.
	/// </summary>
	private DropConfig m_dropConfig;
	
	#endregion
	
	#region Properties

	public int SquadCount
	{
		get
		{
			return m_squads.Count;
		}
	}

	public SoldierMovement Movement
	{
		get
		{
			return m_movement;
		}
	}

    public Squad CurrentSquad
    {
        get
        {
            return m_currentSquad;
        }

        private set
        {
		    // Reassigning the same squad does nothing, so no extra Select or UnSelect call is
		    // made.
		    if (m_currentSquad == value)
			    return;			
		
		    if (m_currentSquad != null)
			    m_currentSquad.UnSelect();
			
		    m_currentSquad = value;
		
		    if (m_currentSquad != null)
			    m_currentSquad.Select();
        }
    }

	public string MovementType
	{
		get
		{
			// Returns the literal text "null" when no movement exists, otherwise the runtime type
			// name of the movement object.
			if (m_movement == null)
				return "null";
			else
				return m_movement.GetType().ToString();
		}
	}

	public SpriteBatchInfos SpriteBatchInfos
	{
		get
		{
			return m_spriteBatchInfos;
		}
	}
		
	public Squad GetSquad(int i) {return m_squads[i];}
	
	/// <summary>
	/// Returns the first squad in list order on the given team that is not the passed squad, or
	/// null if there is none.
	/// </summary>
	public Squad GetOtherSquad(Squad squad, int team)
	{
		for (int i = 0; i < m_squads.Count; ++i)
		{
			if (m_squads[i].Team == team && squad != m_squads[i])
				return m_squads[i];
		}
		return null;
	}

	/// <summary>
	/// The index counts only squads of the given team. With teams [0,1,0], GetSquad(1, 0) skips the
	/// first team-0 squad, passes over team 1, and returns the third squad.
	/// </summary>
	public Squad GetSquad(int index, int team)
	{
		for (int i = 0; i < m_squads.Count; ++i)
		{
			if (m_squads[i].Team == team)
			{
				if (index == 0)
					return m_squads[i];
				else
					index--;
			}
		}
		return null;
	}

	public DropConfig DropConfig
	{
		get
		{
			return m_dropConfig;
		}
	}

	#endregion 
	
	#region MonoBehaviour methods
	
	void OnDestroy()
	{
	    // Clears the singleton first, then tears down the feedback and shot managers that Awake
	    // created.
	    Instance = null;
	    m_feedbacksManager.Destroy();
	    m_shootManager.Destroy();
        m_spriteBatchInfos = null;

	    m_crossRedPrefab = null;
	    m_crossPrefab = null;
	}
	
	void Awake()
	{
		// Instance is set before anything else, so code run during the rest of Awake can already
		// reach this manager.
		Instance = this;
		
		NavmeshPassableMask = GenericTool.GetNavmeshMaskFromLayer("Default");

		m_movement = new SoldierMovementEven(this);
		m_fallbackMovement = new SoldierMovementSquare(this);
        m_squads = new List<Squad>();
	
		// Loads the leader flag prefab; squad creation needs it later.
		LoadPrefabs();

		m_crossPrefab = Resources.Load("Cross") as GameObject;
		m_crossRedPrefab = Resources.Load("CrossRed") as GameObject;

		// Relies on SpriteManager.Instance already existing when this Awake runs.
		m_spriteBatchInfos = SpriteManager.Instance.CreateSpriteBatch("Soldiers", LayerMask.NameToLayer("Squad"));
        
		m_feedbacksManager = new FeedbacksManager();
		m_feedbacksManager.Initialize();

		// Shots draw into the "Soldiers" batch created above.
		m_shootManager = new ShootManager();
		m_shootManager.Initialize();

		FormationsManager.Initialize ();

		ScriptAssetsManager.Precache();
	}
	
	// Use this for initialization
	void Start()
    {
	}

    public void RemoveAllBubble()
    {
        // Empty squads are skipped; every unit of the others has its bubble removed.
        for (int i =  m_squads.Count - 1; i >= 0; i--)
        {
            if (m_squads[i].Count == 0)
                continue;

            foreach (Unit soldier in m_squads[i].Units)
            {
                m_squads[i].RemoveBubble(soldier);
            }
        }

        // Then every exSpriteAnimation anywhere under this object is stopped.
        exSpriteAnimation[] group = this.gameObject.GetComponentsInChildren<exSpriteAnimation>();

        foreach (exSpriteAnimation anim in group)
        {
            anim.Stop();
        }
    }

    void Update()
    {
        // Nothing advances while gameplay is paused or the game is over; LateUpdate checks only
        // the pause.
        if (ClassicGameplay.Instance.GameplayPaused || ClassicGameplay.Instance.State == ClassicGameplay.GameState.GameOver) return;

        // Iterates from the end because CleanSquad(i) removes the element at i without shifting
        // the squads not yet visited.
        for (int i = m_squads.Count - 1; i >= 0; i--)
        {
            Squad squad = m_squads[i];
            if (squad.Count == 0)
            {
                // An empty squad records a destruction only when it has macro item data, history
                // is not suppressed, and its tile index is not -1.
                if (squad.MacroItemInformations != null && squad.DontActiveDestroyHistory == false && squad.MacroItemInformations.MacroTileIndex != -1)
                {
                    GameHistoriesManager.Instance.AddDestroyItem(1, squad.MacroItemInformations.MacroTileIndex);
                    ++ClassicGameplay.Instance.DefenseUnitDestroyed;
					
                    // Item data is looked up by the same tile index and used afterwards for the
                    // item's daily quests.
                    ItemInfos infos = CommonLoader.ItemInfos[squad.MacroItemInformations.MacroTileIndex];

                    if (m_dropConfig == null)
                    {
                        m_dropConfig = GameObject.Find("DropConfig").GetComponent<DropConfig>();
                    }

                    // In VSMe mode the card unlock and the squad's own death quest are skipped,
                    // but the item's daily quests still count.
                    if (!GameTools.IsVSMe())
                    {
                        m_dropConfig.TryUnlockCard(squad.DeathPosition, squad.MacroItemInformations.MacroTileIndex);
                        if (string.IsNullOrEmpty(squad.DailyQuestWhenDead) == false)
                            DailyQuestSingleton.Instance.PushDailyQuest(squad.DailyQuestWhenDead, 1);
                    }

                    UpdateDailyQuest(infos);
                }
                // Every empty squad is destroyed and removed, recorded or not.
                CleanSquad(i);
            }
            else
            {
                m_squads[i].Update();
            }
        }

        // Feedbacks and shots advance once per frame, after all squads.
        m_feedbacksManager.Update();
        m_shootManager.Update();
    }
	
	/// <summary>
	/// Pushes one progress step per id in a comma-separated list. For "a,\r\nb" the split gives "a"
	/// and "\r\nb", and stripping CR and LF yields "a" and "b".
	/// </summary>
	private void UpdateDailyQuest(ItemInfos item)
	{
        if (string.IsNullOrEmpty(item.DailyQuestID) == true)
            return;

        string[] ids = item.DailyQuestID.Split(',');
        foreach (var id in ids)
        {
            string s = id.Replace("\r", string.Empty);
            s = s.Replace("\n", string.Empty) ;
            DailyQuestSingleton.Instance.PushDailyQuest(s, 1);
        }
	}

    void LateUpdate()
    {
        if (ClassicGameplay.Instance.GameplayPaused) return;

        // Reverse order, matching Update; unlike Update this still runs after game over.
        for (int i = m_squads.Count - 1; i >= 0; i--)
        {
            m_squads[i].LateUpdate();
        }
    }

    #endregion

    public void AddSquad(Squad squad)
    {
        // Appends without checking for duplicates and without building the presence grid.
        m_squads.Add(squad);
    }

	/// <summary>
	/// Places count new soldiers behind otherSquad, opposite to its last direction. Probes step
	/// from each sorted unit in turn, and after a full pass over the units step grows by one. A
	/// probe is kept when it is at least 1.5 units from every unit of otherSquad and from every
	/// earlier probe; the presence grid is not consulted.
	/// </summary>
	public Squad CreateSquadOfAroundAnotherSquad(int count, Object prefab, int team, Squad otherSquad)
    {
        int i = 0;
        int step = 1;
        Vector3 direction = -otherSquad.LastDirection;
        List<Unit> units = new List<Unit>(otherSquad.Units);
		// The comparer gets the negated last direction as it is, before the zero fallback and
		// normalisation below.
		UnitXZComparer comparer = new UnitXZComparer() { Direction = direction };
        units.Sort(comparer);

        List<Vector3> finalFormation = new List<Vector3>();

		if (direction == Vector3.zero)
			direction = new Vector3(1.0f, 0.0f, 1.0f);
		direction.Normalize();

        // i carries over between soldiers, so each new soldier starts probing from the unit after
        // the one the last soldier used.
        for (int j = 0; j < count; ++j)
        {
            bool found = false;
            for (int k = 0; k < units.Count; ++k)
            {
                Vector3 pos = units[i].Position;
                Vector3 testPos = pos + (direction * (float)step * 1.0f);

                if (IsPositionAvailable(testPos, finalFormation, otherSquad, 2.0f, false))
                {
                    finalFormation.Add(testPos);
                    found = true;
                }

                i++;

                if (i == units.Count)
                {
                    i = 0;
                    step++;
                }

                if (found)
                    break;
            }

            // A failed full pass increases step again and retries the same soldier.
            if (!found)
            {
                step++;
                --j;
            }
        }

        List<Vector3> finalOffset = new List<Vector3>();

        foreach (Vector3 position in finalFormation)
        {
            // Offsets are taken relative to otherSquad's centre of mass, which is also the new
            // squad's origin, so the probe positions are reproduced exactly.
            finalOffset.Add(position - otherSquad.CenterOfMass);
        }

        return CreateASquadOf(prefab, team, otherSquad.CenterOfMass, finalOffset, otherSquad.TeamInformation.AlternativeIndex);
    }

	/// <summary>
	/// With a null formation, a single soldier is created at position. latePresenceBuild leaves the
	/// presence grid unbuilt, and the caller must then call BuildPresenceGrid. isPrefab false uses
	/// the passed object itself as the unit instead of spawning a copy.
	/// </summary>
	public Squad CreateASquadOf(Object prefab, int team, Vector3 position, List<Vector3> formation, int alternativeIndex = 0, bool addLeader = true, string nameLeader = "", bool latePresenceBuild = false, bool noSquadCollider = false, bool displayCross = true, bool isPrefab = true)
    {
        if (formation == null)
        {
            formation = new List<Vector3>();
            formation.Add(Vector3.zero);
        }

        TeamInformation information = TeamInformations.Instance.GetInformation(team, alternativeIndex);

        Squad squad = new Squad(team, formation.Count, noSquadCollider) { TeamInformation = information };
        List<Vector3> crosses = new List<Vector3>();

        // Evaluated once for the squad origin, not per soldier, so all red markers of a squad show
        // or none do.
        bool isOnScreen = IsOnScreen(position);

        for (int i = 0; i < formation.Count; ++i)
        {
            Vector3 soldierPosition = position + formation[i];

            // Marker creation
            if (team == 0)
            {
                crosses.Add(soldierPosition);

                // Raised by 0.1 and rotated 90 degrees about X.
                GameObject marker = PoolManager.Spawn(m_crossPrefab, soldierPosition + new Vector3(0.0f, 0.1f, 0.0f), Quaternion.Euler(90.0f, 0.0f, 0.0f));
                marker.GetComponent<exSpriteAnimation>().PlayDefault();
            }
            else if (isOnScreen)
            {
                if (displayCross)
                {
                    GameObject marker = PoolManager.Spawn(m_crossRedPrefab, soldierPosition + new Vector3(0.0f, 0.1f, 0.0f), Quaternion.Euler(90.0f, 0.0f, 0.0f));
                    marker.GetComponent<exSpriteAnimation>().PlayDefault();
                    marker.GetComponent<exSpriteAnimation>().playAutomatically = true;
                }
            }			

            // Soldier creation
            if (prefab != null)
            {
				GameObject newMob;
				if (isPrefab)
				{
					// Prefabs with a PoolObject come from the pool; others are instantiated at the
					// squad origin. InitializePosition then moves each unit to its own slot.
					if ((prefab as GameObject).GetComponent<PoolObject>() != null)
						newMob = PoolManager.Spawn(prefab as GameObject);
					else
						newMob = Instantiate(prefab, position, Quaternion.identity) as GameObject;
				}
				else
					newMob = prefab as GameObject;
                Unit soldier;

                // The squad is appended only after the loop, so the prefix is the index it will
                // get. With three squads already present, names run "S3-0", "S3-1" and so on.
                newMob.name = "S" + m_squads.Count + "-" + i;
                UnitMonoBehaviour monobehaviour = newMob.GetComponent<UnitMonoBehaviour>();
                // Initializes the behaviour on demand when the spawned object has no Unit yet.
                if (monobehaviour.Unit == null)
                    monobehaviour.Initialize();
                soldier = monobehaviour.Unit;
                soldier.OriginalOffset = formation[i];
                soldier.InitializePosition(soldierPosition);

                soldier.Squad = squad;

                soldier.SetTeamInformation(information);
                soldier.Initialize();

                squad.Add(soldier);
                // If several units are special, the last one created becomes the squad's
                // SpecialUnit.
                if (soldier.IsSpecialUnit)
                    squad.SpecialUnit = soldier;

				// Squads of team 102 also parent each unit's transform under their SquadContainer.
				if (squad.Team == 102)
				{
					monobehaviour.transform.parent = squad.SquadContainer.transform;
				}
            }
            // Fallback default soldier creation
            else
            {
                Soldier soldier = new Soldier();

                soldier.OriginalOffset = formation[i];
                soldier.InitializePosition(soldierPosition);

                // Flag for Enemies
                if (i == 0 && team != 0)
                {
                    if (addLeader)
                    {
                        GameObject flag = Instantiate(m_prefabFlag, soldier.Position, Quaternion.Euler(30.0f, 45.0f, 0.0f)) as GameObject;
                        flag.transform.parent = this.transform;
                        soldier.IsLeader = true;
                        soldier.Flag = flag;
                        soldier.Flag.renderer.enabled = false;

                        // An empty nameLeader keeps Unity's default clone name for the flag.
                        if (nameLeader != string.Empty)
                            flag.name = nameLeader;

                        squad.Leader = soldier;
                    }
                }

				// Without a leader, every fallback soldier has GiveReserve turned off.
				if (addLeader == false)
				{
                    soldier.GiveReserve = false;
				}
				
                soldier.Squad = squad;
				soldier.SetTeamInformation(information);
				soldier.TextureOverride = information.TextureOverride;

                soldier.Initialize();

                squad.Add(soldier);
            }
        }
        m_squads.Add(squad);
        if(!latePresenceBuild)
            squad.BuildPresenceGrid();
        return squad;
    }

	/// <summary>
	/// Same construction as CreateASquadOf, with these differences. orientation[i] is read for each
	/// slot, so the list needs at least as many entries as the formation; a null list holds one
	/// identity entry. Red markers are always spawned for non-player teams. The presence grid is
	/// always built. The UnitMonoBehaviour must already hold a Unit, because it is not initialized
	/// here.
	/// </summary>
	public Squad CreateAnOrientedSquadOf(Object prefab, int team, Vector3 position, List<Vector3> formation, List<Quaternion> orientation, int alternativeIndex = 0, bool addLeader = true, string nameLeader = "")
    {
        if (formation == null)
        {
            formation = new List<Vector3>();
            formation.Add(Vector3.zero);
        }
        if (orientation == null)
        {
            orientation = new List<Quaternion>();
            orientation.Add(Quaternion.identity);
        }

		TeamInformation information = TeamInformations.Instance.GetInformation(team, alternativeIndex);

		Squad squad = new Squad(team, formation.Count) { TeamInformation = information };
		List<Vector3> crosses = new List<Vector3>();

        for (int i = 0; i < formation.Count; ++i)
        {
            Vector3 soldierPosition = position + formation[i];
            Quaternion soldierOrientation = orientation[i];

            // Marker creation
            if (team == 0)
            {
                crosses.Add(soldierPosition);

                GameObject marker = PoolManager.Spawn(m_crossPrefab, soldierPosition + new Vector3(0.0f, 0.1f, 0.0f), Quaternion.Euler(90.0f, 0.0f, 0.0f));
                marker.GetComponent<exSpriteAnimation>().PlayDefault();
            }
            else
			{
                GameObject marker = PoolManager.Spawn(m_crossRedPrefab, soldierPosition + new Vector3(0.0f, 0.1f, 0.0f), Quaternion.Euler(90.0f, 0.0f, 0.0f));
                marker.GetComponent<exSpriteAnimation>().PlayDefault();
                marker.GetComponent<exSpriteAnimation>().playAutomatically = true;
			}

            // Soldier creation
            if (prefab != null)
            {
				GameObject newMob;
				if ((prefab as GameObject).GetComponent<PoolObject>() != null)
					newMob = PoolManager.Spawn(prefab as GameObject);
				else
                	newMob = Instantiate(prefab, position, soldierOrientation) as GameObject;

                Unit soldier;
				newMob.name = "S" + m_squads.Count + "-" + i;
                UnitMonoBehaviour monobehaviour = newMob.GetComponent<UnitMonoBehaviour>();
                soldier = monobehaviour.Unit;
                soldier.OriginalOffset = formation[i];
                soldier.InitializePosition(soldierPosition);

                soldier.Squad = squad;

                soldier.SetTeamInformation(information);
                soldier.Initialize();
                
				squad.Add(soldier);
                if (soldier.IsSpecialUnit)
                    squad.SpecialUnit = soldier;
            }
            // Fallback default soldier creation
            else
            {
                Soldier soldier = new Soldier();

                soldier.OriginalOffset = formation[i];
                soldier.InitializePosition(soldierPosition);

                // Flag for Enemies
                if (i == 0 && team != 0)
                {
                    if (addLeader)
                    {
                        GameObject flag = Instantiate(m_prefabFlag, soldier.Position, Quaternion.Euler(30.0f, 45.0f, 0.0f)) as GameObject;
                        flag.transform.parent = this.transform;
                        soldier.IsLeader = true;
                        soldier.Flag = flag;
                        soldier.Flag.renderer.enabled = false;

                        if (nameLeader != string.Empty)
                            flag.name = nameLeader;

                        squad.Leader = soldier;
                    }
                }

				if (addLeader == false)
				{
                    soldier.GiveReserve = false;
				}
				
                soldier.Squad = squad;
				soldier.SetTeamInformation(information);
				soldier.TextureOverride = information.TextureOverride;

                soldier.Initialize();

                squad.Add(soldier);
            }
        }
        m_squads.Add(squad);
        squad.BuildPresenceGrid();
        return squad;
    }
	
	/// <summary>
	/// Compares the horizontal distance to the camera target with twice the orthographic size. With
	/// a size of 10, positions within 20 units count as on screen.
	/// </summary>
	private bool IsOnScreen(Vector3 position)
	{
        if (m_cameraTarget == null)
        {
            m_cameraTarget = GameObject.Find("TargetCamera");
        }
		Vector3 distV = position - m_cameraTarget.transform.position;
		distV.y = 0;
		return distV.magnitude < Camera.main.orthographicSize * 2;
	}

    /// <summary>
    /// Projects each unit's offset from the centre of mass onto the normal of the line's first
    /// point, and moves units with a positive projection into a new squad. Units are taken from the
    /// end of the sorted candidate list. The counter starts at Count/2 and the loop breaks once it
    /// drops below zero, so at most Count/2 + 1 units move. With 6 units that is up to 4. Squads of
    /// one unit never split.
    /// </summary>
    public void SplitSquadHalf(Squad squad, LineNormal line, out Squad otherSquad)
    {
        otherSquad = null;
        if (squad == null)
            return;
        // The special unit is detached during the split and reattached afterwards to whichever
        // squad its Squad reference names.
        Unit savedSpecialUnit = squad.SpecialUnit;
        if (squad.SpecialUnit != null)
            squad.SpecialUnit = null;
        TeamInformation originalInfos = squad.TeamInformation;
        // Created with team 0 whatever the source team is; FinaliseSplitSquad later copies the
        // original TeamInformation onto it.
        Squad newList = new Squad(0);
        int newSquadCount = squad.Count / 2;
        List<SplitCandidate> candidates = new List<SplitCandidate>();
        for (int i = squad.Count; (--i) >= 0; )
        {
            Vector3 delta = squad[i].Position - squad.CenterOfMass;
            Vector3 normal = line.GetPoint(0).Normal;
            float matchingFactor = Vector3.Dot(delta, normal);
            candidates.Add(new SplitCandidate(i, matchingFactor));
        }
        candidates.Sort();
        List<int> toRemove = new List<int>();
        for (int i = candidates.Count; (--i) >= 0; )
        {
            if (squad.Count > 1 && candidates[i].m_matchingFactor > 0)
            {
                Unit soldier = squad[candidates[i].m_id];
                newList.Add(soldier);
                toRemove.Add(candidates[i].m_id);
                newSquadCount--;
                if (newSquadCount < 0)
                    break;
            }
        }
        // Indices are sorted and removed from the highest down, so each removal leaves the
        // remaining lower indices valid.
        toRemove.Sort();
        for (int i = toRemove.Count; --i >= 0; )
        {
            squad.RemoveAt(toRemove[i]);
        }
        
        // If nothing moved, the empty new squad is destroyed and the original keeps its special
        // unit.
        if (newList.Count == 0)
        {
            newList.OnDestroy();
            if (savedSpecialUnit != null)
                squad.SpecialUnit = savedSpecialUnit;
            return;
        }

        FinaliseSplitSquad(newList, squad, out otherSquad, originalInfos);

        if (savedSpecialUnit != null)
            savedSpecialUnit.Squad.SpecialUnit = savedSpecialUnit;
    }
    /// <summary>
    /// The new squad goes to the front of the list. If the original is empty, it is destroyed and
    /// the new squad becomes current. Otherwise the smaller part becomes current and the larger one
    /// is returned through otherSquad. With 4 left and 2 moved, the new squad is current. With 2
    /// left and 4 moved, the new squad is returned and the selection is unchanged.
    /// </summary>
    public void FinaliseSplitSquad(Squad newList, Squad squad,out Squad otherSquad,TeamInformation originalInfos)
    {
        otherSquad = null;
        m_squads.Insert(0, newList);

        newList.BuildPresenceGrid();
        
        newList.TeamInformation = originalInfos;
        
        // Old empty, new contain all
        if (squad.Count == 0)
        {
            CleanSquad(squad);
            CurrentSquad = newList;
        }
        else
        {
            squad.TeamInformation = originalInfos;
            squad.BuildPresenceGrid();
            
            // New squad has less units than old one
            if (newList.Count < squad.Count)
            {
                otherSquad = squad;
                CurrentSquad = newList;
            }
            // New squad has more units than old one
            else
            {
                otherSquad = newList;
            }
        }
    }

    internal void MergeSquads(Squad squadToAdd, Squad mergeInto, bool move = true)
    {
        // Merging a squad into itself, or a squad with selection disabled, is refused with an
        // error log.
        if (squadToAdd == mergeInto || squadToAdd.DisableSelection || mergeInto.DisableSelection)
        {
            Debug.LogError("Same squad !!!");
            return;
        }

        LineNormal line = new LineNormal();
        // Single-point line at the target's centre, used as the regroup destination when move is
        // set.
        line.AddPoint(new LineNormal.LinePointNormal() { Position = mergeInto.CenterOfMass });
        
        if (squadToAdd.SpecialUnit != null)
            mergeInto.SpecialUnit = squadToAdd.SpecialUnit;
        
        // Absorbed units take the target's alternative index and refresh their textures before
        // they are added.
        SetInformations(squadToAdd, mergeInto.TeamInformation.AlternativeIndex);
        ForceTextureUpdate(squadToAdd);
        mergeInto.AddRange(squadToAdd.Units);

        CurrentSquad = mergeInto;
        // Called again because the setter skips Select when the target was already current.
        CurrentSquad.Select();
        // The absorbed squad is destroyed only after its units have been copied into mergeInto.
        CleanSquad(squadToAdd);

        if (move)
            m_fallbackMovement.MoveGroup(CurrentSquad, line);
        else
            CurrentSquad.BuildPresenceGrid();
    }


	internal void SelectSquad(Squad squad)
	{
        // A squad not in the list clears the selection instead.
        if (m_squads.Contains(squad) == false)
        {
            CurrentSquad = null;
            return;
        }
        // Switching to a different squad resets the UI's last line to that squad's centre.
        if (squad != CurrentSquad)
            UI.Instance.LastLine = new LineNormal(squad.CenterOfMass);
        CurrentSquad = squad;
	}

    /// <summary>
    /// Returns the first squad in list order whose closest distance to pos is within its Radius. A
    /// team of -1 matches every team, and squads with selection disabled are skipped.
    /// </summary>
    public Squad SquadAtPos(Vector3 pos, int team = -1)
    {
        foreach (Squad squad in m_squads)
        {
            if (squad.DisableSelection)
                continue;

            if (team != -1 && team != squad.Team)
                continue;

            float distSq = squad.ClosestDistanceAroundSq(pos);

            if (distSq < squad.Radius * squad.Radius)
            {
                return squad;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null with bestDistanceSq left at float.MaxValue when no squad qualifies. On equal
    /// distances the earlier squad wins.
    /// </summary>
    public Squad ClosestSquadAtPosition(Vector3 pos, int team, out float bestDistanceSq)
    {
        bestDistanceSq = float.MaxValue;
        
        Squad closestSquad = null;
        foreach (Squad squad in m_squads)
        {
            if (squad.DisableSelection)
                continue;

            if (team != -1 && team != squad.Team)
                continue;

            float distanceSq = squad.ClosestDistanceAroundSq(pos);

            if (distanceSq < bestDistanceSq)
            {
                closestSquad = squad;
                bestDistanceSq = distanceSq;
            }
        }
        return closestSquad;
    }

    public void StopCurrentSquad()
    {
        if (m_currentSquad != null)
            m_currentSquad.Stop();
    }

    /// <summary>
    /// Issues the move every call, unlike the throttled variants below.
    /// </summary>
    public bool MoveNonOptimisedSquadCurrentFormation(Squad squad, Vector3 destination)
    {
        if (squad == null)
            return false;

        squad.ClearPresenceGrid();

        squad.MoveTimer = 0.0f;
        m_movement.MoveGroupCurrentFormation(squad, destination);
        squad.LastDestination = destination;
        return true;
    }

    public bool MoveSquadCurrentFormation(Squad squad, Vector3 destination, float unitRandomPositionRadius = -1)
    {
        if (squad == null)
            return false;

        // A new order is issued only if the destination moved more than 5 units or MoveTimer
        // reached 0.5. A new target 2 units away with the timer at 0.2 returns false and changes
        // nothing.
        if (Vector3.Distance(squad.LastDestination, destination) > 5.0f || squad.MoveTimer >= 0.5f)
        {
            squad.ClearPresenceGrid();

            squad.MoveTimer = 0.0f;
            m_movement.MoveGroupCurrentFormation(squad, destination,unitRandomPositionRadius);
            squad.LastDestination = destination;
            return true;
        }
        return false;
    }

    public bool MoveSquadLastFormation(Squad squad, Vector3 destination)
    {
        if (squad == null)
            return false;

        // Same throttle with a 0.15 timer threshold, which must be strictly exceeded.
        if (Vector3.Distance(squad.LastDestination, destination) > 5.0f || squad.MoveTimer > 0.15f)
        {
            squad.ClearPresenceGrid();

            squad.MoveTimer = 0.0f;
            m_movement.MoveGroupLastFormation(squad, destination);
            squad.LastDestination = destination;
            return true;
        }
        return false;
    }
	
	public void MoveCurrentSquad(LineNormal line)
	{
		MoveSquad(m_currentSquad, line);
	}
	
	public void MoveCurrentSquad(Vector3 pos)
	{
		MoveSquad(m_currentSquad, pos);
	}

	public void MoveSquad(Squad squad, Vector3 pos)
    {
		// Wraps the point in a one-point line.
		LineNormal line = new LineNormal();
		line.AddPoint(new LineNormal.LinePointNormal() { Position = pos } );
		MoveSquad(squad, line);
	}
	
	//
	// Move in Group
	//
	
	public void ResetUnitPosition(Squad squad, LineNormal line, Unit unitToReset)
	{
        // Null or empty squads are ignored; the grid is cleared before the movement repositions
        // the unit.
        if (squad == null || squad.Count <= 0)
            return;

        squad.ClearPresenceGrid();
		m_movement.ResetUnitPosition(squad, line, unitToReset);
	}
	
	public void MoveSquad(Squad squad, LineNormal line, bool checkLinked = false)
    {
		// checkLinked is not read. The presence grid is cleared before either movement runs.
		if (squad == null || squad.Count <= 0)
			return;
			
        squad.ClearPresenceGrid();
		if (m_movement.MoveGroup(squad, line))
		{
			SetSpecialUnitDestination(squad);
			return;
		}

        // The primary movement refused, so the squad is stopped before the fallback attempt.
        squad.Stop();

		LineNormal.LinePointNormal pointData = line.GetPoint(0);
		// One point: the normal points from the centre of mass to the point, so a point at
		// (10,0,0) with centre (4,0,0) gives (1,0,0). Several points: the normal runs from the
		// first point to the last.
		if (line.PointCount == 1)
		{
			pointData.Normal = pointData.Position - squad.CenterOfMass;
		}
		else
		{
			pointData.Normal = line.GetPoint(line.PointCount - 1).Position - pointData.Position;
		}
		pointData.Normal.Normalize();

		if (!m_fallbackMovement.MoveGroup(squad, line))
		{
            // If the fallback also fails, the currently selected squad is stopped, which need not
            // be this squad, and this squad's grid is rebuilt in place.
            StopCurrentSquad();

            squad.BuildPresenceGrid();
		}
		else
		{
			SetSpecialUnitDestination(squad);
		}
	}


	/// <summary>
	/// Finds the unit whose destination lies closest to the centre of all destinations and swaps
	/// destinations with the special unit, so the special unit ends up in the most central slot.
	/// Does nothing without a special unit or when it cannot move.
	/// </summary>
	private void SetSpecialUnitDestination(Squad squad)
	{
		if (squad.SpecialUnit == null)
			return;
		if (!squad.SpecialUnit.CanMove)
			return;

		Unit newSpecialUnit = null;
		float lessDistance = float.MaxValue;
		Vector3 destination = squad.ComputeCenterOfDestination();
		
		// Scene-view debug rays shown for 2 seconds: blue for the destination centre, cyan for the
		// swapped slot.
		Debug.DrawRay(destination, Vector3.up, Color.blue, 2.0f);
					  
		foreach (Unit soldier in squad.Units)
		{
			float dist = Vector3.Distance(soldier.Destination, destination);
			if (dist < lessDistance)
			{
				lessDistance = dist;
				newSpecialUnit = soldier;
			}
		}
		
		if (newSpecialUnit != squad.SpecialUnit)
		{
			Debug.DrawRay(newSpecialUnit.Destination, Vector3.up, Color.cyan, 2.0f);
			Vector3 originalDest = newSpecialUnit.Destination;
			newSpecialUnit.SetDestination(ref squad.SpecialUnit.Destination);
			squad.SpecialUnit.SetDestination(ref originalDest);
		}
    }

    internal bool CouldUse(LineNormal line)
    {
        // Asks the primary movement about the currently selected squad.
        return Movement.CouldUse(CurrentSquad, line);
    }
		
	internal bool IsPositionFree(Vector3 pos)
	{	
		// The position is free only if every squad reports it free; with no squads it is free.
		foreach (Squad squad in m_squads)
        {
            if (!squad.IsPositionFree(pos))
                return false;
        }
		return true;
	}

    protected bool IsPositionAvailable(Vector3 position, List<Vector3> usedPositions, Squad squadToTest, float radius, bool checkPresence = true)
    {
        foreach (Unit soldier in squadToTest.Units)
        {
            // The threshold is 75% of radius, squared. With radius 2, anything closer than 1.5
            // units to a unit of squadToTest is rejected.
            if (Vector3.SqrMagnitude(position - soldier.Position) < radius * 0.75f * (radius * 0.75f))
                return false;
        }
        return IsPositionAvailable(position, usedPositions, radius, checkPresence);
    }
    
    protected bool IsPositionAvailable(Vector3 position, List<Vector3> usedPositions, float radius, bool checkPresence = true)
    {
        // usedPositions may be null; the squads' presence is checked only when checkPresence is
        // set.
        if (usedPositions != null)
        {
            foreach (Vector3 vec in usedPositions)
            {
                if (Vector3.SqrMagnitude(vec - position) < radius * 0.75f * (radius * 0.75f))
                    return false;
            }
        }
        if (checkPresence)
            return IsPositionFree(position);
        return true;
    }
	
	internal void RemoveCurrentSquad()
	{
		// The squad is destroyed first; clearing the selection afterwards calls UnSelect on that
		// destroyed squad.
		RemoveSquad(CurrentSquad);
		CurrentSquad = null;
	}


	internal void RemoveSquad(Squad squad)
	{
		if (squad == null)
			return;
		this.CleanSquad(squad);
	}

    public void CleanSquad(Squad squad)
    {
        // Does not clear CurrentSquad, so callers that remove the selected squad must reset it
        // themselves.
        squad.OnDestroy();
        m_squads.Remove(squad);
    }

    private void CleanSquad(int index)
    {
        // Index form used by Update while it walks the list backwards.
        m_squads[index].OnDestroy();
        m_squads.RemoveAt(index);
    }

    public void SetInformations(Squad squad ,TeamInformation newInfos, bool force = false)
	{
        squad.TeamInformation = newInfos;
	}

    public void SetInformations(Squad squad, int alternativeIndex, bool force = false)
    {
        // Re-reads the information for the squad's team; skipped when unchanged unless force is
        // set.
        TeamInformation newInfos = TeamInformations.Instance.GetInformation(squad.Team, alternativeIndex);

        if (!force && newInfos == squad.TeamInformation)
            return;

        SetInformations(squad, newInfos, force);
    }
	
	public void ForceTextureUpdate(Squad squad)
	{
		foreach (Unit soldier in squad.Units)
			soldier.ForceTextureUpdate();
	}
	
	public int GetSoldierCount()
	{
		int count = 0;
		// Returns 0 when the list does not exist yet.
		if (m_squads != null)
		{
            foreach (Squad squad in m_squads)
            {
				count += squad.Count;
            }
		}
		return count;
	}
	
	public int GetTeamSoldierCount(int i)
	{
		int count = 0;
		if (m_squads != null)
		{
            // GetSquads builds a fresh filtered list on each call.
            foreach (Squad squad in this.GetSquads(i))
            {
                    count += squad.Count;
            }
		}
		return count;
	}

	/// <summary>
	/// Load prefabs
	/// </summary>
	public void LoadPrefabs()
	{
	    // Called from Awake; the loaded flag is instantiated only for fallback leaders.
	    m_prefabFlag = Resources.Load("Soldiers/flag");
	}
	
	
	internal void UpdatePlayerInformations()
	{
		foreach (Squad squad in m_squads)
		{
			if (squad.Team == 0)
			{
                // Forces every player squad to re-fetch its information for its current
                // alternative index. The special unit then receives the same information directly.
                SetInformations(squad, squad.TeamInformation.AlternativeIndex, true);
				
                if (squad.SpecialUnit != null)
                {
                    TeamInformation teamInfo = TeamInformations.Instance.GetInformation(squad.Team, squad.TeamInformation.AlternativeIndex);
                    squad.SpecialUnit.SetTeamInformation(teamInfo);
                }
			}
		}
	}

    internal List<Squad> GetSquads(int team)
    {
        // Returns a new list, so callers may change it without affecting m_squads.
        List<Squad> newList = new List<Squad>();

        foreach (Squad squad in m_squads)
        {
            if (squad.Team == team)
            {
                newList.Add(squad);
            }
        }
        return newList;
    }

	//返回当前佣兵单位
	public Mercenary GetCurrentMercenary()
	{
		// Stops at the first player squad that has a special unit. If that unit is not a
		// Mercenary, the cast gives null and no later squad is checked.
		List <Squad> squads = this.GetSquads(0);
		foreach (Squad squad in squads)
		{
			if (squad.SpecialUnit != null)
			{
				return squad.SpecialUnit as Mercenary;
			}
		}
		return null;
	}

    internal List<Squad> GetSquadEnemies()
    {
        List<Squad> newList = new List<Squad>();

        foreach (Squad squad in m_squads)
        {
            // Every squad not on team 0 counts as an enemy.
            if (squad.Team != 0)
                newList.Add(squad);
        }
        return newList;
    }
	
	public void AddDeadMark(Vector3 position, float size, bool lead, Color color, float splashTimer)
	{
		// Forwards to the feedbacks manager created in Awake.
		m_feedbacksManager.AddDeadMark(position, size, lead, color, splashTimer);
	}
}
