/*
 * Loads success definitions from semicolon-separated text assets at startup, keeps an integer
 * variable per success, unlocks a success when its variable reaches the step threshold, and saves
 * changes to a server in batches. Game code reports progress through SetVarData, AddVarData and
 * CallVerifySucces. Values go into a pending dictionary (m_remoteSuccesVar) and a local mirror
 * (SuccesVarDico), and most changes also queue a check in m_delayUnlockSucces. Update handles one
 * queued check per frame, but only after ReadDescription has loaded the player's saved state and
 * while play is not paused. It also hands unlock popups to SuccesListeners 2.5 seconds apart,
 * refreshes the pastille object, and pushes pending values once 10 seconds pass with no new
 * change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SimpleJSON;

public class SuccesManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; any later copy destroys its own GameObject, so static callers reach
	/// the first instance.
	/// </summary>
	public static SuccesManager Instance;
	
	/// <summary>
	/// Update pushes pending values only while this is true; while it is false, changes stay in
	/// m_remoteSuccesVar.
	/// </summary>
	[HideInInspector, System.NonSerialized]
	public bool CanSaveSucces = true;

	/// <summary>
	/// Raised by unlocks and queued checks. Update then refreshes the pastille, and clears this
	/// flag only when it has to create a new pastille.
	/// </summary>
	[HideInInspector, System.NonSerialized]
	public bool NeedUpdateSuccesPastille = false;
	
	/// <summary>
	/// Result of the last server save, set in SuccesSaveComplete and cleared whenever
	/// WaitForSaveResult is assigned.
	/// </summary>
	[HideInInspector, System.NonSerialized]
	public bool SuccesSaveSucces = false;

	public static bool DisableSuccessPastille = false;
	
	public List<Success> Successes;
	public List<TextAsset> CSVFiles;
	
	/// <summary>
	/// Starts negative so the first queued popup goes out on the first unpaused frame; it is reset
	/// to 2.5 after each popup.
	/// </summary>
	private float m_showTimer = -1;
	
	/// <summary>
	/// Realtime of the last change or save. Every call that marks m_needSave also resets this, so a
	/// save happens only after 10 seconds with no new change.
	/// </summary>
	private float m_lastTimeSave = 0;
	
	/// <summary>
	/// Values changed since the last push, keyed by success ID; PushToDataBase sends exactly these
	/// entries and then empties the dictionary.
	/// </summary>
	private Dictionary<string, int> m_remoteSuccesVar = new Dictionary<string, int>();
	
	
	/// <summary>
	/// Set by ReadDescription; until then Update neither shows popups nor processes queued checks.
	/// </summary>
	private bool m_initialised = false;
	
	/// <summary>
	/// Unlocked successes waiting to be handed to SuccesListeners, oldest first.
	/// </summary>
	private List<Success> SuccesToShow;
	public SuccesManager.SuccesUnlockedAction SuccesListeners;
	
	// Succes count & Completed
	private List<int> SuccesCountPerType;
	private List<int> SuccesCountUnlockPerType;
	
	// Save
	private bool m_needSave = false;
	/// <summary>
	/// Awake sets this to true, which makes IsGamePaused true whatever the gameplay state. Queued
	/// checks and popups are held until other code clears it.
	/// </summary>
	public bool PauseSuccesOnly = false;
	
	private bool m_waitForSaveResult = false;
	/// <summary>
	/// Assigning either value also resets SuccesSaveSucces, so a result from an earlier save does
	/// not carry over.
	/// </summary>
	public bool WaitForSaveResult
	{
		get
		{
			return m_waitForSaveResult;
		}
		set
		{
			m_waitForSaveResult = value;
			SuccesSaveSucces = false;
		}
	}
	
	// Succes VarData
	private Dictionary<string, int> SuccesVarDico;
	
	// Pastille
	private GameObject m_succesPastille;

	private int m_initialisedSuccesPanelCount = 0;
	/// <summary>
	/// Raised by AddRemoteVar with the delta, before the delta is applied.
	/// </summary>
	public event System.Action<string, int> OnVarDataUpdated;
	/// <summary>
	/// Raised by SetRemoteVar with the absolute value, before it is stored.
	/// </summary>
	public event System.Action<string, int> OnVarDataSet;
	/// <summary>
	/// Raised just before a save in Update.
	/// </summary>
	public event System.Action OnVarFlush;
	public static event System.Action OnSuccessManagerInit;
	
	void OnDestroy()
	{
	}

	/// <summary>
	/// Any assignment adds one, whatever value is given; ReadDescription resets the backing field
	/// to 0.
	/// </summary>
	public int InitialisedSuccesPanelCount
	{
		get { return m_initialisedSuccesPanelCount; }
		set { m_initialisedSuccesPanelCount++; }
	}
	
	/// <summary>
	/// Every CSV is parsed here, so OnSuccessManagerInit subscribers see a filled Successes list.
	/// The player's saved state is loaded later, by ReadDescription.
	/// </summary>
	void Awake ()
	{
		if (Instance != null)
		{
			Destroy (gameObject);
			return;
		}

		PauseSuccesOnly = true;
		Instance = this;
		DontDestroyOnLoad(gameObject);
		
		// Rebuilt from the CSV assets, which replaces any list set in the inspector; each file
		// appends its rows in turn.
		Instance.Successes = new List<Success>();

		foreach(TextAsset CSVFile in CSVFiles)
		{
			CreateCellsFromCSV(CSVFile);
		}

		SuccesToShow = new List<Success>();
		SuccesVarDico = new Dictionary<string, int>();

		if (OnSuccessManagerInit != null)
		{
			OnSuccessManagerInit();
		}
	}
	
	/// <summary>
	/// Splits the asset into rows on newlines and into cells on ';', stores the grid in m_cells,
	/// then appends its successes through BuildSucces. Cells keep their raw text, so in files with
	/// CRLF line endings the '\r' stays on the last cell of each row.
	/// </summary>
	public void CreateCellsFromCSV(TextAsset CSVFile)
	{
		m_cells = null;

		string[] lines = CSVFile.text.Split(new char[] {'\n'});
		
		m_cells = new string[lines.Length][];
		for (int i = 0; i < lines.Length; i++)
		{
			// Each row is allocated at least as wide as the file has lines and as wide as its own
			// columns. BuildSucces uses m_cells.Length, the line count, for its row bound.
			m_cells[i] = new string[Math.Max(lines.Length, lines[i].Split(new char[] {';'}).Length)];
			for (int j = 0; j < lines[i].Split(new char[] {';'}).Length; j++)
			{
				string content = lines[i].Split(new char[] {';'})[j];
				m_cells[i][j] = content;
			}
		}
		
		BuildSucces();
	}
	
	/// <summary>
	/// Row 0 is a header. A success starts on a row whose first cell holds its ID; column 1 is its
	/// category, 2 its steps and 3 its title. Step j reads its description, reward names, reward
	/// amounts and variable threshold from columns 4 to 7 of row i+j. The first cell of row i+1
	/// marks the success as disabled ("disable") or hidden ("cache").
	/// </summary>
	private void	BuildSucces()
	{
		for (int i = 1; i < m_cells.Length; i++)
		{
			// A row with an empty first cell starts no success.
			if (string.IsNullOrEmpty(m_cells[i][0]))
				continue ;
			
			Success	newSucces = new Success();
			newSucces.ID = m_cells[i][0];
			newSucces.IsDisable = (m_cells[i+1][0] == "disable");
			newSucces.IsHidden = (m_cells[i+1][0] == "cache");
			newSucces.SetCategory(m_cells[i][1]);
			newSucces.setSteps(m_cells[i][2]);
			newSucces.Title = m_cells[i][3];
			newSucces.Description = new List<string>();
			
			for (int j = 0; j < newSucces.TotalStepCount; j++)
			{
				newSucces.Description.Add(m_cells[i + j][4]);
				
				// Names and amounts are '/'-separated lists in the same order. For example,
				// "SC/XP" with "100/50" gives this step 100 soft currency and 50 XP.
				string[] rewardsTable = m_cells[i+j][5].Split(new char[] {'/'}) ;
				string[] rewardsamounts = m_cells[i+j][6].Split(new char[] {'/'}) ;
				
				// Names and amounts are paired by position, so a step whose two cells split into
				// different counts gets no rewards, only one default entry.
				if (rewardsTable.Length != rewardsamounts.Length)
				{
					rewardsTable = new string[] {""};
					rewardsamounts = new string[] {""};
				}
				
				// Each reward list gets one default entry per reward name. Split always returns at
				// least one element, so each step adds at least one entry and index j exists for
				// the writes below.
				for (int q = 0 ; q < rewardsTable.Length ; ++q)
				{
					newSucces.SoftCurrencyReward.Add(new SafeInt(0)) ;
					newSucces.XPReward.Add(0) ;
					newSucces.CardReward.Add(0) ;
					newSucces.HardCurrencyReward.Add(0) ;
					
					newSucces.ItemsRewardStepAmound.Add(0) ;
					newSucces.ItemsRewardStep.Add(CommonLoader.SpecialItem.None) ;
					newSucces.ItemsRewardStep_upgrade.Add(1) ;
					newSucces.VarStepData.Add (1);
				}
				
				// Matching differs by name. SC, XP, S and HC are compared trimmed and exactly; any
				// name containing Mine or Geyser matches; the Pisteurs, Tourelle and Tank names
				// are compared untrimmed and exactly. An amount that fails to parse leaves 0.
				for (int q = 0 ; q < rewardsTable.Length ; ++q)
				{
					int amount = 0 ;
					int.TryParse(rewardsamounts[q], out amount) ;
					
					if (rewardsTable[q].Trim() == "SC")
						newSucces.SoftCurrencyReward[j] = new SafeInt(amount);
					
					if (rewardsTable[q].Trim() == "XP")
						newSucces.XPReward[j] = amount;
					
					if (rewardsTable[q].Trim() == "S")
						newSucces.CardReward[j] = amount;
					
					if (rewardsTable[q].Trim() == "HC")
						newSucces.HardCurrencyReward[j] = amount;
					
					if (rewardsTable[q].Contains("Mine"))
					{
						newSucces.ItemsRewardStepAmound[j] = amount;
						newSucces.ItemsRewardStep[j] = CommonLoader.SpecialItem.Bomb;
						newSucces.ItemsRewardStep_upgrade[j] = 1;
					}
					
					if (rewardsTable[q].Contains("Geyser"))
					{
						newSucces.ItemsRewardStepAmound[j] = amount;
						newSucces.ItemsRewardStep[j] = CommonLoader.SpecialItem.Geyser;
						newSucces.ItemsRewardStep_upgrade[j] = 1;
					}
					
					if (rewardsTable[q] == "Pisteurs 1")
					{
						newSucces.ItemsRewardStepAmound[j] = amount;
						newSucces.ItemsRewardStep[j] = CommonLoader.SpecialItem.Soldiers;
						newSucces.ItemsRewardStep_upgrade[j] = 1;
					}
					
					if (rewardsTable[q] == "Pisteurs 2")
					{
						newSucces.ItemsRewardStepAmound[j] = amount;
						newSucces.ItemsRewardStep[j] = CommonLoader.SpecialItem.Soldiers;
						newSucces.ItemsRewardStep_upgrade[j] = 2;
					}
					
					if (rewardsTable[q] == "Pisteurs 3")
					{
						newSucces.ItemsRewardStepAmound[j] = amount;
						newSucces.ItemsRewardStep[j] = CommonLoader.SpecialItem.Soldiers;
						newSucces.ItemsRewardStep_upgrade[j] = 3;
					}
					
					if (rewardsTable[q] == "Tourelle 3")
					{
						newSucces.ItemsRewardStepAmound[j] = amount;
						newSucces.ItemsRewardStep[j] = CommonLoader.SpecialItem.Turret;
						newSucces.ItemsRewardStep_upgrade[j] = 3;
					}
					
					if (rewardsTable[q] == "Tank 1")
					{
						newSucces.ItemsRewardStepAmound[j] = amount;
						newSucces.ItemsRewardStep[j] = CommonLoader.SpecialItem.Tank;
						newSucces.ItemsRewardStep_upgrade[j] = 1;
					}
					
					if (rewardsTable[q] == "Tank 2")
					{
						newSucces.ItemsRewardStepAmound[j] = amount;
						newSucces.ItemsRewardStep[j] = CommonLoader.SpecialItem.Tank;
						newSucces.ItemsRewardStep_upgrade[j] = 2;
					}
					
					if (rewardsTable[q] == "Tank 3")
					{
						newSucces.ItemsRewardStepAmound[j] = amount;
						newSucces.ItemsRewardStep[j] = CommonLoader.SpecialItem.Tank;
						newSucces.ItemsRewardStep_upgrade[j] = 3;
					}
				}
				
				int varSuccesStepData = 0;
				// A missing or non-numeric threshold keeps the default of 1.
				if (int.TryParse(m_cells[i+j][7], out varSuccesStepData))
				{
					newSucces.VarStepData[j] = varSuccesStepData;
				}
			}
			
			Successes.Add(newSucces);
			
			// Together with the loop increment, this skips row i+1, the row whose first cell was
			// read for the flags above.
			i++;
		}
	}
	
	/// <summary>
	/// Counts only the Unlocked state; Completed successes are not included.
	/// </summary>
	public int UnlockedSuccesCount ()
	{
		int		unlockedSuccesCount = 0 ;
		foreach (Success i_curSucces in Successes)
		{
			if (i_curSucces.State == SuccesState.Unlocked)
			{
				unlockedSuccesCount++ ;
			}
		}
		return unlockedSuccesCount ;
	}
	
	// Return a category which has a notification. Attack has priority.
	public SuccesCat GetUnlockedInCategory()
	{
		// With no unlocked success the result stays Attack. Otherwise it is the category of the
		// last unlocked success in list order, unless an Attack one is found first.
		SuccesCat result = SuccesCat.Attack;
		foreach (Success i_curSucces in Successes)
		{
			if (i_curSucces.State == SuccesState.Unlocked)
			{
				result = i_curSucces.Category;
				if (i_curSucces.Category == SuccesCat.Attack)
				{
					return i_curSucces.Category;
				}
			}
		}
		return result ;
	}
	
	// Return true if there is a new success in the category.
	public bool HasUnlockedInCategory(SuccesCat category)
	{
		foreach (Success i_curSucces in Successes)
		{
			if (i_curSucces.State == SuccesState.Unlocked && i_curSucces.Category == category)
			{
				return true;
			}
		}
		return false;
	}
	
	private bool IsGamePaused()
	{
		// && binds tighter than ||, so PauseSuccesOnly alone pauses, even when no ClassicGameplay
		// instance exists.
		return (ClassicGameplay.Instance != null && ClassicGameplay.Instance.GameplayPaused || PauseSuccesOnly);
	}

	public void Update()
	{
		// Realtime is used so the interval ignores Time.timeScale.
		float timer = Time.realtimeSinceStartup - m_lastTimeSave;

		// Only save every 10 seconds
		if (m_needSave && CanSaveSucces && timer > 10.0f)
		{
			// Listeners run before SaveSucces, so values they set through SetVarData or AddVarData
			// are included in this push.
			if (OnVarFlush != null)
			{
				OnVarFlush();
			}

			SaveSucces();
			// If SaveSucces returned early because there is no player, the pending values stay in
			// m_remoteSuccesVar and go out with a later save.
			m_needSave = false;
			m_lastTimeSave = Time.realtimeSinceStartup;
		}

		// Pastilles
		if (NeedUpdateSuccesPastille && !DisableSuccessPastille && Time.timeSinceLevelLoad > 1.0f)
		{
			// Runs from one second after a level load. The pastille is first looked up by name and
			// created only when none is found; the flag is cleared only on creation, so a found
			// pastille is checked again every frame.
			if (m_succesPastille == null)
				m_succesPastille = GameObject.Find("newSuccesPastille");

			if (m_succesPastille == null)
			{
				GameObject succesPastilleRoot = GameObject.Find("SuccesPastilleRoot");
				if (succesPastilleRoot != null)
				{
					// The new pastille is placed at the origin of SuccesPastilleRoot, and its
					// sprites fade from alpha 0 to 1 over 0.25 seconds.
					m_succesPastille = Instantiate(Resources.Load("Feedbacks/newItemPastille")) as GameObject;
					m_succesPastille.transform.parent = succesPastilleRoot.transform;
					m_succesPastille.transform.localPosition = Vector3.zero;
					m_succesPastille.transform.localScale = Vector3.one;
					m_succesPastille.transform.localRotation = Quaternion.Euler(Vector3.zero);
					m_succesPastille.GetComponent<NewPastilleBehavior>().SetIconRotation(Quaternion.Euler(Vector3.zero));
					m_succesPastille.GetComponent<NewPastilleBehavior>().setNewIcon();
					
					UISprite[] allSprites = m_succesPastille.GetComponentsInChildren<UISprite>();
					foreach (UISprite i_curSprite in allSprites)
					{
						i_curSprite.alpha = 0.0f;
						TweenAlpha.Begin(i_curSprite.gameObject, 0.25f, 1.0f);
					}
					
					NeedUpdateSuccesPastille = false;
				}
			}
			
			// Shown only while at least one success is Unlocked; Completed successes do not count.
			if (m_succesPastille != null)
				m_succesPastille.SetActive(UnlockedSuccesCount() > 0);
		}

		// Everything below waits until ReadDescription has run and play is not paused.
		bool pause = IsGamePaused();
		if (!m_initialised || pause)
			return;

		UpdateSuccesToShow();
		
		if(m_delayUnlockSucces != null)
		{
			// Only the head of the queue is handled each frame. Returning right after RemoveAt(0)
			// matters, because a List<T> enumerator throws on its next step once the list has
			// changed. TryUnlockSucces can queue the same ID again through NeedSaveSucces, but
			// that entry later finds the success no longer Locked and does not unlock it again.
			foreach(var i_curData in m_delayUnlockSucces)
			{
				TryUnlockSucces(i_curData.Key, i_curData.Value, true);
				
				m_delayUnlockSucces.RemoveAt(0);
				
				m_needSave = true;
				m_lastTimeSave = Time.realtimeSinceStartup;
				
				return ;
			}
			
			// Reached only when the queue was already empty.
			m_delayUnlockSucces.Clear();
		}
		
		if (ClassicGameplay.Instance == null)
			return ;
		
		if (LevelAttack.PlayerToAttack == null)
			return ;
	}

	/// <summary>
	/// m_showTimer counts down every frame, even with nothing queued. A popup is taken off the
	/// queue only when SuccesListeners has a subscriber; without one, entries stay queued.
	/// </summary>
	private void UpdateSuccesToShow()
	{
		m_showTimer -= Time.deltaTime;
		
		if(SuccesToShow == null || SuccesToShow.Count == 0)
			return ;
		
		if (m_showTimer < 0)
		{
			Success succes = SuccesToShow[0];
			
			if (SuccesListeners != null)
			{
				SuccesListeners(succes);
				
				SuccesToShow.RemoveAt(0);
				
				m_showTimer = 2.5f;
			}
		}
	}

	/// <summary>
	/// Adds one while the last popup's 2.5-second interval is still running, so the result stays
	/// above zero for that time after the queue empties.
	/// </summary>
	public int SuccesToShowCount()
	{
		int timer = m_showTimer > 0 ? 1 : 0;
		return SuccesToShow.Count + timer;
	}

	/// <summary>
	/// Ignored unless HappendVSMe equals GameTools.IsVSMe().
	/// </summary>
	public void CallVerifySucces(string ID, int varValue, bool HappendVSMe)
	{
		if (GameTools.IsVSMe() != HappendVSMe)
			return ;
		
		CallVerifySucces(ID, varValue);
	}
	
	/// <summary>
	/// In scene_tuto_micro, and always for AD017, no check is queued; instead
	/// CheckAttackedByAllColor runs with its default -1, which only tests the unlock and writes
	/// nothing. For AD017 this stops a loop, because writing AD017 through SetVarData leads back
	/// here.
	/// </summary>
	public void CallVerifySucces(string ID, int varValue)
	{
		if (Application.loadedLevelName == "scene_tuto_micro" || ID == "AD017")
		{
			CheckAttackedByAllColor();
			return ;
		}
		
		executeVerifySucces(ID, varValue);
	}

	/// <summary>
	/// Queues the check instead of testing at once; Update applies the entries in order, one per
	/// frame, each with the value captured here.
	/// </summary>
	private void executeVerifySucces(string ID, int varValue)
	{
		NeedUpdateSuccesPastille = true;

		if (m_delayUnlockSucces == null)
		{
			m_delayUnlockSucces = new List<KeyValuePair<string, int>>();
		}

		m_delayUnlockSucces.Add(new KeyValuePair<string, int>(ID, varValue));
		
	}

	/// <summary>
	/// An ID that is not in Successes is skipped once GetSuccesByID has logged it.
	/// </summary>
	private void TryUnlockSucces(string ID, int succesVar, bool needDatabaseSave)
	{
		// The save is marked even when the ID is unknown or nothing unlocks.
		m_needSave = true;
		m_lastTimeSave = Time.realtimeSinceStartup;
		
		Success i_curSucces = GetSuccesByID(ID);
		if (i_curSucces == null)
			return ;
		
		i_curSucces.NeedRefreshVisual = true;

		// Unlocks only from Locked, and only for a positive value at or above the threshold. With
		// GetVarStep() at 5, a value of 5 unlocks and 4 does not; 0 never unlocks, even against a
		// threshold of 0.
		if (i_curSucces.State == SuccesState.Locked && succesVar >= i_curSucces.GetVarStep() && succesVar > 0)
		{
			UnlockSucces(ID, needDatabaseSave, true);

			i_curSucces.NeedRefreshVisual = true;
		}
	}

	/// <summary>
	/// The ID must already be in SuccesVarDico; otherwise only an error is logged. Its current
	/// value is set again through SetRemoteVar so the success joins the next pushed batch.
	/// </summary>
	public void NeedSaveSucces(Success succesToSave)
	{
		m_needSave = true;
		m_lastTimeSave = Time.realtimeSinceStartup;

		if (!SuccesVarDico.ContainsKey(succesToSave.ID))
		{
			Debug.LogError("Success error ID : " + succesToSave.ID);
			return ;
		}
		
		SetRemoteVar(succesToSave.ID, SuccesVarDico[succesToSave.ID]);
	}

	private void ModifySucces(JSONArray array)
	{
		// SuccesSaveComplete receives the server reply.
		NetworkWrapper.Instance.ModifySuccess(array, SuccesSaveComplete);
	}

	/// <summary>
	/// Without a player, the pending values are kept for a later save.
	/// </summary>
	private void SaveSucces()
	{
		if (GameTools.Player == null)
		{
			return ;
		}
		
		PushToDataBase();
	}
	
	/// <summary>
	/// On an OK reply, any amount in it is added to ScoringLevel.PrismToAdd, and each entry under
	/// cards is unlocked in the player's collection by item_id and card_id.
	/// </summary>
	private void SuccesSaveComplete(HttpServiceJSONCall.ConnectionState state, JSONNode result)
	{
		WaitForSaveResult = false;
		
		SuccesSaveSucces = state.Status == HttpServiceJSONCall.ConnectionStateStatus.OK;
		
		if (SuccesSaveSucces)
		{
			if(result["amount"] != null)
				ScoringLevel.PrismToAdd += result["amount"].AsInt;
			
			//Card Unlock
			JSONArray cardsSucces = result["cards"].AsArray;
			foreach (JSONNode card in cardsSucces)
			{
				int item_id = card["item_id"].AsInt;
				int card_id = card["card_id"].AsInt;
				
				GameTools.Player.Collection.UnlockSpecificCard(item_id, card_id, true);
			}
		}
	}
	
	/// <summary>
	/// Sets Unlocked without checking the previous state; both callers in this class test for
	/// Locked first. needDatabaseSave puts the value in the next push, and showPopup queues the
	/// popup. The analytics key is the ID followed by CurrentStep: AA008 at step 2 gives AA0082. At
	/// tutorial step 9 it is reported as the first achievement.
	/// </summary>
	private void UnlockSucces (string succesID, bool needDatabaseSave, bool showPopup)
	{
		NeedUpdateSuccesPastille = true;

		Success unlockSuccesData = GetSuccesByID(succesID);
		
		unlockSuccesData.State = SuccesState.Unlocked;
		
		if (needDatabaseSave)
			NeedSaveSucces(unlockSuccesData);

		if (showPopup)
			SuccesToShow.Add (unlockSuccesData);

		if (GameTools.Player != null && GameTools.Player.TutorialStep == 9)
		{
			Analytics.Instance.FirstAchievementUnlock(succesID + unlockSuccesData.CurrentStep);
		}
		else
		{
			Analytics.Instance.AchievementSuccess(succesID + unlockSuccesData.CurrentStep);
		}
	}

	public string GetAllSuccesString()
	{
		return GetAllSuccesNode().ToString();
	}

	/// <summary>
	/// A full snapshot of every success, unlike PushToDataBase, which includes only pending IDs.
	/// Each entry is the SuccesToNode object wrapped in an object keyed by the same ID.
	/// </summary>
	public JSONNode GetAllSuccesNode()
	{
		JSONArray array = new JSONArray();
		array.Name = "success";
		array.AddBracket = true;
		array.UniqueItem = true;

		foreach (Success i_curSucces in Successes)
		{
			JSONClass itemInfos = SuccesToNode(i_curSucces);
			JSONClass succesInfo = new JSONClass();
			succesInfo.RemoveBracket = true;
			succesInfo.Add(i_curSucces.ID, itemInfos);
			array.Add(i_curSucces.ID, succesInfo);
		}
		
		return array;
	}
	
	// Only the state & variation
	private JSONClass SuccesToNode(Success s)
	{
		// An ID with no stored value reports 0.
		int success_variation = 0;
		SuccesVarDico.TryGetValue(s.ID, out success_variation);
		
		// Locked and any other state map to 0, Unlocked to 1 and Completed to 2, the codes that
		// ReadDescription reads back.
		int state_id = 0;
		
		if (s.State == SuccesState.Unlocked)
			state_id = 1;
		
		if (s.State == SuccesState.Completed)
			state_id = 2;
		
		JSONClass success = new JSONClass();
		success.Add("current_step", new JSONData(s.CurrentStep));
		success.Add("state_id", new JSONData(state_id));
		success.Add("local_variable", new JSONData(success_variation));

		return success;
	}

	public void SetVarData(string ID, int value, bool happendVSMe)
	{
		if (GameTools.IsVSMe() != happendVSMe)
			return ;

		SetVarData(ID, value);
	}
	
	/*** SUCCESS VAR ***/
	public void SetVarData(string ID, int value)
	{
		// Without a player, or in scene_tuto_micro, the value is dropped, not stored.
		if (GameTools.Player == null )
		{
			return ;
		}

		if (Application.loadedLevelName == "scene_tuto_micro")
		{
			return ;
		}

		SetRemoteVar(ID, value) ;
		
		m_needSave = true;
		m_lastTimeSave = Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// With remoteValidation the player check is skipped, and the unlock test runs at once with
	/// needDatabaseSave false, in addition to the check that SetRemoteVar queues.
	/// </summary>
	public void SetVarData(string ID, int value, bool happendVSMe, bool remoteValidation)
	{
		if (!remoteValidation)
		{
			SetVarData(ID, value, happendVSMe);
			return ;
		}
		
		if (GameTools.IsVSMe() != happendVSMe)
			return ;
		
		if (Application.loadedLevelName == "scene_tuto_micro")
		{
			return ;
		}
		
		SetRemoteVar(ID, value) ;
		int succesVar = value;
		
		TryUnlockSucces(ID, succesVar, false);
	}
	
	/*** SUCCESS VAR ***/
	public int GetVarData(string ID)
	{
		// Null until Awake has run.
		if(SuccesVarDico == null)
		{
			return 0;
		}
		
		if (SuccesVarDico.ContainsKey(ID))
			return SuccesVarDico[ID];
		
		// When a player exists, an unknown ID is registered with 0 through SetRemoteVar, so it is
		// pushed at the next save.
		if (GameTools.Player != null)
		{
			SetRemoteVar (ID, 0);
			
			Debug.LogError("Bad ID for SuccesVar: " + ID);
		}
		
		return 0;
	}
	
	public int AddVarData(string ID, int value, bool happendVSMe)
	{
		if (GameTools.IsVSMe() != happendVSMe)
			return 0;
		
		return AddVarData(ID, value);
	}
	
	/// <summary>
	/// Returns the new total, or 0 when the write is ignored in scene_tuto_micro.
	/// </summary>
	public int AddVarData(string ID, int value)
	{
		if (Application.loadedLevelName == "scene_tuto_micro")
		{
			return 0;
		}

		return AddRemoteVar(ID, value);
	}
	
	/// <summary>
	/// Both branches apply the same VS and scene checks and end in AddRemoteVar.
	/// </summary>
	public int AddVarData(string ID, int value, bool happendVSMe, bool remoteValidation)
	{
		if (!remoteValidation)
		{
			return AddVarData(ID, value, happendVSMe);
		}

		if (GameTools.IsVSMe() != happendVSMe)
			return 0;
		
		if (Application.loadedLevelName == "scene_tuto_micro")
		{
			return 0;
		}
		
		return AddRemoteVar(ID, value);
	}

	private int AddRemoteVar(string ID, int value)
	{
		if (OnVarDataUpdated != null)
		{
			OnVarDataUpdated(ID, value);
		}

		// A pending ID adds the delta to its total. A new ID is seeded with its stored value plus
		// the delta: stored 3, add 2 gives 5, and a further add of 1 gives 6.
		if (m_remoteSuccesVar.ContainsKey(ID))
		{
			m_remoteSuccesVar[ID] += value;
		}
		else
		{
			// For an ID that is stored nowhere yet, GetVarData registers it in m_remoteSuccesVar
			// with 0 before Add runs. Add then throws on the duplicate key, and the catch adds the
			// delta to that 0 entry.
			try
			{
				m_remoteSuccesVar.Add(ID, value + GetVarData(ID));
			}
			catch
			{
				if (m_remoteSuccesVar.ContainsKey(ID))
				{
					m_remoteSuccesVar[ID] += value;
				}
			}
		}
		
		// The local mirror and the queued check both receive the running total, not the delta.
		SetLocalVariable(ID, m_remoteSuccesVar[ID]);
		CallVerifySucces(ID, m_remoteSuccesVar[ID]);
		
		return m_remoteSuccesVar[ID];
	}
	
	/// <summary>
	/// Overwrites instead of adding; like AddRemoteVar, it mirrors the value locally and queues a
	/// check.
	/// </summary>
	private void SetRemoteVar(string ID, int value)
	{
		if (OnVarDataSet != null)
		{
			OnVarDataSet(ID, value);
		}

		if (m_remoteSuccesVar.ContainsKey(ID))
		{
			m_remoteSuccesVar[ID] = value;
		}
		else
		{
			m_remoteSuccesVar.Add(ID, value);
		}
		
		SetLocalVariable(ID, m_remoteSuccesVar[ID]);
		CallVerifySucces(ID, m_remoteSuccesVar[ID]);
	}
	
	/// <summary>
	/// Writes only the local mirror; nothing here marks a save.
	/// </summary>
	private void SetLocalVariable (string ID, int value)
	{
		if (SuccesVarDico.ContainsKey(ID))
		{
			SuccesVarDico[ID] = value;
		}
		else
		{
			SuccesVarDico.Add(ID, value);
		}
	}
	
	/// <summary>
	/// Sends only IDs changed since the last push, copying each pending value into SuccesVarDico
	/// first so that SuccesToNode reports it. The player's UnlockedSuccesDescription is then
	/// replaced with a full snapshot, and the pending set is cleared without waiting for the reply.
	/// With forcePush and nothing pending, an empty batch is still sent and the description is
	/// rebuilt.
	/// </summary>
	public void PushToDataBase(bool forcePush = false)
	{
		JSONArray array = new JSONArray();
		array.Name = "success";
		array.AddBracket = true;
		array.UniqueItem = true;

		if (m_remoteSuccesVar.Count == 0 && !forcePush)
		{
			return ;
		}

		foreach (KeyValuePair<string, int> i_curData in m_remoteSuccesVar)
		{
			SuccesVarDico[i_curData.Key] = i_curData.Value;
			
			JSONClass itemInfos = SuccesToNode(GetSuccesByID(i_curData.Key));
			JSONClass succesInfo = new JSONClass();
			succesInfo.RemoveBracket = true;
			succesInfo.Add(i_curData.Key, itemInfos);
			array.Add(i_curData.Key, succesInfo);
		}
		
		ModifySucces(array);

		if (GameTools.Player != null)
		{
			GameTools.Player.UnlockedSuccesDescription = GetAllSuccesString();
		}

		m_remoteSuccesVar.Clear();
	}
	
	/*** DESCRIPTION ***/
	public void ReadDescription()
	{
		// Rebuilds all loaded state from GameTools.Player.UnlockedSuccesDescription, so the player
		// must be set. SuccesVarDico is recreated, which drops any value not found in the
		// description.
		m_initialisedSuccesPanelCount = 0;
		// Init our var for succes's count and type
		SuccesVarDico = new Dictionary<string, int>();
		// Three pairs, one per category: even indexes hold total steps and odd indexes hold steps
		// done. Indexes 0 and 1 are Attack, 2 and 3 Defence, 4 and 5 Progress.
		SuccesCountPerType = new List<int> { 0, 0, 0, 0, 0, 0 };
		SuccesCountUnlockPerType = new List<int> { 0, 0, 0, 0, 0, 0 };
		// Set before parsing, so Update can start handling the checks queued below.
		m_initialised = true;

		// Completed per Category
		int attackCompleted = 0;
		int defenceCompleted = 0;
		int progressCompleted = 0;
		
		// A missing description, or the literal text null, is rebuilt from the current state by a
		// forced push.
		if(GameTools.Player.UnlockedSuccesDescription == null || GameTools.Player.UnlockedSuccesDescription == "null")
			PushToDataBase(true);
		
		string successString = GameTools.Player.UnlockedSuccesDescription;
		
		if (successString == null)
		{
			PushToDataBase(true);
			successString = GameTools.Player.UnlockedSuccesDescription;
		}

		JSONNode succesDoc = JSON.Parse(successString);
		
		// No string to parse
		if (succesDoc == null)
		{
			// A forced push regenerates the description from the current state.
			PushToDataBase(true);
			successString = GameTools.Player.UnlockedSuccesDescription;
			succesDoc = JSON.Parse(successString);
		}
		
		Success currentSucces = null;
		//Correspond to json node
		foreach (KeyValuePair<string, JSONNode>succesChild in succesDoc.ChildrenDict)
		{
			JSONNode i_succesVariationNode = succesChild.Value;

			string succesID = succesChild.Key;
			
			currentSucces = GetSuccesByID(succesID);
			
			if (currentSucces == null)
			{
				continue ;
			}
			
			// Successes outside the three tracked categories add nothing to the counts and get no
			// stored value.
			int succesCatIndex = GetSuccesCatIndex(currentSucces);
			if (succesCatIndex == -1)
				continue ;
			
			// Count the number of success in each category
			SuccesCountPerType[0+2*succesCatIndex] += currentSucces.TotalStepCount;
			
			// For example, an Attack success with 3 steps saved as state 1 at current_step 2 adds
			// 3 to index 0 and 2 to index 1. Saved as state 2, it adds 3 to both and is set to
			// step 3.
			currentSucces.CurrentStep = i_succesVariationNode["current_step"].AsInt;
			int stateIDVar = i_succesVariationNode["state_id"].AsInt;
			
			if(stateIDVar == 2)
			{
				// Count the number of success completed in each category
				SuccesCountPerType[1+2*succesCatIndex] += currentSucces.TotalStepCount;
					
				currentSucces.CurrentStep = currentSucces.TotalStepCount;
				currentSucces.State = SuccesState.Completed;
				
				if (succesCatIndex == 0)
					attackCompleted ++;
				
				if (succesCatIndex == 1)
					defenceCompleted ++;
				
				if (succesCatIndex == 2)
					progressCompleted ++;
			}
			
			if(stateIDVar == 0)
			{
				SuccesCountPerType[1+2*succesCatIndex] += currentSucces.CurrentStep;
				currentSucces.State = SuccesState.Locked;
			}
			
			if(stateIDVar == 1)
			{
				SuccesCountPerType[1+2*succesCatIndex] += currentSucces.CurrentStep;
				currentSucces.State = SuccesState.Unlocked;

				// A loaded Unlocked state triggers a pastille refresh.
				NeedUpdateSuccesPastille = true;
			}

			int succesValueVar = i_succesVariationNode["local_variable"].AsInt;
			SuccesVarDico.Add(currentSucces.ID, succesValueVar);
			
			// Queues a check with the loaded value, so a success that is still Locked but already
			// past its threshold unlocks once Update runs.
			CallVerifySucces(currentSucces.ID, succesValueVar);

			currentSucces.NeedRefreshVisual = true;
		}
		
		// Set Succes Var
		Instance.SetVarData("AA099", attackCompleted);
		// These three writes store the number of completed successes in Attack, Defence and
		// Progress, and each queues its own check.
		Instance.SetVarData("AD099", defenceCompleted);
		Instance.SetVarData("AP099", progressCompleted);
	}
	
	/// <summary>
	/// Ratio of steps done to total steps, from the counts ReadDescription builds; before
	/// ReadDescription the lists are null. A category with no loaded steps gives 0 divided by 0 in
	/// float, which is NaN rather than an exception; other categories return 0.
	/// </summary>
	public float GetCompletedSuccesRatio(SuccesCat category)
	{
		if (category == SuccesCat.Attack)
			return (float) SuccesCountPerType[1] / (float) SuccesCountPerType[0];
		
		if (category == SuccesCat.Defence)
			return (float) SuccesCountPerType[3] / (float) SuccesCountPerType[2];
		
		if (category == SuccesCat.Progress)
			return (float) SuccesCountPerType[5] / (float) SuccesCountPerType[4];
		
		return 0;
	}
	
	/// <summary>
	/// Gives the pair position in SuccesCountPerType; -1 for null or any other category.
	/// </summary>
	private int GetSuccesCatIndex(Success succes)
	{
		if (succes == null)
			return -1;
		
		if (succes.Category == SuccesCat.Attack) return 0;
		if (succes.Category == SuccesCat.Defence) return 1;
		if (succes.Category == SuccesCat.Progress) return 2;
		
		return -1;
	}
	
	/// <summary>
	/// Linear search by ID; an unknown ID logs an error and returns null.
	/// </summary>
	private Success GetSuccesByID(string succesID)
	{
		foreach (Success i_curSuccesData in Successes)
		{
			if (i_curSuccesData.ID == succesID)
				return i_curSuccesData;
		}
		
		Debug.LogError("Can't find Succes: " + succesID);
		return null;
	}
	
	/// <summary>
	/// Scans the items placed in every area of MacroLevelCommon. Bomb and geyser counts are per
	/// area: an area with 8 bombs checks AD007 with 8, and one with 10 geysers checks AD008 with
	/// 10. Distinct item kinds from GetTypeIndex are collected across all areas, and 5 or more
	/// check AD009 with 5. AD006 is set to how many of those kinds are in the TRAPS family.
	/// </summary>
	public void SaveLevelHandler()
	{
		string tileIndex = string.Empty;
		int areaIndex = -1;
		List<int> listBombType = new List<int>();
		int trapCount = MacroItemInfos.Instance.GetitemCountInGroup(SalesGroups.TRAPS);
		int currentTrapCountUsed = 0;
		
		foreach (AreaBehavior area in MacroLevelCommon.Instance.Areas)
		{
			int bombCount = 0;
			int geyserCount = 0;
			int dalleTrapCount = 0;
			int teslaCount = 0;

			areaIndex++;
			
			// Get over each tile
			GameObject AreaPoints = area.PointsParent;
			
			for (int i = 0; i < area.Tiles.Count; i++)
			{
				TileMacro tile = (TileMacro) area.Tiles[i];
				
				// Tiles with no child transforms are skipped without asking for their items.
				if (tile.transform.childCount != 0)
				{
					List<TileItem> items = tile.GetItems();
					foreach (TileItem i_curItem in items)
					{
						TileItem item = i_curItem;
						
						if (item.ItemInfos.MicroItem == CommonLoader.SpecialItem.Bomb)
						{
							bombCount++;
						}
						else if (item.ItemInfos.MicroItem == CommonLoader.SpecialItem.Geyser)
						{
							geyserCount++;
						}
						else if (item.ItemInfos.MicroItem == CommonLoader.SpecialItem.DalleTrap)
						{
							dalleTrapCount++;
						}
						else if (item.ItemInfos.MicroItem == CommonLoader.SpecialItem.Tesla)
						{
							teslaCount++;
						}
						int sellIndex = item.ItemInfos.Index + 1;
						
						var typeIndex = GetTypeIndex(item.ItemInfos);
						
						// Kind 0, anything GetTypeIndex does not map, is never counted, and a kind
						// counts once however often it appears.
						if(typeIndex != 0 && !listBombType.Contains(typeIndex))
						{
							listBombType.Add(typeIndex);
							if(item.ItemInfos.Family == SalesGroups.TRAPS)
								currentTrapCountUsed++;
						}
						
						tileIndex += NetworkWrapper.GetstringFromNumber(sellIndex);
					}
				}
			}
			if (bombCount >= 8)
				Instance.CallVerifySucces("AD007", 8);
			if (geyserCount >= 10)
				Instance.CallVerifySucces("AD008", 10);
			
		}
		
		if(listBombType.Count >= 5)
			Instance.CallVerifySucces("AD009", 5);

		Instance.SetVarData("AD006", currentTrapCountUsed);
	}
	
	/// <summary>
	/// Grades add up: S checks AA008 with 3, 2 and 1; A with 2 and 1; B with 1. S and A also push
	/// daily quest M1020, and D checks AA011. The false flag means these count only when
	/// GameTools.IsVSMe() is false.
	/// </summary>
	public void CheckNoteSucces(string results)
	{
		if (results == "S")
		{
			Instance.CallVerifySucces("AA008", 3, false);
		}
		
		if (results == "S" || results == "A")
		{
			Instance.CallVerifySucces("AA008", 2, false);
			
			// Daily Quest
			DailyQuestSingleton.Instance.PushDailyQuest("M1020", 1);
		}
		
		if (results == "S" || results == "A" || results == "B")
		{
			Instance.CallVerifySucces("AA008", 1, false);
		}
		
		if (results == "D")
		{
			Instance.CallVerifySucces("AA011", 1, false);
		}
	}
	
	/// <summary>
	/// Needs exactly four grades, and each fixed sequence checks one success with 1: A,B,B,A gives
	/// AP009, A,C,D,C gives AP008 and D,D,D,D gives AP017. Lists of any other length are ignored.
	/// </summary>
	public void CheckSubNoteSucces(List<string> allResults)
	{
		if (allResults.Count == 4)
		{
			bool fridge = true;
			bool cold = true;
			bool freezed = true;
			
			fridge &= allResults[0] == "A";
			fridge &= allResults[1] == "C";
			fridge &= allResults[2] == "D";
			fridge &= allResults[3] == "C";
			
			cold &= allResults[0] == "A";
			cold &= allResults[1] == "B";
			cold &= allResults[2] == "B";
			cold &= allResults[3] == "A";
			
			freezed &= allResults[0] == "D";
			freezed &= allResults[1] == "D";
			freezed &= allResults[2] == "D";
			freezed &= allResults[3] == "D";
				
			if (cold)
			{
				Instance.CallVerifySucces("AP009", 1);
			}
			
			if (fridge)
			{
				Instance.CallVerifySucces("AP008", 1);
			}
			
			if (freezed)
			{
				Instance.CallVerifySucces("AP017", 1);
			}
		}
	}
	
	/// <summary>
	/// Treats AA014 as a six-bit set with one bit per color index 0 to 5, adds OtherColor and the
	/// player's own color, and stores the result. tenPowerI holds 2 to the power i. For example,
	/// stored 5 (bits 0 and 2), OtherColor 3 and player color 0 give 1 + 4 + 8 = 13. Both indexes
	/// must be 0 to 5, or the array access throws.
	/// </summary>
	public void CheckAllColorAttacked(int OtherColor)
	{
		// Moi -> Rouge, Bleu, Jaune, Vert, Rose, Orange
		int allColors = Instance.GetVarData("AA014");	// Get all colors attacked (binary 111111)

		bool[] playerColorAttack = new bool[6];
		for (int i = 5; i > -1; --i)
		{
			int tenPowerI = (int) Mathf.Pow(2, i);
			
			if (allColors >= tenPowerI)
			{
				playerColorAttack[i] = true;
				allColors -= tenPowerI;
			}
			else
			{
				playerColorAttack[i] = false;
			}
		}
		
		playerColorAttack[OtherColor] = true;
		playerColorAttack[GameTools.Player.ColorID] = true;
		
		allColors = 0;
		for (int i = 5; i > -1; --i)
		{
			int tenPowerI = (int) Mathf.Pow(2, i);
			if (playerColorAttack[i])
			{
				allColors += tenPowerI;
			}
		}

		Instance.SetVarData("AA014", allColors);
	}
	
	/// <summary>
	/// The same bit-set update as CheckAllColorAttacked, applied to AD014.
	/// </summary>
	public void CheckWinAgainAllColor(int OtherColor)
	{
		// Moi -> Rouge, Bleu, Jaune, Vert, Rose, Orange
		int allColors = Instance.GetVarData("AD014");	// Get all colors attacked (binary 111111)
		
		bool[] playerColorAttack = new bool[6];
		for (int i = 5; i > -1; --i)
		{
			int tenPowerI = (int) Mathf.Pow(2, i);
			
			if (allColors >= tenPowerI)
			{
				playerColorAttack[i] = true;
				allColors -= tenPowerI;
			}
			else
			{
				playerColorAttack[i] = false;
			}
		}
		
		playerColorAttack[OtherColor] = true;
		playerColorAttack[GameTools.Player.ColorID] = true;
		
		allColors = 0;
		for (int i = 5; i > -1; --i)
		{
			int tenPowerI = (int) Mathf.Pow(2, i);
			if (playerColorAttack[i])
			{
				allColors += tenPowerI;
			}
		}
		
		Instance.SetVarData("AD014", allColors);
	}
	
	/// <summary>
	/// AD017 packs one counter per color into the low six 4-bit nibbles of an int. Nibble k is the
	/// low half of byte k/2 for even k and the high half for odd k, in BitConverter's byte order,
	/// which the repacking below also uses. A negative stored value is read as 0.
	/// </summary>
	public void CheckAttackedByAllColor(int OtherColor = -1)
	{
		int currentData = Mathf.Max(0, Instance.GetVarData("AD017"));
		byte[] data = BitConverter.GetBytes(currentData);
		
		List<byte> bytesDecomposed = new List<byte>();
		
		foreach (byte i_curByte in data)
		{
			// Set first bits to 0
			byte firstBits = (byte)(i_curByte << 4);
			firstBits >>= 4;
			bytesDecomposed.Add(firstBits);
			// Set second bits to 0
			byte lastBits = (byte)(i_curByte >> 4);
			bytesDecomposed.Add(lastBits);
		}
		
		// If the other color has a number equal or lower to 9, add one to this color. Max value should be 10.
		if (OtherColor >= 0 && bytesDecomposed[OtherColor] < 10)
		{
			bytesDecomposed[OtherColor] += 1;
		}
		
		// The smallest counter among the other five colors decides; once all of them reach 10,
		// AD017 unlocks directly, without the queue. For example, with player color 0 and every
		// other color at 10 except color 2 at 9, a hit from color 2 raises it to 10, the minimum
		// becomes 10 and the success unlocks.
		int minOtherColor = 99;
		for (int i = 0; i < 6; i++)
		{
			if (i == GameTools.Player.ColorID)
			{
				continue ;
			}
			minOtherColor = Mathf.Min(bytesDecomposed[i], minOtherColor);
		}
		
		if (minOtherColor > 9 && Instance.GetSuccesByID("AD017").State == SuccesState.Locked)
		{
			UnlockSucces("AD017", true, true);
		}
		
		// All eight nibbles are packed back, so the two unused ones keep their values.
		for (int i = 0; i < 4; i++)
		{
			data[i] = (byte) (bytesDecomposed[i * 2] + (bytesDecomposed[i * 2 + 1] << 4));
		}
		
		// With the default -1 nothing is written.
		if (OtherColor >= 0)
		{
			Instance.SetVarData("AD017", BitConverter.ToInt32(data, 0));
		}
	}
	
	/*** CLEAR DATAS ***/
	public void ClearDatas ()
	{
		// Empties only the local mirror; pending values, states and steps are kept.
		SuccesVarDico.Clear();
	}
	
	/*** RESET SUCCES ***/
	public void ResetSucces ()
	{
		// Every success goes back to step 0 and Locked with a value of 0, and every ID enters the
		// pending set so the zeros are pushed. SetVarData then sets each entry again and queues
		// checks, which cannot unlock because TryUnlockSucces rejects a value of 0. The
		// description is rebuilt before the push.
		m_remoteSuccesVar.Clear();
		foreach (Success i_curSuccesData in Successes)
		{
			i_curSuccesData.CurrentStep = 0;
			i_curSuccesData.State = SuccesState.Locked;
			
			if (SuccesVarDico.ContainsKey(i_curSuccesData.ID))
			{
				SuccesVarDico[i_curSuccesData.ID] = 0;
			}
			
			m_remoteSuccesVar.Add(i_curSuccesData.ID, 0);
			
			SetVarData(i_curSuccesData.ID, 0);
		}
		
		GameTools.Player.UnlockedSuccesDescription = GetAllSuccesString();
		
		PushToDataBase();
	}

	/// <summary>
	/// Zeroes one variable and its CurrentStep but leaves its State and every other success as they
	/// are. SetVarData marks a save unless it ignores the write.
	/// </summary>
	public void ResetSpecificSucces(string ID)
	{
		SetVarData(ID, 0);
		
		foreach (Success i_curSuccesData in Successes)
		{
			// Set succesVar
			int varValue = 0;
			SuccesVarDico.TryGetValue(i_curSuccesData.ID, out varValue);
			
			if(i_curSuccesData.ID == ID)
				i_curSuccesData.CurrentStep = 0;
		}
		
		GameTools.Player.UnlockedSuccesDescription = GetAllSuccesString();
	}
	
	/// <summary>
	/// Twelve item kinds map to 1 to 12; anything else is 0, which SaveLevelHandler leaves out of
	/// its count of distinct kinds.
	/// </summary>
	private int GetTypeIndex(ItemInfos itemInfos)
	{
		if(itemInfos.MicroItem == CommonLoader.SpecialItem.Bomb)
			return 1;
		
		if(itemInfos.MicroItem == CommonLoader.SpecialItem.Geyser)
			return 2;
		
		if(itemInfos.MicroItem == CommonLoader.SpecialItem.Soldiers)
			return 3;
		
		if(itemInfos.MicroItem == CommonLoader.SpecialItem.Tank)
			return 4;
		
		if(itemInfos.MicroItem == CommonLoader.SpecialItem.Turret)
			return 5;
		
		if(itemInfos.MicroItem == CommonLoader.SpecialItem.Bunker)
			return 6;
		
		if(itemInfos.MicroItem == CommonLoader.SpecialItem.Canon)
			return 7;
		
		if(itemInfos.MicroItem == CommonLoader.SpecialItem.Ruche)
			return 8;
		
		if(itemInfos.MicroItem == CommonLoader.SpecialItem.DalleTrap)
			return 9;
			
		if(itemInfos.MicroItem == CommonLoader.SpecialItem.Tesla)
			return 10;

		if(itemInfos.MicroItem == CommonLoader.SpecialItem.Turtle)
			return 11;

		if(itemInfos.MicroItem == CommonLoader.SpecialItem.RotoTank)
			return 12;
		
		return 0;
	}
	
	/// <summary>
	/// Cell grid of the most recently parsed CSV; BuildSucces reads it right after
	/// CreateCellsFromCSV fills it.
	/// </summary>
	private string[][] m_cells;
	/// <summary>
	/// Created on the first queued check; Update removes entries from the front.
	/// </summary>
	private List<KeyValuePair<string, int>> m_delayUnlockSucces;

	/// <summary>
	/// Signature of SuccesListeners, called once per popup with the unlocked success.
	/// </summary>
	public delegate void SuccesUnlockedAction(Success success);
}
