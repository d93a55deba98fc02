/*
 * Runs the league ranking list. It keeps fifty rows named Entry_001 to Entry_050 under Grid, entry
 * arrays per league and for friends, and per league an AnimationCurve from rank data that maps Elo
 * to rank. A league view goes through DisableAllEntries, then WaitForCurve polls until that
 * league's curve exists. After that, PopulatePanel builds RankingEntry objects, estimates or
 * places the player, sorts them, and hands off to CreateUIEntries. CreateUIEntries fills the rows,
 * sizes the clip area and scrolls toward the player. Populate calls made within one second of
 * CallAwake are stored and retried from Update.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class RankingPanelController : MonoBehaviour
{
	public GameObject RankingEntryPrefab;
	public UIGrid Grid;
	public GameObject LoadingParent;
	public List<PlateButton> PlateLeague;
	public UIPanel ListPanel;
	public GameObject OutOfListPersoContainer;
	public UIButton CloseButton;
	private Dictionary<string, RankingUIEntryContainer> containers;

	/// <summary>
	/// OutOfList values apply when the player's row is shown in a separate container below the
	/// list. InList values apply when it is not.
	/// </summary>
	public int OutOfListPanelSize = 460;
	public int InListPanelSize = 560;

	public Vector3 OutOfListPanelPosition = new Vector3 (0,0,0);
	public Vector3 InListPanelPosition = new Vector3 (0,-45,0);
    

    private List<RankingUIEntryContainer> m_entriesContainer = new List<RankingUIEntryContainer>();
	/// <summary>
	/// Indexed by the player_league of the first element. PreloadLeague fills it, and it has four
	/// slots.
	/// </summary>
	private JSONArray[] m_hardEntries;
	private JSONArray m_friendsEntries;
	private bool m_hasBuildCurve = false;
	private int m_currentLeagueID = 0;
    private int m_entryInLeague = 0;

	/// <summary>
	/// Static, so cached rank responses are shared by every instance and are reused by GetCurveElo
	/// instead of a new request.
	/// </summary>
	private static Dictionary<int, JSONNode> m_preloadedRanks = new Dictionary<int, JSONNode>();

    public bool ShowInviteFriends { get; set; }

	public void Awake()
	{
		// All four curve slots start null. WaitForCurve blocks on a slot until CurvePointReceveid
		// fills it.
		m_hardEntries = new JSONArray[4];
		m_interpolationCurves = new List<AnimationCurve>();
		m_interpolationCurves.Add(null);
		m_interpolationCurves.Add(null);
		m_interpolationCurves.Add(null);
		m_interpolationCurves.Add(null);
		PrecreateEntries();
	}

	private void PrecreateEntries()
	{	
		containers = new Dictionary<string, RankingUIEntryContainer>();
		for (int i = 1; i < 51; i++)
		{
			// The d3 format pads to three digits, so i = 7 gives "Entry_007". Every lookup
			// elsewhere builds keys the same way.
			string name = "Entry_" + string.Format("{0:d3}", i).ToString();
			GameObject childEntry = null;

			// A row already under Grid is reused; otherwise one is made from the prefab.
			Transform existingEntry = Grid.transform.FindChild(name);
			bool findEntry = existingEntry != null;
			if (findEntry)
			{
				childEntry = existingEntry.gameObject;
			}
			else
			{
				childEntry = (GameObject)Instantiate(RankingEntryPrefab);
			}
			
			childEntry.SetActive(true);
			childEntry.name = name;
			
			RankingUIEntryContainer container = childEntry.GetComponent<RankingUIEntryContainer>();
			m_entriesContainer.Add(container);

			GenericTool.SetParentNGUI(container.gameObject, Grid.gameObject);
			container.transform.localPosition = Vector3.zero;
			container.FindParent();
			containers.Add(name, container);
		}
	}

	public void InitializePlates()
	{
		for (int i = 0; i < PlateLeague.Count; i++)
		{
			PlateLeague[i].HidePastille();
		}
	}

	public void CallAwake()
	{	
		// PlayerLeagueID indexes PlateLeague directly, so it must be within the list. The time
		// stored next opens the one-second window in which PopulatePanel defers.
		PlateLeague[GameTools.Player.PlayerLeagueID].ForceSelectMap();
		m_awakeTime = Time.realtimeSinceStartup;
		ListPanel.gameObject.SetActive(false);
	}

	private float m_awakeTime;
	private bool m_needPopulate = false;

	public void Update()
	{
		if (BackButtonHelper.IsBackDown())
		{
			CloseButton.OnPress(true);
			return;
		}
		// Retries the stored array each frame until PopulatePanel gets past its one-second window
		// and clears the flag.
		if (m_needPopulate)
			PopulatePanel(m_entriesJson);
	}
	
	public void PopulatePanel(int leagueID)
	{
		StartCoroutine(PopulatePanelEnumerator(leagueID));
	}
	
	public IEnumerator PopulatePanelEnumerator(int leagueID)
	{
        m_showFriendEntries = false;
		DisableAllEntries(leagueID);
		yield return new WaitForSeconds(0.02f);
		StartCoroutine(WaitForCurve(leagueID));
	}

	IEnumerator WaitForCurve(int leagueID)
	{
		// Only ids 0-3 have curve slots, so friends views with a negative id never come through
		// here.
		if (leagueID < 0 || leagueID >= m_interpolationCurves.Count)
		{
			Logger.LogError("WTF ? league ID", LogLevel.Error, "NONE");
			yield break;
		}
		// Polls every 0.1 s. If the curve for this league never arrives, the coroutine never
		// finishes.
		while (m_interpolationCurves[leagueID] == null)
		{
			yield return new WaitForSeconds(0.1f);
		}
		// An empty slot yields a null array, which leaves m_Entries empty, so PopulatePanel
		// returns before CreateUIEntries.
		JSONArray entries = m_hardEntries == null || m_hardEntries.Length == 0 ? new JSONArray() : m_hardEntries[leagueID];
		PopulatePanel(entries);
	}

    private bool m_showFriendEntries = false;
   

    public void PopulatePanelFriends()
    {
        // Makes PopulatePanel skip the curve estimate and re-add the playerEntry kept from an
        // earlier call.
        m_showFriendEntries = true;
        for (int i = 1; i <= 50; i++)
        {
            string key = "Entry_" + string.Format("{0:d3}", i).ToString();
            RankingUIEntryContainer container = GetEntryContainer(key);
            if (container != null)
            {
                container.gameObject.SetActive(false);
            }
        }

        PopulatePanel(m_friendsEntries);

		int numberOfFriends = 0;
		if(m_friendsEntries != null)
		{
			numberOfFriends = m_friendsEntries.Count;
		}

		int inviteRemaining = GameTools.Player.InviteRemaining;
		// With fewer than nine friends, rows after the last friend up to Entry_008 become invite
		// rows. For example, three friends give invite rows 4-8. Otherwise a single invite row
		// follows the last friend, and its HC part is removed only when no invites remain.
		if(numberOfFriends < 9)
		{
			for (int i = numberOfFriends + 1; i < 9; i++)
			{
				string key = "Entry_" + string.Format("{0:d3}", i).ToString();
				RankingUIEntryContainer container = GetEntryContainer(key);
				bool check = container != null;
				if (container != null)
				{
					container.gameObject.SetActive(true);
					container.Initialise(null);
					container.SetInviteFriends();
					container.RemoveInvitFriendsHC();
					inviteRemaining--;
				}   
			}
		}
		else
		{
			string key = "Entry_" + string.Format("{0:d3}", numberOfFriends + 1).ToString();
			RankingUIEntryContainer container = GetEntryContainer(key);
			if (container != null)
			{
				container.gameObject.SetActive(true);
				container.Initialise(null);
				container.SetInviteFriends();
				if(inviteRemaining <= 0)
				{
					container.RemoveInvitFriendsHC();
				}
			}
		}

    }
	
	RankingEntry playerEntry;

	public List<AnimationCurve> m_interpolationCurves;
	JSONArray m_entriesJson;

	private List<RankingEntry> m_Entries;

	public void PopulatePanel(JSONArray entryCompact)
	{
		bool isThePlayerInside = false;
		// Within one second of CallAwake the array is stored and Update calls again every frame
		// until this check passes.
		if (Time.realtimeSinceStartup - 1f < m_awakeTime)
		{
			m_needPopulate = true;
			m_entriesJson = entryCompact;
			return;
		}
		else
		{
			ListPanel.gameObject.SetActive(true);
			ListPanel.alpha = 0f;
			TweenAlpha.Begin(ListPanel.gameObject, 0.3f, 1f);
		}

		m_needPopulate = false;

		m_Entries = new List<RankingEntry>();

		if (entryCompact != null)
		{
			for (int i = 1; i < entryCompact.Count + 1; i++)
			{
				JSONNode jsonEntry = entryCompact[i - 1];
				RankingEntry entry = new RankingEntry(jsonEntry);
				// A case-insensitive name match marks the player's own row and keeps it in
				// playerEntry.
				if (String.Compare(GameTools.Player.Name, entry.Name, true) == 0)
				{
					isThePlayerInside = true;
					playerEntry = entry;
				}
                m_Entries.Add(entry);
			}
		}

		int myRank = System.Int32.MaxValue;

        if (!m_showFriendEntries)
        {
			// Curve keys are ordered by Elo. Below the lowest key, the rank is one past that key's
			// rank; otherwise the curve is evaluated. With a lowest key of (1000, 800) and Elo
			// 950, the rank is 801.
			if( m_interpolationCurves[m_currentLeagueID].keys[0].time > GameTools.Player.Elo)
			{
				myRank = (int)m_interpolationCurves[m_currentLeagueID].keys[0].value + 1;
			}
			else
			{
				float newRank = m_interpolationCurves[m_currentLeagueID].Evaluate(GameTools.Player.Elo);
				myRank = (int)newRank;
			}
        }
        else if (playerEntry != null)
        {
            isThePlayerInside = true;
            m_Entries.Add(playerEntry);
        }

		if (m_Entries.Count == 0)
			return;
        int globalStart;
        // Rank offset of the shown slice: a first entry ranked 101 gives 100.
        globalStart = m_Entries[0].Rank - 1;

		if (isThePlayerInside)
		{
			// Takes the rank of the first entry, in list order, whose Elo is not above the
			// player's.
			for (int i = 0; i < m_Entries.Count; i++)
			{
				if (m_Entries[i].Elo <= GameTools.Player.Elo)
				{
					myRank = m_Entries[i].Rank;
					break;
				}
			}
			if (!OfflineVersion.IsOffline)
			{
				playerEntry.SetParameter(myRank, GameTools.Player.Elo);
				//We remove the player if the leagues are different OR if the player would be displayed more than 50 lines below
                if (myRank - globalStart > 50 || GameTools.Player.PlayerLeagueID != m_currentLeagueID)
				{
					// Example: with globalStart 100 and myRank 160, the gap is 60, so the player's
					// row is dropped.
					m_Entries.Remove(playerEntry);
					isThePlayerInside = false;
				}
			}
		}
		else if (GameTools.Player.PlayerLeagueID == m_currentLeagueID && !OfflineVersion.IsOffline)
		{
			bool isNewEntry = false;

			// When the estimated rank falls inside the list, a new player entry is built. If
			// GlobalRankOnTick is 0, the tick rank comes from evaluating the curve at Elo 500.
			if(myRank < entryCompact.Count)
			{
				int newRank = 0;
				if(GameTools.Player.GlobalRankOnTick == 0)
				{
					var fRank = 0.0f;
					if(m_interpolationCurves[0] != null)
					{
						fRank = m_interpolationCurves[m_currentLeagueID].Evaluate(500);
					}
					newRank = (int)fRank;
					playerEntry = new RankingEntry(GameTools.Player, globalStart+myRank, globalStart+newRank);
				}
				else
				{
					playerEntry = new RankingEntry(GameTools.Player, globalStart+myRank);					
				}
				m_Entries.Add(playerEntry);
				isNewEntry = true;
				isThePlayerInside = true;
			}

			// If the player beats or ties the last entry, the player is inserted before the first
			// entry with equal or lower Elo. Insertion at i = 3 with globalStart 100 gives rank
			// 103.
			if (GameTools.Player.Elo >= m_Entries[m_Entries.Count - 1].Elo  && !isNewEntry)
			{
				playerEntry = new RankingEntry(GameTools.Player, globalStart + myRank);
				for (int i = 0; i < m_Entries.Count; i++)
				{
					if (GameTools.Player.Elo >= m_Entries[i].Elo)
					{
			 			m_Entries.Insert(i, playerEntry);
						playerEntry.Rank = globalStart + i;
						break;
					}
				}

				isThePlayerInside = true;
			}
		}

		if (OfflineVersion.IsOffline)
		{
			isThePlayerInside = true;
		}

		// Ordering comes from RankingEntry's own comparison.
		m_Entries.Sort();

		CreateUIEntries(isThePlayerInside);
	}

	private void CreateUIEntries(bool isPlayerInside)
	{
		// Without a UIDraggablePanel ancestor on Grid, no rows are filled.
		UIDraggablePanel draggablePanel = Grid.GetComponentInParent<UIDraggablePanel>();
		if (draggablePanel == null)
			return;
		int rankVariation = -1;
		
		int previousElo = -1;
		int ourRank = 0;
        int realStartRank = 0;
        if (m_Entries.Count > 0)
        {
            realStartRank = m_Entries[0].Rank - 1;
        }

        //Fill the panel with the entries
		for (int i = 1; i < m_Entries.Count + 1; i++)
		{
			// Row i shows m_Entries[i-1]. Keys past Entry_050 have no container, so entries beyond
			// fifty are skipped.
			string key = "Entry_" + string.Format("{0:d3}", i).ToString();
			RankingUIEntryContainer container = GetEntryContainer(key);
			bool check = container != null;
			if (container != null)
			{
				container.gameObject.SetActive(true);
				container.Initialise(m_Entries[i-1]);

				int currentElo = container.GetElo();
				//if the elo is the same we keep the same rank but if not we increase the ourRank
				if (currentElo != previousElo)
				{
					ourRank = i;
				}
				previousElo = currentElo;
				container.RankLabel.text = ourRank.ToString();
				
				if (String.Compare(GameTools.Player.Name, container.GetPlayerName(), true) == 0)
				{
					rankVariation = i;
					if (playerEntry != null)
					{
						// The player's rank is the displayed position plus the slice offset.
						playerEntry.Rank = ourRank + realStartRank;
						container.InitialiseMedal(GameTools.Player.GetAllMedals());
						container.InitialiseTitle(GameTools.Player.CurrentTitle);
						container.InitialiseName(GameTools.Player.Name, GameTools.Player.HasHiddenItem("Gold_Name"), (GameTools.Player.CurrentTitle == 600));
					}
				}
				container.RankVariation();
				
				if (!check)
				{
					m_entriesContainer.Add(container);
					GenericTool.SetParentNGUI(container.gameObject, Grid.gameObject);
					container.transform.localPosition = Vector3.zero;
					container.FindParent();
				}
			}
		}

		// Hides leftover rows from a longer previous list.
		for (int i = m_Entries.Count + 1; i < 51; i++)
		{
			string name = "Entry_" + string.Format("{0:d3}", i).ToString();
			GameObject childEntry = null;
			
			Transform existingEntry = Grid.transform.FindChild(name);
			bool findEntry = existingEntry != null;
			if (findEntry)
			{
				existingEntry.gameObject.SetActive(false);
			}
		}

        ListPanel.gameObject.SetActive(true);
        Grid.repositionNow = true;
		
		//We stop the panel and adjust it's size... for dark reasons.
		draggablePanel.StopPanel();
        // In invite mode the out-of-list size is always used. The separate player row appears only
        // when the player's own league is shown and the player is not in the list.
        if(ShowInviteFriends)
        {
            SetSizePanel(OutOfListPanelSize, OutOfListPanelPosition);
        }
		if (m_currentLeagueID == GameTools.Player.PlayerLeagueID && !isPlayerInside)
		{           
            SetSizePanel(OutOfListPanelSize, OutOfListPanelPosition);
			OutOfListPersoContainer.SetActive(true);
			int newRank = (int)m_interpolationCurves[m_currentLeagueID].Evaluate(GameTools.Player.Elo);
			
			RankingUIEntryContainer container = OutOfListPersoContainer.GetComponentInChildren<RankingUIEntryContainer>();
			
			if (playerEntry != null)
			{
				// A known playerEntry gives a rank relative to the slice; otherwise the curve
				// estimate at the player's Elo is used.
				newRank = playerEntry.Rank - realStartRank;
			}
			int newRankOnTick=0;
			if(GameTools.Player.GlobalRankOnTick == 0)
			{
				var fRank = 0.0f;
				if(m_interpolationCurves[0] != null)
				{
					fRank = m_interpolationCurves[m_currentLeagueID].Evaluate(500);	
				}
				newRankOnTick = (int)fRank;
				// When GlobalRankOnTick is 0, the player's RankOnTick is overwritten from the
				// curve at Elo 500 before SetRank reads it.
				GameTools.Player.RankOnTick = newRankOnTick;
			}
			container.SetRank(newRank, GameTools.Player.RankOnTick);
			container.RankVariation();
			container.RankLabel.text = newRank.ToString();
			container.NameLabel.LocalisationAvailable = false;
			container.NameLabel.text = GameTools.Player.Name;
			container.Initialise(GameTools.Player.Name, GameTools.Player.Elo, GameTools.Player.ColorID,
			                     GameTools.Player.CurrentTitle, GameTools.Player.GetAllMedals(),
								GameTools.Player.HasHiddenItem("Gold_Name"), (GameTools.Player.CurrentTitle == 600));
		}
      
        else if (!ShowInviteFriends)
		{
			SetSizePanel(InListPanelSize, InListPanelPosition);
			OutOfListPersoContainer.SetActive(false);
		}

        Grid.repositionNow = true;
        if (rankVariation != -1)
		{
			// Scrolls so the player's row sits about five rows from the top. Row 12 gives a gap of
			// 7: the clip centre moves down 7 cells and the panel moves up by the same amount, so
			// the content stays aligned.
			int gap = Mathf.Clamp(rankVariation - 5, 0, 50);
			Vector4 clipRange = ListPanel.clipRange;
			clipRange.y = clipRange.y - gap * Grid.cellHeight;
				ListPanel.clipRange = clipRange;
			ListPanel.transform.localPosition += new Vector3(0, gap * Grid.cellHeight, 0);
		}


		ListPanel.gameObject.SetActive(true);
	}
	
	private RankingUIEntryContainer GetEntryContainer(string key)
	{
		if (!containers.ContainsKey(key))
		{
			return null;
		}
		return containers[key];
	}

    public void SetSizePanel()
    {
        SetSizePanel(OutOfListPanelSize, OutOfListPanelPosition);
    }

    private void SetSizePanel(float PanelSize, Vector3 PanelPosition)
	{
		// Sets the clip height and centre y from the arguments, then resets the panel to (0, -50,
		// 0), which undoes any scroll offset.
		Vector4 clipRange = ListPanel.clipRange;
		clipRange.w = PanelSize;
		clipRange.y = PanelPosition.y;
		ListPanel.clipRange = clipRange;
        ListPanel.transform.localPosition = new Vector3(0, -50, 0);
		
	}
	
	public void DisableAllEntries(int leagueID)
	{
		OutOfListPersoContainer.SetActive(false);
		// Records the league that PopulatePanel and CreateUIEntries compare against, hides the
		// list and shows the loading view.
		m_currentLeagueID = leagueID;
		m_hasBuildCurve = false;
		
		ListPanel.gameObject.SetActive(false);
		LoadingParent.SetActive(true);
	}
	
	public void GetCurveElo (int leagueID)
	{
        // A cached response is replayed with a new default ConnectionState; otherwise
        // NetworkWrapper is asked, with CurvePointReceveid as the callback.
        if (m_preloadedRanks.ContainsKey(leagueID))
            CurvePointReceveid(new HttpServiceJSONCall.ConnectionState(), m_preloadedRanks[leagueID]);
        else
		    NetworkWrapper.Instance.GetRanks(CurvePointReceveid, leagueID, 10);
	}
	
	void CurvePointReceveid(HttpServiceJSONCall.ConnectionState state, JSONNode result)
	{
		int easyLeague = -1;

		if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
			return;

		// Each point carries player_elo, player_rank and player_league. The league of the last
		// point decides which curve slot gets filled.
		JSONArray jsonArray = result["ranks"].AsArray;
		m_hasBuildCurve = true;
		
		List<Keyframe> keys = new List<Keyframe>();
		AnimationCurve curve = new AnimationCurve();


		for (int i = 1; i < jsonArray.Count + 1; i++)
		{
			JSONNode jsonEntry = jsonArray[i - 1];
			int elo = jsonEntry["player_elo"].AsInt;
			int rank = jsonEntry["player_rank"].AsInt;
            easyLeague = jsonEntry["player_league"].AsInt;
			m_entryInLeague = rank;
            

			// Time is Elo and value is rank, so evaluating the curve at an Elo gives an estimated
			// rank.
			Keyframe key = new Keyframe(elo, rank);
			
			if (i != 1)
			{
				Keyframe previousKey = keys[keys.Count-1];

				// A repeated Elo keeps the first point and skips the rest.
				if (previousKey.time == elo)
				{
					continue;
				}

				// Both tangents get the slope between the two points. Previous (1500, 10) and
				// current (1400, 30) give (10 - 30) / (1500 - 1400) = -0.2.
				key.outTangent = (previousKey.value - key.value) / (previousKey.time - key.time);
				previousKey.inTangent = (previousKey.value - key.value) / (previousKey.time - key.time);
				keys[keys.Count - 1] = previousKey;
			}

			keys.Add(key);
		}

		foreach (Keyframe key in keys)
		{
			curve.AddKey(key);
		}

        // An out-of-range league fills no curve slot, but the response is still cached under that
        // id, including -1 for an empty array.
        if (easyLeague < m_interpolationCurves.Count && easyLeague >= 0)
    	    m_interpolationCurves[easyLeague] = curve;

        m_preloadedRanks[easyLeague] = result;
        
	}

	public int PreloadLeague(JSONArray listEntry)
	{
		if (listEntry == null || listEntry.Count == 0)
			return -1;
		// The league id is read from the first element and indexes the four-slot array.
		JSONNode jsonNode = listEntry[0];
		int leagueID = jsonNode["player_league"].AsInt;
		m_hardEntries[leagueID] = listEntry;

		return leagueID;
	}

	public void PreloadFriends(JSONArray listEntry)
	{
		// Cleared first, so empty input leaves the friends view with no entries.
		m_friendsEntries = null;
		if (listEntry == null || listEntry.Count == 0)
			return;
		
		JSONNode jsonNode = listEntry[0];
		
		int leagueID = jsonNode["player_league"].AsInt;
		m_friendsEntries = listEntry;
	}


	public void IniviteFriends()
	{
        FacebookManager.InviteFriends();
	}
}
