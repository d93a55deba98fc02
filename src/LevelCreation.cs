/*
 * Runs the creation-map scene from loading through the post-return reward sequence. Awake connects
 * the player and hooks the social login events, and AwakeEnumerator loads the additive scenes and
 * builds the sub-menus. Start then waits for textures and the common macro level before pulling
 * the player from the server; the PlayerReceived callback builds labels, inventory and tech tree
 * and starts StartFeedbacks. PlayFeedbacks plays, in order, the destruction animation, the
 * pillaging soldiers, then the XP, key, level-up, prism and money animations and the defense
 * medals, and finally calls EndFeedbacks to restore touch and map editing. The coroutines
 * coordinate through shared flags they poll every 0.1 s: State, BlockMapModification,
 * InitLevelFinished, RealCreationMapHidden and FeedbackCount. Update picks tile items for dragging
 * only while nothing blocks the map and State is Normal.
 */
using Ionic.Zip;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// 	Behaviour of the Level creation scene including :
/// 		- Script linking
/// 		- Cost calcul
/// 		- Picking up an item and dragging it on the map
/// 		- On Destruction animation reaction
/// </summary>
public class LevelCreation : MonoBehaviour
{
    #region Enum declaration
    /// <summary>
    /// Scene states read by Update and by the menu openers. Item picking in Update and every Show*
    /// menu opener that checks State require Normal. PlayFeedbacks sets Animation for the whole
    /// feedback sequence, and CheckLevelUp sets ChooseTerritory while the player picks a new area.
    /// </summary>
    public enum LevelCreationState
    {
        Normal,
        ChooseExtension,
        ChooseTerritory,
        ChooseDifficulty,
        ValidateTerritory,
        Tutorial,
        Animation,
        ChooseCharacter
    }

    /// <summary>
    /// Records which scene the player came from. LevelReceived checks for BossTest, re-enables
    /// touch, sets State to Normal and then resets this to Undefined, so the special handling runs
    /// once per entry.
    /// </summary>
    public enum ToCreationMap
    {
        Undefined,
        BossTest
    }
    #endregion

    #region Public variable declaration
    /// <summary>
    /// PlayerPrefs key that stores the number of interstitials. InitialiseFromPlayer seeds it only
    /// when the key is missing, and RefreshInterstitialCount rewrites it after each level up.
    /// </summary>
    public const String InterstitialCountPref = "InterstitialCount";
    /// <summary>
    /// Duration in seconds of menu fades, also reused as a delay: AwakeEnumerator waits a fifth of
    /// it (0.05 s), FreezeUpdate blocks picking for the full 0.25 s, and UnSetGreyBackGround fades
    /// over it.
    /// </summary>
    public const float MenusFadeSpeed = 0.25f;

	/// <summary>
	/// Singleton set first thing in Awake and cleared in OnDestroy. AddPlayerXP and Repaint reach
	/// this object's own fields through it, so they need it to be set.
	/// </summary>
	public static LevelCreation Instance;
    /// <summary>
    /// Keys earned outside this scene and still to be animated. PlayFeedbacks plays AddKey when the
    /// value is positive and then always sets it back to 0.
    /// </summary>
    public static int KeysToAdd = 0;
	/// <summary>
	/// When false, the load sequence in LevelReceived plays a black alpha fade. LevelReceived sets
	/// it to true at its end, so later entries in the same session skip that fade.
	/// </summary>
	public static bool ShowFade;
	/// <summary>
	/// Read and reset only at the end of LevelReceived.
	/// </summary>
	public static LevelCreation.ToCreationMap ComeFrom;
    /// <summary>
    /// When true as PrivateStart ends, the war diary opens once over the grey background and the
    /// flag is cleared. The war diary panel's active state follows this flag either way.
    /// </summary>
    public static bool ShowReplays = false;
	/// <summary>
	/// False while PlayFeedbacks is running; EndFeedbacks sets it to true.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	public bool AnimationEnded;

   

    [HideInInspector]
	public bool AnimationPlaying;

	public UISprite BackgroundGrey;

	/// <summary>
	/// While true, Update still decrements its timer and flushes pending inventory, but returns
	/// before the camera update and item picking. AwakeEnumerator, PlayFeedbacks and
	/// SetGreyBackGround set it; EndFeedbacks and UnSetGreyBackGround clear it.
	/// </summary>
	[HideInInspector]
	public bool BlockMapModification;

	public GameObject BossSlot;

    /// <summary>
    /// Set by SpawnDefenseMedals to the number of new defense games, counting defeats as well as
    /// victories. While it is 0 or less, PlayFeedbacks and CheckLevelUp clear the two medal XP
    /// trackers.
    /// </summary>
    [HideInInspector]
    public int DebriefMedalCount = 0; //Number of medals to create

	[HideInInspector]
	public ChooseTerritoryFeedback ChooseTerritoryFeedback;

	public UIPanel CollectionPanel;

	/// <summary>
	/// Ceiling for the summed costs of all areas, checked by PreviewCost. SetCostMaxValue assigns
	/// it after the player is loaded, after tech tree changes and after each level check.
	/// </summary>
	[HideInInspector]
	public int CostMax;

	/// <summary>
	/// When set, Awake skips the pseudo/hash check and removes the black screen, and PrivateStart
	/// installs a local player named "noconnection".
	/// </summary>
	public bool DEBUG_NoConnection;

    public GameObject DailyQuestButton;

    /// <summary>
    /// Each reward animation clears it to false once it starts.
    /// </summary>
    [HideInInspector]
    public bool DarkMoney;
	
	public GameObject DebriefItemsParent;

	public ShopInfo DebugShopInfo;

	public UILabel ELOLabel;

	/// <summary>
	/// Count of running reward feedbacks: AddPlayerMoney, AddPlayerPrism and StopSoundLevelBar add
	/// 1 on entry and subtract 1 on exit, so a nonzero value means one of them is still playing.
	/// </summary>
	public int FeedbackCount;
	
	public UILabel HardCurrencyLabel;

	/// <summary>
	/// Set to false by StartFeedbacks and to true only at the end of LevelReceived.
	/// SpawnDefenseMedals, StolenCoinsAnimation and PlayFeedbacks poll it every 0.1 s before they
	/// go on.
	/// </summary>
	[HideInInspector]
	public bool InitLevelFinished;

	/// <summary>
    /// 	Current inventory
    /// </summary>
	[HideInInspector]
	public Inventory Inventory;

	public UILabel LabelLevel;

	public UILabel LabelTitle;

	public LevelCreation_Menu Menu;

    /// <summary>
    /// Updated directly by InitialiseFromPlayer and SkipPlayerRewardCollection, and counted up one
    /// by one by MedalAnimation.
    /// </summary>
    public UILabel MoneyLabel;
    public UILabel KeyLabel;

	public CollectionManagerUI MyCollection;

	public GameObject OptionMenuPrefab;

    public GameObject WorkshopPrefab;

    public GameObject PaintingPanelPrefab;

    public UIPanel PanelDailyQuest;
    public UIPanel PanelRanking;
    public UIPanel PanelSucces;
    public UIPanel PanelWarDiary;

    public UISlider ProgressBarXP;

	/// <summary>
	/// Set by SkipPlayerRewardCollection when a menu opens over the map. The reward loops check it
	/// on every step, stop spawning particles and leave the labels to the values
	/// SkipPlayerRewardCollection wrote. It is not cleared anywhere in this class.
	/// </summary>
	[HideInInspector]
	public bool RealCreationMapHidden;

	/// <summary>
	/// Cleared by StartFeedbacks and set by LevelReceived once the non-tutorial fade-in has
	/// started.
	/// </summary>
	[HideInInspector]
	public bool ShowFadeStarted;

	/// <summary>
	/// The "LabelLevel" child of the XP bar, looked up the first time AddPlayerXP runs.
	/// StopXpProgressBar and SkipPlayerRewardCollection do nothing with the label until it has been
	/// found.
	/// </summary>
	private GameObject labelLevel;

	/// <summary>
	/// Item counts that arrive while this GameObject is inactive. Counts for the same item are
	/// summed. Update forwards them on the next frame it runs and then sets the field back to null.
	/// </summary>
	private Dictionary<ItemInfos, int> m_WaitingInventoryItems;

	/// <summary>
    /// 	Is the PillagingPiecesAnimation UI finished (defense panel) ?
    /// </summary>
	[HideInInspector]
	public bool PillagingAnimationFinished;

	/// <summary>
	/// Assigned in the inspector. The code here calls SuccesManager.Instance directly rather than
	/// this field.
	/// </summary>
	public SuccesManager SuccesManager;

    public TexturesModifier TexturesModifierPrefab;

	public GameObject UICameraObject;

	[HideInInspector]
	public bool WaitingAreaExtension;
	#endregion

	#region Private variable declaration
	/// <summary>
    /// 	Current used destructions animation (stock and creation map destruction react)
    /// </summary>
	private StockDestructionAnimation m_destructionAnimation;

    /// <summary>
    /// The label scale saved by AddPlayerXP before its pulse tween. StopXpProgressBar tweens the
    /// label back to this scale.
    /// </summary>
    private Vector3 m_initSizeLabelLevel;

    // Pillaging pieces
    private List<Transform> m_pillagingPieces1;
    /// <summary>
    /// Both pillaging lists are indexed like m_defenderScore.AttackedAreas and hold one slot per
    /// attacked area. The slot holds the stolen-coin pile created for that area, or null. List 1 is
    /// the first circle at tile 3 (up to 5 coins) and list 2 the second circle at tile 9 (coins
    /// beyond 5). SetPillaging sizes both lists; CreatePillagingPieces fills them.
    /// </summary>
    private List<Transform> m_pillagingPieces2;

    /// <summary>
    /// Number of PillagingSoldierAnimation coroutines still running. StolenCoinsAnimation raises it
    /// for each soldier it starts, and each soldier lowers it when done; StolenCoinsAnimation waits
    /// for it to reach zero.
    /// </summary>
    private int m_pillagingSoldierAnimationCount;

    /// <summary>
    /// Target fill of the XP bar computed by AddPlayerXP and capped at 1.
    /// SkipPlayerRewardCollection jumps the bar straight to it; CheckLevelUp overwrites it with the
    /// bar's value after the level-up display.
    /// </summary>
    private float m_progressBarXpPercent;

    /// <summary>
    /// The XP bar loop sound started by AddPlayerXP and stopped by StopXpProgressBar.
    /// </summary>
    private AudioObject sound;

    private SuccesManagerUI SuccesUI;

	/// <summary>
	/// Set in AwakeEnumerator. Update returns at once while it is null, so no input is handled
	/// before that point.
	/// </summary>
	private CreationCameraUpdater m_camera;



	/// <summary>
	/// The tile item being dragged. While it is non-null, Update skips both the camera update and
	/// picking up another item.
	/// </summary>
	private GameObject m_currentItem;

	/// <summary>
	/// Created by ReadUnviewedGame from the player's unviewed games. It supplies the attacked
	/// areas, attacker colors, stolen coin counts, destroyed tile items and new defense infos that
	/// the pillaging and medal code reads, so it must exist before SetPillaging and StartFeedbacks
	/// run.
	/// </summary>
	private DefenderScore m_defenderScore;

	/// <summary>
	/// While true, Update will not pick up a tile item. OnShowFrontMenu and OnHideFrontMenu toggle
	/// it.
	/// </summary>
	private bool m_frontMenuVisible;

	/// <summary>
    /// 	Did the player just leveled up ? <= boolean
    /// </summary>
	private bool m_leveledUp;

	/// <summary>
	/// Set when Awake sends the player back to Splash. PrivateStart then waits 10 s before
	/// continuing.
	/// </summary>
	private bool m_loadCancel;

	/// <summary>
    /// 	Current level status
    /// </summary>
	private LevelCreationState m_state;

	/// <summary>
	/// Reduced by Time.deltaTime every frame, even while the map is blocked. Picking and the camera
	/// update run only once it is 0 or less; FreezeUpdate sets it back to MenusFadeSpeed.
	/// </summary>
	private float m_stopUpdateTimer;

	private LevelCreationSubMenus m_subMenus;

    // XP of the player at the beginning of the defense panel
    private int _playerXpBeforeMedals;

    // Remaining XP of the player still not have a XP medal, after what level up has been computed
    private int _remainingXpForMedals;
    #endregion

    /// <summary>
    /// Static cache of league ranking JSON, keyed by the league index that
    /// RankingPanelController.PreloadLeague returns. Because it is static, it survives reloads of
    /// this scene, and PreloadLeagueRanking then replays cached results instead of asking the
    /// server again.
    /// </summary>
    private static readonly Dictionary<int, JSONNode> m_preloadOnLeagueHandler = new Dictionary<int, JSONNode>();

	/// <summary>
	/// When Unity destroys that singleton object, this method resets the static Instance member.
	/// </summary>
	void OnDestroy()
	{
        // Clears the two prefab references through Instance before nulling Instance itself. It
        // then removes the three Facebook handlers added in Awake so the static events stop
        // calling into this object. Removing a handler that was never added, as happens when Awake
        // bailed out to Splash, has no effect in C#.
        Instance.OptionMenuPrefab = null;
        Instance.DebriefItemsParent = null;
		Instance = null;

        FacebookManager.OnLoginComplete -= OnLoginComplete;
        FacebookManager.OnLogOut -= FacebookManager_OnLogOut;
        FacebookManager.OnGetFriendsComplete -= PreloadFriendsRanking;
	}

    /// <summary>
    /// Read-only view of the dragged item. StartDragging, EndDragging and Update are the only code
    /// that changes it.
    /// </summary>
    public GameObject CurrentItem
    {
        get { return m_currentItem; }
    }


    #region State
    /// <summary>
    /// The setter only stores the value. Callers are responsible for the order of states;
    /// PlayFeedbacks, EndFeedbacks, AddPlayerMoney and AddPlayerPrism all write it.
    /// </summary>
    public LevelCreationState State
    {
        get
        {
            return m_state;
        }
        set
        {
			m_state = value;
        }
    }
    #endregion

    #region KeyFuntions
    /// <summary>
    /// 	Init some variables used for initializing the map and its components
    /// </summary>
    void Awake()
    {
        // Assigned before anything else so that code running later can reach this object through
        // the singleton.
        Instance = this;

        Application.targetFrameRate = 60;

        // Resets the time scale to 1 so the WaitForSeconds delays and the tweens that
        // ignoreTimeScale = false run at normal speed even if an earlier scene changed the scale.
        Time.timeScale = 1;

        LevelAttack.ViewOnlyMode = false;
        ClassicGameplay.BossModeActive = ClassicGameplay.BossModeState.None;

        // Connects only when not already connected, using the stored pseudo and hash.
        if (!NetworkWrapper.Instance.Connected)
        {
            NetworkWrapper.Instance.ConnectPlayer(GameTools.GetPlayerPseudo(), GameTools.GetPlayerHash());
        }

        NetworkWrapper.Instance.ConnectionTroublesPopupEnabled = true;
        SuccesManager.Instance.PauseSuccesOnly = true;

        // Clears the static drop information when this scene is entered.
        DropConfig.DropInformations.Clear();


        // Creates the textures modifier only when no object named MacroTexturesModifier exists.
        // PrivateStart and LevelReceived wait on TexturesModifier.IsDone before going on.
        if (GameObject.Find("MacroTexturesModifier") == null)
        {
            GameObject o = Instantiate(TexturesModifierPrefab) as GameObject;
        }

        GameHistoriesManager.Instance.CleanHistory();

        // quite the scene if no player
        if (DEBUG_NoConnection)
        {
			CameraFade.KillBlackScreen();
        }
		else if (String.IsNullOrEmpty(GameTools.GetPlayerPseudo()) ||
			String.IsNullOrEmpty(GameTools.GetPlayerHash()) ||
			GameTools.GetPlayerHash() == "null")
		{
            Logger.LogError("Levelcreationawake : ", LogLevel.Normal, "NONE");
			Application.LoadLevel("Splash");
			m_loadCancel = true;

			return;
		}

        // AwakeEnumerator yields after starting the additive loads, so Start and PrivateStart can
        // begin before m_camera and m_subMenus are set.
        StartCoroutine(AwakeEnumerator());

        FacebookManager.OnLoginComplete += OnLoginComplete;
        FacebookManager.OnGetFriendsComplete += PreloadFriendsRanking;
        FacebookManager.OnLogOut += FacebookManager_OnLogOut;

        // Initialize pillaging pieces
        PillagingPieceMacro.Initialize();

        // Activates DebugShopInfo when no ShopInfo instance exists yet.
        if (ShopInfo.Instance == null)
            DebugShopInfo.gameObject.SetActive(true);

        // Cached here; InitialiseFromPlayer uses it to fill the success panel.
        SuccesUI = PanelSucces.GetComponent<SuccesManagerUI>();

        ColorWarState.InitializeBonus();
    }

    internal void UpdateKeys()
    {
        KeyLabel.text = GameTools.Player.Keys.ToString();
    }

    void FacebookLinked(HttpServiceJSONCall.ConnectionState state, JSONNode result)
    {
		Debug.Log ("result " + (string)result );
    }

    private void FacebookManager_OnLogOut()
    {
        // On Facebook logout, clears the ranking entries by calling DisableAllEntries with -1.
        PanelRanking.GetComponent<RankingPanelController>().DisableAllEntries(-1);
    }

    private void OnLoginComplete()
    {
        // Reports success "AP026" with value 1 only if Facebook reports a logged-in user.
        // PlayerReceived makes the same call for a player who is already logged in when the scene
        // loads.
        if (FB.IsLoggedIn)
        {
            SuccesManager.Instance.CallVerifySucces("AP026", 1);
        }
    }

    /// <summary>
    /// 	Let setup components while the player is comming to this scene
    /// </summary>
    private IEnumerator AwakeEnumerator()
	{
	   // Force needed scene to be loaded
      Application.LoadLevelAdditive("MacroCommon");
      // Requests the four scenes additively. Because their contents come in on a later frame, the
      // coroutine waits 0.05 s before looking up components and building the sub-menus.
      Application.LoadLevelAdditive("TechTree");
      Application.LoadLevelAdditive("ShopScene");
      Application.LoadLevelAdditive("BoosterMacro");

      // Let a small time for other scripts to load
      yield return new WaitForSeconds(MenusFadeSpeed / 5f);

	  // From this point Update stops returning early and starts handling camera and input.
	  m_camera = GetComponent<CreationCameraUpdater>();

      m_subMenus = new LevelCreationSubMenus();

      // Hands the sub-menu object its panels. m_subMenus has to exist before the Instanciate*
      // calls below, because they bind OnClose to its Hide methods.
      m_subMenus.DebriefItemsParent = DebriefItemsParent;
      m_subMenus.PanelSucces = PanelSucces;
      m_subMenus.PanelDailyQuest = PanelDailyQuest;
      m_subMenus.PanelWarDiary = PanelWarDiary;
      m_subMenus.PanelRanking = PanelRanking;

      m_subMenus.CollectionPanel = CollectionPanel;
      m_subMenus.PanelOptions = InstanciatePanelOptions();
      m_subMenus.WorkShopPanel = InstanciatePanelWorkshop();
      m_subMenus.PaintingPanel = InstanciatePanelPainting();

		// Touch and map editing stay off until EndFeedbacks turns them back on at the end of the
		// feedback sequence.
		UICamera.DisableTouch = true;
		BlockMapModification = true;
		// Fills the four league ranking lists from the static cache or from the server.
		PreloadLeagueRanking();
	}

	void Start()
	{
		// Runs the real start-up as a coroutine so it can wait on other objects.
		StartCoroutine(PrivateStart());
	}

	/// <summary>
    /// 	A UI-managed Awake and update are few
    /// </summary>
	private IEnumerator PrivateStart()
    {
		// Hides the object named DebugButton if the scene has one.
		GameObject debugButton = GameObject.Find("DebugButton");
		
		if(debugButton != null)
		{		
			debugButton.SetActive(false);
		}

		// Waits, checking every 0.1 s, until texture processing has finished.
		while (!TexturesModifier.IsDone)
        {
            yield return new WaitForSeconds(0.1f);
        }
		
		// After Awake has sent the player to Splash, waits 10 s, then carries on with the steps
		// below.
		if (m_loadCancel)
		{
		    yield return new WaitForSeconds(10);
		}
		
        // Puts a lock button on every wild area available on the map.
        AddLocks();

        AnimationEnded = false;

        ChooseTerritoryFeedback = new ChooseTerritoryFeedback();
        ChooseTerritoryFeedback.Start();

        // Sets the camera's starting zoom target to 3.2.
        CreationCameraUpdater.Instance.SetZoomDestination(3.2f);

        // Manage Audio
        AudioController.ClearPaused();

        MusicsManager.Instance.PlayNormalMusic("CreationMap", false);

        // Waits for MacroLevelCommon from the additive scenes, because PlayerReceived calls
        // InitialiseFromPlayer, which uses it first thing.
        while (MacroLevelCommon.Instance == null)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // Asks the server for the player. All further setup happens in PlayerReceived once the
        // answer arrives.
        NetworkWrapper.Instance.PullPlayer(GameTools.GetPlayerPseudo(), GameTools.GetPlayerHash(), PlayerReceived);

        // Without a connection, installs a local player named "noconnection" and feeds an empty
        // unviewed game to m_defenderScore.
        if (DEBUG_NoConnection)
        {
            GameTools.Player = new NetworkPlayer("noconnection", null);
            m_defenderScore.ReceiveUnviewedGame(null);
        }

        yield return new WaitForSeconds(1f);

        // The war diary panel is active only when ShowReplays is set.
        PanelWarDiary.gameObject.SetActive(ShowReplays);

        if (ShowReplays)
        {
            ShowReplays = false;
            SetGreyBackGround();
            ShowWarDiary();
        }
    }

    private void AddLocks()
    {
        // For each available wild area: creates a LockTerritory at the area's Center child,
        // parents it with NGUI, links the area and the button to each other, and turns off the
        // button's rotation tween.
        List<WildArea> areas = TerritoriesManager.Instance.GetAreasAvailable();

        foreach (WildArea wildArea in areas)
        {
            GameObject lockTerritory = GameObjectExtension.Instantiate("Macro3/LockTerritory", wildArea.transform.Find("Center").position, Quaternion.identity);
            lockTerritory.name = "LockTerritory";
            GenericTool.SetParentNGUI(lockTerritory, wildArea.gameObject);
            wildArea.LockTerritoryObj = lockTerritory;
            lockTerritory.GetComponent<LockTerritoryButton>().Wild = wildArea;
            lockTerritory.GetComponent<TweenRotation>().enabled = false;
        }
    }

    private void PlayerReceived(HttpServiceJSONCall.ConnectionState state, JSONNode result)
    {
        // On a server error, logs the failure and returns, so none of the player-dependent setup
        // below runs.
        if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
        {
            Logger.LogError("Can't log player !", LogLevel.Normal, "PlayerInfos");
            return;
        }

        // Builds the player from the JSON result, runs the gift code check, and derives the color
        // from ColorID. The color is also stored in PlayerPrefs under "PlayerColor".
        GameTools.Player = new NetworkPlayer(GameTools.GetPlayerPseudo(), result);
        GameTools.Player.CheckGiftCode();
        GameTools.Player.Color = ColorTool.GetColorFromIndex(GameTools.Player.ColorID);
        PlayerPrefsX.SetColor("PlayerColor", GameTools.PlayerColor);

        // Tags push notifications with the color index when a PushNotificationsAndroid component
        // exists.
        PushNotificationsAndroid pushNotifications = FindObjectOfType<PushNotificationsAndroid>();

        if (pushNotifications != null)
        {
            pushNotifications.setIntTag("Color", GameTools.Player.ColorID);
        }

        // Must run after GameTools.Player has been assigned above, since every step inside it
        // reads the player.
        InitialiseFromPlayer();

        FreeBoosterManager freeBooster = FindObjectOfType<FreeBoosterManager>();

        if (freeBooster != null)
        {
            // The free booster is hidden when the player has no collection or is below level 3.
            // Otherwise a remaining time of 0 calls SetAvailable(false), and any other value
            // starts its countdown.
            if (GameTools.Player.Collection == null || GameTools.Player.Level < 3)
            {
                freeBooster.Hide();
            }
            else if (GameTools.Player.BoosterFreeRemainingTime == 0)
            {
                freeBooster.SetAvailable(false);
            }
            else
            {
                freeBooster.SetTimeRemaining(GameTools.Player.BoosterFreeRemainingTime);
            }
        }

        // Sets the leaderboard only when a SocialManager object with that component exists.
        GameObject socialObject = GameObject.Find("SocialManager");

        if (socialObject != null)
        {
            SocialManager socialManager = socialObject.GetComponent<SocialManager>();

            if (socialManager != null)
            {
                socialManager.SetLeaderboard();
            }
        }

        if (FB.IsLoggedIn)
        {
            SuccesManager.Instance.CallVerifySucces("AP026", 1);
        }

        // Friend rankings are also preloaded each time Facebook reports a fresh friend list.
        PreloadFriendsRanking();
    }

    private void InitialiseFromPlayer()
    {
        // Order matters here. MacroLevelCommon is initialised first. ReadUnviewedGame creates
        // m_defenderScore before StartFeedbacks uses it. InventoryReceived sets Inventory before
        // UpdateInventoryCount receives it.
        MacroLevelCommon.Instance.Initialize();
        Analytics.Instance.StopLoadingScreen();

        GameObject.Find("LabelPseudo").GetComponent<UILabel>().text = GameTools.GetPlayerPseudo();
        GameTools.EnemyColor = ColorTool.GetColorForTraining(GameTools.Player.ColorID);

        SuccesManager.Instance.ReadDescription();
        SuccesUI.PopulatePanel(PanelSucces);
        // The success panel is made active here to be populated, and DisableSuccesPanelCoroutine
        // deactivates it 0.1 s later.
        PanelSucces.gameObject.SetActive(true);
        PanelRanking.gameObject.SetActive(false);
        SuccesManager.Instance.SetVarData("AP000", GameTools.Player.Level);
        GameTools.Player.DailyQuestManager.VerifyDailyQuestSucces();

        // A tutorial sitting at step 3 moves on to step 4 once the player is level 1 or higher.
        if (GameTools.Player.Level >= 1 && GameTools.Player.TutorialStep == 3)
        {
            GameTools.Player.TutorialStep = 4;
        }

        // Creates m_defenderScore from the player's unviewed games and returns the destruction
        // list that PlayFeedbacks animates.
        List<string> destructions = ReadUnviewedGame();

        MoneyLabel.text = GameTools.Player.Money.ToString();
        KeyLabel.text = GameTools.Player.Keys.ToString();
        SetHardCurrencyToLabel();
        SetXPAndLevel();

        InventoryReceived(GameTools.Player.Inventory);
        TreeReceived(GameTools.Player.TechTree);
        SetCostMaxValue();

        Menu.gameObject.SetActive(true);

        StartCoroutine(StartFeedbacks(destructions));

        LevelCreation_Menu.Instance.UpdateInventoryCount(Inventory, null);

        // League ids 0 to 3 pick the bronze, silver, gold or platinum plate. Any other id leaves
        // the sprite as it was.
        UISprite league = GameObject.Find("League").GetComponent<UISprite>();

        if (GameTools.Player.PlayerLeagueID == 0)
        {
            league.spriteName = "Plate_1_bronze";
        }

        if (GameTools.Player.PlayerLeagueID == 1)
        {
            league.spriteName = "Plate_2_silver";
        }

        if (GameTools.Player.PlayerLeagueID == 2)
        {
            league.spriteName = "Plate_3_gold";
        }

        if (GameTools.Player.PlayerLeagueID == 3)
        {
            league.spriteName = "Plate_4_platinium";
        }

        SetStarCountAndEloScore();
        MyCollection.Initialise(GameTools.Player.CollectionRawData);
        UpdateTitle();

        StartCoroutine(DisableSuccesPanelCoroutine());
        CollectionPanel.gameObject.SetActive(false);
        PanelDailyQuest.gameObject.SetActive(false);

        // Seeds the interstitial count only when the key has never been written.
        if (!PlayerPrefs.HasKey(InterstitialCountPref))
        {
            RefreshInterstitialCount();
        }
    }

    public static void RefreshInterstitialCount()
    {
        // Maps the player level to an interstitial count: below 5 gives 0, 5 to 11 gives 3, 12 to
        // 24 gives 2, and 25 or more gives 1.
        int interstitialCount = 0;
        int level = GameTools.Player.Level;

        if (level >= 5)
        {
            if (level < 12)
            {
                interstitialCount = 3;
            }
            else if (level < 25)
            {
                interstitialCount = 2;
            }
            else
            {
                interstitialCount = 1;
            }
        }

        // int.MaxValue stands for a missing key, so the check below falls into the overwrite
        // branch and stores the target count.
        int currentCount = int.MaxValue;

        if (PlayerPrefs.HasKey(InterstitialCountPref))
        {
            currentCount = PlayerPrefs.GetInt(InterstitialCountPref);
        }

        // A stored value that is 0 or less, or at least the target, is replaced by the target; a
        // positive value below the target is kept. For example, at level 15 the target is 2: a
        // stored 1 stays 1, while a stored 3 or 0 becomes 2.
        PlayerPrefs.SetInt(InterstitialCountPref, currentCount <= 0 || currentCount >= interstitialCount ? interstitialCount : currentCount);
        PlayerPrefs.Save();
    }

	/// <summary>
    /// 	Spawns the medals of the defenses won while the player was away
    /// </summary>
    IEnumerator SpawnDefenseMedals()
    {
        // Waits for LevelReceived to finish and then 2 s more, so the medals appear on areas that
        // are already laid out.
        while (!InitLevelFinished)
        {
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(2f);

        // The count includes defeats, so DebriefMedalCount can be larger than the number of medals
        // actually spawned; only victories get a medal below.
        int medalCount = m_defenderScore.NewInfos.Count;

        if (medalCount > 0)
        {
            // Saves the XP before the medal rewards are added. CheckLevelUp and AddPlayerXP with
            // updateServer false then work from this saved value.
            _playerXpBeforeMedals = GameTools.Player.Xp;
            DebriefMedalCount = medalCount;

            int nMedal = 0;
            // Groups victories by area id so that several medals on the same area can be spread
            // out side by side.
            var intAreas = new Dictionary<int, List<GamePlayedInformation>>();
            
            foreach (var infos in m_defenderScore.NewInfos)
            {
                if (!infos.DefenderVictory)
                {
                    continue;
                }

                int areaId = infos.AreaID;
                
                if (!intAreas.ContainsKey(areaId))
                {
                    intAreas.Add(areaId, new List<GamePlayedInformation>());
                }

                intAreas[areaId].Add(infos);
            }

            foreach (KeyValuePair<int, List<GamePlayedInformation>> area in intAreas)
            {
                var listInfos = area.Value;
                // Centers a row of medals 60 apart. With n medals the first sits at -30(n-1); for
                // 3 medals the offsets are -60, 0 and 60.
                int challengeOffset = -30 * (listInfos.Count - 1); // Medal offset for displaying multiple medals on the same area
                
                foreach (var infos in listInfos)
                {
                    if (!infos.DefenderVictory)
                    {
                        continue;
                    }
                    
                    nMedal++;
                    
                    // Create medal
                    var medalDebrief = GameObjectExtension.Instantiate("UI/CreationMap/DebriefMedal", Vector3.zero, Quaternion.identity);
                    // Areas is indexed directly by the game's AreaID.
                    AreaBehavior medalArea = MacroLevelCommon.Instance.Areas[infos.AreaID];
                    medalDebrief.transform.SetParent(medalArea.transform.Find("Center"));
                    UITexture medalTx = medalDebrief.transform.Find("Medal").GetComponent<UITexture>();
                    // The defender score text must name an EDefenderScore member; Enum.Parse
                    // throws for any other text.
                    DefenderScore.EDefenderScore medal = (DefenderScore.EDefenderScore)Enum.Parse(typeof(DefenderScore.EDefenderScore), infos.ScoreDefender);
                    String defTextureStr = null;
                    
                    // Maps S, A, B, C and D to medal textures 1 to 5. Any other member leaves the
                    // name null.
                    switch (medal)
                    {
                    case DefenderScore.EDefenderScore.A:
                        defTextureStr = "Scoring_Medal_2";
                        break;
                    case DefenderScore.EDefenderScore.B:
                        defTextureStr = "Scoring_Medal_3";
                        break;
                    case DefenderScore.EDefenderScore.C:
                        defTextureStr = "Scoring_Medal_4";
                        break;
                    case DefenderScore.EDefenderScore.D:
                        defTextureStr = "Scoring_Medal_5";
                        break;
                    case DefenderScore.EDefenderScore.S:
                        defTextureStr = "Scoring_Medal_1";
                        break;
                    }                        
                    medalTx.mainTexture = Resources.Load<Texture2D>(defTextureStr);
                    Vector3 lastPos = medalDebrief.transform.position;
                    // Moves the medal 50 units up and by the row offset from where it spawned.
                    medalDebrief.transform.localPosition = new Vector3(lastPos.x + challengeOffset, lastPos.y + 50, lastPos.z);
                    medalDebrief.transform.localScale = Vector3.one;
                    
                    DebriefMedal medalScript = medalDebrief.GetComponent<DebriefMedal>();
                    medalScript.Area = medalArea;
                    
                    // Give XP won                        
                    int xp = infos.XpWon;
                    SafeInt medalWon = infos.MedalsWon;                      

                    // Each medal adds its XP and medals to the player right away and pushes the
                    // running totals to the server, so there is one pair of server calls per
                    // medal.
                    GameTools.Player.Xp += xp;
                    GameTools.Player.Money += medalWon;

                    NetworkWrapper.Instance.UpdatePlayerMoney((int)GameTools.Player.Money, null);
                    NetworkWrapper.Instance.UpdatePlayerXP(GameTools.Player.Level, GameTools.Player.Xp, null);

                    medalScript.XpWon = xp;
                    medalScript.MedalsWon = (int)medalWon;

                    // Set horizontal offset for next medals
                    challengeOffset += 60;
                }
            }
            
            // Play medals feedbacks
            for (int i = 0; i < nMedal; i++)
            {
                // Plays one spawn sound per medal, 0.2 s apart.
                AudioController.Play("Gui_Macro_Medal_Spawn");
                yield return new WaitForSeconds(0.2f);
            }
        }

        // Clears the new defense infos so a later run of this coroutine does not spawn the same
        // medals again.
        m_defenderScore.NewInfos.Clear();
        yield return new WaitForSeconds(0.1f);
    }

    private IEnumerator FakeDefenses()
    {
        // Spawns medals from a fixed table mapping area index to score values. Entries whose area
        // index is not less than Areas.Count are skipped, and each int is cast straight to
        // EDefenderScore.
        Dictionary<int, int[]> testInfos = new Dictionary<int, int[]>();
		testInfos.Add(0, new int[] {0, 1, 2});
		testInfos.Add(1, new int[] {1, 3});
		testInfos.Add(3, new int[] {2});
		testInfos.Add(5, new int[] {1, 4});

        int nMedal = 0;
		
		foreach (KeyValuePair<int, int[]> area in testInfos)
        {
			if (area.Key >= MacroLevelCommon.Instance.Areas.Count)
                continue;
			
			AreaBehavior areaGo = MacroLevelCommon.Instance.Areas[area.Key];
            // Uses the same centering as SpawnDefenseMedals: for two scores the offsets are -30
            // and 30.
            int challengeOffset = -30 * (area.Value.Length - 1); // Medal offset for displaying multiple medals on the same area
			int[] listInfos = area.Value;
			foreach(int score in listInfos)
			{
                nMedal++;

				// Create medal
				var medalDebrief = GameObjectExtension.Instantiate("UI/CreationMap/DebriefMedal", Vector3.zero, Quaternion.identity);
				medalDebrief.transform.SetParent(areaGo.transform.Find("Center"));
				UITexture medalTx = medalDebrief.transform.Find("Medal").GetComponent<UITexture>();
                DefenderScore.EDefenderScore medal = (DefenderScore.EDefenderScore)score;
                String defTextureStr = null;
                
                switch (medal)
                {
				case DefenderScore.EDefenderScore.A:
					defTextureStr = "Scoring_Medal_2";
                    break;
				case DefenderScore.EDefenderScore.B:
					defTextureStr = "Scoring_Medal_3";
                    break;
				case DefenderScore.EDefenderScore.C:
					defTextureStr = "Scoring_Medal_4";
                    break;
				case DefenderScore.EDefenderScore.D:
					defTextureStr = "Scoring_Medal_5";
                    break;
				case DefenderScore.EDefenderScore.S:
 					defTextureStr = "Scoring_Medal_1";
                    break;
                }
                
                medalTx.mainTexture = Resources.Load<Texture2D>(defTextureStr);
				medalDebrief.transform.localPosition = new Vector3(medalDebrief.transform.position.x + challengeOffset, medalDebrief.transform.position.y + 50, medalDebrief.transform.position.z);
				medalDebrief.transform.localScale = Vector3.one;

				DebriefMedal medalScript = medalDebrief.GetComponent<DebriefMedal>();
				medalScript.Area = areaGo;
                
                // Give XP won
                int xp = 0;
                int gold = 0;
                
                GameTools.Player.Xp += xp;
                GameTools.Player.Money.AddValue(gold);
                
                NetworkWrapper.Instance.UpdatePlayerMoney((int)GameTools.Player.Money, null);
                NetworkWrapper.Instance.UpdatePlayerXP(GameTools.Player.Level, GameTools.Player.Xp, null);
				
				medalScript.XpWon = xp;
				medalScript.MedalsWon = gold;
				
                // Set horizontal offset for next medals
                challengeOffset += 60;
			}
		}

        // Play medals feedbacks
        for (int i = 0; i < nMedal; i++)
        {
            AudioController.Play("Gui_Macro_Medal_Spawn");
            yield return new WaitForSeconds(0.2f);
        }

    }
    #endregion

    #region DisplaySucces
    private IEnumerator DisableSuccesPanelCoroutine()
    {
        // Leaves the success panel active for 0.1 s after InitialiseFromPlayer populated it, then
        // hides it.
        yield return new WaitForSeconds(0.1f);
        PanelSucces.gameObject.SetActive(false);
    }
    #endregion

    #region Inventory functions

    /// <summary>
    /// 	Reads the games played against the player during his absence and returns the destructions
    /// </summary>
    private List<string> ReadUnviewedGame()
    {
        // Creates a new DefenderScore, gives it the player's unviewed game data and then empties
        // that data on the player object, so a second call on the same player finds nothing to
        // read.
        m_defenderScore = new DefenderScore();
        m_defenderScore.DebriefItemsParent = DebriefItemsParent;
        var destructions = m_defenderScore.ReceiveUnviewedGame(GameTools.Player.UnviewedGame);
        GameTools.Player.UnviewedGame = String.Empty;
        return destructions;
    }

    List<string> TestReceiveUnviewedGame()
    {
        // Parses the fixed JSON array literal and passes it to ReceiveUnviewedGame, returning the
        // destruction list. m_defenderScore must already exist, since this method does not create
        // it.
        return m_defenderScore.ReceiveUnviewedGame(JSONNode.Parse("[{\"informations\":{\"name\":\"testplayer\",\"id\":349,\"color\":1,\"win\":\"false\",\"results\":\"-\",\"defender_score\":\"A\",\"attacker_step\":0,\"maps\":[{\"id\":\"4\",\"difficulty\":\"3\",\"items\":[{\"id0\":\"0\"},{\"id1\":\"0\"},{\"id2\":\"0\"},{\"id3\":\"6\"},{\"id4\":\"0\"},{\"id5\":\"0\"},{\"id6\":\"0\"},{\"id7\":\"16\"},{\"id8\":\"0\"},{\"id9\":\"0\"},{\"id10\":\"0\"},{\"id11\":\"0\"}]},{\"id\":\"2\",\"difficulty\":\"3\",\"items\":[{\"id0\":\"0\"},{\"id1\":\"0\"},{\"id2\":\"0\"},{\"id3\":\"7\"},{\"id4\":\"6\"},{\"id5\":\"16\"},{\"id6\":\"0\"},{\"id7\":\"0\"},{\"id8\":\"10\"},{\"id9\":\"0\"},{\"id10\":\"0\"},{\"id11\":\"0\"}]},{\"id\":\"1\",\"difficulty\":\"3\",\"items\":[{\"id0\":\"0\"},{\"id1\":\"0\"},{\"id2\":\"0\"},{\"id3\":\"10\"},{\"id4\":\"17\"},{\"id5\":\"16\"},{\"id6\":\"16\"},{\"id7\":\"0\"},{\"id8\":\"16\"},{\"id9\":\"12\"},{\"id10\":\"12\"},{\"id11\":\"0\"}]},{\"id\":\"6\",\"difficulty\":\"3\",\"items\":[{\"id0\":\"0\"},{\"id1\":\"0\"},{\"id2\":\"0\"},{\"id3\":\"0\"},{\"id4\":\"0\"},{\"id5\":\"0\"},{\"id6\":\"0\"},{\"id7\":\"0\"},{\"id8\":\"0\"},{\"id9\":\"0\"},{\"id10\":\"0\"},{\"id11\":\"0\"}]}],\"map_attacked\":3,\"history\":\"3@8 -1 0@0 9 0.92@12 0 1@#\"},\"destructions\":\"0 2 3 6 9\",\"game_elo_offset_attacker\":\"0\",\"game_elo_offset_defender\":\"0\",\"date\":\"2015-04-03T15:36:19+02:00\"}]"));
    }
    #endregion

    #region On pillaging
    /// <summary>
    ///     Spawn pillaging pieces on creation map if the defense panel animation is disabled
    /// </summary>
    public void SetPillaging(bool piecesAnimation = false)
    {
        // Does nothing when the player has no pillaging data or pillaging is turned off globally.
        if (GameTools.Player.PillagingPieces1 == null)
            return;

        if (!GlobalsVariables.Pillaging)
            return;

        // Gives both lists one null slot per attacked area, so that CreatePillagingPieces can
        // assign them by index.
        m_pillagingPieces1 = new List<Transform>();
        m_pillagingPieces2 = new List<Transform>();

        for (int i = 0; i < m_defenderScore.AttackedAreas.Count; i++)
        {
            m_pillagingPieces1.Add(null);
            m_pillagingPieces2.Add(null);
        }

        // LevelReceived calls this with the default false, so the piles are placed without the pop
        // animation.
        foreach (AreaBehavior areaBehavior in MacroLevelCommon.Instance.Areas)
        {
            SetPillagingPieces(areaBehavior, piecesAnimation);
        }
    }

    public void SetPillagingPieces(AreaBehavior area, bool piecesAnimation = true, bool forceFive = false)
    {
        if (GameTools.Player.PillagingPieces1 == null)
            return;

        if (!GlobalsVariables.Pillaging)
            return;

        // Counts are read by area id. The first circle uses tile 3 and the second uses tile 9.
        // forceFive sets both counts to 5.
        int count1 = GameTools.Player.PillagingPieces1[area.AreaId];
        int count2 = GameTools.Player.PillagingPieces2[area.AreaId];

        if (forceFive)
        {
            count1 = 5;
            count2 = 5;
        }

        CreatePillagingPieces(area, count1, 3, 0);
        CreatePillagingPieces(area, count2, 9, 1);

        if (piecesAnimation)
        {
            SetPopPiecesAnimation(area);
        }
    }

    /// <summary>
    ///     Spawn pillaging on the right place with the right count on creation map if the defense panel animation is disabled
    /// </summary>
    /// <param name="area">The area on which the pillaging is placed</param>
    /// <param name="count">The number of pillaging pieces</param>
    /// <param name="tileIndex">The index of the tile</param>
    private void CreatePillagingPieces(AreaBehavior area, int count, int tileIndex, int circleIndex)
    {
        // i is the area's position in the attacked list, or -1 when the area was not attacked.
        // Coins are active only for an attacked area that lost at least one coin.
        var i = m_defenderScore.AttackedAreas.IndexOf(area.OrderId);
        bool activeCoins = i != -1 && m_defenderScore.NStolenCoins[i] > 0;

        // When the player still has pieces on this circle, a pile is created on the tile, lowered
        // by 30 units and recorded on the tile.
        if (count > 0)
        {
            GameObject tileholder = area.GetTileMacro(tileIndex).gameObject;
            GameObject tilePillaging = GameObjectExtension.Instantiate("Macro3/PillagingPieces", tileholder.transform.position, Quaternion.identity);
            tilePillaging.transform.position = tileholder.transform.position;

            if (tilePillaging.GetComponent<PillagingPieceMacro>() != null)
            {
                tilePillaging.GetComponent<PillagingPieceMacro>().Area = area;
                tilePillaging.GetComponent<PillagingPieceMacro>().TileID = tileIndex;
                tilePillaging.GetComponent<PillagingPieceMacro>().PiecesCount = count;
                tilePillaging.GetComponent<PillagingPieceMacro>().CircleIndex = circleIndex;
            }

            GenericTool.SetParentNGUI(tilePillaging, tileholder);
            tilePillaging.transform.localPosition += new Vector3(0, -30, 0);
            area.GetTileMacro(tileIndex).PillagingPiece = tilePillaging.GetComponent<PillagingPieceMacro>();

            GameObject tileItem = area.GetTileMacro(tileIndex).GetTileItem();

            // On an area that lost coins, the new pile's children start invisible; CoinAppearAnim
            // in ResetPillagingInPosition fades them in later.
            if (activeCoins)
            {
                foreach (Transform child in tilePillaging.transform.GetChild(0))
                {
                    TweenAlpha.Begin(child.gameObject, 0f, 0f);
                }
            }

            if (tileItem != null)
            {
                // Hides the tile's item under the pile unless the destruction data lists that tile
                // as destroyed for this area.
                if(!m_defenderScore.DestroyedTileItems.ContainsKey(area.OrderId) ||
                   m_defenderScore.DestroyedTileItems[area.OrderId].IndexOf(tileIndex) == -1)
                {
                    TweenAlpha.Begin(tileItem, 0f, 0f);
                }
            }
        }

        if (activeCoins)
        {
            if (circleIndex == 0)
            {
                // The stolen coins are split between the two circles: the first gets at most 5,
                // the second the rest. For 7 stolen the piles are 5 and 2; for 3 they are 3 and 0,
                // and CreatePillaging returns null for the 0. This needs the lists to have been
                // sized by SetPillaging.
                m_pillagingPieces1[i] = CreatePillaging(area, Math.Min(5, m_defenderScore.NStolenCoins[i]), tileIndex, circleIndex);
            }
            else
            {
                m_pillagingPieces2[i] = CreatePillaging(area, Math.Max(0, m_defenderScore.NStolenCoins[i] - 5), tileIndex, circleIndex);
            }
        }
    }

    /// <summary>
    /// Refresh panels with mask materials
    /// </summary>
    public void RefreshPanels()
    {
        // Looks up both UI roots by name on every call.
        UIRoot rootGameplay = GameObject.Find("Root_Gameplay").GetComponent<UIRoot>();
        UIRoot rootFront = GameObject.Find("Root_Front").GetComponent<UIRoot>();

        CleanPanels(rootGameplay, rootFront);
    }

    private void CleanPanels(UIRoot rootGameplay, UIRoot rootFront)
    {
        // Marks the material of every panel under both roots as changed. Then the roots are
        // switched off and back on across the end of the frame.
        foreach (UIPanel panel in rootGameplay.GetComponentsInChildren<UIPanel>())
        {
            panel.MarkMaterialAsChanged(null, false);
        }

        if (rootFront != null)
        {
            foreach (UIPanel panel in rootFront.GetComponentsInChildren<UIPanel>())
            {
                panel.MarkMaterialAsChanged(null, false);
            }
        }

        if (rootFront != null)
        {
            // The coroutine runs on NetworkWrapper rather than on this object, so it is not tied
            // to this object's active state.
            NetworkWrapper.Instance.StartCoroutine(ReEnablePanel(rootFront.gameObject, rootGameplay.gameObject));
        }
        else
        {
            NetworkWrapper.Instance.StartCoroutine(ReEnablePanel(null, rootGameplay.gameObject));
        }
    }

    private IEnumerator ReEnablePanel(GameObject rootFront, GameObject rootGameplay)
    {
        rootGameplay.SetActive(false);

        if (rootFront != null)
            rootFront.SetActive(false);

        // Both roots stay disabled until the end of the current frame and are re-enabled front
        // first.
        yield return new WaitForEndOfFrame();

        if (rootFront != null)
            rootFront.gameObject.SetActive(true);

        rootGameplay.gameObject.SetActive(true);
    }
    #endregion

    #region Score functions

    /// <summary>
    /// 	Changes the golden stars display
    /// </summary>
    private void SetStarCountAndEloScore()
    {
        // Shows Star_0 to Star_2 by comparing the star count with each index; with 2 stars, Star_0
        // and Star_1 are visible and Star_2 is hidden.
        NetworkPlayer player = GameTools.Player;
        int stars = player.GetStarCount();

        for (int i = 0; i < 3; i++)
        {
            GameObject.Find("Star_" + i).GetComponent<UISprite>().alpha = (stars > i) ? 1 : 0;
        }

        ELOLabel.text = player.Elo.ToString();
    }

	public void SetHardCurrencyToLabel()
	{
        // Does nothing until both the label and the player exist.
        if (HardCurrencyLabel != null && GameTools.Player != null)
		    HardCurrencyLabel.text = GameTools.Player.HardCurrency.ToString();
	}

    /// <summary>
    /// 	This functions starts fading of as its name said
    /// </summary>
    /// <param name="alphaStart">alpha to start (between 0 and 1)</param>
    /// <param name="alphaEnd">alpha to end (between O and 1)</param>
    public void FadeUIPanel(float alphaStart = 0f, float alphaEnd = 1f)
    {
        // Sets every panel under Root_Front to alphaStart and tweens it to alphaEnd over 1 s,
        // putting each tween in group 51.
        UIRoot rootFront = GameObject.Find("Root_Front").GetComponent<UIRoot>();
        foreach (UIPanel panel in rootFront.GetComponentsInChildren<UIPanel>())
        {
            panel.alpha = alphaStart;
            TweenAlpha fade = TweenAlpha.Begin(panel.gameObject, 1f, alphaEnd);
            fade.tweenGroup = 51;
        }
    }
    #endregion

    #region TechTree functions
    private void TreeReceived(JSONNode description)
    {
        // Reads the tree from the player's JSON and applies the offensive effects (DefensiveTree
        // false). It then starts the tree root setup and precaches the tech tree button.
        TechTreeSpace.TechTree tree = GameObject.Find("TechTree").GetComponent<TechTreeSpace.TechTree>();
        tree.ReadTechTree(description);
        ApplyTreeNode(false);
        StartCoroutine(GameObject.Find("TreeRoot").GetComponent<TechTreeSceneRoot>().Initialize());

        GameObject techTreeButton = GameObject.Find("ButtonTechtree");
        techTreeButton.GetComponent<OpenTechTreeButton>().Precache();
    }

    public void TechTreeModification()
    {
        TechTreeSpace.TechTree tree = GameObject.Find("TechTree").GetComponent<TechTreeSpace.TechTree>();
        // Order of the refresh: apply the node effects, recompute the cost ceiling and area costs,
        // unlock tiles, refresh item sprites, and finally update the menu.
        ApplyTreeNode(false);
        SetCostMaxValue();
        ForceUpdateCost();
        CheckTreeUnlockedTiles();
        CheckUpdateItemsVisual();
        LevelCreation_Menu.Instance.TreeModification();
    }

    private void CheckUpdateItemsVisual()
    {
        // Item visuals are refreshed only when MacroLevelCommon reports that the items changed.
        if (!MacroLevelCommon.Instance.UpdateItems())
        {
            return;
        }

        LevelCreation_Menu.Instance.UpdateItemSelectorTextures();
        foreach (AreaBehavior area in MacroLevelCommon.Instance.Areas)
        {
            foreach(TileMacro tm in area.Tiles)
            {
                GameObject item = tm.GetTileItem();
                
                if (item == null)
                    continue;

                TileItem tileItem = item.GetComponent<TileItem>();
                UISprite sprite = GenericTool.GetComponentInChildren<UISprite>(item.transform);
                // Resets each placed item's sprite to its current texture and sizes it to the
                // inner rectangle of the atlas sprite.
                sprite.spriteName = tileItem.ItemInfos.TextureName;
                sprite.width = (int)sprite.GetAtlasSprite().inner.width;
                sprite.height = (int)sprite.GetAtlasSprite().inner.height;
            }
        }
    }



    /// <summary>
    /// 	Applies the entire tree
    /// </summary>
    /// <param name="defensiveTree"></param>
    public void ApplyTreeNode(bool defensiveTree)
    {
        // DefensiveTree must be set before ApplyAllNodeEffect, because it chooses which side's
        // effects are applied.
        TechTreeSpace.TechTree tree = GameObject.Find("TechTree").GetComponent<TechTreeSpace.TechTree>();
        tree.DefensiveTree = defensiveTree;
        tree.ApplyAllNodeEffect();
    }

    /// <summary>
    /// 	Checks the tiles which we can dig
    /// </summary>
    private void CheckTreeUnlockedTiles()
    {
        // Runs CheckTileArea on every area, with territory button creation on.
        for (int i = 0; i < MacroLevelCommon.Instance.Areas.Count; i++)
        {
            AreaBehavior area = MacroLevelCommon.Instance.Areas[i];
            CheckTileArea(area, true);
        }
    }

    public void CheckTileArea(AreaBehavior area, bool createTerritoryButton)
    {
        // Unlocks every tile of an area whose SubId is at most FirstTileUnlockCount; with a count
        // of 2, areas with SubId 0, 1 and 2 are fully unlocked.
        if (GlobalsVariables.FirstTileUnlockCount >= area.SubId)
        {
            foreach (TileMacro tileMacro in area.Tiles)
            {
                tileMacro.Unlock();
            }
        }        

        // Territory buttons are created only when asked for and when difficulty changes are
        // enabled.
        if (createTerritoryButton && GlobalsVariables.EnableDifficultyChange)
        {
            area.CreateTerritoryButtons(false);
        }
    }
    #endregion

    private IEnumerator StolenCoinsAnimation()
    {
        // Starts only after the level is ready and the stock destruction has finished removing
        // units.
        while (!InitLevelFinished || !StockDestructionAnimation.UnitsDestroyed)
        {
            yield return new WaitForSeconds(0.1f);
        }

        int pillagingCoinCount = 0;
        m_pillagingSoldierAnimationCount = 0;
        for (int i = 0; i < m_defenderScore.AttackedAreas.Count; i++)
        {
            // Skips attacked indices that do not match an area on the current map.
            if (MacroLevelCommon.Instance.Areas.Count <= m_defenderScore.AttackedAreas[i])
                continue;

            AreaBehavior a = MacroLevelCommon.Instance.Areas[m_defenderScore.AttackedAreas[i]];
            Color c = m_defenderScore.AttackerColors[i];

            int count = m_defenderScore.NStolenCoins[i];
            pillagingCoinCount += count;
            Transform points = a.transform.Find("Points");
            Transform start = points.Find("Point_Start");

            // Starts a soldier only for an area that lost coins and has a first-circle pile. Each
            // started soldier is counted, and the count is waited on below.
            if (count > 0 && m_pillagingPieces1 != null && 
                i < m_pillagingPieces1.Count &&
                m_pillagingPieces1[i] != null)
            {
                StartCoroutine(PillagingSoldierAnimation(a, c, start, points.gameObject, new List<Transform> { m_pillagingPieces1[i], m_pillagingPieces2[i] }));
                m_pillagingSoldierAnimationCount += 1;
            }   
        }

        while (m_pillagingSoldierAnimationCount > 0)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // Raised once every soldier has finished, before waiting for the destruction animation's
        // respawns.
        PillagingAnimationFinished = true;
        yield return StartCoroutine(m_destructionAnimation.WaitForRespawnFinished());
    }

    public static void TileItemRespawn(GameObject tileItem, float delay = 0f)
    {
        if (tileItem != null)
        {
            // An item whose Visual sprite is already fully opaque is left as it is.
            UISprite sprite = tileItem.transform.Find("Visual").GetComponent<UISprite>();
            if (sprite.alpha == 1)
                return;

            TweenAlpha.Begin(tileItem, 0f, 1f);
            // Makes the item visible at once, then grows its height from 0 to 1 over 0.3 s after
            // the delay. The keys at 0.7 (1.2) and 0.9 (0.9) make it overshoot and settle.
            tileItem.transform.localScale = new Vector3(1f, 0f, 0f);
            TweenScale scale = TweenScale.Begin(tileItem, 0.3f, new Vector3(1f, 0f));
            scale.from = new Vector3(1f, 0f);
            scale.to = new Vector3(1f, 1f);
            scale.delay = delay;
            scale.animationCurve.AddKey(0.7f, 1.2f);
            scale.animationCurve.AddKey(0.9f, 0.9f);
            scale.enabled = true;
            scale.ignoreTimeScale = false;
        }
    }

    private void CoinAppearAnim(Transform visuals)
    {
        AudioController.Play("Gui_Macro_ReplaceUnities_CoinsPiles_Apparition");
        // Staggers each coin by 0.1 s: the first appears at 0.1 s, the second at 0.2 s, and so on.
        // Each coin turns fully opaque at its delay and scales from 0 to 1 over 0.8 s,
        // overshooting at mid-tween.
        float delay = 0f;

        foreach (Transform child in visuals)
        {
            delay += 0.1f;
            TweenAlpha alpha = TweenAlpha.Begin(child.gameObject, 0f, 1f);
            alpha.delay = delay;
            child.localScale = Vector3.zero;
            TweenScale scale = TweenScale.Begin(child.gameObject, 0.8f, Vector3.zero);
            scale.from = Vector3.zero;
            scale.to = Vector3.one;
            scale.delay = delay;
            scale.animationCurve.AddKey(0.5f, 1.2f);
            scale.animationCurve.AddKey(0.6f, 0.9f);
            scale.enabled = true;
            scale.ignoreTimeScale = false;
        }
    }

    private Transform CreatePillaging(AreaBehavior area, int count, int tileIndex, int circleIndex)
    {
        // Returns null for fewer than one coin; CreatePillagingPieces stores that null in the list
        // slot.
        if (count < 1)
            return null;

        GameObject tileholder = area.GetTileMacro(tileIndex).gameObject;
        GameObject tilePillaging = GameObjectExtension.Instantiate("Macro3/PillagingPieces", tileholder.transform.position, Quaternion.identity);
        GameObject tileItem = area.GetTileMacro(tileIndex).GetTileItem();

        if (tileItem != null)
        {
            // Uses the same rule as CreatePillagingPieces: the tile item is hidden unless that
            // tile is listed as destroyed for the area.
            if (!m_defenderScore.DestroyedTileItems.ContainsKey(area.OrderId) ||
                m_defenderScore.DestroyedTileItems[area.OrderId].IndexOf(tileIndex) == -1)
            {
                TweenAlpha.Begin(tileItem, 0f, 0f);
            }
        }

        tilePillaging.GetComponent<PillagingPieceMacro>().Area = area;
        tilePillaging.GetComponent<PillagingPieceMacro>().TileID = tileIndex;
        tilePillaging.GetComponent<PillagingPieceMacro>().PiecesCount = count;
        tilePillaging.GetComponent<PillagingPieceMacro>().CircleIndex = circleIndex;
        // AdditionalDepth -10 is set on this pile, unlike the piles from CreatePillagingPieces.
        tilePillaging.GetComponent<PillagingPieceMacro>().AdditionalDepth = -10;
        GenericTool.SetParentNGUI(tilePillaging, tileholder);

        Transform points = area.transform.Find("Points");
        Transform start = points.Find("Point_Start");
        Transform pt1 = points.Find("Point1");
        Transform pt2 = points.Find("Point2");
        // pos is the midpoint of Point1 and Point2 relative to Point_Start, and its sign sets the
        // side. For example, start (0,0), Point1 (20,-40) and Point2 (40,-80) give x = 30, so the
        // pile moves 45 units right; a zero or negative x moves it 45 units left.
        Vector3 pos = (pt1.localPosition + pt2.localPosition - 2 * start.localPosition) * 0.5f;
        float mirrorFactor = -1;

        if (pos.x > 0)
        {
            mirrorFactor = 1;
        }

        tilePillaging.transform.localPosition += new Vector3(45f, 0f, 0f) * mirrorFactor;

        return tilePillaging.transform;
    }

    private IEnumerator PillagingSoldierAnimation(AreaBehavior area, Color color, Transform spawnPos, GameObject parent, List<Transform> pillagingPieces)
    {
        // Each soldier starts after a random 0 to 1.75 s, so several areas do not move in step.
        // All the timings below are fractions of time = 1.33 s.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 1.75f));

        float time = 1.33f;
        // Reversed is a static flag on SkinMacroBuilder. It is true while the soldier is created
        // and set back to false after the first half-time wait.
        SkinMacroBuilder.Reversed = true;

        GameObject soldier = GameObjectExtension.Instantiate("Macro3/MacroSoldier", spawnPos.position, Quaternion.identity);
        soldier.transform.localScale = Vector3.one * 2;
        GenericTool.SetParentNGUI(soldier, parent);

        Material mat = soldier.transform.Find("Visual").GetComponent<UITexture>().material;
        mat.SetColor("_MyColor", color);
        mat.SetColor("_TheirColor", color);
        // The soldier starts invisible and fades in over 0.75 s.
        SetTweenAlphaSoldier(soldier, 0, 0);
        SetTweenAlphaSoldier(soldier, 0.75f, 1);

        Transform points = area.transform.Find("Points");
        Transform start = points.Find("Point_Start");
        Transform pt1 = points.Find("Point1");
        Transform pt2 = points.Find("Point2");
        Vector3 pos = (pt1.localPosition + pt2.localPosition - 2 * start.localPosition) * 0.5f;
        float mirrorFactor = -1;

        // The side test here uses a threshold of 10, where CreatePillaging uses 0. Above 10 the
        // soldier keeps a positive x scale and faces one way; otherwise x scale -2 flips it.
        if (pos.x > 10)
        {
            soldier.transform.localScale = new Vector3(2f, 2f, 2f);
            mirrorFactor = 1;
        }
        else
        {
            soldier.transform.localScale = new Vector3(-2f, 2f, 2f);
        }

        yield return new WaitForSeconds(time * 0.5f);

        SkinMacroBuilder.Reversed = false;
        Vector3 readPos = pt1.localPosition;
        Vector3 midPos;

        // When Point1 lies more than 10 units below the start, the soldier walks for 5% of the
        // time to 10% of the path, collects the pile, then walks the remaining 45% to Point1.
        // Otherwise it walks straight to the pile's parent and collects there.
        if(readPos.y - start.localPosition.y < -10)
        {
            yield return StartCoroutine(MovePillagingSoldier(soldier, time * 0.05f, start.localPosition + 0.1f * (pt1.localPosition - start.localPosition)));

            // With no second pile, an extra quarter of the time is added before collecting.
            if (pillagingPieces[1] == null)
            {
                yield return new WaitForSeconds(time * 0.25f);
            }

            yield return StartCoroutine(PillagingAnimation(soldier.transform, pillagingPieces[0].GetChild(0), mirrorFactor));
            yield return StartCoroutine(MovePillagingSoldier(soldier, time * 0.45f, pt1.localPosition));
        }
        else
        {
            yield return StartCoroutine(MovePillagingSoldier(soldier, time * 0.5f, pillagingPieces[0].parent.localPosition));

            if (pillagingPieces[1] == null)
            {
                yield return new WaitForSeconds(time * 0.25f);
            }

            yield return StartCoroutine(PillagingAnimation(soldier.transform, pillagingPieces[0].GetChild(0), mirrorFactor));
        }

        if (pillagingPieces[1] == null)
        {
            yield return new WaitForSeconds(time * 0.5f);
            // The exit point continues the last leg past its end by the same length. With start
            // (0,0) and Point1 (20,-40) it is (40,-80); with a second pile it is Point2 + (Point2
            // - Point1).
            midPos = pt1.localPosition + (pt1.localPosition - start.localPosition);
        }
        else
        {
            midPos = pt2.localPosition + (pt2.localPosition - pt1.localPosition);
            readPos = pt2.localPosition;

            if (readPos.y - pt1.localPosition.y < -10)
            {
                yield return StartCoroutine(MovePillagingSoldier(soldier, time * 0.05f, pt1.localPosition + 0.1f * (pt2.localPosition - pt1.localPosition)));
                yield return StartCoroutine(PillagingAnimation(soldier.transform, pillagingPieces[1].GetChild(0), mirrorFactor));
                yield return StartCoroutine(MovePillagingSoldier(soldier, time * 0.45f, pt2.localPosition));
            }
            else
            {
                yield return StartCoroutine(MovePillagingSoldier(soldier, time * 0.5f, pillagingPieces[1].parent.localPosition));
                yield return StartCoroutine(PillagingAnimation(soldier.transform, pillagingPieces[1].GetChild(0), mirrorFactor));
                yield return new WaitForSeconds(time * 0.5f);
            }
        }

        // The last move is not awaited. The soldier fades and is destroyed after half the time,
        // while the counter drops at once, so StolenCoinsAnimation can go on while the soldier is
        // still leaving.
        StartCoroutine(MovePillagingSoldier(soldier, time * 0.5f, midPos));
        SetTweenAlphaSoldier(soldier, time * 0.5f, 0f);
        Destroy(soldier, time * 0.5f);
        m_pillagingSoldierAnimationCount -= 1;
    }

    private void SetTweenAlphaSoldier(GameObject soldier, float time, float alpha)
    {
        // Tweens every direct child of the soldier to the given alpha over the given time.
        foreach(Transform child in soldier.transform)
        {
            TweenAlpha.Begin(child.gameObject, time, alpha);
        }
    }

    private IEnumerator MovePillagingSoldier(GameObject soldier, float time, Vector3 position)
    {
        // Plays the march loop only for the length of the move.
        TweenPosition.Begin(soldier, time, position);
        AudioController.Play("Gui_Macro_ReplaceUnities_SoldiersMarch_Lp");
        yield return new WaitForSeconds(time);
        AudioController.Stop("Gui_Macro_ReplaceUnities_SoldiersMarch_Lp");
    }

    private IEnumerator PillagingAnimation(Transform soldier, Transform pillagingPieces, float mirrorFactor)
    {
        AudioController.Play("Gui_Macro_ReplaceUnities_Pickup_GoldCoin");
        // The number of coins comes from the PillagingPieceMacro on the pile. Coins are taken from
        // the last child down to the first.
        int count = pillagingPieces.parent.gameObject.GetComponent<PillagingPieceMacro>().PiecesCount;
        float duration = 0.3f;

        // Each coin takes 0.3 s and the next starts 0.2 s later (0.3 / 1.5), so a pile of 5 takes
        // about 1 s. The soldier pulses to 1.1 times its scale with each pick.
        for (int i = count - 1; i >= 0; i--)
        {
            GameObject piece = pillagingPieces.GetChild(i).gameObject;
            TweenScale scale = TweenScale.Begin(soldier.gameObject, 0.5f * duration, 1.1f * soldier.localScale);
            scale.enabled = true;
            scale.animationCurve.RemoveKey(0);
            scale.animationCurve.RemoveKey(0);
            scale.animationCurve.AddKey(0.0f, 0f);
            scale.animationCurve.AddKey(0.5f * duration, 1f);
            scale.animationCurve.AddKey(duration, 0f);
            // The mirrorFactor argument is recomputed for each coin. If the soldier's x minus the
            // coin's x is below 10 it is 0, above 10 it is 1, and exactly 10 leaves -1. The coin
            // then flies to the soldier shifted by -mirrorFactor * 35 on x.
            mirrorFactor = -1;

            Vector3 readPos = soldier.transform.localPosition;
            if (readPos.x - piece.transform.localPosition.x < 10f)
            {
                mirrorFactor = 0;
            }
            else
            {
                readPos = soldier.transform.localPosition;
                if (readPos.x - piece.transform.localPosition.x > 10f)
                {
                    mirrorFactor = 1;
                }
            }

            Vector3 offset = new Vector3(-mirrorFactor * 35f, 0f, 0f);
            TweenPosition.Begin(piece, duration, soldier.position + offset);
            TweenAlpha.Begin(piece, duration, 0f);
            yield return new WaitForSeconds(duration / 1.5f);
        }

        // Destroys the whole pile object once every coin has flown off.
        Destroy(pillagingPieces.parent.gameObject);
    }

    private void MedalAnimationPlayTween()
    {
        // Plays the bump tweens of the MoneyWeak widget when it exists.
        GameObject tempMoney = GameObject.Find("MoneyWeak");
        if (tempMoney == null)
            return;
        tempMoney.GetComponent<TweenPosition>().Play(true);
        tempMoney.GetComponentInChildren<TweenScale>().Play(true);
    }

    private IEnumerator MedalAnimation(int moneyWon, int lastMoney)
    {
        GameObject moneyWeak = GameObject.Find("MoneyWeak");
        // Records whether the animation has to wait: either MoneyWeak is missing, or the map is
        // hidden and State is not Normal. In that case the medal loop sound stops during the wait
        // and starts again afterwards.
        bool darkMoney = moneyWeak == null || RealCreationMapHidden && State != LevelCreationState.Normal;

        if (darkMoney)
        {
            AudioController.Stop("Gui_Macro_Scoring_Medal_Lp");
        }
        while (moneyWeak == null || (RealCreationMapHidden && State != LevelCreationState.Normal))
        {
            yield return new WaitForSeconds(0.1f);
            if (moneyWeak == null)
            {
                moneyWeak = GameObject.Find("MoneyWeak");
            }
        }
        DarkMoney = false;
        GameObject moneySpawn = GameObject.Find("SpawnMoney");

        if (darkMoney)
        {
            AudioController.Play("Gui_Macro_Scoring_Medal_Lp");
        }

        Transform light = moneyWeak.transform.Find("Light");
        TweenScale scaleLight = light.GetComponent<TweenScale>();
        scaleLight.enabled = true;
        // Spawns at most 100 medals, 0.08 s apart, each thrown at a random upward angle with speed
        // 300. The label counts up by one per medal. For moneyWon 250, 100 medals play over 8 s,
        // the label reaches lastMoney + 100 and then jumps to lastMoney + 250.
        int count = Mathf.Clamp(moneyWon, 0, 100);
        for (int i = 0; i < count; i++)
        {
            if (RealCreationMapHidden)
                break;

            scaleLight.Play(true);
            MedalAnimationPlayTween();
            GameObject tempMoney = GameObjectExtension.Instantiate("Macro3/Feedbacks/MedalMacro", moneySpawn.transform.position, Quaternion.identity);
            MedalMacro medal = tempMoney.GetComponent<MedalMacro>();
            float angle = UnityEngine.Random.Range(0f, Mathf.PI);
            medal.DirectionX = Mathf.Cos(angle) * 300;
            medal.SlowSpeedY = Mathf.Sin(angle) * 300;
            GenericTool.SetParentNGUI(tempMoney, moneySpawn);

            MoneyLabel.text = (lastMoney + i + 1).ToString();
            yield return new WaitForSeconds(0.08f);
        }

        // The final total is written only if no menu hid the map; otherwise
        // SkipPlayerRewardCollection has already set the label.
        if (!RealCreationMapHidden)
            MoneyLabel.text = (lastMoney + moneyWon).ToString();

        scaleLight.enabled = false;
        light.localScale = new Vector3(0f, 0f, 1f);

    }

    private IEnumerator PrismAnimation(int moneyWon, int lastMoney)
    {
        GameObject moneyStrong = GameObject.Find("MoneyStrong");
        // Same flow as MedalAnimation, but for hard currency: it waits for MoneyStrong and counts
        // up HardCurrencyLabel.
        while (moneyStrong == null || (RealCreationMapHidden && State != LevelCreationState.Normal))
        {
            yield return new WaitForSeconds(0.1f);
            if (moneyStrong == null)
            {
                moneyStrong = GameObject.Find("MoneyStrong");
            }
        }

        DarkMoney = false;
        GameObject moneySpawn = GameObject.Find("SpawnMoney");
        Transform light = moneyStrong.transform.Find("Light");
        TweenScale scaleLight = light.GetComponent<TweenScale>();
        scaleLight.enabled = true;
        int count = Mathf.Clamp(moneyWon, 0, 100);
        for (int i = 0; i < count; i++)
        {
            if (RealCreationMapHidden)
                break;

            scaleLight.Play(true);
            GameObject tempMoney = GameObjectExtension.Instantiate("Macro3/Feedbacks/PrismMacro", moneySpawn.transform.position, Quaternion.identity);
            MedalMacro medal = tempMoney.GetComponent<MedalMacro>();
            GameObject.Find("MoneyStrong").GetComponent<TweenPosition>().Play(true);
            float angle = UnityEngine.Random.Range(0f, Mathf.PI);
            medal.DirectionX = Mathf.Cos(angle) * 300;
            medal.SlowSpeedY = Mathf.Sin(angle) * 300;
            GenericTool.SetParentNGUI(tempMoney, moneySpawn);

            HardCurrencyLabel.text = (lastMoney + i + 1).ToString();
            yield return new WaitForSeconds(0.08f);
        }

        if (!RealCreationMapHidden)
            HardCurrencyLabel.text = (lastMoney + moneyWon).ToString();

        scaleLight.enabled = false;
        light.localScale = new Vector3(0f, 0f, 1f);
    }

    private IEnumerator XPAnimation(int xpWon, int lastXP)
    {
        DarkMoney = false;
        GameObject moneySpawn = GameObject.Find("SpawnMoney");

        // Spawns one particle per 10 XP, at most 100; 35 XP gives 3 particles. No label is changed
        // here, since AddPlayerXP drives the bar.
        int count = Mathf.Clamp(xpWon / 10, 0, 100);

        for (int i = 0; i < count; i++)
        {
            if (RealCreationMapHidden)
                break;

            GameObject tempMoney = GameObjectExtension.Instantiate("Macro3/Feedbacks/XPMacro", moneySpawn.transform.position, Quaternion.identity);
            MedalMacro medal = tempMoney.GetComponent<MedalMacro>();
            float angle = UnityEngine.Random.Range(0f, Mathf.PI);
            medal.DirectionX = Mathf.Cos(angle) * 300;
            medal.SlowSpeedY = Mathf.Sin(angle) * 300;
            GenericTool.SetParentNGUI(tempMoney, moneySpawn);
            yield return new WaitForSeconds(0.08f);
        }
    }

    private IEnumerator StartFeedbacks(List<string> destructions)
    {
        // Resets the flags and then starts LevelReceived without waiting for it. PlayFeedbacks
        // waits on InitLevelFinished, which LevelReceived sets when it ends.
        InitLevelFinished = false;
        ShowFadeStarted = false;

        StartCoroutine(LevelReceived(false, GameTools.Player.LevelDescription));

        PillagingAnimationFinished = false;

        yield return StartCoroutine(PlayFeedbacks(destructions, true));
        // Frees unused assets once the whole feedback sequence has finished.
        Resources.UnloadUnusedAssets();
    }

    private void EndFeedbacks(bool oldDisableTouch)
    {
        // Returns the scene to Normal so that Update picking and the menu openers work again.
        State = LevelCreationState.Normal;

        TechTreeSpace.TechTree tree = GameObject.Find("TechTree").GetComponent<TechTreeSpace.TechTree>();
        tree.CheckUnlock();
        
        AnimationEnded = true;
        
        UICamera.DisableTouch = oldDisableTouch;
        
        BlockMapModification = false;
        
        
        // If the alert music was playing, the normal music is resumed.
        if (StockDestructionAnimation.PlayingAlertMusic)
        {
            MusicsManager.Instance.ResumeCurrentMusic();
        }
        
        // Resume success
        SuccesManager.Instance.PauseSuccesOnly = false;

        MenusManager.Instance.IsUsed = false;

        // Leaves touch enabled whatever oldDisableTouch held.
        UICamera.DisableTouch = false;

        PillagingPieceMacro.LockCollecting = false;
    }

    public IEnumerator PlayFeedbacks(List<string> destructions = null, bool firstTime = false)
    {
        // Blocks picking and the menus for the whole sequence; EndFeedbacks lifts the block at the
        // end.
        State = LevelCreationState.Animation;

        bool oldDisableTouch = UICamera.DisableTouch;

        // Used to check if new items have been seen ( count == 0) if a new item is dropped
        foreach (ItemInfos item in MacroItemInfos.Instance.Items)
        {
            // Copies each item's current count into usedItem before anything drops, so the menu
            // can compare against it afterwards.
            Inventory.usedItem[item] = item.CurrentCount;
        }

        // Disables touches
        UICamera.DisableTouch = true;
        BlockMapModification = true;
        AnimationEnded = false;        
        
        m_destructionAnimation = new StockDestructionAnimation();
        // Runs the destruction animation to completion. The resulting inventory is then pushed,
        // and the level is saved with the destruction data when there is any.
        yield return StartCoroutine(m_destructionAnimation.PlayAnimation(destructions));

        NetworkWrapper.Instance.UpdatePlayerInventory(Inventory.ToNode());
        
        if (m_destructionAnimation.DestructionInfos != null)
        {
            MacroLevelCommon.Instance.SaveLevel(true, m_destructionAnimation.DestructionInfos);
        }
        
        // Switches to the alert music when pieces were stolen and it is not already playing.
        if (!StockDestructionAnimation.PlayingAlertMusic)
        {
            if (m_defenderScore.PiecesStolen)
            {
                MusicsManager.Instance.PauseCurrentMusic();
                AudioController.PlayMusic("Mus_ReplaceUnities_Lp");
                StockDestructionAnimation.PlayingAlertMusic = true;
            }
        }

        while (!InitLevelFinished)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // A non-null destruction list, as passed on the first run from StartFeedbacks, plays the
        // soldier pillaging and then waits for respawns. A null list only waits for the respawns.
        if (destructions != null)
        {
            yield return StartCoroutine(StolenCoinsAnimation());
        }

        else
        {
            yield return StartCoroutine(m_destructionAnimation.WaitForRespawnFinished());
        }

        // Brings back the coin piles or tile items on every area that was attacked or marked for
        // reset.
        ResetPillagingInPosition();

        m_defenderScore.CheckAnalytics();

        yield return new WaitForSeconds(0.5f);

        // The news popup shows only on the first run when news exists, the tutorial step is at
        // least 17, the player is not at step 17 with DividEnable on, and the collection's Gatling
        // card count is not 2. Touch is enabled only while the popup is open.
        if (NewsPopup.NewsAvailable() && firstTime &&
            GameTools.Player.TutorialStep >= 17 && !(GameTools.Player.TutorialStep < 18 && GlobalsVariables.DividEnable) &&
            GameTools.Player.Collection.GetGatlingCardCount() != 2)
        {
            UICamera.DisableTouch = false;
            yield return StartCoroutine(NewsPopup.CreatePopup());
            UICamera.DisableTouch = true;
        }

        // With no defense medals pending, the medal XP trackers are cleared so CheckLevelUp and
        // SetXPAndLevel read the real XP.
        if(DebriefMedalCount <= 0)
        {
            _playerXpBeforeMedals = 0;
            _remainingXpForMedals = 0;
        }

        // Plays the XP and key rewards, then checks for level up. The check waits 2 s first when
        // XP was added.
        if (ScoringLevel.XPToAdd > 0)
        {
            yield return StartCoroutine(AddPlayerXP(ScoringLevel.XPToAdd, ScoringLevel.XPAlreadyAdded));
        }

        if (KeysToAdd > 0)
        {
            yield return StartCoroutine(AddKey(KeysToAdd));
        }

        KeysToAdd = 0;

        m_leveledUp = false;
        yield return StartCoroutine(CheckLevelUp(ScoringLevel.XPToAdd > 0 ? 2f : 0f));

        // The prism and money animations start without being awaited, 0.1 s later, so they run
        // alongside SpawnDefenseMedals and go on after EndFeedbacks.
        if(ScoringLevel.PrismToAdd > 0)
        {
            StartCoroutine(AddPlayerPrism(ScoringLevel.PrismToAdd, ScoringLevel.PrismAlreadyAdded, 0.1f));
        }

        if(ScoringLevel.MedalToAdd > 0)
        {
            StartCoroutine(AddPlayerMoney(ScoringLevel.MedalToAdd, ScoringLevel.MedalAlreadyAdded, 0.1f));
        }

        // Clears all the ScoringLevel reward statics so the next entry does not replay them. The
        // coroutines started above already received their values as arguments.
        if(ScoringLevel.XPToAdd > 0 || ScoringLevel.MedalToAdd > 0 || ScoringLevel.PrismToAdd > 0)
        {
            ScoringLevel.XPToAdd = 0;
            ScoringLevel.MedalToAdd = 0;
            ScoringLevel.PrismToAdd = 0;
            ScoringLevel.XPAlreadyAdded = 0;
            ScoringLevel.MedalAlreadyAdded = 0;
            ScoringLevel.PrismAlreadyAdded = 0;
        }

        ScoringLevel.XPAlreadyAdded = 0;
        ScoringLevel.MedalAlreadyAdded = 0;
        ScoringLevel.PrismAlreadyAdded = 0;

        // Medals spawn in the background. EndFeedbacks runs immediately, so the map is already
        // editable while the medals appear.
        StartCoroutine(SpawnDefenseMedals());

        EndFeedbacks(oldDisableTouch);
    }

    #region InventoryItemManagement

    /// <summary>
    /// 	We del with items coming from server
    /// </summary>
    /// <param name="inventoryDescription">We got a JSON string</param>
    private void InventoryReceived(JSONNode inventoryDescription)
    {
        // A null description creates an empty inventory and pushes it to the player and the
        // server; anything else is parsed into a new Inventory.
        if (inventoryDescription == null)
        {
            ResetInventory();
        }
        else
        {
            Inventory = new Inventory(inventoryDescription);
        }
    }

    public void ResetInventory()
    {
        // Stores the empty inventory on the player and on the server, and refreshes the menu count
        // if the menu already exists.
        Inventory = new Inventory();
        GameTools.Player.Inventory = Inventory.ToNode();
        NetworkWrapper.Instance.UpdatePlayerInventory(Inventory.ToNode());

        if (LevelCreation_Menu.Instance != null)
        {
            LevelCreation_Menu.Instance.UpdateInventoryCount(Inventory);
        }
    }

    public void UpdateInventoryCount(Dictionary<ItemInfos, int> newItems)
    {
        // Does nothing before the inventory has been received.
        if (Inventory == null)
            return;

        // While this object is inactive, counts are summed per item for later; adding 2 and then 3
        // of the same item leaves 5 pending. Update forwards them once the object is active again.
        if (!gameObject.activeInHierarchy)
        {
            if (m_WaitingInventoryItems == null)
            {
                m_WaitingInventoryItems = new Dictionary<ItemInfos, int>();
            }

            foreach (KeyValuePair<ItemInfos, int> newItem in newItems)
            {
                if (m_WaitingInventoryItems.ContainsKey(newItem.Key))
                {
                    m_WaitingInventoryItems[newItem.Key] += newItem.Value;
                }
                else
                {
                    m_WaitingInventoryItems.Add(newItem.Key, newItem.Value);
                }
            }

            return;
        }

        // Takes the same usedItem snapshot as PlayFeedbacks and then forwards the new items to the
        // menu.
        foreach (ItemInfos item in MacroItemInfos.Instance.Items)
        {
            Inventory.usedItem[item] = item.CurrentCount;
        }

        LevelCreation_Menu.Instance.UpdateInventoryCount(Inventory, newItems);
    }
    #endregion

    #region Level up
    private IEnumerator DisplayLevelUpFeedbackCoroutine(int level, float time, TechTreeSpace.TechTree tree)
    {
        yield return new WaitForSeconds(time);

        // The player's level actually increases here, after the delay. The interstitial count is
        // then recomputed for the new level.
        CreationCameraUpdater.DisableCamera = true;
        AudioController.Play("Mus_Jingle_Macro_LevelUp");
        GameObject cameraUI = GameObject.Find("CameraUI");

        GameTools.Player.Level++;
        RefreshInterstitialCount();

        LevelUpFeedbackManager feedbackManager = null;

        if (cameraUI)
        {
            // The level-up feedback is placed at (434, 0, 0) and parented under CameraUI; without
            // CameraUI only an error is logged.
            GameObject feedback = GameObjectExtension.Instantiate("Feedbacks/LevelUp/LevelUpFeedback", new Vector3(434, 0, 0), Quaternion.identity);
            feedbackManager = feedback.GetComponent<LevelUpFeedbackManager>();
            feedbackManager.Initialize(level, tree, cameraUI.transform);
        }
        else
        {
            Logger.LogError("CameraUI not found", LogLevel.Normal, "NONE");
        }

        // Labels and the XP bar are refreshed 1 s in, once the new level is set.
        yield return new WaitForSeconds(1f);
        SetXPAndLevel();

        if (feedbackManager != null)
        {
            // Waits for the feedback's own duration, less 0.4 s.
            yield return new WaitForSeconds(feedbackManager.TimeToWait - 0.4f);
        }

        GameObject stats = null;

        if (cameraUI)
        {
            // The new stats panel spawns at three-quarter scale. It shows its new value after 1.2
            // s, hides it 3 s later, plays Destroy and is removed 0.4 s after that.
            stats = GameObjectExtension.Instantiate("Feedbacks/LevelUp/NewSoldierStats", cameraUI.transform.position, Quaternion.identity);
            stats.transform.SetParent(cameraUI.transform);
            stats.transform.localScale = Vector3.one * 0.75f;
            stats.GetComponent<NewStatsPanel>().Initialize();
            stats.GetComponent<SpriteAnimable>().PlayAnimation("Spawn");

            yield return new WaitForSeconds(1.2f);

            stats.GetComponent<NewStatsPanel>().PlayNewValue();

            yield return new WaitForSeconds(3f);

            stats.GetComponent<NewStatsPanel>().HideNewValue();
            stats.GetComponent<SpriteAnimable>().PlayAnimation("Destroy");
        }
        else
        {
            Logger.LogError("CameraUI not found", LogLevel.Normal, "NONE");
        }

        yield return new WaitForSeconds(0.4f);

        if (stats != null)
        {
            Destroy(stats);
        }
        
        // Camera movement is re-enabled only after the whole display has ended.
        CreationCameraUpdater.DisableCamera = false;
    }
    
    public void DisplayLevelUpFeedback(int level)
    {
        TechTreeSpace.TechTree tree = GameObject.Find("TechTree").GetComponent<TechTreeSpace.TechTree>();

        // If a LevelUpFeedback object is still present, the new display starts after 4 s instead
        // of at once.
        if ((bool)GameObject.Find("LevelUpFeedback"))
        {
            StartCoroutine(DisplayLevelUpFeedbackCoroutine(level, 4f, tree));
        }
        else
        {
            StartCoroutine(DisplayLevelUpFeedbackCoroutine(level, 0f, tree));
        }
    }

    /// <summary>
    /// 	Called when the score has been computed since it could trigger level up
    /// </summary>
    /// <param name="xp">How much xp the player earned in total during this extension ( I would say fight ) </param>
    /// <param name="xpAlreadyOnServer">How much of this xp is already on the server</param>
    public IEnumerator AddPlayerXPAndCheckLevelUp(int xp, int xpAlreadyOnServer = 0, bool updateServer = true)
    {
        // Adds the XP and then checks for level up after a 2 s delay.
        yield return StartCoroutine(AddPlayerXP(xp, xpAlreadyOnServer, updateServer));
        yield return StartCoroutine(CheckLevelUp(2));
    }

    private IEnumerator AddKey(int keysToAdd)
    {
        GameObject tempMoney = GameObject.Find("MoneyWeak");

        // Waits until MoneyWeak exists, because the keys are spawned with its light effect.
        while (tempMoney == null)
        {
            yield return new WaitForSeconds(0.1f);
            tempMoney = GameObject.Find("MoneyWeak");
        }

        DarkMoney = false;
        GameObject moneySpawn = GameObject.Find("SpawnMoney");

        Transform light = tempMoney.transform.Find("Light");
        TweenScale scaleLight = light.GetComponent<TweenScale>();
        scaleLight.enabled = true;
        // Spawns one key particle per key, at most 100, 0.08 s apart. KeyLabel is not changed
        // here.
        int count = Mathf.Clamp(keysToAdd, 0, 100);

        for (int i = 0; i < count; i++)
        {
            if (RealCreationMapHidden)
                break;

            scaleLight.Play(true);
            GameObject gameObjectKey = GameObjectExtension.Instantiate("Macro3/Feedbacks/KeyMacro", moneySpawn.transform.position, Quaternion.identity);
            MedalMacro key = gameObjectKey.GetComponent<MedalMacro>();
            float angle = UnityEngine.Random.Range(0f, Mathf.PI);
            key.DirectionX = Mathf.Cos(angle) * 300;
            key.SlowSpeedY = Mathf.Sin(angle) * 300;
            GenericTool.SetParentNGUI(gameObjectKey, moneySpawn);
            yield return new WaitForSeconds(0.08f);
        }
        
        scaleLight.enabled = false;
        light.localScale = new Vector3(0f, 0f, 1f);
    }

    /// <summary>
    /// 	Tabs the XP value and udpates the XP label
    /// </summary>
    /// <param name="xp">How much xp the player earned in total during this extension ( I would say fight )s</param>
    /// <param name="xpAlreadyOnServer">How much of this xp is already on the server</param>
    /// <param name="updateServer">Do we update the value also on server, no effect about the component itself</param>
    public IEnumerator AddPlayerXP(int xp, int xpAlreadyOnServer = 0, bool updateServer = true)
    {
        // With updateServer, only the part not yet on the server is added: xp 120 with 50 already
        // there adds 70 and pushes the total. Without it, only the local medal tracker grows, by
        // the full xp.
        if (updateServer)
        {
            GameTools.Player.Xp += xp - xpAlreadyOnServer;
            NetworkWrapper.Instance.UpdatePlayerXP(GameTools.Player.Level, GameTools.Player.Xp, null);
        }
        else
        {
            _playerXpBeforeMedals += xp;
        }

        // Set xp animation values
        int now = updateServer ? GameTools.Player.Xp : _playerXpBeforeMedals;
        // The bar fills between this level's XP threshold and the next one. With min 100, max 300
        // and now 250 the target is 0.75; values above the next threshold are capped at 1.
        int min = PlayerProgression.Instance.GetLevelInfos(GameTools.Player.Level).Xp;
        int max = PlayerProgression.Instance.GetLevelInfos(GameTools.Player.Level + 1).Xp;
        StartCoroutine(XPAnimation(xp, xpAlreadyOnServer));
        m_progressBarXpPercent = (now - min) / (float)(max - min);
        m_progressBarXpPercent = Mathf.Min(m_progressBarXpPercent, 1f);
        // The amount by which the tracked pre-medal XP exceeds the next level's threshold, or 0
        // when it does not exceed it. SetXPAndLevel uses this value in place of the player's XP
        // when it is positive.
        _remainingXpForMedals = max >= _playerXpBeforeMedals ? 0 : _playerXpBeforeMedals - max;
        sound = AudioController.Play("Gui_Macro_XP_Bar_Lp");

        // The bar tweens over 2 s from its current value to the target.
        TweenProgressBar.Begin(LevelCreation.Instance.ProgressBarXP.gameObject, 2F, LevelCreation.Instance.ProgressBarXP.value, LevelCreation.Instance.m_progressBarXpPercent);

        if (labelLevel == null)
        {
            labelLevel = LevelCreation.Instance.ProgressBarXP.transform.Find("LabelLevel").gameObject;
        }

        // Saves the label's scale and brings it in front with a centered pivot while it pulses.
        // StopXpProgressBar and RetrieveDepth restore the scale, depth 3 and left pivot.
        LevelCreation.Instance.m_initSizeLabelLevel = labelLevel.transform.localScale;
        labelLevel.GetComponent<UILabel>().depth = 15;
        labelLevel.GetComponent<UILabel>().pivot = UIWidget.Pivot.Center;

        TweenScale scaleBar = TweenScale.Begin(labelLevel, 0.3f, Vector3.one * 0.75f);
        scaleBar.style = UITweener.Style.PingPong;
        // Stops the loop sound and the pulse after 2 s.
        StartCoroutine(StopSoundLevelBar());

        yield return new WaitForSeconds(0.1f);
    }

    
    public void StopXpProgressBar(float delay = 0.3f)
    {
        // Does nothing before AddPlayerXP has found the label.
        if (labelLevel == null)
            return;

        if (sound != null)
        {
            sound.Stop();
        }

        TweenScale xpMaxScale = TweenScale.Begin(labelLevel, delay, m_initSizeLabelLevel);
        StartCoroutine(RetrieveDepth(delay));
    }
    
    IEnumerator RetrieveDepth(float delay)
    {
        yield return new WaitForSeconds(delay);
        
        // Restores the depth and pivot only after the scale tween back has had time to finish.
        labelLevel.GetComponent<UILabel>().depth = 3;
        labelLevel.GetComponent<UILabel>().pivot = UIWidget.Pivot.Left;
    }

    private IEnumerator StopSoundLevelBar()
    {
        // Counted in FeedbackCount for the 2 s that the XP bar plays.
        FeedbackCount += 1;
        yield return new WaitForSeconds(2f);
        StopXpProgressBar(0.3f);
        FeedbackCount -= 1;
    }

    private void SetXPAndLevel()
    {
        LabelLevel.text = "Level : " + GameTools.Player.Level;

        int min = PlayerProgression.Instance.GetLevelInfos(GameTools.Player.Level).Xp;
        int max = PlayerProgression.Instance.GetLevelInfos(GameTools.Player.Level + 1).Xp;
        // The bar shows full when the two thresholds are equal. Otherwise the positive overflow
        // tracker is used in place of the player's XP: Xp 250 with min 100 and max 300 gives 0.75.
        // The result is not clamped.
        float progress = 1f;

        if (min != max)
        {
            progress = ((_remainingXpForMedals <= 0 ? GameTools.Player.Xp : _remainingXpForMedals) - min) / (float)(max - min);
        }

        ProgressBarXP.value = progress;
    }
    #endregion

    public void SkipPlayerRewardCollection()
    {
        // Called before any menu opens. It stops the reward loops from spawning, writes the real
        // totals to the labels, jumps the XP bar to its target and stops both reward loop sounds.
        RealCreationMapHidden = true;

        MoneyLabel.text = GameTools.Player.Money.ToString();
        KeyLabel.text = GameTools.Player.Keys.ToString();
        HardCurrencyLabel.text = GameTools.Player.HardCurrency.ToString();

        if (labelLevel != null)
        {
            StopXpProgressBar(0f);
            TweenProgressBar.Begin(ProgressBarXP.gameObject, 0f, ProgressBarXP.value, m_progressBarXpPercent);
        }

        AudioController.Stop("Gui_Macro_Scoring_Prism_Lp");
        AudioController.Stop("Gui_Macro_Scoring_Medal_Lp");
    }

    public IEnumerator AddPlayerMoney(int money, int moneyAlreadyOnserver, float delay = 0f, bool updateServer = true)
    {
        FeedbackCount += 1;

        // ModifyPlayerMoney returns the balance before the change, and only the amount not yet
        // credited is added. Take a balance of 1000 that already includes 30 of a 100 reward: 70
        // is added to reach 1070, moneyAdded becomes 970, and the animation counts from 970 up to
        // 1070.
        int moneyAdded = ModifyPlayerMoney(money - moneyAlreadyOnserver, false, updateServer);
        moneyAdded -= moneyAlreadyOnserver;

        yield return new WaitForSeconds(delay);

        // The animation and the return to Normal happen only while the map is still shown.
        if (!RealCreationMapHidden)
        {
            AudioController.Play("Gui_Macro_Scoring_Medal_Lp");

            yield return StartCoroutine(MedalAnimation(money, moneyAdded));

            State = LevelCreationState.Normal;

            AudioController.Stop("Gui_Macro_Scoring_Medal_Lp");
        }

        FeedbackCount -= 1;
    }

    public IEnumerator AddPlayerPrism(int money, int moneyAlreadyOnserver, float delay = 0f)
    {
        FeedbackCount += 1;
        // Same flow as AddPlayerMoney, using hard currency. ModifyPlayerHardMoney sends nothing to
        // the server.
        int moneyAdded = ModifyPlayerHardMoney(money - moneyAlreadyOnserver, false);
        moneyAdded -= moneyAlreadyOnserver;
        yield return new WaitForSeconds(delay);
        if (!RealCreationMapHidden)
        {
            AudioController.Play("Gui_Macro_Scoring_Prism_Lp");

            yield return StartCoroutine(PrismAnimation(money, moneyAdded));

            State = LevelCreationState.Normal;

            AudioController.Stop("Gui_Macro_Scoring_Prism_Lp");

            // The prism statics are cleared only when the animation actually played.
            ScoringLevel.PrismToAdd = 0;
            ScoringLevel.PrismAlreadyAdded = 0;
        }

        FeedbackCount -= 1;
    }

    public void FakeSetMoney(int money)
    {
        // Changes only the label; the player's money is not touched.
        MoneyLabel.text = money.ToString();
    }

    public void FakeSetHard(int value)
    {
        HardCurrencyLabel.text = value.ToString();
    }

    public int ModifyPlayerMoney(int money, bool directModif = false, bool updateServer = true)
    {
        // Returns the balance from before any change. The money changes, and the server is told,
        // only when updateServer is true. The label is rewritten only when directModif is true.
        int ret = (int)GameTools.Player.Money;

        if (updateServer)
        {
            GameTools.Player.Money.AddValue(money);
            NetworkWrapper.Instance.UpdatePlayerMoney((int)GameTools.Player.Money);
        }

        if (directModif)
        {
            MoneyLabel.text = GameTools.Player.Money.ToString();
        }

        return ret;
    }

    public int ModifyPlayerHardMoney(int money, bool directModif = false)
    {
        // Always changes the local hard currency and returns the old value. No server call is made
        // here.
        int ret = GameTools.Player.HardCurrency;

        GameTools.Player.HardCurrency = GameTools.Player.HardCurrency + money;

        if (directModif)
        {
            HardCurrencyLabel.text = GameTools.Player.HardCurrency.ToString();
        }
        return ret;
    }

    private IEnumerator LevelReceived(bool error, string levelDescription)
    {
		while(!TexturesModifier.IsDone)
			yield return new WaitForSeconds(0.1f);

        // A server reply of exactly "Player not found" is treated like an error: the level is
        // still loaded from that text, but it is logged and the unlocked tiles are skipped.
        if (!error && levelDescription != "Player not found")
        {
            MacroLevelCommon.Instance.LoadLevel(levelDescription);

            // Re-applies the unlocked tiles per area; area ids missing from the loaded map are
            // logged and skipped.
            foreach (KeyValuePair<int, List<int>> kv in GameTools.Player.CurrentUnlockedTiles)
            {
                AreaBehavior area = MacroLevelCommon.Instance.GetArea(kv.Key);
                if (area == null)
                {
                    Logger.LogError("area null" + kv.Key, LogLevel.Normal, "NONE");
					continue;
                }
                area.UnlockTiles(kv.Value);
            }

            CheckTreeUnlockedTiles();

        }
        else
        {
            MacroLevelCommon.Instance.LoadLevel(levelDescription);

            Logger.LogError(levelDescription, LogLevel.Normal, "NONE");
        }

        // Pillaging piles are placed only after the level is loaded, because they attach to its
        // tiles.
        SetPillaging();

        Vector3 pos = Vector3.zero;

        foreach (AreaBehavior item in MacroLevelCommon.Instance.Areas)
        {
            pos += item.transform.position;
        }
		
		// Camera blocking stays off until AnimationZoom finishes.
		CreationCameraUpdater.DontBlockCamera = true;
        MacroLevelCommon.Instance.SetCameraPosition(default(Vector3));

        // We force the cost because the TechTree could not be computed yet since the creation is launching get
        while(!LevelCreation_Menu.Instance.Initialized)
            yield return new WaitForSeconds(0.1f);

        // The cost and inventory refresh waits for the menu to finish initialising, which the tech
        // tree setup depends on.
        ForceUpdateCost();
        UpdateInventoryCount(new Dictionary<ItemInfos, int>());
        
        // Fills the first league's ranking while the panel is temporarily active.
        yield return StartCoroutine(PreloadRanking(0));
        yield return new WaitForSeconds(0.1f);

        // Tutorial steps up to 2 take a short path. The intro scene is unloaded, the camera is
        // forced to zoom 2.5 and moved toward 1.36 at speed 0.35, then loading ends or the fade
        // lifts, and the panels are refreshed.
        if (GameTools.Player != null && GameTools.Player.TutorialStep <= 2)
        {
            if (!ShowFade)
            {
                CameraFade.StartAlphaFade(Color.black, false, 1f, 0f);
            }
            yield return new WaitForSeconds(1.1f);

            // We don't need to keep the animation. The level has been loaded so the scene is only taking VRAM 
            GetComponentInParent<SceneManager>().UnloadScene("IntroAnim");
            yield return new WaitForSeconds(0.1f);
            Resources.UnloadUnusedAssets();
            yield return new WaitForSeconds(0.1f);

            CreationCameraUpdater.Instance.ForceZoom(2.5f);
            CreationCameraUpdater.Instance.ZoomSpeedMax = 0.35f;
            CreationCameraUpdater.Instance.SetZoomDestination(1.36f);
            yield return new WaitForSeconds(MenusFadeSpeed);

            if (LoadingScreen.Instance != null)
            {
                StartCoroutine(LoadingScreen.Instance.EndLoading());
            }
            else
            {
                CameraFade.ShowFade(CameraFade.AnimationType.UnFade);
            }

            RefreshPanels();
            yield return new WaitForSeconds(2f);
        }
        else
        {
            // Without the arcade transition object, the black fade is shown only on a first entry
            // and the intro scene is unloaded. With it, the screen fades for 1.1 s and that object
            // is destroyed. Both paths then end loading, refresh panels and run AnimationZoom.
            if (ArcadeToCreationScene.Instance == null)
            {
                if (!ShowFade)
                {
                    yield return new WaitForSeconds(0.5f);
                    CameraFade.StartAlphaFade(Color.black, false, 1f, 0f);
                    yield return new WaitForSeconds(0.5f);
                }

                // We don't need to keep the animation. The level has been loaded so the scene is only taking VRAM 
                GetComponentInParent<SceneManager>().UnloadScene("IntroAnim");
                yield return new WaitForSeconds(0.1f);
                Resources.UnloadUnusedAssets();
                yield return new WaitForSeconds(0.1f);

                if (LoadingScreen.Instance != null)
                {
                    StartCoroutine(LoadingScreen.Instance.EndLoading());
                }
                else
                {
                    CameraFade.ShowFade(CameraFade.AnimationType.UnFade);
                }        
            }
            else
            {
                CameraFade.StartAlphaFade(Color.black, false, 1f, 0f);
                yield return new WaitForSeconds(1.1f);
                Destroy(ArcadeToCreationScene.Instance.gameObject);
                Resources.UnloadUnusedAssets();            
                
                if (LoadingScreen.Instance != null)
                {
                    StartCoroutine(LoadingScreen.Instance.EndLoading());
                }
                else
                {
                    CameraFade.ShowFade(CameraFade.AnimationType.UnFade);
                }
            }

            ShowFadeStarted = true;
            RefreshPanels();

            yield return StartCoroutine(AnimationZoom());
        }

        ShowFade = true;

        // Releases every coroutine waiting on the level being ready.
        InitLevelFinished = true;

		// Coming back from a boss test hands control back 0.1 s later, re-enables touch and clears
		// the origin.
		if (ComeFrom == LevelCreation.ToCreationMap.BossTest)
		{
			yield return new WaitForSeconds(0.1f);
			State = LevelCreationState.Normal;

            UICamera.DisableTouch = false;
			
			ComeFrom = ToCreationMap.Undefined;
		}
    }

    private IEnumerator AnimationZoom()
    {
        // A map with a single area zooms to 1.36 at speed 1; larger maps zoom to 2.45 at speed
        // 0.35.
        if (MacroLevelCommon.Instance.Areas.Count == 1)
        {
            CreationCameraUpdater.Instance.SetZoomDestination(1.36f);
            CreationCameraUpdater.Instance.ZoomSpeedMax = 1;
        }
        else
        {
            CreationCameraUpdater.Instance.SetZoomDestination(2.45f);
            CreationCameraUpdater.Instance.ZoomSpeedMax = 0.35f;
        }

		// tween pos and scale for 3s
		yield return new WaitForSeconds(3);

        // After the 3 s zoom the camera is free again and its zoom speed limit is raised to 10.
        CreationCameraUpdater.DontBlockCamera = false;
		CreationCameraUpdater.Instance.ZoomSpeedMax = 10;
    }

    /// <summary>
    /// 	Checks whether the player has enough xp to level up and plays the level up feedbacks
    /// </summary>
    /// <param name="delay">time to wait before the level up feedback</param>
    public IEnumerator CheckLevelUp(float delay = 0f)
    {
        // Manage Level UP
        LevelInfos newLevelInfo = PlayerProgression.Instance.GetLevelInfos(GameTools.Player.Level + 1);

        // If the progression table has no entry for the next level, the error is logged and the
        // check stops.
        if (newLevelInfo == null)
        {
            Logger.LogError("no infos for level " + (GameTools.Player.Level + 1), LogLevel.Normal, "NONE");
            yield break;
        }

        // Uses the XP saved before the medals when it is positive, otherwise the player's current
        // XP.
        int xpCheck = _playerXpBeforeMedals <= 0 ? GameTools.Player.Xp : _playerXpBeforeMedals;

        // A level up needs XP at or above the next threshold and a level below LevelMax.
        // Analytics, the daily quest and success "AP000" all receive the new level number.
        if (xpCheck >= newLevelInfo.Xp && GameTools.Player.Level < PlayerProgression.Instance.LevelMax)
        {
            Analytics.Instance.LevelUp(GameTools.Player.Level + 1);
            DailyQuestSingleton.Instance.PushDailyQuest("M2016", 1);
            SuccesManager.Instance.SetVarData("AP000", GameTools.Player.Level + 1);

            m_leveledUp = true;
            TechTreeSpace.TechTree tree = GameObject.Find("TechTree").GetComponent<TechTreeSpace.TechTree>();

            yield return new WaitForSeconds(delay);

            // The player's level rises inside this coroutine, so everything after it reads the new
            // level.
            yield return StartCoroutine(DisplayLevelUpFeedbackCoroutine(GameTools.Player.Level, 0f, tree));

            m_progressBarXpPercent = ProgressBarXP.value;

            // New tree nodes are announced for every level except 2.
            if (GameTools.Player.Level != 2)
            {
                tree.HasNewNodeAtLevel(GameTools.Player.Level);
            }

            // A territory bonus with fewer than 7 areas on the map waits until the player has
            // chosen an area.
            if (newLevelInfo.Bonus == LevelInfos.BonusInfo.Territory && MacroLevelCommon.Instance.Areas.Count < 7)
            {
                m_state = LevelCreationState.ChooseTerritory;

                // start a coroutine that will return until a click on the territory
                yield return StartCoroutine(ChooseTerritoryFeedback.ChooseArea());
            }

            NetworkWrapper.Instance.UpdatePlayerXP(GameTools.Player.Level, GameTools.Player.Xp, null);
            // In the two tutorial cases (level 9 at step 15 or 16, and level 19 at step 17)
            // checking stops after one level and the tree unlocks are refreshed instead. Otherwise
            // the method calls itself with no delay, so XP worth two levels produces two level ups
            // in a row.
            bool twoTerritories = (GameTools.Player.Level == 9 && (GameTools.Player.TutorialStep == 16 || GameTools.Player.TutorialStep == 15)) || (GameTools.Player.Level == 19 && GameTools.Player.TutorialStep == 17);
            if (!twoTerritories)
            {
                yield return StartCoroutine(CheckLevelUp(0f));
            }
            else
            {
                TechTreeSpace.TechTree techTree = GameObject.Find("TechTree").GetComponent<TechTreeSpace.TechTree>();
                techTree.CheckUnlock();
            }
            newLevelInfo = PlayerProgression.Instance.GetLevelInfos(GameTools.Player.Level);
            SetCostMaxValue();
            ForceUpdateCost();
        }
        else
        {
            newLevelInfo = PlayerProgression.Instance.GetLevelInfos(GameTools.Player.Level);
            SetCostMaxValue();
            ForceUpdateCost();
        }

		// to fix the XP calculation
		// if we don't give any xp, check if we had xp to give before, if we had, you probably have a medal xp to collect
		// so I set before giving xp that _playerXpBeforeMedals was zero. Now the player give 0 xp and have a medal of xp. So
		// the _playerXpBeforeMedals is bad reset. I reset it to 0 here
		if (DebriefMedalCount <= 0)
		{
			_playerXpBeforeMedals = 0;
			_remainingXpForMedals = 0;
		}
    }

    #region Other extra UI casually used
    public void UpdateTitle()
    {
        // Shows the text of the player's current title.
        LabelTitle.text = TitlesManager.Instance.GetTitleText(GameTools.Player.CurrentTitle);
    }

    public void TerritoryUnlockedAnimation(WildArea wildArea, AreaBehavior area)
    {
        // These forwards need ChooseTerritoryFeedback, which PrivateStart creates.
        StartCoroutine(ChooseTerritoryFeedback.TerritoryUnlockedAnimation(wildArea, area));
    }

    /// <summary>
    /// 	Plays the difficulty unlocked animation
    /// </summary>
    public void OnDifficultyUnlocked(AreaBehavior area, TerritoryInfos infos, bool pop = true)
    {
        StartCoroutine(ChooseTerritoryFeedback.OnDifficultyUnlockSwitch(area, infos, pop));
    }

    public void ShowTerritoryAnimation(AreaBehavior area)
    {
        StartCoroutine(ChooseTerritoryFeedback.ShowTerritoryAnimation(area));
    }

    public void OnDifficultySwitched(AreaBehavior area, AreaBehavior oldArea)
    {
        // Moves the coin piles at tiles 3 and 9 from the old area to the new one. They are
        // detached and hidden while the new difficulty is drawn, then shown under Point1 and
        // Point2, 30 units lower, and popped.
        PillagingPieceMacro pillagingPieces1 = oldArea.GetTileMacro(3).PillagingPiece;
        PillagingPieceMacro pillagingPieces2 = oldArea.GetTileMacro(9).PillagingPiece;

        if (pillagingPieces1 != null)
        {
            area.GetTileMacro(3).PillagingPiece = pillagingPieces1;
            pillagingPieces1.transform.parent = null;
            TweenAlpha.Begin(pillagingPieces1.gameObject, 0f, 0f);
        }

        if (pillagingPieces2 != null)
        {
            area.GetTileMacro(9).PillagingPiece = pillagingPieces2;
            pillagingPieces2.transform.parent = null;
            TweenAlpha.Begin(pillagingPieces2.gameObject, 0f, 0f);
        }        

        // The draw coroutine is started but not awaited, so the piles are moved while it is still
        // running.
        StartCoroutine(ChooseTerritoryFeedback.NewDifficultyDraw(area));

        Transform points = area.transform.Find("Points");

        if (pillagingPieces1 != null)
        {
            TweenAlpha.Begin(pillagingPieces1.gameObject, 0f, 1f);
            pillagingPieces1.transform.parent = points.Find("Point1");
            pillagingPieces1.transform.localPosition = new Vector3(0, -30, 0);
        }

        if (pillagingPieces2 != null)
        {
            TweenAlpha.Begin(pillagingPieces2.gameObject, 0f, 1f);
            pillagingPieces2.transform.parent = points.Find("Point2");
            pillagingPieces2.transform.localPosition = new Vector3(0, -30, 0);
        }

        SetPopPiecesAnimation(area);
    }

    public void SetPopPiecesAnimation(AreaBehavior area)
    {
        // Plays the appear animation on the coins of each pile this area has.
        PillagingPieceMacro pillagingPieces1 = area.GetTileMacro(3).PillagingPiece;
        PillagingPieceMacro pillagingPieces2 = area.GetTileMacro(9).PillagingPiece;

        if (pillagingPieces1 != null)
        {
            CoinAppearAnim(pillagingPieces1.transform.GetChild(0));
        }

        if (pillagingPieces2 != null)
        {
            CoinAppearAnim(pillagingPieces2.transform.GetChild(0));
        }
    }

    private void ResetPillagingInPosition()
    {
        foreach (AreaBehavior area in MacroLevelCommon.Instance.Areas)
        {
            // Only areas that were attacked, or that the destruction animation listed for reset,
            // are handled.
            if (m_defenderScore.AttackedAreas.IndexOf(area.OrderId) == -1 &&
                m_destructionAnimation.AreaToResetPillagingPieces.IndexOf(area) == -1)
            {
                continue;
            }

            PillagingPieceMacro pillagingPieces1 = area.GetTileMacro(3).PillagingPiece;
            PillagingPieceMacro pillagingPieces2 = area.GetTileMacro(9).PillagingPiece;

            // Each of tiles 3 and 9 shows its coin pile again if it has one; otherwise its tile
            // item respawns.
            if (pillagingPieces1 != null)
            {
                CoinAppearAnim(pillagingPieces1.transform.GetChild(0));
            }
            else
            {
                TileItemRespawn(area.GetTileMacro(3).GetTileItem());
            }

            if (pillagingPieces2 != null)
            {
                CoinAppearAnim(pillagingPieces2.transform.GetChild(0));
            }
            else
            {
                TileItemRespawn(area.GetTileMacro(9).GetTileItem());
            }
        }
    }

    private void SetCostMaxValue()
    {
        LevelInfos level = PlayerProgression.Instance.GetLevelInfos(GameTools.Player.Level);
        // The ceiling is DefaultMapCost plus MapCostBonus; the player's level does not enter the
        // sum.
        CostMax = PlayerProgression.Instance.DefaultMapCost + GlobalsVariables.MapCostBonus;
    }

    private void ChooseExtension()
    {
        // Sets ChooseExtension and starts the unlockable feedback on every lock child of every
        // area.
        m_state = LevelCreationState.ChooseExtension;
        foreach (AreaBehavior area in MacroLevelCommon.Instance.Areas)
        {
            for (int i = 0; i < area.LocksParent.transform.childCount; i++)
            {
				GameObject lockTerritory = area.LocksParent.transform.GetChild(i).gameObject;
                lockTerritory.GetComponent<Lock>().StartUnlockableFeedback();
            }
        }
    }

    public void SetGreyBackGround(float duration = 0.1f)
    {
        // Fades the grey background in and blocks map editing; UnSetGreyBackGround reverses both.
        if (BackgroundGrey != null && BackgroundGrey.gameObject != null)
        {
            TweenAlpha.Begin(BackgroundGrey.gameObject, duration, 1f);
        }

        BlockMapModification = true;
    }

    public void UnSetGreyBackGround()
    {
        if (BackgroundGrey != null)
        {
            TweenAlpha.Begin(BackgroundGrey.gameObject, MenusFadeSpeed, 0);
        }

        BlockMapModification = false;
    }
    #endregion    

    #region Score
    public void ShowRanking()
    {
        // Menus open only in Normal state, after reward animations have been cut short.
        if (State != LevelCreationState.Normal)
            return;

        SkipPlayerRewardCollection();
        m_subMenus.ShowRanking();
    }
        
    public void ShowWarDiary()
    {
        // The revenge lock is cleared before the state check, so it is cleared even when the diary
        // does not open.
        ButtonRevenge.LockRevengeStarted = false;

        if (State != LevelCreationState.Normal)
            return;

        SkipPlayerRewardCollection();
        m_subMenus.ShowWarDiary();
    }

    public void PreloadLeagueRanking()
    {
        // Handles leagues 0 to 3. A cached league replays its JSON through PreloadOnLeague with a
        // default connection state; any other league requests the top 50 from the server.
        for (int i = 0; i < 4; i++)
        {
            PanelRanking.GetComponent<RankingPanelController>().DisableAllEntries(i);
            PanelRanking.GetComponent<RankingPanelController>().GetCurveElo(i);
            if (m_preloadOnLeagueHandler.ContainsKey(i))
            {   // Spoof JSON result
                PreloadOnLeague(new HttpServiceJSONCall.ConnectionState(), m_preloadOnLeagueHandler[i]);
            }
            else
            {
                NetworkWrapper.Instance.GetTopsByLeague(PreloadOnLeague, i, 50);
            }
        }
    }

    private void PreloadOnLeague(HttpServiceJSONCall.ConnectionState state, JSONNode result)
    {
        // Error replies and null or "null" results are ignored.
        if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
            return;

        if (result == null || result == "null")
            return;

        JSONArray list = null;

        if (result["list"] != null)
        {
            list = result["list"].AsArray;
        }

        // A reply without a "list" key passes null to the panel. The result is cached under the
        // returned index only when that index is 0 or more.
        int i = PanelRanking.GetComponent<RankingPanelController>().PreloadLeague(list);

        if (i >= 0)
        {   // Can cache result to prevent unnecessary calls
            m_preloadOnLeagueHandler[i] = result;
        }
    }

    private void PreloadFriendsRanking()
    {
        // Requests friend ranks only when a SocialManager object with that component exists.
        GameObject o = GameObject.Find("SocialManager");

        if (o != null)
        {
            SocialManager sm = o.GetComponent<SocialManager>();

            if (sm != null)
            {
                NetworkWrapper.Instance.GetFriendsRanking(PreloadFriends, sm.GetFriendList());
            }
        }
    }

    private void PreloadFriends(HttpServiceJSONCall.ConnectionState state, JSONNode result)
    {
        if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
            return;

        if (result == null || result == "null")
            return;

        JSONArray list = new JSONArray();

        if (result["ranks"] != null)
        {
            // Copies name to player_name and elo to player_elo in each rank node, changing the
            // node in place, so the generic ranking panel can read it. Without "ranks" an empty
            // list is passed.
            foreach (JSONNode n in result["ranks"].Childs)
            {   // Need to translate name and elo fields for "generic" RankingPanelController 
                n["player_name"] = n["name"];
                n["player_elo"].AsInt = n["elo"].AsInt;
                list.Add(n);
            }
        }

        PanelRanking.GetComponent<RankingPanelController>().PreloadFriends(list);

    }

    public IEnumerator AskLeagueRanking(int leagueID)
    {
        PanelRanking.GetComponent<RankingPanelController>().PopulatePanel(leagueID);
        yield return new WaitForSeconds(0.1f);
    }

    public IEnumerator PreloadRanking(int leagueID)
    {
        // The panel is active only while it is being filled.
        PanelRanking.gameObject.SetActive(true);
        yield return StartCoroutine(PanelRanking.GetComponent<RankingPanelController>().PopulatePanelEnumerator(leagueID));
        PanelRanking.gameObject.SetActive(false);
    }

    public void ShowFriendsRanking(int leagueID)
    {
        PanelRanking.GetComponent<RankingPanelController>().DisableAllEntries(leagueID);
        PanelRanking.GetComponent<RankingPanelController>().PopulatePanelFriends();
    }
    
    private void ReceivedLeague(bool success, JSONNode result)
    {
        if (success)
        {
            JSONArray list = result["list"].AsArray;
            PanelRanking.GetComponent<RankingPanelController>().PopulatePanel(list);
        }
    }

    /// <summary>
    /// 	Displays a tip once and saves on the server that it has been shown
    /// </summary>
    /// <param name="pastilleParent">the object to destroy</param>
    /// <param name="tipID">Guess what it is</param>
    /// <param name="delay">delay before showing the tip</param>
    /// <param name="tipsText">Some fancy text to draw</param>
    public void DrawTips(string pastilleParent, int tipID, float delay, params string[] tipsText)
    {
        // A tip is shown at most once: it needs the flag list, an index within range and a true
        // flag, which is then cleared. Tip 4 does not destroy the named object.
        if (GameTools.Player.ToolTipsNeeded != null && tipID < GameTools.Player.ToolTipsNeeded.Count && GameTools.Player.ToolTipsNeeded[tipID])
        {
            GameTools.Player.ToolTipsNeeded[tipID] = false;

            if(tipID != 4)
            {
                Destroy(GameObject.Find(pastilleParent));
            }

            DrawTipText(delay, tipsText);

            int iToolTipsNeeded = 0;

            // Packs the tips still needed into a bitmask with bit i for tip i. If tips 0 and 2 are
            // still needed the value is 1 + 4 = 5, which is saved as ToolTipsId.
            for (int i = 0; i < GameTools.Player.ToolTipsNeeded.Count; i++)
            {
                if (GameTools.Player.ToolTipsNeeded[i])
                {
                    iToolTipsNeeded += (int)Mathf.Pow(2, i);
                }

            }

            NetworkWrapper.Instance.SetPlayerData(GameTools.Player.Name, GameTools.GetPlayerHash(), "ToolTipsId", iToolTipsNeeded);
        }
    }

    public void DrawTipText(float delay, params string[] tipsText)
    {
        TutoMacroManager tuto = GameObject.Find("TutoMacro").GetComponent<TutoMacroManager>();

        // The tip coroutine runs on NetworkWrapper rather than on this object.
        NetworkWrapper.Instance.StartCoroutine(tuto.ShowTuto(delay, tipsText));
    }
    #endregion

    #region Replay, Succes and WarDiary functions

    public void ShowDailyQuest()
    {
        if (State != LevelCreationState.Normal)
            return;

        SkipPlayerRewardCollection();

        // Opening the daily quests clears their pastille flag.
        GameTools.Player.DailyQuestManager.NeedShowPastille = false;

        m_subMenus.ShowDailyQuest();
    }

    public void ShowSucces()
    {
        if (State != LevelCreationState.Normal)
            return;

        SkipPlayerRewardCollection();
        m_subMenus.ShowSucces();
    }

    public void ShowCollection()
    {
        if (State != LevelCreationState.Normal)
            return;

        SkipPlayerRewardCollection();
        m_subMenus.showCollection();
    }

    public void ShopToCollection()
    {
        m_subMenus.ShopToCollection();
    }

    public void ShopToWorkshop()
    {
        m_subMenus.ShopToWorkshop();
    }

    public void HideWarDiary()
    {
        // The war diary cannot be closed while a revenge is starting.
        if (ButtonRevenge.LockRevengeStarted)
            return;

        m_subMenus.HideWarDiary();
    }

    public void HideSucces()
    {
        m_subMenus.HideSucces();
    }


    public void HideDailyQuest()
    {
        m_subMenus.HideDailyQuest();
    }

    public void HideCollection()
    {
        m_subMenus.HideCollection();
    }

    public void CollectionToShop()
    {
        m_subMenus.CollectionToShop();
    }

    public void HideRanking()
    {
        m_subMenus.HideRanking();
    }

    public void GPGLeaderBoard()
    {
        // The handler first removes itself, so it is never subscribed twice. Without
        // authentication it subscribes, logs in and runs again when login completes.
        GPGManager.OnLoginComplete -= GPGLeaderBoard;

        if (!GPGManager.Authenticated)
        {
            GPGManager.OnLoginComplete += GPGLeaderBoard;
            GPGManager.Login();
            return;
        }

        GPGManager.ShowAllLeaderBoards();
    }

    public void GPGAchievements()
    {
        GPGManager.OnLoginComplete -= GPGAchievements;

        if (!GPGManager.Authenticated)
        {
            GPGManager.OnLoginComplete += GPGAchievements;
            GPGManager.Login();
            return;
        }

        GPGManager.ShowAchievements();
    }
    #endregion

    #region ItemSelection functions relative to cost
    public void ForceUpdateCost()
    {
        foreach (AreaBehavior areaBehavior in MacroLevelCommon.Instance.Areas)
        {
            // Calls UpdateCost(0) on every area.
            areaBehavior.UpdateCost(0);
        }
    }

    public bool PreviewCost(int costToAdd)
    {
        // Adds costToAdd to the current cost of every area and compares the sum with CostMax. With
        // CostMax 100, areas at 40 and 50 and 15 to add, the sum is 105 and the result is false.
        int newCost = costToAdd;

        foreach (AreaBehavior areaBehavior in MacroLevelCommon.Instance.Areas)
        {
            newCost += areaBehavior.CurrentCost;
        }

        return newCost <= CostMax;
    }
    #endregion    

    #region Map testing
    public void SaveUnlocked()
    {
        string unlockedtiles = string.Empty;
        int count = MacroLevelCommon.Instance.Areas.Count;
        // Writes the numbers in this order: the area count, then for each area its id, its number
        // of unlocked tiles and each tile. Two areas, id 0 with tiles 1 and 2 and id 3 with none,
        // give 2, 0, 2, 1, 2, 3, 0. Trailing spaces are trimmed before saving.
        NetworkWrapper.AddNumberToString(ref unlockedtiles, count);

        foreach (AreaBehavior areaBehavior in MacroLevelCommon.Instance.Areas)
        {
            NetworkWrapper.AddNumberToString(ref unlockedtiles, areaBehavior.AreaId);
            NetworkWrapper.AddNumberToString(ref unlockedtiles, areaBehavior.UnlockedTiles.Count);


            foreach (int unlocktile in areaBehavior.UnlockedTiles)
            {
                NetworkWrapper.AddNumberToString(ref unlockedtiles, unlocktile);
            }
        }

        unlockedtiles = unlockedtiles.TrimEnd(' ');

        NetworkWrapper.Instance.UpdatePlayerMapUnlocked(unlockedtiles);
        GameTools.Player.UnlockedExtension = unlockedtiles;
    }
    #endregion

    #region Ultra functions used everywhere
    private void Update()
    {
        // Nothing runs until AwakeEnumerator has set m_camera.
        if (m_camera == null)
            return;

        CheckApplicationQuit();

        // Forwards inventory counts that arrived while this object was inactive.
        if (m_WaitingInventoryItems != null)
        {
            UpdateInventoryCount(m_WaitingInventoryItems);
            m_WaitingInventoryItems = null;
        }

        m_stopUpdateTimer -= Time.deltaTime;

        if (BlockMapModification)
            return;

        if (CurrentItem == null && m_stopUpdateTimer <= 0f)
        {
            if (!MenusManager.Instance.IsUsed)
            {
                m_camera.ManualUpdate();
            }

            if (m_state != LevelCreationState.Normal)
                return;

            // An item is picked up with one finger held for more than 0.1 s and moved less than 10
            // pixels from where it was pressed, while no menu is open. The tile must have an item
            // and no coin pile, and the front menu must be hidden.
            if (InputsManager.Instance.InputScreen0.IsDown &&
                !InputsManager.Instance.InputScreen1.IsDown &&
                InputsManager.Instance.InputScreen0.PressedTimer > 0.1f &&
                !MenusManager.Instance.IsUsed &&
                Vector2.Distance(InputsManager.Instance.InputScreen0.Position, InputsManager.Instance.InputScreen0.PressedPosition) < 10f)
            {
                TileMacro tile = GetCurrentTile();

                if (tile != null && !m_frontMenuVisible && tile.PillagingPiece == null)
                {
                    GameObject tileItem = tile.GetTileItem();

                    if (tileItem != null)
                    {
                        m_currentItem = tileItem;
                        CurrentItem.GetComponent<MacroDropableItem>().IsDragging = true;
                    }
                }
            }
            else if (InputsManager.Instance.InputScreen0.OnDown && !MenusManager.Instance.IsUsed)
            {
                GetCurrentTile();
            }

            if (GameTools.Player != null)
            {
                GameTools.Player.DailyQuestManager.Update(DailyQuestButton);
            }
        }
    }

    public static void CheckApplicationQuit()
    {
        if (BackButtonHelper.IsBackDown(false))
        {
            // The back button opens a yes/no popup whose yes answer quits the application.
            NetworkWrapper.Instance.StartCoroutine(GenericPopup.CreatePopup("Quit_3", "Quit_2", GenericPopup.PopupType.YesNo, Application.Quit));
        }
    }

    private TileMacro GetCurrentTile()
    {
        // Returns null when there is no first input or no main camera.
        if (InputsManager.Instance.InputScreen0 == null || Camera.main == null)
            return null;

        Ray ray = Camera.main.ScreenPointToRay(InputsManager.Instance.InputScreen0.Position);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit))
        {
            // Moves this object 0.1 above the hit point and returns the TileMacro on the hit
            // collider, or null when it has none.
            transform.position = hit.point + 0.1f * Vector3.up;
            return hit.collider.gameObject.GetComponent<TileMacro>();
        }

        return null;
    }

    public void FreezeUpdate()
    {
        // Blocks picking and the camera update for MenusFadeSpeed seconds.
        m_stopUpdateTimer = MenusFadeSpeed;
    }

    public void StartDragging(GameObject item)
    {
        UpdateInventoryCount(null);
        m_currentItem = item;
    }

    public void EndDragging()
    {
        // Re-enables scrolling of the item panel, recomputes the area costs and then clears the
        // dragged item.
        GameObject itemPanel = GameObject.Find("ItemPanel");
        itemPanel.GetComponent<UIDraggablePanel>().enabled = true;

        ForceUpdateCost();
        UpdateInventoryCount(null);
        m_currentItem = null;
    }
    #endregion

    #region Heavier functions
    public void OnShowFrontMenu()
    {
        m_frontMenuVisible = true;
    }

    public void OnHideFrontMenu()
    {
        m_frontMenuVisible = false;
    }

    /// <summary>
    /// 	Called importantly from Awake. Instantiates the prefab and attachs it to the camera
    /// </summary>
    /// <returns>object of type UIPanel for the OptionMenu</returns>
    private UIPanel InstanciatePanelOptions()
    {
        // Creates the options panel under AnchorCenter with unit scale at the origin, inactive.
        // Its OnClose is bound to m_subMenus.HideOptions, so m_subMenus must exist first.
        GameObject optionMenu = Instantiate(OptionMenuPrefab) as GameObject;

        optionMenu.transform.parent = UICameraObject.transform.Find("" + "AnchorCenter");

        optionMenu.transform.localScale = new Vector3(1f, 1f, 1f);

        optionMenu.transform.localPosition = Vector3.zero;

        optionMenu.SetActive(false);

        optionMenu.GetComponent<OptionMenu>().OnClose = m_subMenus.HideOptions;

        return optionMenu.GetComponent<UIPanel>();
    }

    /// <summary>
    /// 	Called importantly from Awake. Instantiates the prefab and attachs it to the camera
    /// </summary>
    /// <returns>object of type UIPanel  for the BossWorkShopRoot </returns>
    private UIPanel InstanciatePanelWorkshop()
    {
        // Same setup as the options panel, closing through m_subMenus.HideWorkshop.
        GameObject workshopMenu = Instantiate(WorkshopPrefab) as GameObject;

        workshopMenu.transform.parent = UICameraObject.transform.Find("" + "AnchorCenter");

        workshopMenu.transform.localScale = new Vector3(1f, 1f, 1f);

        workshopMenu.transform.localPosition = Vector3.zero;

        workshopMenu.SetActive(false);

        workshopMenu.GetComponent<BossWorkShopRoot>().OnClose = m_subMenus.HideWorkshop;

        return workshopMenu.GetComponent<UIPanel>();
    }
    
    /// <summary>
    /// 	Called importantly from Awake. Instantiates the prefab and attachs it to the camera
    /// </summary>
    /// <returns>object of type UIPanel for the PaintigPanel</returns>
    private UIPanel InstanciatePanelPainting()
    {
        // Same setup, but without an OnClose handler.
        GameObject paintingPanel = Instantiate(PaintingPanelPrefab) as GameObject;
        
        paintingPanel.transform.parent = UICameraObject.transform.Find("" + "AnchorCenter");
        
        paintingPanel.transform.localScale = new Vector3(1f, 1f, 1f);
        
        paintingPanel.transform.localPosition = Vector3.zero;
        
        paintingPanel.SetActive(false);
        return paintingPanel.GetComponent<UIPanel>();
    }

    public void ShowOptionsMenu()
    {
        SkipPlayerRewardCollection();
        m_subMenus.ShowOptions();
    }

    public void ShowWorkShop()
    {
        // Before boss tutorial step 2, a popup is shown instead of the workshop.
        if(GameTools.Player.BossTutoStep < 2)
        {
            NetworkWrapper.Instance.StartCoroutine(GenericPopup.CreatePopup("Workshop_Title", "Tuto_84_2", GenericPopup.PopupType.OK));
            return;
        }

        SkipPlayerRewardCollection();
        m_subMenus.ShowWorkshop();
    }

    public void ShowPainting(int newColor)
    {
        // The repaint runs on NetworkWrapper rather than on this object.
        NetworkWrapper.Instance.StartCoroutine(Repaint(newColor));
    }

    IEnumerator Repaint(int newColor)
    {
        UIRoot rootGameplay = GameObject.Find("Root_Gameplay").GetComponent<UIRoot>();
        UIRoot rootFront = GameObject.Find("Root_Front").GetComponent<UIRoot>();

        SkipPlayerRewardCollection();

        // Shows the painting panel for the new color. After one frame and 1 s it saves the color
        // on the player and in PlayerPrefs, recomputes the textures and waits for them. It then
        // refreshes the gameplay panels only, and hides the panel 2 s later.
        LevelCreation.Instance.m_subMenus.ShowPainting(ColorTool.GetColorFromIndex(newColor));
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(1f);
        // Save
        GameTools.Player.ColorID = newColor;
        GameTools.PlayerColor = ColorTool.GetColorFromIndex(newColor);
        PlayerPrefsX.SetColor("PlayerColor", ColorTool.GetColorFromIndex(newColor));
        PlayerPrefs.Save();
        // Apply
        
        TexturesModifier.Instance.ComputeModificationAfterLoading();
        while (!TexturesModifier.IsDone)
            yield return new WaitForEndOfFrame();
        
        
        LevelCreation.Instance.CleanPanels(rootGameplay, null);
        
        yield return new WaitForSeconds(2f);
        m_subMenus.HidePainting();
    }
    #endregion

    #region Cheats
    private void CheatQuest()
    {
       
        // First resets every daily quest to Locked with value 0, then pushes each quest's
        // threshold value to the quest singleton.
        foreach (DailyQuest q in GameTools.Player.DailyQuestManager.DailyQuests)
        {
            q.State = SuccesState.Locked;
            q.CurrentValue = 0;
        }


        foreach (DailyQuest quest in GameTools.Player.DailyQuestManager.DailyQuests)
        {
            DailyQuestSingleton.Instance.PushDailyQuest(quest.ID, quest.TresholdValue);
        }
    }
    #endregion
}
