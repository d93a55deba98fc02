/*
 * Runs the results screen shown after an attack, from grading the run to leaving the scene. Static
 * helpers (setSteps, SetRank, ComputeFinalRank and the per-category point and rank functions) turn
 * the static Local* counters into a ScoringMicroData and letter grades. Awake/FinaliseAwake set up
 * the screen, send the game result and Elo change, then start StartUpdate. Update plays the
 * progress bar walk, EndWayCapture shows stamps and the chest, and UpdateRewardDrop counts medals
 * and XP once OpenChest and its server reply have run. The buttons lead to retry (paid through the
 * shop), continue to the next area, or quit back to the creation map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// MonoBehaviour for the scoring scene; most rank math is static so the attack scene can call
/// SetRank before this scene loads.
/// </summary>
public class ScoringLevel : MonoBehaviour
{
	/// <summary>
	/// Filled by SetRank and read by SetTotalRank, DrawDetail and GetAllResults; Awake replaces it
	/// with a 100-point placeholder when no player is logged in.
	/// </summary>
	public static ScoringMicroData MapScoringData;
	/// <summary>
	/// Fill units per second for UpdateWay; the bar holds 4 units, so at 2 a full win bar takes 2
	/// seconds.
	/// </summary>
	public float WalkSpeed = 2f;

	public UIGrid AreaGrid;
	public GameObject BoostGold;
	public GameObject BoostXP;
	public GameObject ContinueButton;
	public bool DEBUGMode;
	public List<int> DEBUGZoneCount;
	public GameObject DefeatSprite;
	public Transform DetailIcons;
	public GameObject FacebookButton;
	public GameObject MedalsContainer;
	public GameObject ProgressArea;
	public GameObject QuitButton;
    public GameObject OpenChestButton;
	public ScoringRecommendation Recommendation;
	public GameObject RetryButton;

	public UILabel RetryLabel;
	public GameObject RetryMercsButton;
	/// <summary>
	/// Set at the end of EndWayCapture; until then Update does not call UpdateRewardDrop.
	/// </summary>
	private bool RewardDropEnable = false;
	public SceneManager SceneLoader;
	public GameObject ScoringDatas;
	public GameObject Soldier;
	public GameObject SoldierDef;
	public GameObject Chest;
	public List<GameObject> Stamps;

	public GameObject VideoAdButtonParent;
	public UIButton VideoAdButton;

	public UILabel LabelKeysCount;
	public GameObject KeysParent;
	public GameObject WinSprite;

    /// <summary>
    /// Becomes true after the StartUpdate intro and false when reward counting ends, so Update does
    /// nothing before and after those phases.
    /// </summary>
    private bool m_canUpdate;
    /// <summary>
    /// Walk progress in area units, from 0 up to m_globalFillAmount; the bar sprite shows it
    /// divided by 4.
    /// </summary>
    public float m_currentFillAmount;
	private float m_currentMedalCount;
	private float m_currentXPCount;

	private bool m_ejected;
	/// <summary>
	/// Target of the walk: 4 on a win, the history's progression on a defeat.
	/// </summary>
	private float m_globalFillAmount;
    private GameStoreDatas m_lastStoreData;
	/// <summary>
	/// Medal reward: set in OpenChest, raised by ShowSticker boosts and by 100 for a finished video
	/// ad.
	/// </summary>
	private float m_medals;
    private int m_mercsPrice;
    private int m_moneyToAdd;
    /// <summary>
    /// Elo deltas returned by Matchmaking.GetEloWinnerA in StoreDescription; the attacker value is
    /// what UpdateElo animates and SendAnalytics reports.
    /// </summary>
    private int m_offsetEloAttacker;
	private int m_offsetEloDefender;
	private MercenariesManager.MercenaryInfos m_recommandedMercenary;
	private int m_retryPrice;
    private bool m_rewardWon;
	private bool m_skipAnimation;
    private float m_xp;
    private int m_xpToAdd;
    /// <summary>
    /// False when the player attacks their own base or in boss Challenge/Test mode; then rewards
    /// are zeroed, labels show "-" and no game is stored.
    /// </summary>
    private bool m_earnRewards = true;

    /// <summary>
    /// Run counters written elsewhere and read by SoldierPoints, TimePoints, ComboPoints and
    /// MedalPoints; ClearLocalScoringData zeroes them.
    /// </summary>
    public static int LocalMedalCount;
    public static int LocalTotalSoldier;
    public static int LocalCurrentSolidier;
    public static int LocalComboCount;
    public static int AssaultDuration;

    /// <summary>
    /// Baselines that the step percentages scale: a threshold is step * reference / 100, e.g. a
    /// step of 50 with MedalReference 34 needs 17 medals.
    /// </summary>
    public static int MedalReference = 34;
	public static int ComboReference = 15;
	public static int TimeReference = 120;
	/// <summary>
	/// Result of the run; CloseLevelAsked resets it to true once the screen is left.
	/// </summary>
	public static bool Win = true;

    public static bool IsRevenge;

    /// <summary>
    /// SetMaxAreaCount zeroes CurrentAreaCount and each FinaliseAwake adds one, so it is a 1-based
    /// index of the area just played; retries subtract one so the replay lands on the same value.
    /// </summary>
    public static int MaxAreaCount;
    public static int CurrentAreaCount;

    /// <summary>
    /// Running totals across areas; OpenChest, AddBonusReward and AdFinished add to them.
    /// </summary>
    public static int XPToAdd;
    public static int MedalToAdd;
    public static int PrismToAdd;

    /// <summary>
    /// Totals confirmed by the server; XPReceived and GoldReceived add to them only on a Response
    /// status.
    /// </summary>
    public static int XPAlreadyAdded;
    public static int MedalAlreadyAdded;
    public static int PrismAlreadyAdded;
    /// <summary>
    /// Thresholds used by every rank function; setSteps must run before SetRank, ComputeFinalRank
    /// or any rank helper, as FinaliseAwake does.
    /// </summary>
    private static ScoringSteps s_steps;
	private bool m_updateXpAndGold;

	private bool m_videoViewed;
    private bool m_chestOpened;

    /// <summary>
    /// -1 means no card dropped; UseKeyHandler stores the server rarity minus one and
    /// OpenChestAnimation shows a card only when it is not -1.
    /// </summary>
    private int m_cardRarity = -1;

    private GameObject m_openShopButton;
    private ShopValidationKey m_shopValidation;

    /// <summary>
    /// Index into the shop's retry article list; reset to the start index by SetMaxAreaCount and
    /// advanced after each paid retry.
    /// </summary>
    public static int CurentRetryCount = 1;
    public static List<int> RetryArticleToBuy;

    /// <summary>
    /// Starts a new attack of AreaCount areas: resets the area counter and the retry price index.
    /// </summary>
    public static void SetMaxAreaCount(int AreaCount)
    {
        MaxAreaCount = AreaCount;
        CurrentAreaCount = 0;
        CurentRetryCount = GlobalsVariables.RetryArtcleStartIndex;
    }
	
	/// <summary>
	/// Hides the keys, the recommendation and the "scoring" root at scale zero so the StartUpdate
	/// tween can grow it in.
	/// </summary>
	public void Awake()
	{
		KeysParent.SetActive(false);
		Recommendation.transform.localScale = Vector3.zero;
        NetworkWrapper.Instance.ConnectionTroublesPopupEnabled = true;
		GameObject scoring = GameObject.Find("scoring");
		scoring.transform.localScale = Vector3.zero;
		if (GameTools.Player == null)
		{
            MapScoringData = new ScoringMicroData();
			MapScoringData.TotalPoints = 100;
		}
        else
        {
            LabelKeysCount.text = GameTools.Player.Keys.ToString();
        }
			
        // Split from Awake so ForceVictory's reload and normal loads share the same setup order.
        FinaliseAwake();
    }
    public void FinaliseAwake()
    {        
        // The video button stays hidden until the reward phase decides whether to show it.
        VideoAdButton.gameObject.SetActive(false);
		ScoringDatas.GetComponent<ScoringDatas>().BuildReference();
        // First screen after SetMaxAreaCount gives 1, which CheckSuccesValidation uses as
        // AttackedMapIDs[CurrentAreaCount - 1].
        CurrentAreaCount++;
        MenusManager.Instance.IsUsed = true;
        m_earnRewards = (GameTools.Player == null || (GameTools.Player.ID != LevelAttack.PlayerToAttack.ID));

        if(ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Challenge || ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Test)
            m_earnRewards = false;
		// setSteps must run before SetTotalRank, whose ComputeFinalRank reads s_steps.
		setSteps(ScoringDatas.GetComponent<ScoringDatas>().Steps);
		SetTotalRank();
		DefeatSprite.SetActive(false);

		WinSprite.SetActive(Win);
        // Counts defeats in a row modulo 5: after four defeats the value is 4 and the fifth
        // returns it to 0.
        if (Win == false)
            GlobalsVariables.DefeatCountConsecutif = (GlobalsVariables.DefeatCountConsecutif + 1) % 5;

        // Hides the first four stamps; EndWayCapture reveals them one by one on a win, so the list
        // needs at least four entries.
        for (int i = 0; i < 4; i++)
            this.Stamps[i].SetActive(false);
		
		// Runs before the bar animation so the Elo offsets and stored data exist when UpdateElo
		// and the defeat path in CloseLevelAsked read them.
		StoreDescription();
		ActiveOpenChest(true);
		EnableQuitButton(true);

		if (!GameTools.IsVSMe())
            CheckSuccesValidation();
        
        StartCoroutine(StartUpdate());

        // Loads the price early because EndWayCapture and EnableButtonCollider show the retry
        // button only when it is above zero.
        if (ShopInfo.Instance != null)
        {
            m_retryPrice = ShopInfo.Instance.GetRetryArticlePriceByIndex(CurentRetryCount);
        }

        // OnAdAvailable is called back once an ad is ready.
        AdManager.Instance.PrepareAd(OnAdAvailable);
    }

    /// <summary>
    /// Ad-ready callback; it may arrive after the scene is gone, which Unity reports as the
    /// destroyed object comparing equal to null.
    /// </summary>
    private void OnAdAvailable()
    {
        //  If we changed from the scene while waiting 
        if (VideoAdButtonParent == null)
        {
            AdManager.Instance.CancelPrepareAd();
            return;
        }
        // Registers the start, end and finish handlers, then enables the button.
        AdManager.Instance.InitEvents(onAdStartedEvent, EndAd, AdFinished);
        VideoAdButton.isEnabled = true;
    }

    /// <summary>
    /// Hides the button and moves the ad manager to its next provider after any ad ends.
    /// </summary>
    private void EndAd()
    {
        VideoAdButton.gameObject.SetActive(false);
        if (AdManager.Instance != null)
            AdManager.Instance.SwitchCurrentAdProvider();
    }

    /// <summary>
    /// Reward for a finished video: m_rewardWon allows one grant until OnVideoAd clears it again.
    /// </summary>
    private void AdFinished(string partner)
    {
        if (m_rewardWon == true)
        {
            return;
        }

        m_rewardWon = true;

        string text = "+100";

        StartCoroutine(SetGoldBoost(text, 1000)); 
        MedalToAdd += 100;
        // Adds 100 and drops any fraction, e.g. 57.4 becomes 157.
        m_medals = (int)(m_medals + 100f);
        Debug.LogError(MedalToAdd);
        // Refreshes the medal label and the XP shown in proportion to medals.
        SetInfoToUI(this.m_medals);

        EndAd();
    }
    
    private void onAdStartedEvent()
    {
        VideoAdButton.gameObject.SetActive(false);
    }

	/// <summary>
	/// Picks a mercenary to offer after a defeat against the unit that did most damage; the first
	/// non-null pick is cached so later calls return the same one.
	/// </summary>
	MercenariesManager.MercenaryInfos RecommendedMercenary()
	{
		if (GameTools.IsVSMe())
			return null;
		if (m_recommandedMercenary != null)
			return m_recommandedMercenary;

		// True when the collection reports at least one unlocked mercenary; an offer is made only
		// then.
		bool merc_is_not_unlocked = CollectionManager.MercenaryUnlockedCount() >= 1;

        int deadliestUnitID = GetDeadliestUnit();

		MercenariesManager.MercenaryInfos recommandedMerc = MercenariesManager.Instance.GetMercenaryAgainst(deadliestUnitID);

        bool mercenaryAlreadyUnlocked = false;

        if (recommandedMerc != null)
        {
            // Also records the price that RetryWithMercs and the popup use.
            m_mercsPrice = CollectionManager.GetItemPrice(recommandedMerc.Index);
            mercenaryAlreadyUnlocked = CollectionManager.HasItem(recommandedMerc.Index);
        }

        bool conditionsRespecteed = true;

		if (conditionsRespecteed)
        {
            // Offered only if the player does not already own that mercenary; otherwise null and
            // nothing is cached.
            if (merc_is_not_unlocked && !mercenaryAlreadyUnlocked)
            {
                m_recommandedMercenary = recommandedMerc;
                return recommandedMerc;
            }
        }

		return null;
	}

    /// <summary>
    /// Returns -1 when there is no current history.
    /// </summary>
    private int GetDeadliestUnit()
    {
        GameHistory lastGame = GameHistoriesManager.Instance.GetCurentHistory();
        if (lastGame == null)
            return -1;
        int deadliestUnitID = lastGame.GetDeadliestUnitID();
        return deadliestUnitID;
    }

    /// <summary>
    /// Feeds achievement and daily quest counters from the run; skipped in any boss mode.
    /// </summary>
    private void CheckSuccesValidation()
    {
		if (ClassicGameplay.BossModeActive != ClassicGameplay.BossModeState.None)
			return;

        MapDescription attackedDescription = new MapDescription(LevelAttack.PlayerToAttack.LevelDescription);
		GameHistory lastGame = GameHistoriesManager.Instance.GetCurentHistory();
        // Each DestroyLandItem action adds its Value to the counter, so two actions with values 2
        // and 3 add 5.
        foreach (GameAction action in lastGame.Actions)
        {
            if (action.ActionType == GameAction.GameActionType.DestroyLandItem)
            {
                SuccesManager.Instance.AddVarData("AA019",action.Value);
            }
        }

        if (Win == false && LevelAttack.CurrentMapWeight == 0)
        {
            SuccesManager.Instance.SetVarData("AA021",1);
        }

        if (Win == true)
        {
            SuccesManager.Instance.SetVarData("AA016", CurrentAreaCount);
            
            // Areas are looked up by the map ID of the area just played, using the 1-based
            // CurrentAreaCount.
            AreaDescription currentArea = attackedDescription.GetArea(LevelAttack.AttackedMapIDs[CurrentAreaCount - 1]);
            if (currentArea != null)
            {
                int currentAreaDifficulty = currentArea.Difficulty;
                SuccesManager.Instance.SetVarData("AA018", currentAreaDifficulty);
                // Difficulty thresholds are cumulative: difficulty 4 pushes both quests, 3 only
                // the first.
                if (currentAreaDifficulty >= 3)
                {
                    DailyQuestSingleton.Instance.PushDailyQuest("M2011", 1);
                }
                if (currentAreaDifficulty >= 4)
                {
                    DailyQuestSingleton.Instance.PushDailyQuest("M3009", 1);
                }
            }

            // Also cumulative: a map weight of 160 pushes the 140 and 150 quests but not the 165
            // one.
            if (LevelAttack.CurrentMapWeight >= 140)
            {
                DailyQuestSingleton.Instance.PushDailyQuest("M2023", 1);
            }
            if (LevelAttack.CurrentMapWeight >= 150)
            {
                DailyQuestSingleton.Instance.PushDailyQuest("M2013", 1);
            }
            if (LevelAttack.CurrentMapWeight >= 165)
            {
                DailyQuestSingleton.Instance.PushDailyQuest("M3008", 1);
            }
        }

        if (Win == true && IsRevenge == true)
        {
            SuccesManager.Instance.AddVarData("AA022", 1);
        }
    }

	/// <summary>
	/// Builds the match record and Elo change; returns early with no player or when rewards are
	/// off, leaving m_lastStoreData null and the offsets at 0.
	/// </summary>
	private void StoreDescription()
	{
        if (GameTools.Player == null || m_earnRewards == false)
			return;

		string all_results = GetAllResults();

		JSONClass local_history = new JSONClass();
		local_history.Name = "informations";
        local_history.Add("name", new JSONData(GameTools.Player.Name));
        local_history.Add("id", new JSONData(GameTools.Player.ID));
        local_history.Add("color", new JSONData(GameTools.Player.ColorID));
		local_history.Add("win", new JSONData(Win));
		local_history.Add("results", new JSONData(all_results));
        local_history.Add("SoldierSkin", new JSONData(GameTools.Player.SoldierSkinName));

		if (DEBUGMode == false)
        {
			int step;
			// On a win GetDefenderScore returns "X" with step 4; otherwise it grades the defence
			// and gives the capture step reached.
			string defence_score = GetDefenderScore(out step);

			local_history.Add("defender_score", new JSONData(defence_score));
            local_history.Add("attacker_step", new JSONData(step));
            local_history.Add("attacker_elo", new JSONData(GameTools.Player.Elo));

            local_history.Add("maps", JSON.Parse(LevelAttack.PlayerToAttack.LevelDescription));
            local_history.Add("map_attacked", new JSONData(LevelAttack.CurrentMapToAttackSelected));

			// The first history is the one saved as the replay text.
			string local_game = GameHistoriesManager.Instance.GameHistories[0].SaveToText();

            local_history.Add("history", new JSONData(local_game));

            string destructions = "No_Destruction";
            // On a defeat the destruction list is the fixed "No_Destruction" string.
            if (Win)
                destructions = GetDestructions(LevelAttack.CurrentMapToAttackSelected);

            // Maps the attacker's overall letter to the enum; any other string keeps the B
            // default.
            DefenderScore defender_score_enum = DefenderScore.B;

            if (all_results == "D")
            {
                defender_score_enum = DefenderScore.D;
            }
            else if (all_results == "C")
            {
                defender_score_enum = DefenderScore.C;
            }
            else if (all_results == "B")
            {
                defender_score_enum = DefenderScore.B;
            }
            else if (all_results == "A")
            {
                defender_score_enum = DefenderScore.A;
            }
            else if (all_results == "S")
            {
                defender_score_enum = DefenderScore.S;
            }
			
			if (Win == true)
			{
                // On a win the player is the winner argument; on a defeat the Elos and out
                // parameters are swapped so m_offsetEloAttacker still holds the player's change.
                Matchmaking.GetEloWinnerA(defender_score_enum, GameTools.Player.Elo, LevelAttack.PlayerToAttack.Elo, out m_offsetEloAttacker, out m_offsetEloDefender);

                Analytics.Instance.TakeBase(CurrentAreaCount, LevelAttack.CurrentMapToAttackSelected, CommonLoader.Instance.DifficultyIndex);
            }
			else
			{
                Matchmaking.GetEloWinnerA(defender_score_enum, LevelAttack.PlayerToAttack.Elo, GameTools.Player.Elo, out m_offsetEloDefender, out m_offsetEloAttacker);
				Analytics.Instance.AttackLossDetails(m_earnRewards, LevelAttack.CurrentMapToAttackSelected, CommonLoader.Instance.DifficultyIndex,
                    (int)GameHistoriesManager.Instance.GetCurentHistory().GetProgression(), "Soldier", "Death");
            }

            // Rank value: Elo 560 gives 60, anything up to 600 is capped at 100, 800 and above
            // gives 101, 2000 and above gives 102.
            int newElo = GameTools.Player.Elo + m_offsetEloAttacker;
            int newRankFromElo = Mathf.Clamp(newElo - 500, 0, 100);
            if (newElo >= 800)
                newRankFromElo = 101;
            if (newElo >= 2000)
                newRankFromElo = 102;
            // An analytics event fires only when the category changes, with +1 for a gain and -1
            // for a loss.
            string oldCategory = GetRankingCategory(GameTools.Player.Elo);
            string newCategory = GetRankingCategory(newElo);
            if (oldCategory.Equals(newCategory) == false)
            {
                int increased = 1;
                if (GameTools.Player.Elo > newElo)
                    increased = -1;
                Analytics.Instance.PvpRankingCategoryChange(increased, oldCategory, newCategory);
            }
			SuccesManager.Instance.SetVarData("AP006", newRankFromElo);

            JSONNode dangerous_units = GameHistoriesManager.Instance.GetCurentHistory().GetDangerousUnits();
			
            JSONClass stats = new JSONClass();
            stats.Name = "stats";
            stats.Add("dangerous_units", dangerous_units);
			if (MercenariesManager.MercenarySelected != -1)
				stats.Add("mercenary", new JSONData(MercenariesManager.MercenarySelected));

			stats.Add("soldiers_kill", new JSONData(ClassicGameplay.Instance.SoldiersLost));
			stats.Add("mercenary_lost", new JSONData(ClassicGameplay.Instance.MercenaryLost));
			stats.Add("defense_units_destroyed", new JSONData(ClassicGameplay.Instance.DefenseUnitDestroyed));
			stats.Add("fire_shot", new JSONData(ClassicGameplay.Instance.FireShot));
			stats.Add("soldiers_crushed_by_tank", new JSONData(ClassicGameplay.Instance.SoldiersLostByTank));
			          
            m_lastStoreData = new GameStoreDatas(Win, GameTools.Player.ID, LevelAttack.PlayerToAttack.ID,
				local_history, destructions, m_offsetEloAttacker, m_offsetEloDefender, stats);
            
			// Wins are stored at once; a defeat's record is kept and sent by CloseLevelAsked or
			// handed to the currency pack on a failed retry.
			if (m_lastStoreData != null && Win)
			{
                NetworkWrapper.Instance.StoreGame(m_lastStoreData, StoreGameHandler);
                // With that color war bonus, an S grade adds 3 prisms to both the added and
                // already-added totals.
                if (ColorWarState.CurrentBonus.BonusType == ColorWarState.ColorWarBonus.VictorySGivePrisms && all_results == "S")
                {
                    PrismAlreadyAdded += 3;
                    PrismToAdd += 3;
                }
                DailyQuestSingleton.Instance.PushDailyQuest("M2014", (int)m_xp);
            }
        }
    }

    /// <summary>
    /// Runs after OpenChest has added the base amounts, so an active boost adds them a second time:
    /// m_xp 40 gives 80 in XPToAdd with the XP boost, plus 4 more with the XP color war bonus.
    /// </summary>
    private void AddBonusReward()
    {
		if (GameTools.Player != null && GameTools.Player.BoostXPRemainingTime > 0)
			XPToAdd += (int)m_xp;

        if (GameTools.Player != null && GameTools.Player.BoostGoldRemainingTime > 0)
            MedalToAdd += (int)m_medals;

        if (ColorWarState.CurrentBonus != null)
        {
            if (ColorWarState.CurrentBonus.BonusType == ColorWarState.ColorWarBonus.VictoryXP)
                XPToAdd += (int)(m_xp * 0.1f);

            if (ColorWarState.CurrentBonus.BonusType == ColorWarState.ColorWarBonus.VictoryGold)
                MedalToAdd += 10;
        }
    }

    /// <summary>
    /// Bounds are inclusive: 799 is Bronze, 800 Silver, 1200 Gold, 2000 Platine.
    /// </summary>
    private string GetRankingCategory(int elo)
    {
        if (elo >= 2000)
        {
            return "Platine";
        }

        if (elo >= 1200)
        {
            return "Gold";
        }

        if (elo >= 800)
        {
            return "Silver";
        }

        return "Bronze";
    }

    private void StoreGameHandler(HttpServiceJSONCall.ConnectionState state, JSONNode node)
    {
    }

    /// <summary>
    /// Builds "areaID count id id ..." with spaces, e.g. area 3 with DestroyItem 5 and
    /// DestroyLandItem 7 twice gives "3 2 5 7 ".
    /// </summary>
    private string GetDestructions(int areaID)
    {
		MapDescription attackedDescription = new MapDescription(LevelAttack.PlayerToAttack.LevelDescription);
		string destructions = string.Empty;
		destructions += areaID + " ";
        if (GameHistoriesManager.Instance.GameHistories.Count > 1 )
        {
            Debug.LogError("GameHistoriesManager.Instance.GameHistories.Count > 1");
        }
        foreach (GameHistory gHist in GameHistoriesManager.Instance.GameHistories)
        {
            List<GameAction> uniqueList = new List<GameAction>();
            foreach (GameAction action in gHist.Actions)
            {
                // Every DestroyItem action is kept, even if its Value2 repeats.
                if (action.ActionType == GameAction.GameActionType.DestroyItem)
                {
                    uniqueList.Add(action);
                }
                else if (action.ActionType == GameAction.GameActionType.DestroyLandItem)
                {
                    // A DestroyLandItem is kept only if no earlier kept land item has the same
                    // Value2; found stays true when it is unique.
                    bool found = true;
                    foreach (GameAction actionOther in uniqueList)
                    {
                        if (actionOther.ActionType == GameAction.GameActionType.DestroyLandItem)
                        {
                            if (actionOther.Value2 == action.Value2)
                            {
                                found = false;
                                break;
                            }
                        }
                    }
                    if (found)
                    {
                        uniqueList.Add(action);
                    }
                }
            }
			// Each history appends its own count and IDs; more than one history is logged as an
			// error but still appended.
			destructions += uniqueList.Count + " ";
			foreach (GameAction action in uniqueList)
			{
				destructions += action.Value2 + " ";
			}
        }
        return destructions;
    }

	/// <summary>
	/// Intro sequence: waits at least one second, then polls every 0.1 s until textures are ready,
	/// so the bar never starts on unloaded sprites.
	/// </summary>
	private IEnumerator StartUpdate()
	{
		yield return new WaitForSeconds(1f);

		while (TexturesModifier.IsDone == false)
            yield return new WaitForSeconds(0.1f);

		//Set music down
		AudioController.SetCategoryVolume("musics", 0f, .1f, true);

		SpriteAnimable to_be_started = Soldier.transform.Find("SoldierRoot").GetComponent<SpriteAnimable>();
		to_be_started.PlayAnimation("Start");

		GameObject.Find("scoring").GetComponent<UIPlayTween>().Play(true);

		AudioController.Play("Gui_Macro_Scoring_Anim_Gen_Start");
		if (ScoringLevel.Win)
			AudioController.Play("Gui_Macro_Scoring_Window_Win");
		else
		    AudioController.Play("Gui_Macro_Scoring_Window_Loose");
		// The 2.4 s and 0.6 s waits time the walk loop sound to the start of movement, so at least
		// 4 s pass before Update runs.
		yield return new WaitForSeconds(2.4f);
		
		AudioController.Play("Gui_Macro_Scoring_Anim_Gen_Walk_Lp");
		yield return new WaitForSeconds(0.6f);

		// Achievement popups were paused earlier (RetryCoroutine pauses them too) and may show
		// again only once the intro is over.
		if (SuccesManager.Instance != null)
			SuccesManager.Instance.PauseSuccesOnly = false;
		m_canUpdate = true;
	}

	public void DEBUGLOOSE()
	{
		CloseLevelAsked(false, false);
	}

	/// <summary>
	/// Grades the defence after a defeat by how far the attacker got: no first capture gives step 0
	/// and A, first capture not finished step 1 and B, no second capture step 2 and C, else step 3
	/// and D.
	/// </summary>
	private string GetDefenderScore(out int step)
	{
		DefenderScore Dans = DefenderScore.D;
		step = 4;

		if (Win)
			return "X";
		
		int historiqueIndex = 0;
		GameHistory Historique = GameHistoriesManager.Instance.GameHistories[historiqueIndex];
		int firstAreaEndingUnit = Historique.GetFirstCaptureIndex();
		int firstAreaEnding = Historique.GetFirstCaptureEndIndex();
		int secondAreaEndingUnit = Historique.GetSecondCaptureIndex();
		
		step = 3;
		if (firstAreaEndingUnit == -1)
		{
			step = 0;
		}
		else if (firstAreaEnding == -1)
		{
			step = 1;
		}
		else if (secondAreaEndingUnit == -1)
		{
			step = 2;
		}
		
		if (step == 0)
		{
			Dans = DefenderScore.A;
		}
		else if (step == 1)
		{
			Dans = DefenderScore.B;
		}
		else if (step == 2)
		{
			Dans = DefenderScore.C;
		}
		else if (step == 3)
		{
			Dans = DefenderScore.D;
		}
		
		// A death from a special unit raises the grade one enum value, e.g. C (1) to B (2) and A
		// (3) to S (4).
		if (KilledBySpecialUnit())
		{
			Dans++;
		}
		
		return Dans.ToString();
	}
	
	/// <summary>
	/// Looks at the latest soldier loss only: scanning backwards, LoseSoldierFromItem returns true
	/// and LoseSoldier false; with neither it returns false.
	/// </summary>
	private bool KilledBySpecialUnit()
	{
		int historiqueIndex = 0;
		GameHistory Historique = GameHistoriesManager.Instance.GameHistories[historiqueIndex];
		for (int i=Historique.Actions.Count-1; i >=0; i--)
		{
			if (Historique.Actions[i].ActionType == GameAction.GameActionType.LoseSoldierFromItem)
			{
				return true;
			}
			if (Historique.Actions[i].ActionType == GameAction.GameActionType.LoseSoldier)
			{
				return false;
			}
		}
		
		return false;
	}

    /// <summary>
    /// Marks the ad as seen so UpdateRewardDrop does not start one again, and reopens the single
    /// grant in AdFinished.
    /// </summary>
    public void OnVideoAd()
	{
        m_videoViewed = true;
		m_rewardWon = false;
		StartCoroutine(PlayAd());
	}

	IEnumerator PlayAd()
	{
        // If no ad is ready, handlers are dropped through EndAd and a new preparation is
        // requested.
        if (AdManager.Instance.IsAdAvailable() == false)
        {
			// Be sure to unregister !
            Debug.LogError("Ad not available");
			EndAd();
			AdManager.Instance.PrepareAd(OnAdAvailable);
        }
        else
        {
			Analytics.Instance.WatchAdVIdeo();
            AdManager.Instance.ShowVideoAd();
			yield return new WaitForSeconds(0.3f);
        }
	}

	/// <summary>
	/// Re-reads the price at the current index since it may have moved since FinaliseAwake.
	/// </summary>
	public void OnRetry()
	{
		RetryButton.SetActive(false);
		GenericTool.TweenBumpBounce(this.RetryButton, 0.15f, 1f, 0.9f, true);
        m_retryPrice = ShopInfo.Instance.GetRetryArticlePriceByIndex(CurentRetryCount);
		OnRetryClicked();
	}

	/// <summary>
	/// Records the retry article, clears the history and steps CurrentAreaCount back so the next
	/// FinaliseAwake's increment lands on the same area.
	/// </summary>
	private void OnRetryClicked()
	{
        List<int> val = new List<int>()
        {
            ShopInfo.Instance.GetRetryArticleByIndex(CurentRetryCount)
        };
        RetryArticleToBuy = val;

		AudioController.Play("Gui_Click_Gen");
		GameHistoriesManager.Instance.CleanHistory();
		IsRevenge = false;
		CurrentAreaCount -= 1;
		base.StartCoroutine(RetryCoroutine());
	}

    /// <summary>
    /// Uses the mercenary price in place of the plain retry price and lets the recommendation popup
    /// drive the purchase through the two callbacks.
    /// </summary>
    public void RetryWithMercs()
    {
		m_retryPrice = m_mercsPrice;
        Recommendation.BuyValidate = BuyMercenaryValidate;
        Recommendation.DenyBuy = DenyMercBuy;
        RetryArticleToBuy = Recommendation.GetMercsItemToBuy();
        Recommendation.TryBuy();
    }    

	public void BuyMercenaryValidate()
	{
		// Same step back as OnRetryClicked; RecommendedMercenary returns its cached pick, so both
		// calls below get the same mercenary.
		CurrentAreaCount -= 1;
		MercenariesManager.MercenarySelected = RecommendedMercenary().Index;
		TexturesModifier.SetAddonProperty("Mercenary", RecommendedMercenary().TextureName);
		StartCoroutine(RetryCoroutineAfterBuy(true));
	}

	/// <summary>
	/// Purchase declined: makes the mercenary retry button clickable again and closes any
	/// confirmation window.
	/// </summary>
	public void DenyMercBuy()
	{
		RetryMercsButton.GetComponent<UIButton>().enabled = true;
		RetryMercsButton.GetComponent<Collider>().enabled = true;
		GameObject ShopObj = GameObject.Find("ShopConfirmation");
		if (ShopObj != null)
		{
			ShopObj.SetActive(false);
		}		
		
		if (ShopPruchaseController.Instance.OnPurchaseDeny != null)
		{
			ShopPruchaseController.Instance.OnPurchaseDeny();
		}
	}
	
	/// <summary>
	/// Server reply to the retry purchase; on error it stops further retries of the request and the
	/// player stays on this screen.
	/// </summary>
	void BuyReceived(HttpServiceJSONCall.ConnectionState connectionState, JSONNode jsonNode)
	{
        if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
        {
            connectionState.CancelRetry = true;
            return;
        }

        StartCoroutine(RetryCoroutineAfterBuy(false));
	}

    /// <summary>
    /// Stops wind, rain and lava effects before leaving the scene; each effect is skipped when its
    /// instance is missing.
    /// </summary>
    public static void StopWeather()
    {
        AudioController.Stop("Amb_Wind01_Lp");
        if (Rain.Instance != null)
        {
            Rain.Instance.StopRain();
        }
		if (Volcano.Instance != null)
		{
			Volcano.Instance.StopLava();
		}
    }

	/// <summary>
	/// Runs after a paid retry: deducts the price locally, fades to black, then loads the versus
	/// scene one second later.
	/// </summary>
	IEnumerator RetryCoroutineAfterBuy(bool withMerc)
	{
		Analytics.Instance.UseRetry(CurentRetryCount, withMerc);
        SuccesManager.Instance.SetVarData("AA017",1);
        SuccesManager.Instance.PushToDataBase(false);
		GameObject.Destroy(GameObject.Find("OpenShopCurrencyPack"));
		GameTools.Player.HardCurrency -= m_retryPrice;
		CameraFade.StartAlphaFade(Color.black, false, 1f, 0f, null);
        StopWeather();

		yield return new WaitForSeconds(1f);
		
		LoadingScreen.LoadLevel("VersusScene");
		yield break;
	}

	/// <summary>
	/// Waits 0.5 s, then either buys the retry or opens the currency shop with the stored game data
	/// when funds are short.
	/// </summary>
	IEnumerator RetryCoroutine()
	{
        SuccesManager.Instance.PauseSuccesOnly = true;
        yield return new WaitForSeconds(0.5f);

		if (GameTools.Player.HardCurrency >= m_retryPrice)
		{
            List<int> sendList = new List<int>() { ShopInfo.Instance.GetRetryArticleByIndex(CurentRetryCount) };
			NetworkWrapper.Instance.Buy(sendList, BuyReceived);
			// The index moves on before the server replies and stops at the last article: with
			// three articles, index 2 stays 2.
			CurentRetryCount = Mathf.Clamp(CurentRetryCount+1, 0, ShopInfo.Instance.RetryList.Count-1);
		}
		else
		{
			//Player can't pay for retry
            GameObject CurrencyPack;
            CurrencyPack = Instantiate(Resources.Load("Shop/OpenShopCurrencyPack")) as GameObject;
            CurrencyPack.name = "OpenShopCurrencyPack";
            CurrencyPack.GetComponent<OpenShopCurencyPage>().Initialise((int)m_medals, (int)m_xp, m_lastStoreData, true);
		}
		yield break;
	}

	/// <summary>
	/// Credits medals and XP to the player locally and on the server, then leaves with
	/// continueAttaque true to load the next area.
	/// </summary>
	public void OnContinue()
	{
		AudioController.Play("Gui_Click_Gen");
		IsRevenge = false;
		ClearLocalScoringData();
		this.m_xpToAdd = (int)m_xp;

		m_moneyToAdd = (int)m_medals;
		GameTools.Player.Money.AddValue((int)m_medals);
		NetworkWrapper.Instance.UpdatePlayerMoney((int)GameTools.Player.Money, null);

		GameTools.Player.Xp += (int)m_xp;
		NetworkWrapper.Instance.UpdatePlayerXP(GameTools.Player.Level, GameTools.Player.Xp, null); 

		GenericTool.TweenBumpBounce(this.ContinueButton, 0.15f, 1f, 0.9f, true);
		EnableButtonCollider(false);
		CloseLevelAsked(true, true);
	}
    
	private void XPReceived(HttpServiceJSONCall.ConnectionState state, JSONNode node)
	{	
		if (state.Status != HttpServiceJSONCall.ConnectionStateStatus.Response)
			return;
		ScoringLevel.XPAlreadyAdded += this.m_xpToAdd;
	}
	
	private void GoldReceived(HttpServiceJSONCall.ConnectionState state, JSONNode node)
	{	
		if (state.Status != HttpServiceJSONCall.ConnectionStateStatus.Response)
			return;
		ScoringLevel.MedalAlreadyAdded += this.m_moneyToAdd;
	}
    
	/// <summary>
	/// Quit path: stops weather, clears the counters and returns to the creation map with the
	/// current result.
	/// </summary>
	public void OnScoringLevelOK()
	{
		AudioController.Play("Gui_Click_Gen");
		StopWeather();
		ClearLocalScoringData();
		GenericTool.TweenBumpBounce(this.QuitButton, 0.15f, 1f, 0.9f, true);
		EnableButtonCollider(false);
		CloseLevelAsked(ScoringLevel.Win, false);
	}
    
	/// <summary>
	/// Common exit for every button; on a defeat it first sends the match record StoreDescription
	/// kept back.
	/// </summary>
	public void CloseLevelAsked(bool win, bool continueAttaque)
	{
		SuccesManager.Instance.PushToDataBase(false);
		//destroy the shop button as it might not be destroyed if everything worked smoothly
		GameObject.Destroy(GameObject.Find("OpenShopCurrencyPack"));

		if (!win)
		{
			if (m_lastStoreData != null)
			{
				NetworkWrapper.Instance.StoreGame(this.m_lastStoreData, new Action<HttpServiceJSONCall.ConnectionState, JSONNode>(this.StoreGameHandler));
				DailyQuestSingleton.Instance.PushDailyQuest("M2014", (int)m_xp);
			}
		}

		ClearLocalScoringData();
        ArcadeToCreationScene.Win = win;
		// Reset so the next scoring screen starts from a win unless the attack scene sets it
		// again.
		ScoringLevel.Win = true;
		if (DEBUGMode == false)
		{
            CameraFade.StartAlphaFade(Color.black, false, 1.5f, 0f, null);

            StartCoroutine(BackToCreation(continueAttaque));
        }
        else
        {
            ForceVictory(true);
        }
	}

    /// <summary>
    /// Waits for the 1.5 s fade; quitting also spawns a transition object that survives the load,
    /// fades back in and waits 1.1 s more.
    /// </summary>
    IEnumerator BackToCreation(bool continueAttaque)
    {
        Analytics.Instance.StartLoadingScreen(Analytics.LoadingScreenType.ScoreToCreation);

        yield return new WaitForSeconds(1.5f);
        GameObject go = null;
        if (continueAttaque == false)
        {
            go = (GameObject)GameObjectExtension.Instantiate("ArcadeToCreationMap", Vector3.zero, Quaternion.identity);
            DontDestroyOnLoad(go);

            CameraFade.StartAlphaFade(Color.black, true, 1f, 0f, null);
            yield return new WaitForSeconds(1.1f);
        }
        MenusManager.Instance.IsUsed = false;
        SceneManager.ForcedAwake = true;
        if (continueAttaque)
        {
            LoadingScreen.LoadLevel("LevelAttack");
        }
        else
        {
            ColorTool.SetColorForCreationMap();
            EmptySceneControler.SceneToLoad = "CreationMap";
            Application.LoadLevel("Empty_Scene");
        }
    }

	/// <summary>
	/// Debug path: loads a placeholder player from resources and reloads the scoring scene with the
	/// chosen result.
	/// </summary>
	public void ForceVictory(bool win)
	{
        //WARNING : Should be in /FakePlayerReceived Not in /Fake_Player_Received
		TextAsset JsonResource = Resources.Load("FakePlayer/FakePlayerReceived") as TextAsset;
		string JsonData = JsonResource.text;
		GameTools.Player = new NetworkPlayer("Convention", JsonData); 		
		setSteps(ScoringDatas.GetComponent<ScoringDatas>().Steps);

		Win = win;
		Application.LoadLevel("Scoring");
	}

    /// <summary>
    /// Zeroes the run counters so the next SetRank starts clean.
    /// </summary>
    static void ClearLocalScoringData()
    {
        CommonLoader.ItemInfos = null;
		LocalMedalCount = 0;
		LocalTotalSoldier = 0;
		LocalCurrentSolidier = 0;
		LocalComboCount = 0;
	}

	/// <summary>
	/// Fills the rank display: on a win NoteAsInt gets the 1..5 multiplier that OpenChest uses for
	/// money and XP, and the matching "Note" child becomes visible.
	/// </summary>
	public void SetTotalRank()
	{
		/*Set scoring datas*/
        AreaGrid.repositionNow = true;

		NoteAsInt = 0;
		m_globalFillAmount = 0f;
		m_currentFillAmount = 0;
        string Ranking_academique = "-";

		if (Win)
		{
	        Ranking_academique = ComputeFinalRank(MapScoringData.TotalPoints, ref NoteAsInt);
		    ProgressArea.transform.Find("AreaDetails/NoteContainer/Note" + Ranking_academique).gameObject.SetActive(true);
		}

		SetColor();
		
		// A win always fills the whole bar (4 areas); a defeat fills up to the recorded
		// progression.
		m_globalFillAmount = (!Win)? SetDefeatGlobalFillAmoung(): 4f;

		// Territory count for the XP formula, kept between 1 and 7; 1 without a player.
		terrainCount = Mathf.Clamp((GameTools.Player == null)? 1 : GameTools.Player.GetTeritoryCount(), 1, 7);
		
		pillagingPiecesWon = 0;
		if (ClassicGameplay.Instance != null)
			pillagingPiecesWon = ClassicGameplay.Instance.PiecesWon;

        if (ClassicGameplay.Instance)
            pillagingPiecesWon = ClassicGameplay.Instance.PiecesWon;

        // Labels start at "0" when rewards will count up, otherwise "-".
        string zeroIfNotEarningXp = m_earnRewards ? "0" : "-";
		GameObject.Find("XPCount").GetComponent<UILabel>().text = zeroIfNotEarningXp;
		GameObject.Find("MedalCount").GetComponent<UILabel>().text = zeroIfNotEarningXp;
        GameObject.Find("EloCount").GetComponent<UILabel>().text = zeroIfNotEarningXp;
        SendAnalytics(Ranking_academique);

		if (Win)
		{
			DrawDetail();
		}
	}

    void SendAnalytics(string rank)
    {
        if (GameTools.Player != null)
        {
            Analytics.Instance.AttackEnd(m_earnRewards, LevelAttack.CurrentMapToAttackSelected, CommonLoader.Instance.DifficultyIndex, Win, (int)m_xp, (int)m_medals, m_offsetEloAttacker, rank, 
                MapScoringData.TotalPoints, LocalMedalCount, AssaultDuration, LocalComboCount, LocalCurrentSolidier, LocalTotalSoldier);
        }
    }
    
	/// <summary>
	/// Defeat fill target; 0.25 when there is no history.
	/// </summary>
	private float SetDefeatGlobalFillAmoung()
	{
		if (GameHistoriesManager.Instance.GetCurentHistory() == null)
			return 0.25f;
		
		return GameHistoriesManager.Instance.GetCurentHistory().GetProgression();
	}
    
	/// <summary>
	/// Two phases: walk the bar until it reaches its target, then, once EndWayCapture enables it,
	/// run the reward counting each frame.
	/// </summary>
	private void Update()
	{
		if (!this.m_canUpdate)
		{
			return;
		}
		if (this.m_currentFillAmount < this.m_globalFillAmount)
		{
			this.UpdateWay();
			return;
		}
        if (RewardDropEnable == true)
        {
			    UpdateRewardDrop();
        }
	}

	/// <summary>
	/// Each frame animates the Elo, and once the chest is opened counts medals up at 12 per second,
	/// e.g. 30 medals take 2.5 s.
	/// </summary>
	private void UpdateRewardDrop()
	{
		if (m_earnRewards)
			UpdateElo();
		
		if (!m_updateXpAndGold)
			return;

		// Without rewards the count ends at once: the chest stays usable outside tutorial step 13
		// and the sticker still runs.
		if (!m_earnRewards)
		{
            if (GameTools.Player.TutorialStep != 13)
                ActiveOpenChest(true);
			m_currentMedalCount = m_medals;
			m_canUpdate = false;
			StartCoroutine(ShowSticker());
			return;
		}
		
		float nextMedalCount = Math.Min(m_currentMedalCount + Time.deltaTime * 12, m_medals);
		
		// A tap or a skipped walk jumps straight to the final amount.
		if (InputsManager.Instance.InputScreen0.OnDown || m_skipAnimation)
		{
			nextMedalCount = m_medals;
		}

        // The medal container bumps each time the whole number shown changes.
        if ((int)m_currentMedalCount != (int)nextMedalCount)
            MedalsContainer.GetComponent<UIPlayTween>().Play(true);

		SetInfoToUI(nextMedalCount);

        // Within 0.1 of the target the count ends: final values, boost stickers and the ad choice.
        if (Math.Abs(nextMedalCount - m_medals) < 0.1f)
		{
			SetInfoToUI(m_medals);
			StartCoroutine(ShowSticker());
            if (GameTools.Player == null || GameTools.Player.TutorialStep != 13)
            {
				if (!m_videoViewed && !GameTools.IsVSMe() && GameTools.Player.Level >= 2)
				{
					// For non-paying players the ad plays by itself when the stored count mod 3 is
					// 1 (counts 1, 4, 7 ...); otherwise only the button is shown. The count rises
					// by one each time.
					int advertCount = PlayerPrefs.GetInt("AdvertCount", 0);

					if (GameTools.Player != null && !GameTools.HasPaid && ((advertCount % 3) == 1))
					{
						OnVideoAd();
					}
					else
					{
						VideoAdButton.gameObject.SetActive(true);
					}

					PlayerPrefs.SetInt("AdvertCount", advertCount + 1);
				}
				else
				{
					VideoAdButton.gameObject.SetActive(false);
				}
            }
			m_canUpdate = false;
			m_updateXpAndGold = false;
		}
	}

    /// <summary>
    /// Counts down a stored interstitial counter; the interstitial shows only when one is cached
    /// and the counter has reached 0, otherwise a missing one is requested for caching. Returns
    /// true when shown.
    /// </summary>
    bool LaunchChartboostInterstitial()
    {
        if (!PlayerPrefs.HasKey("InterstitialCount"))
            return false;

        int interCount = PlayerPrefs.GetInt("InterstitialCount");
        interCount--;
        PlayerPrefs.SetInt("InterstitialCount", Mathf.Clamp(interCount, 0, interCount));

        if (ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.LevelComplete))
        {
            if (PlayerPrefs.HasKey("InterstitialCount") && interCount <= 0)
            {
                StartCoroutine(ShowInterstitial());
                LevelCreation.RefreshInterstitialCount();
                return true;
            }
        }
        else
        {
            Debug.LogError("[CB] no interstitial");
            ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.LevelComplete);
        }
        return false;
    }
    
    /// <summary>
    /// Shows the interstitial after one second and brings the quit button back.
    /// </summary>
    IEnumerator ShowInterstitial()
    {
        yield return new WaitForSeconds(1);
        ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.LevelComplete);
        EnableQuitButton(true);
    }

	/// <summary>
	/// Shows the rating popup only when the rate utility allows it.
	/// </summary>
	private void CheckRatePopup()
	{
		if (RateUtils.AllowShowRatePopup() == false)
			return;

		AndroidRatePopup.ShowRatePopup();
	}
    
	/// <summary>
	/// Sets the medal label and derives XP from it: m_medals 50, m_xp 20 and a count of 25 give 10
	/// XP, so both finish together.
	/// </summary>
	private void SetInfoToUI(float newMedalsCount)
	{

		this.m_currentMedalCount = Mathf.Clamp(newMedalsCount, 0f, this.m_medals);

        // Counting sounds stop when their value reaches the target.
        if (Math.Abs(m_currentMedalCount - m_medals) < 0.001f )
		    AudioController.Stop("Gui_Macro_Scoring_Medal_Lp");

		this.m_currentXPCount = Mathf.Clamp(newMedalsCount / this.m_medals * this.m_xp, 0f, this.m_xp);

        if (Math.Abs(m_currentXPCount - m_xp) < 0.001f)
			AudioController.Stop("Gui_Macro_Scoring_Count_Lp");

		if (this.m_currentXPCount < 0f)
		{
			this.m_currentXPCount = 0f;
		}
		GameObject.Find("XPCount").GetComponent<UILabel>().text = ((int)this.m_currentXPCount).ToString();
		GameObject.Find("MedalCount").GetComponent<UILabel>().text = ((int)this.m_currentMedalCount).ToString(); ;
	}

	/// <summary>
	/// Progress of the Elo count, from 0 to exactly 1 over one second; at 1 UpdateElo stops
	/// touching the labels.
	/// </summary>
	private float m_updatePercent = 0;
	void UpdateElo()
	{
		if (m_updatePercent == 1)
			return;

		m_updatePercent += Time.deltaTime;
		if (m_updatePercent >= 1)
			m_updatePercent = 1;

		// Shows the magnitude and the sign apart: an offset of -12 halfway through shows "-" and
		// "6".
		GameObject.Find("EloCount").GetComponent<UILabel>().text = ((int)Mathf.Abs(m_updatePercent * m_offsetEloAttacker)).ToString();
		if (m_offsetEloAttacker >= 0)
			GameObject.Find("EloSign").GetComponent<UILabel>().text = "+";
		else 
			GameObject.Find("EloSign").GetComponent<UILabel>().text = "-";
	}

	/// <summary>
	/// Continue appears only on a win with areas left, e.g. MaxAreaCount 3 and CurrentAreaCount 1;
	/// shown buttons pop in from scale 0 and fade in.
	/// </summary>
	public void EnableQuitButton(bool enable)
	{
		VideoAdButtonParent.SetActive(enable);
		QuitButton.SetActive(enable);
		ContinueButton.SetActive(Win && enable && MaxAreaCount > CurrentAreaCount);

        if (enable)
        {
			AudioController.Stop("Gui_Macro_Scoring_Count_Lp");
			AudioController.Stop("Gui_Macro_Scoring_Medal_Lp");
            AudioController.Play("Gui_Button_Apparition_Gen");
            GenericTool.TweenBumpBounce(QuitButton, 0.15f, 0, 0.9f, true);
            TweenAlpha.Begin(QuitButton, 0.15f, 1);

            GenericTool.TweenBumpBounce(ContinueButton, 0.15f, 0, 0.9f, true);
            TweenAlpha.Begin(ContinueButton, 0.15f, 1);

            GenericTool.TweenBumpBounce(VideoAdButtonParent, 0.15f, 0, 0.9f, true);
            TweenAlpha.Begin(VideoAdButtonParent, 0.15f, 1);
        }
	}

	/// <summary>
	/// Retry is clickable only after a defeat against another player with a price above 0; its
	/// label always shows the price.
	/// </summary>
	public void EnableButtonCollider(bool enable)
	{
		QuitButton.collider.enabled = enable;
		ContinueButton.collider.enabled = Win && enable && MaxAreaCount > CurrentAreaCount;
		RetryButton.collider.enabled = !Win && enable && LevelAttack.PlayerToAttack != GameTools.Player && m_retryPrice > 0;
        RetryLabel.text = m_retryPrice.ToString();
    }

    /// <summary>
    /// Advances the walk: fill grows by deltaTime * WalkSpeed, and a tap jumps to the end and sets
    /// m_skipAnimation for the later waits.
    /// </summary>
    private void UpdateWay()
    {
    	m_currentFillAmount += Time.deltaTime * WalkSpeed;
        if (InputsManager.Instance.InputScreen0.OnDown)
        {
            m_currentFillAmount = m_globalFillAmount;
            m_skipAnimation = true;
        }
		GameObject flou = GameObject.Find("ProgressFlou");
		// The blur trail grows over the first 0.2 units, then on a win shrinks over the last 0.5
		// units; on a defeat it stays full near the end.
		if(m_globalFillAmount-m_currentFillAmount>0.5f)
		flou.transform.localScale = new Vector3(Mathf.Clamp(m_currentFillAmount*5f,0f,1f),1,1);
		else 
		{
		if(Win)
			flou.transform.localScale = new Vector3(Mathf.Clamp(2f*(m_globalFillAmount-m_currentFillAmount),0f,1f),1,1);
		else
			flou.transform.localScale = new Vector3(1,1,1);
		}
		// 213 pixels per unit minus 15, kept between 0 and 850, e.g. fill 2 puts it at 411.
		flou.transform.localPosition = new Vector3(Mathf.Clamp(m_currentFillAmount*213f-15f,0f,850f),-2,0);
		// All four passes set the same bar value; only the pass with index 3 can trigger
		// CheckEjection.
		for(int i=0;i<4;i++)
		{
		    ProgressArea.transform.Find("Progress").GetComponent<UISprite>().fillAmount = m_currentFillAmount/4f;
	        CheckEjection(i,i);
		}
		// Clamping before the equality test makes the final frame land exactly on the target, so
		// EndWayCapture starts once and Update stops calling UpdateWay.
		m_currentFillAmount = Mathf.Clamp(m_currentFillAmount, 0f, m_globalFillAmount);

		// 200 pixels per unit up to 715, e.g. fill 2 puts the soldier at 400.
		float walkSoldier = Mathf.Clamp(m_currentFillAmount*200f, 0f, 715f);
		Soldier.transform.Find("SoldierRoot").localPosition = new Vector3(walkSoldier,0,0);

        if (this.m_currentFillAmount == this.m_globalFillAmount)
        {
            AudioController.Stop("Gui_Macro_Scoring_Anim_Gen_Walk_Lp");
            StartCoroutine(EndWayCapture());
        }
    }

    private void UpdateArea(int i,int indexMission)
    {
    }

    /// <summary>
    /// On a win, once the fill passes 3.25 the defender is ejected and the soldier idles; m_ejected
    /// keeps it to one time.
    /// </summary>
    private void CheckEjection(int i,int indexMission)
    {
        if (indexMission == 3 && Win && m_currentFillAmount - i > 0.25f && m_ejected == false)
        {
            SpriteAnimable to_be_started = SoldierDef.transform.Find("SoldierDefRoot").GetComponent<SpriteAnimable>();
            AudioController.Play("Gui_Macro_Scoring_Anim_Win_End");
            to_be_started.PlayAnimation("Eject");
            m_ejected = true;
            
            to_be_started = Soldier.transform.Find("SoldierRoot").GetComponent<SpriteAnimable>();
            to_be_started.PlayAnimation("Idle");
            
        }
    }

    /// <summary>
    /// End-of-walk sequence: victory or defeat animations, stamps or defeat stamp, then enables
    /// reward counting and lays out the chest and buttons. Waits marked for skipping are dropped
    /// after a tap.
    /// </summary>
    IEnumerator EndWayCapture()
    {
		SpriteAnimable to_be_started = Soldier.transform.Find("SoldierRoot").GetComponent<SpriteAnimable>();
		
		if (Win)
        {
		    to_be_started = Soldier.transform.Find("SoldierRoot").GetComponent<SpriteAnimable>();
            
		    to_be_started.PlayAnimation("Idle");
		    
			if (!m_skipAnimation)
			    yield return new WaitForSeconds(0.5f);
		    
            ProgressArea.GetComponent<UIPlayTween>().tweenGroup = 2;
            ProgressArea.GetComponent<UIPlayTween>().Play(true);
            
			if (!m_skipAnimation)
			    yield return new WaitForSeconds(1.5f);
                
		    to_be_started.PlayAnimation("victory");
			yield return new WaitForSeconds(1f);
		}
		else 
        {
            AudioController.Play("Gui_Macro_Scoring_Anim_Loose_End");
		    to_be_started.PlayAnimation("defeat");
		    
		    to_be_started = SoldierDef.transform.Find("SoldierDefRoot").GetComponent<SpriteAnimable>();
		    to_be_started.PlayAnimation("Idle");
		    
			if (!m_skipAnimation)
			    yield return new WaitForSeconds(1.5f);
                
		    to_be_started.PlayAnimation("Victory");
			if (!m_skipAnimation)
			    yield return new WaitForSeconds(1.5f);
        }		
		
		if (ScoringLevel.Win)
        {
            GameObject scoring = GameObject.Find("scoring");

            // Each of the four stamps replays the scoring bump from its start, shows the stamp
            // tilted by a whole number of degrees from -10 to 9, and waits 0.32 s.
            for (int i = 0; i < 4; i++)
            {
                UIPlayTween uIPlayTween = scoring.GetComponent<UIPlayTween>();
                TweenScale[] components = scoring.GetComponents<TweenScale>();

                for (int k = 0; k < components.Length; k++)
                {
                    TweenScale tweenScale = components[k];
                    tweenScale.Reset();
                }

                uIPlayTween.tweenGroup = 1;

                uIPlayTween.Play(true);
                this.Stamps[i].SetActive(true);

                AudioController.Play("Gui_Macro_Scoring_Tampon_Win_Rnd");
                this.Stamps[i].transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, (float)UnityEngine.Random.Range(-10, 10)));
                yield return new WaitForSeconds(0.32f);
            }

            AudioController.Play("Gui_Macro_Scoring_Anim_RankMedal");
            if (ScoringLevel.GetAllResults() == "S")
                AudioController.Play("Gui_Macro_Scoring_Applause");
            // Group 0 reveals the note; an overall S also plays applause.
            ProgressArea.GetComponent<UIPlayTween>().tweenGroup = 0;
            ProgressArea.GetComponent<UIPlayTween>().Play(true);
            yield return new WaitForSeconds(0.032f);
        }
		else
        {
            GameObject scoring = GameObject.Find("scoring");
            DefeatSprite.SetActive(true);
            AudioController.Play("Gui_Macro_Scoring_Tampon_Loose");
            // The defeat label uses the player color darkened by 15 percent.
            DefeatSprite.GetComponentInChildren<UILabel>().color = GetPlayerDarkColor(15);
            UIPlayTween uIPlayTween = scoring.GetComponent<UIPlayTween>();
            TweenScale[] components = scoring.GetComponents<TweenScale>();
            for (int i = 0; i < components.Length; i++)
            {
                TweenScale tweenScale = components[i];
                tweenScale.Reset();
            }
            uIPlayTween.tweenGroup = 1;
            uIPlayTween.Play(true);
		}

		if (!m_skipAnimation)
        	yield return new WaitForSeconds(1f);

		RewardDropEnable = true;

        // After a defeat, a mercenary offer appears if RecommendedMercenary finds one.
        if (ScoringLevel.Win == false && RecommendedMercenary() != null)
        {
            Recommendation.InitialisePopup(GetDeadliestUnit(), RecommendedMercenary(), m_mercsPrice);
            Recommendation.ShowPopup();
        }
		if (m_earnRewards)
		{
			if (Win == false)
			{
				// On a defeat the chest sits where the attacker stopped: progress below 1 at x
				// -330, below 2 at -100, else 110.
				if (m_globalFillAmount < 1)
				{
					Chest.transform.localPosition = new Vector3(-330, Chest.transform.localPosition.y, 0);
				}
				else if (m_globalFillAmount < 2)
				{
					Chest.transform.localPosition = new Vector3(-100, Chest.transform.localPosition.y, 0);
				}
				else
				{
					Chest.transform.localPosition = new Vector3(110, Chest.transform.localPosition.y, 0);
				}
				// A defeat swaps the chest sprites from the G set to the P set and shrinks it to
				// 0.75.
				Chest.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<UISprite>().spriteName = "Chest_P_Base";
				Chest.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<UISprite>().spriteName = "Chest_P_Closed";
				Chest.GetComponent<SpriteAnimable>().RenameSpriteKey("Chest_G_Opened", "Chest_P_Opened");
                        Chest.GetComponent<SpriteAnimable>().RenameSpriteKey("Chest_G_Closed", "Chest_P_Closed");
				Chest.transform.GetChild(0).GetChild(0).transform.localScale = Vector3.one*0.75f;
			}
			else
			{
				this.Soldier.transform.Find("SoldierRoot").GetComponent<SpriteAnimable>().PlayAnimation("AwayChest");
			}
			if (Win == false)
				QuitButton.SetActive(true);

			Chest.SetActive(true);
			Chest.GetComponent<SpriteAnimable>().PlayAnimation("ShowChest");
            if (GameTools.Player == null || GameTools.Player.TutorialStep != 13)
            {
				ActiveOpenChest(true);
				if (!GameTools.IsVSMe() && GameTools.Player.Level >= 2)
				{
					VideoAdButtonParent.SetActive(true); 
					VideoAdButton.gameObject.SetActive(true);
				}

				// Same retry rule as EnableButtonCollider, applied to the button's visibility.
				bool active = (!Win && LevelAttack.PlayerToAttack != GameTools.Player && m_retryPrice > 0);
				RetryButton.SetActive(active);
		        RetryLabel.text = m_retryPrice.ToString();
				GenericTool.TweenBumpBounce(RetryButton, 0.15f, 0, 0.9f, true);
	            TweenAlpha.Begin(RetryButton, 0.15f, 1);
            }
		}
		else
		{
            // Without rewards no chest is offered; only the quit button appears, except at
            // tutorial step 13.
            if (GameTools.Player == null || GameTools.Player.TutorialStep != 13)
			    EnableQuitButton(true);
		}
		yield break;
	}
    
	/// <summary>
	/// Started after a key purchase; refreshes the key count every 0.1 s while this component is
	/// enabled.
	/// </summary>
	IEnumerator UpdateKeys()
	{
		while (enabled)
		{
			LabelKeysCount.text = GameTools.Player.Keys.ToString();
			yield return new WaitForSeconds(0.1f);
		}
		yield break;
	}
    
	/// <summary>
	/// Turning the chest on also shows and bumps the key counter; turning it off only disables the
	/// chest's click area.
	/// </summary>
	public void ActiveOpenChest(bool active)
	{
		if (active)
        {
            AudioController.Play("Gui_Bonus_Scoring_Macaroon");
            KeysParent.SetActive(true);
            GenericTool.TweenScaleBumpIn(KeysParent, Vector3.one);
		}
        Chest.GetComponent<BoxCollider>().enabled = active;
	}

    /// <summary>
    /// Rank multiplier from SetTotalRank: 1 for D up to 5 for S, 0 before it runs.
    /// </summary>
    int NoteAsInt = 0;

    /// <summary>
    /// Pillage pieces from the gameplay, added to the chest money.
    /// </summary>
    int pillagingPiecesWon;

    int terrainCount;
    
	/// <summary>
	/// Opening needs a key; with none a buy-key dialog opens and its callbacks decide the next
	/// step.
	/// </summary>
	public void OpenChest()
	{
		if (Recommendation != null)
        {
            Recommendation.HidePopup();
        }

		AudioController.Play("Gui_Bonus_Scoring_Macaroon");
		ActiveOpenChest(false);
		
		if (GameTools.Player != null && GameTools.Player.Keys <= 0)
		{
			m_openShopButton = Instantiate(Resources.Load("Shop/ShopBuyKey")) as GameObject;
			m_shopValidation = m_openShopButton.GetComponent<ShopValidationKey>();
			m_shopValidation.Validate = ValidateBuyKey;
			m_shopValidation.Cancel = CancelBuyKey;
		}
		else
		{
            QuitButton.SetActive(false);
			ScoringDatas scoringData = ScoringDatas.GetComponent<ScoringDatas>();
			// Money is the scoring table's amount for the rank multiplier plus the pillage pieces;
			// XP uses the multiplier, territory count and map weight.
			int nbPts = scoringData.GetMoney(this.NoteAsInt) + ((ClassicGameplay.Instance != null) ? pillagingPiecesWon : 0);
            Debug.Log("money won " + nbPts);
            // Added to, not set, so a video reward granted earlier stays in the total.
            m_medals += nbPts;
			m_xp = scoringData.GetXp(NoteAsInt, this.terrainCount, LevelAttack.CurrentMapWeight);
			if (!m_earnRewards)
			{
				m_xp = 0;
				m_medals = 0;
			}

			m_xp = Mathf.RoundToInt(m_xp);
			m_medals = Mathf.RoundToInt(m_medals);

            XPToAdd += (int)m_xp;
            // XP adds to the running total while medals replace it; AddBonusReward then adds boost
            // amounts on top.
            MedalToAdd = (int)m_medals;

            AddBonusReward();
            if (GameTools.Player != null)
            {
                int winInt = (Win) ? 1 : 0;
                // The chest animation starts only from the reply handler, so it plays only when a
                // player exists; the key is also taken off locally and synced.
                NetworkWrapper.Instance.UseKey(GameTools.GetPlayerPseudo(), GameTools.GetPlayerHash(), winInt, UseKeyHandler);
                GameTools.Player.Keys -= 1;
                LabelKeysCount.text = GameTools.Player.Keys.ToString();
                NetworkWrapper.Instance.SetPlayerData(GameTools.Player.Name, GameTools.GetPlayerHash(), "Keys", GameTools.Player.Keys);
            }
		}
	}

    /// <summary>
    /// Reads the server's drop list; for each entry it keeps the rarity minus one, so the last
    /// entry wins, e.g. a rarity of 3 is stored as 2.
    /// </summary>
    private void UseKeyHandler(HttpServiceJSONCall.ConnectionState state, JSONNode node)
    {
        JSONNode dropData = node["current_drop"];
        if (dropData != null && dropData.Childs != null)
        {
            foreach (JSONNode drop in dropData.Childs)
            {
                string itemID = drop["item_id"];
                int cardID = drop["card_id"].AsInt;
                m_cardRarity = drop["rarity"].AsInt;
                m_cardRarity -= 1;
                Debug.Log(itemID + " " + cardID + " " + m_cardRarity);
            }
        }

        StartCoroutine(OpenChestAnimation());
    }
	
	/// <summary>
	/// Key purchase confirmed: opens the currency shop without its confirmation step, closes the
	/// dialog, makes the chest clickable again and polls the key count.
	/// </summary>
	void ValidateBuyKey()
	{
		GameObject CurrencyPack;
		CurrencyPack = Instantiate(Resources.Load("Shop/OpenShopCurrencyPack")) as GameObject;
		CurrencyPack.name = "OpenShopCurrencyPack";
		CurrencyPack.GetComponent<OpenShopCurencyPage>().ShowConfirmation = false;
		Destroy(m_openShopButton);
        ActiveOpenChest(true);
		StartCoroutine(UpdateKeys());
	}
    
	void CloseListener(ShopRootUI obj)
	{
		Debug.Log("ololo");
	}

	/// <summary>
	/// Purchase cancelled: stops the chest animation, closes the dialog and offers quitting
	/// instead.
	/// </summary>
	void CancelBuyKey()
	{
        Chest.GetComponent<SpriteAnimable>().StopAnimation();
		Destroy(m_shopValidation.gameObject);
		ActiveOpenChest(false);
		EnableQuitButton(true);
	}

	/// <summary>
	/// Opening show: sets m_updateXpAndGold after one second so UpdateRewardDrop starts counting
	/// while coins and XP tokens fly out.
	/// </summary>
	IEnumerator OpenChestAnimation()
	{
        m_chestOpened = true;
        Chest.GetComponent<SpriteAnimable>().PlayAnimation("ShowKey");
        yield return new WaitForSeconds(1f);
        Chest.GetComponentInChildren<UISprite>().depth = 32;
        m_updateXpAndGold = true;
        // At most 25 coins and one XP token per 5 XP up to 10, e.g. m_medals 12 and m_xp 37 give
        // 12 coins and 7 tokens.
        int medalNumber = Mathf.Min(25, (int)m_medals);
        int xpNumber = Mathf.Min(10, (int)m_xp / 5);
        AudioController.Play("Gui_Macro_Scoring_Count_Lp");
        
	        for (int i = 0; i < medalNumber; ++i)
	        {
	            GameObject target = Chest;
	            GameObject piece = GameObjectExtension.Instantiate("MicroPiece", Chest.transform.position, Quaternion.identity);
	            piece.GetComponent<SpriteAnimable>().DefaultAnimation = "Spawn";
	            piece.GetComponent<Piece>().StraightFall = false;
	            piece.GetComponent<Piece>().TimeAlive = 0.5f;
	            piece.GetComponent<Piece>().MaxPower = 0f;
	            piece.GetComponent<Piece>().MinPower = -30f;
	            piece.GetComponentInChildren<UISprite>().depth = 5000;
	            piece.GetComponent<Piece>().IsPillagingPiece = false;
	            GenericTool.SetParentNGUI(piece, target);
	            piece.transform.localPosition += new Vector3(0f, 120f, 0f);
                yield return new WaitForSeconds(UnityEngine.Random.Range(0f, .05f));
	        }
	        for (int i = 0; i < xpNumber; ++i)
	        {
	            GameObject target = Chest;
	            GameObject piece = GameObjectExtension.Instantiate("MicroXP", Chest.transform.position, Quaternion.identity);
	            piece.transform.localScale = Vector3.one * 2;
	            piece.GetComponent<SpriteAnimable>().DefaultAnimation = "Spawn";
	            piece.GetComponent<Piece>().StraightFall = false;
	            piece.GetComponent<Piece>().TimeAlive = 0.5f;
	            piece.GetComponent<Piece>().MaxPower = 0f;
	            piece.GetComponent<Piece>().MinPower = -30f;
	            piece.GetComponentInChildren<UISprite>().depth = 5000;
	            piece.GetComponent<Piece>().IsPillagingPiece = false;
	            GenericTool.SetParentNGUI(piece, target);
	            piece.transform.localPosition += new Vector3(0f, 120f, 0f);
                yield return new WaitForSeconds(UnityEngine.Random.Range(0f, .05f));
	        }
	        AudioController.Stop("Gui_Macro_Scoring_Count_Lp");
			yield return new WaitForSeconds(0.1f);
			
		// A card appears only when UseKeyHandler stored a rarity.
		if (m_cardRarity != -1)
		{
			yield return new WaitForSeconds(0.5f);

			//Card display
			GameObject cardt = GameObjectExtension.Instantiate("Collection/ScoreCollectionCard", Chest.transform.position, 
				Quaternion.identity);

			GenericTool.SetParentNGUI(cardt, Chest);
			cardt.transform.localPosition += new Vector3(0f, 120f, 0f);

			InGameCollectionCard card = cardt.GetComponentInChildren<InGameCollectionCard>();
			card.Rarity = (CollectionRarity)m_cardRarity;
			card.TimeAlive = 0.5f;
			card.ScoreCard = true;

			yield return new WaitForSeconds(0.5f);
		}

        // After the show the quit button returns, retry goes away and the chest hides a second
        // later; wins may also ask for a rating.
        EnableQuitButton(true);
        RetryButton.SetActive(false);
        yield return new WaitForSeconds(1f);
        StartCoroutine(HideChest());

        if (Win) 
            CheckRatePopup();
    }
	
	IEnumerator HideChest()
	{
		yield return new WaitForSeconds(0.01f);
		Chest.GetComponent<SpriteAnimable>().PlayAnimation("HideChest");
		yield break;
	}
    
	/// <summary>
	/// One second after counting ends, applies boosts in order: +10% XP, XP x2, +10 medals, medals
	/// x2, e.g. 40 XP with both XP boosts becomes 44, then 88.
	/// </summary>
	IEnumerator ShowSticker()
	{
		yield return new WaitForSeconds(1f);
		bool boosted = false;
		if (ColorWarState.CurrentBonus.BonusType == ColorWarState.ColorWarBonus.VictoryXP)
        {
			SetXPBoost("+10%");
			m_xp += m_xp * 0.1f;
			boosted = true;
		}
		if (GameTools.Player != null && GameTools.Player.BoostXPRemainingTime > 0)
		{
			m_xp *= 2;
			SetXPBoost("x2");
			boosted = true;
		}
		if (ColorWarState.CurrentBonus.BonusType == ColorWarState.ColorWarBonus.VictoryGold)
		{
			StartCoroutine(SetGoldBoost("+10"));
			m_medals += 10;
			boosted = true;
		}
		if (GameTools.Player != null && GameTools.Player.BoostGoldRemainingTime > 0)
        {
			StartCoroutine(SetGoldBoost("x2"));
			m_medals *= 2;
			boosted = true;
		}

		if (boosted)
			SetInfoToUI(m_medals);
	}
	
	/// <summary>
	/// Shows the gold badge with the given text after the given delay in seconds.
	/// </summary>
	IEnumerator SetGoldBoost(string text, float delay = 0)
	{
		yield return new WaitForSeconds(delay);
		BoostGold.SetActive(true);
		BoostGold.GetComponentInChildren<UILabel>().text = text;
		GenericTool.TweenScaleBumpIn(BoostGold, Vector3.one);
		AudioController.Play("Gui_Bonus_Scoring_Macaroon");
	}
    
    void SetXPBoost(string text)
    {
        BoostXP.SetActive(true);
        BoostXP.GetComponentInChildren<UILabel>().text = text;
        GenericTool.TweenScaleBumpIn(BoostXP, Vector3.one);
        AudioController.Play("Gui_Bonus_Scoring_Macaroon");
    }
    
	/// <summary>
	/// Bar in the player color over an enemy background; flag tweens without delay start from the
	/// enemy color and delayed ones end on the player color.
	/// </summary>
	private void SetColor()
	{
		ProgressArea.transform.Find("Progress").GetComponent<UISprite>().color = GameTools.PlayerColor;
        ProgressArea.transform.Find("ProgressBG").GetComponent<UISprite>().color = GameTools.EnemyColor;
        if (ProgressArea.transform.Find("flag_pole/FLAG") != null)
        {
            ProgressArea.transform.Find("flag_pole/FLAG").GetComponent<UISprite>().color = GameTools.EnemyColor;
            TweenColor[] allTween = ProgressArea.transform.Find("flag_pole/FLAG").GetComponentsInChildren<TweenColor>();
            foreach (TweenColor t in allTween)
            {
                if (t.delay == 0f)
                    t.from = GameTools.EnemyColor;
                else
                    t.to = GameTools.PlayerColor;
            }
        }
	}

	/// <summary>
	/// Same coloring as SetColor for one area item's own children.
	/// </summary>
	private void SetColors(GameObject AreaItem)
	{
		AreaItem.transform.Find("Progress").GetComponent<UISprite>().color = GameTools.PlayerColor;
        AreaItem.transform.Find("ProgressBG").GetComponent<UISprite>().color = GameTools.EnemyColor;
        if (AreaItem.transform.Find("FLAG") != null)
        {
            AreaItem.transform.Find("FLAG").GetComponent<UISprite>().color = GameTools.EnemyColor;
            TweenColor[] allTween = AreaItem.transform.Find("FLAG").GetComponentsInChildren<TweenColor>();
            foreach (TweenColor t in allTween)
            {
                if (t.delay == 0f)
                    t.from = GameTools.EnemyColor;
                else
                    t.to = GameTools.PlayerColor;
            }
        }
	}

	private float GetFillAmount(GameObject AreaItem)
	{
		return AreaItem.transform.Find("Progress").GetComponent<UISprite>().fillAmount;
	}
	
	private void SetFillAmount(GameObject AreaItem, float Filling)
	{
		AreaItem.transform.Find("Progress").GetComponent<UISprite>().fillAmount = Filling;
	}

	public void OnTabActivated()
	{
		DrawDetail();
	}

	
	/// <summary>
	/// Shows the four sub-grades and pushes quests: B or better for medals and survivors, A or
	/// better for combos, S for time.
	/// </summary>
	private void DrawDetail()
	{
		
		string Medal        = ScoringLevel.MedalRank(MapScoringData.MedalPoints);
		string Soldier      = ScoringLevel.SoldierRank(MapScoringData.SoldierPoints);
        string Combo        = ScoringLevel.ComboRank(MapScoringData.ComboPoints);
		string AssaultTime  = ScoringLevel.TimeRank(MapScoringData.TimePoint);

		SetDetailToLabel(4, Soldier, Combo, Medal, AssaultTime);

		if (Medal == "B" || Medal == "A" || Medal == "S")
		{
			DailyQuestSingleton.Instance.PushDailyQuest("M1046", 1);
		}
		if (Soldier == "B" || Soldier == "A" || Soldier == "S")
		{
			DailyQuestSingleton.Instance.PushDailyQuest("M1047", 1);
		}
		if (Combo == "A" || Combo == "S")
		{
			DailyQuestSingleton.Instance.PushDailyQuest("M2026", 1);
		}
		if (AssaultTime == "S")
		{
			DailyQuestSingleton.Instance.PushDailyQuest("M3023", 1);
		}
	}

	private void SetDetailToLabel(int indexMission, string soldier, string Combo, string Medal, string AssaultTime)
	{
		DetailIcons.Find("AreaButtonDetails/SurvivorStamp/Note").GetComponent<UILabel>().text = soldier;
		DetailIcons.Find("AreaButtonDetails/ComboStamp/Note").GetComponent<UILabel>().text = Combo;
		DetailIcons.Find("AreaButtonDetails/MedalStamp/Note").GetComponent<UILabel>().text = Medal;
		DetailIcons.Find("AreaButtonDetails/TimeStamp/Note").GetComponent<UILabel>().text = AssaultTime;
	
        Color dark = GetPlayerDarkColor(15);
        DetailIcons.Find("AreaButtonDetails/SurvivorStamp/Note").GetComponent<UILabel>().color = dark;
        DetailIcons.Find("AreaButtonDetails/ComboStamp/Note").GetComponent<UILabel>().color = dark;
        DetailIcons.Find("AreaButtonDetails/MedalStamp/Note").GetComponent<UILabel>().color = dark;
        DetailIcons.Find("AreaButtonDetails/TimeStamp/Note").GetComponent<UILabel>().color = dark;
    }

    /// <summary>
    /// Scales RGB by (1 - percent/100) and keeps alpha, e.g. red 0.8 at 15 becomes 0.68.
    /// </summary>
    private Color GetPlayerDarkColor(float blackPercent)
    {
        Color dark = GameTools.PlayerColor;
        dark.r = dark.r * (1 - blackPercent / 100);
        dark.g = dark.g * (1 - blackPercent / 100);
        dark.b = dark.b * (1 - blackPercent / 100);
        return dark;
    }
	
	/// <summary>
	/// Builds a new s_steps instance holding every threshold from the given steps.
	/// </summary>
	public static void setSteps(ScoringSteps steps)
	{
		ScoringLevel.s_steps = new ScoringSteps();
		ScoringLevel.s_steps.ComboStepS = steps.ComboStepS;
		ScoringLevel.s_steps.ComboStepA = steps.ComboStepA;
		ScoringLevel.s_steps.ComboStepB = steps.ComboStepB;
		ScoringLevel.s_steps.ComboStepC = steps.ComboStepC;
		ScoringLevel.s_steps.MedalStepS = steps.MedalStepS;
		ScoringLevel.s_steps.MedalStepA = steps.MedalStepA;
		ScoringLevel.s_steps.MedalStepB = steps.MedalStepB;
		ScoringLevel.s_steps.MedalStepC = steps.MedalStepC;
		ScoringLevel.s_steps.SoldierStepS = steps.SoldierStepS;
		ScoringLevel.s_steps.SoldierStepA = steps.SoldierStepA;
		ScoringLevel.s_steps.SoldierStepB = steps.SoldierStepB;
		ScoringLevel.s_steps.SoldierStepC = steps.SoldierStepC;
		ScoringLevel.s_steps.TimeStepS = steps.TimeStepS;
		ScoringLevel.s_steps.TimeStepA = steps.TimeStepA;
		ScoringLevel.s_steps.TimeStepB = steps.TimeStepB;
		ScoringLevel.s_steps.TimeStepC = steps.TimeStepC;
		ScoringLevel.s_steps.TotalStepS = steps.TotalStepS;
		ScoringLevel.s_steps.TotalStepA = steps.TotalStepA;
		ScoringLevel.s_steps.TotalStepB = steps.TotalStepB;
		ScoringLevel.s_steps.TotalStepC = steps.TotalStepC;
		ScoringLevel.s_steps.TimeLimitPoint = steps.TimeLimitPoint;
		ScoringLevel.s_steps.SoldierLimitPoint = steps.SoldierLimitPoint;
	}
	
	/// <summary>
	/// Total = (soldier + time + combo points) times the medal multiplier, truncated: 60 + 25 + 15
	/// = 100 at x1.25 gives 125.
	/// </summary>
	public static void SetRank(bool needFeedback = true)
	{
		ScoringMicroData scoringData = new ScoringMicroData();
		
		int totalPoint = ScoringLevel.SoldierPoints(ref scoringData);
		totalPoint = totalPoint + ScoringLevel.TimePoints(ref scoringData);
		totalPoint = totalPoint + ScoringLevel.ComboPoints(ref scoringData);
		totalPoint = (int)((float)totalPoint * ScoringLevel.MedalPoints(ref scoringData));
		scoringData.TotalPoints = totalPoint;
		
		int Multi = 1;
		// The multiplier is not used here; only the letter is shown, if a "TotalRank" label exists
		// and feedback is wanted.
		string Dans = ScoringLevel.ComputeFinalRank(totalPoint, ref Multi);
		MapScoringData = scoringData;

		GameObject DebugPoint = GameObject.Find("TotalRank");
        if (needFeedback && DebugPoint != null)
            DebugPoint.GetComponent<UILabel>().text = Dans;
	}
	
	/// <summary>
	/// "-" when no scoring data exists, else the letter for its total.
	/// </summary>
	public static string GetAllResults()
	{
		string Dans = string.Empty;
		int Multi = 0;
		
		if (MapScoringData == null)
			return "-";
		
		Dans = ScoringLevel.ComputeFinalRank(MapScoringData.TotalPoints, ref Multi);
		
		return Dans;
	}
	
	/// <summary>
	/// Order is medal, soldier, combo, time.
	/// </summary>
	public static List<string> GetDetailResult()
	{
		List<string> All = new List<string>();
		All.Add(ScoringLevel.MedalRank(MapScoringData.MedalPoints));
		All.Add(ScoringLevel.SoldierRank(MapScoringData.SoldierPoints));
		All.Add(ScoringLevel.ComboRank(MapScoringData.ComboPoints));
		All.Add(ScoringLevel.TimeRank(MapScoringData.TimePoint));
		return All;
	}
	
	/// <summary>
	/// Thresholds are tested in rising order and each pass overwrites, so they must rise from C to
	/// S. With C 50, B 80, A 110, S 140, a total of 125 gives A and 4.
	/// </summary>
	public static string ComputeFinalRank(int totalPoint, ref int multiply)
	{
		string result = "D";
		multiply = 1;
		
		if (totalPoint >= s_steps.TotalStepC)
		{
			result      = "C";
			multiply   = 2;
		}
		if (totalPoint >= s_steps.TotalStepB)
		{
			result      = "B";
			multiply   = 3;
		}
		if (totalPoint >= s_steps.TotalStepA)
		{
			result      = "A";
			multiply   = 4;
		}
		if (totalPoint >= s_steps.TotalStepS)
		{
			result      = "S";
			multiply   = 5;
		}
		
		return result;
	}
	
	/// <summary>
	/// Same rising pattern as ComputeFinalRank, on the soldier percentage.
	/// </summary>
	private static string SoldierRank(int soldierPoints)
	{
		string result = "D";
		int r = soldierPoints;

		if (r >= s_steps.SoldierStepC)
		{
			result = "C";
		}
		if (r >= s_steps.SoldierStepB)
		{
			result = "B";
		}
		if (r >= s_steps.SoldierStepA)
		{
			result = "A";
		}
		if (r >= s_steps.SoldierStepS)
		{
			result = "S";
		}
		return result;
	}
	
	/// <summary>
	/// Survival percentage capped at SoldierLimitPoint is what SoldierRank sees; the total gets at
	/// most 60. E.g. 8 of 10 alive gives 80 stored and 60 returned.
	/// </summary>
	private static int SoldierPoints(ref ScoringMicroData scoringData)
	{
		float percentage = Mathf.Min(((float)ScoringLevel.LocalCurrentSolidier * 100 / (float)ScoringLevel.LocalTotalSoldier), (float)s_steps.SoldierLimitPoint);
		// With no soldiers the result is 0 and the data keeps its default SoldierPoints.
		if (ScoringLevel.LocalTotalSoldier == 0)
			return 0;
		
		scoringData.SoldierPoints = (int)percentage;
		percentage = Mathf.Min(percentage, 60f);//limit at 60 pts
		
		return (int)percentage;
	}
	
	/// <summary>
	/// Maps ComboPoints' exact results: 5 gives D, 10 C, 15 B, 25 A, above 25 S.
	/// </summary>
	private static string ComboRank(int comboPoints)
	{
		string result = "D";
		int r = comboPoints;
		if (r == 10)
		{
			result = "C";
		}
		if (r == 15)
		{
			result = "B";
		}
		if (r == 25)
		{
			result = "A";
		}
		if (r > 25)
		{
			result = "S";
		}
		return result;
	}

    /// <summary>
    /// Base 5 points, then 10, 15 or 25 as the combo count reaches each step as a percent of
    /// ComboReference; at S it is 25 plus the combos above the reference, e.g. 20 combos gives 30.
    /// </summary>
    private static int ComboPoints(ref ScoringMicroData scoringData)
    {
    	int result  = 5;
		int maxComboSPoint = ScoringLevel.LocalComboCount - ScoringLevel.ComboReference;//limit at 25 + sliding pts for 100pts
		
		if (ScoringLevel.LocalComboCount >= s_steps.ComboStepC * ScoringLevel.ComboReference / 100f)
		{
			result = 10;
		}
		if (ScoringLevel.LocalComboCount >= s_steps.ComboStepB * ScoringLevel.ComboReference / 100f)
		{ 
			result = 15;
		}
		if (ScoringLevel.LocalComboCount >= s_steps.ComboStepA * ScoringLevel.ComboReference / 100f)
		{		
			result = 25;
		}
		if (ScoringLevel.LocalComboCount >= s_steps.ComboStepS * ScoringLevel.ComboReference / 100f)
		{
			result = 25 + maxComboSPoint;
		}
		scoringData.ComboPoints = result;
		return result;
    }

    /// <summary>
    /// Maps TimePoints' exact results the same way ComboRank does.
    /// </summary>
    private static string TimeRank(int timePoints)
    {
        string result = "D";
        int r = timePoints;
        if (r == 10)
        {
            result = "C";
        }
        if (r == 15)
        {
            result = "B";
        }
        if (r == 25)
        {
            result = "A";
        }
        if (r > 25)
        {
            result = "S";
        }
        return result;
    }

    /// <summary>
    /// Shorter is better: thresholds are step percent of TimeReference seconds, and at S the points
    /// are 25 + 2 per second under 120, between 25 and 100, e.g. 100 s gives 65 and 80 s gives 100.
    /// </summary>
    private static int TimePoints(ref ScoringMicroData scoringData)
    {
    	int result      = 5;
		float timeScaler = ScoringLevel.AssaultDuration - ScoringLevel.TimeReference;//limit at 25 + sliding pts for 100pts
		
		if (ScoringLevel.AssaultDuration <= s_steps.TimeStepC * ScoringLevel.TimeReference / 100f) //time in seconds
			result = 10;
		if (ScoringLevel.AssaultDuration <= s_steps.TimeStepB * ScoringLevel.TimeReference / 100f) //time in seconds
			result = 15;
		if (ScoringLevel.AssaultDuration <= s_steps.TimeStepA * ScoringLevel.TimeReference / 100f) //time in seconds
			result = 25;
		if (ScoringLevel.AssaultDuration <= s_steps.TimeStepS * ScoringLevel.TimeReference / 100f) //time in seconds
			result = (int)Mathf.Clamp(25f - timeScaler * 2f, 25f, 100f);
        	
        scoringData.TimePoint = result;
        return result;
    }

    /// <summary>
    /// Matches the exact multipliers MedalPoints can return, with a small tolerance for float
    /// error.
    /// </summary>
    private static string MedalRank(float medalPoints)
    {
        string result = "D";
        if (System.Math.Abs(medalPoints - 1.1f) < 0.001f)
        {
            result = "C";
        }
        if (System.Math.Abs(medalPoints - 1.25f) < 0.001f)
        {
            result = "B";
        }
        if (System.Math.Abs(medalPoints - 1.5f) < 0.001f)
        {
            result = "A";
        }
        if (System.Math.Abs(medalPoints - 1.75f) < 0.001f)
        {
            result = "S";
        }
        return result;
    }

    /// <summary>
    /// Multiplier 1, 1.1, 1.25, 1.5 or 1.75 as the medal count reaches each step percent of
    /// MedalReference, e.g. step 50 needs 17 medals.
    /// </summary>
    private static float MedalPoints(ref ScoringMicroData scoringData)
    {
		float result = 1;
		if (ScoringLevel.LocalMedalCount >= s_steps.MedalStepC * ScoringLevel.MedalReference / 100f)
		{
			result = 1.1f;
		}
		if (ScoringLevel.LocalMedalCount >= s_steps.MedalStepB * ScoringLevel.MedalReference / 100f)
		{
			result = 1.25f;
		}
		if (ScoringLevel.LocalMedalCount >= s_steps.MedalStepA * ScoringLevel.MedalReference / 100f)
		{
			result = 1.5f;
		}
		if (ScoringLevel.LocalMedalCount >= s_steps.MedalStepS * ScoringLevel.MedalReference / 100f)
		{
			result = 1.75f;
		}
		scoringData.MedalPoints = result;
		return result;
    }

    /// <summary>
    /// Declared from D = 0 to S = 4, so incrementing moves a grade toward S.
    /// </summary>
    public enum DefenderScore
    {
        D, C, B, A, S
    }
}
