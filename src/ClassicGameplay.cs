/*
 * Runs one attack match in a Unity scene and decides what happens when it ends. Awake settles the
 * static boss mode and registers the singleton. Initialize, called from outside, spawns the player
 * squad and starts TransitionIn, which moves State from Cinematic to Playing. While Playing,
 * Update refreshes the reserve gauge that AddGauge fills and UseReserve empties, sends batched
 * kill counts on, and calls GameOver once no current squad remains. SetGameOver, SetVictory and
 * SetTutoVictory each act only while State is Playing, so the first end to fire wins; Restart then
 * picks the next scene. Pausing goes through GameplayPaused, which pauses audio categories and
 * zeroes the time scale after a short delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClassicGameplay : MonoBehaviour
{
  /// <summary>
  /// Divisor that turns m_nbKills into gauge steps, and the gauge holds at most 10 steps. With the
  /// default 1, a value of 7.9 gives step 7, and the gauge is full once m_nbKills reaches 10.
  /// </summary>
  public int KillToNextStep = 1;
  /// <summary>
  /// Read only by AddGauge, which divides a soldier's gauge quantity by this value to get the
  /// number of kills to batch for SuccesManager. With 1, a quantity of 2 counts 2 kills. The result
  /// is truncated, so 0.5 counts none.
  /// </summary>
  public float ReservePerKill = 1f;
  public int BossMinimumSoldier = 50;
  public int BossMaxSoldier = 60;
  /// <summary>
  /// Upper clamp on the gauge as a fraction of a full gauge. With 1.2 and KillToNextStep 1,
  /// UpdateGaugeSprite caps m_nbKills at 12 and the sprite fill at 1.2.
  /// </summary>
  public float ReservePercentMaxValue = 1.2f;
  /// <summary>
  /// Set in Awake and cleared in OnDestroy. Other code, and several methods here, reach the match
  /// through it rather than through this.
  /// </summary>
  public static ClassicGameplay Instance;
  /// <summary>
  /// Static, so it keeps its value across scene loads. This class only ever sets it to Fight, in
  /// Awake, and nothing here sets it back to None.
  /// </summary>
  private static ClassicGameplay.BossModeState s_bossModeActive;
  public GameObject FadeFireworks;
  /// <summary>
  /// Seconds allowed between two squad kills for the second to extend a combo. It is also the
  /// lifetime given to each combo popup's RemoveTimer.
  /// </summary>
  public float TimeToCombo;
  public GoAction.Direction Orientation;
  public bool GameEnded;
  public ScoringDatas ScoringData;
  public bool Initialized;
  public ClassicGameplay.GameState State;
  /// <summary>
  /// Real time, taken from realtimeSinceStartup, at which the delayed time-scale freeze is due. It
  /// is the moment of the pause request plus the delay.
  /// </summary>
  public float TimeWhenPauseStarts;
  private bool m_gameplayPaused;
  private bool m_tutoPause;
  private bool m_PlayerAskedPause;
  public GameObject MedalsParent;
  public int PiecesWon;
  public GameObject OverlayCamera;
  public int SoldiersLost;
  public int SoldiersLostByTank;
  public int MercenaryLost;
  public int DefenseUnitDestroyed;
  public int FireShot;
  public bool FirstMoveDone;
  /// <summary>
  /// Set by Update when fewer than 4 soldiers remain, and cleared by UseReserve when it is called
  /// while still under 4.
  /// </summary>
  private bool m_playingLooseMusic;
  private int m_callReserveCount;
  /// <summary>
  /// Number of consecutive squad kills that each landed within TimeToCombo of the previous one. It
  /// is 0 when no combo is running, and it doubles as the index into m_currentCombo.
  /// </summary>
  private int m_currentChain;
  /// <summary>
  /// Last value computed by UpdateGaugeSprite (gauge step + 1). The ready sound plays only on the
  /// refresh where the value first becomes 11.
  /// </summary>
  private int m_lastGauge;
  private float m_timeStartAssault;
  /// <summary>
  /// Ten slots for combo popups. The chain is incremented before a slot is written, so slot 0 is
  /// never filled, and chains of 10 or more get no popup.
  /// </summary>
  private GameObject[] m_currentCombo;
  private float m_lastKilledSquadTime;
  /// <summary>
  /// Gauge fill in boosted kill units. AddGauge adds to it, UseReserve resets it to 0, and
  /// UpdateGaugeSprite clamps it and truncates it to a whole number.
  /// </summary>
  private float m_nbKills;
  private GameObject m_medalsParent;
  private GameObject m_prisonnersParent;
  private GameObject m_pauseScript;
  /// <summary>
  /// Soldier kills not yet sent to SuccesManager or the daily quest. PushLocalInfoToSucces sends
  /// them, either when the timer below runs out or when the match ends.
  /// </summary>
  private int m_tmpSoldierKillCount;
  /// <summary>
  /// Starts at 0, so the first batched kill is sent on the next Playing frame; each later batch
  /// waits 20 seconds. It only counts down while kills are pending.
  /// </summary>
  private float m_sendSuccesInfoTimer;
  private int m_initialSoldierKillCount;

  /// <summary>
  /// Runs after Awake, so the boss mode is already settled when the history is tagged.
  /// m_timeStartAssault is the base for AssaultDuration in SetGameOver and SetVictory.
  /// </summary>
  private void Start()
  {
    this.m_timeStartAssault = Time.time;
    this.StartCoroutine(this.ActivateGauge());
    GameHistoriesManager.Instance.CreateNewHistory();
    GameHistoriesManager.Instance.AddMercenarySet(MercenariesManager.MercenarySelected);
    if (ClassicGameplay.BossModeActive != ClassicGameplay.BossModeState.Fight)
      return;
    GameHistoriesManager.Instance.AddHasBoss();
  }
  /// <summary>
  /// Dirty flag for the gauge sprite. Update consumes it only while Playing and clears it even when
  /// UpdateGaugeSprite returns early.
  /// </summary>
  private bool m_needRefreshReserve;

  public float NbKills
  {
    get
    {
      return this.m_nbKills;
    }
  }

  /// <summary>
  /// The setter hides the medals parent while paused. It pauses the gameplay audio categories and
  /// the two capture loops, and pauses "misc" only if m_PlayerAskedPause is already true when it
  /// runs. Unpausing resumes all of them, "misc" included, and clears m_PlayerAskedPause.
  /// </summary>
  public bool GameplayPaused
  {
    get
    {
      return this.m_gameplayPaused;
    }
    set
    {
      this.m_medalsParent.SetActive(!value);
      if (value)
      {
        AudioController.PauseCategory("barks", 0.0f);
        AudioController.PauseCategory("fight", 0.0f);
        AudioController.PauseCategory("foleys", 0.0f);
        AudioController.PauseCategory("jingles", 0.0f);
        AudioController.PauseSound("Gui_CaptureCamp_Lp", 0.0f);
        AudioController.PauseSound("Gui_CaptureCamp_Reverse_Lp", 0.0f);
        if (this.m_PlayerAskedPause)
          AudioController.PauseCategory("misc", 0.0f);
        // The freeze comes 0.1 seconds of scaled time later and only if the game is still paused
        // then, so a pause undone within that window never touches the time scale.
        this.StartCoroutine(this.StopTimeWithDelay(0.1f));
        this.m_gameplayPaused = true;
      }
      else
      {
        AudioController.UnpauseCategory("barks", 0.0f);
        AudioController.UnpauseCategory("fight", 0.0f);
        AudioController.UnpauseCategory("foleys", 0.0f);
        AudioController.UnpauseCategory("jingles", 0.0f);
        AudioController.UnpauseCategory("misc", 0.0f);
        AudioController.UnpauseSound("Gui_CaptureCamp_Lp", 0.0f);
        AudioController.UnpauseSound("Gui_CaptureCamp_Reverse_Lp", 0.0f);
        this.m_gameplayPaused = false;
        this.m_PlayerAskedPause = false;
        // The time scale is reset on unpause, including when the delayed stop has not run yet; that
        // stop then leaves the scale alone.
        Time.timeScale = 1f;
      }
    }
  }

  /// <summary>
  /// Routes through GameplayPaused before storing the flag. VerifyTutoMacroText and ShowDivideTuto
  /// set it and then wait for it to be cleared.
  /// </summary>
  public bool TutoPause
  {
    get
    {
      return this.m_tutoPause;
    }
    set
    {
      this.GameplayPaused = value;
      this.m_tutoPause = value;
    }
  }

  /// <summary>
  /// WaitForSeconds runs on scaled time, which is still 1 here, so the delay is 0.1 seconds of game
  /// time. The re-check of m_gameplayPaused lets an unpause during the wait cancel the freeze.
  /// </summary>
  private IEnumerator StopTimeWithDelay(float delay = 0.1f)
  {
    this.TimeWhenPauseStarts = Time.realtimeSinceStartup + delay;
    yield return new WaitForSeconds(delay);
    if (this.m_gameplayPaused)
      Time.timeScale = 0.0f;
  }

  /// <summary>
  /// The setter pauses or unpauses through GameplayPaused first, then records whether the player
  /// requested it.
  /// </summary>
  public bool PlayerAskedPause
  {
    get
    {
      return this.m_tutoPause;
    }
    set
    {
      this.GameplayPaused = value;
      this.m_PlayerAskedPause = value;
    }
  }

  public static ClassicGameplay.BossModeState BossModeActive
  {
    get
    {
      return ClassicGameplay.s_bossModeActive;
    }
    set
    {
      ClassicGameplay.s_bossModeActive = value;
    }
  }

  /// <summary>
  /// Clears the singleton so that nothing reaches a destroyed scene object through Instance after
  /// the scene unloads.
  /// </summary>
  private void OnDestroy()
  {
    ClassicGameplay.Instance = null;
  }

  /// <summary>
  /// The boss mode is resolved before any Start runs. Test is left alone. Otherwise, when the
  /// attacked player has saved boss data, two cases apply. If the local player is that same player,
  /// Fight is chosen only when their boss is Active. If the attacked player is anyone else, Fight
  /// is always chosen and their boss data is loaded.
  /// </summary>
  private void Awake()
  {
    BossGeneric.IsBossFighting = false;
    if (ClassicGameplay.BossModeActive != ClassicGameplay.BossModeState.Test && LevelAttack.PlayerToAttack != null && LevelAttack.PlayerToAttack.SaveBossData != null)
    {
      if (GameTools.Player != null && GameTools.Player.ID == LevelAttack.PlayerToAttack.ID)
      {
        if (LevelAttack.PlayerToAttack.BossStatus == NetworkPlayer.BossState.Active)
        {
          ClassicGameplay.BossModeActive = ClassicGameplay.BossModeState.Fight;
          BossGeneric.BossData = LevelAttack.PlayerToAttack.SaveBossData;
        }
      }
      else
      {
        ClassicGameplay.BossModeActive = ClassicGameplay.BossModeState.Fight;
        BossGeneric.BossData = LevelAttack.PlayerToAttack.SaveBossData;
      }
    }
    NetworkWrapper.Instance.ConnectionTroublesPopupEnabled = false;
    // Ten combo slots, matching the length check in SquadKilledToCombo.
    this.m_currentCombo = new GameObject[10];
    ScoringLevel.setSteps(this.ScoringData.Steps);
    ClassicGameplay.Instance = this;
    this.State = ClassicGameplay.GameState.Cinematic;
    // A black screen is set up front unless a RootVersus object exists. In that case TransitionIn
    // fades from black itself and then destroys RootVersus.
    if (GameObject.Find("RootVersus") == null)
      CameraFade.SetBlackScreen();
    // For the micro tutorial scene, or players at tutorial step 17 or below, the tutorial hand
    // root is placed 50000 units below its parent, out of view. It is named "HandRoot" because
    // ShowDivideTuto finds it by that name.
    if (Application.loadedLevelName == "scene_tuto_micro" || GameTools.Player != null && GameTools.Player.TutorialStep <= 17)
    {
      Transform parent = this.transform.parent;
      GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Tuto/HandTutoRoot")) as GameObject;
      gameObject.name = "HandRoot";
      gameObject.transform.parent = parent;
      gameObject.transform.localPosition = new Vector3(0.0f, -50000f, 0.0f);
    }
    this.PiecesWon = 0;
  }

  /// <summary>
  /// Called first by Initialize. Boss prefabs and scripts are loaded for every boss mode other than
  /// None, so Challenge and Test get them too.
  /// </summary>
  private void Preload()
  {
    GameObjectExtension.PreloadPrefab("Feedbacks/TankDestroyed");
    GameObjectExtension.PreloadPrefab("Feedbacks/TankTurret");
    GameObjectExtension.PreloadPrefab("TargetTank");
    GameObjectExtension.PreloadPrefab("TankLoad");
    GameObjectExtension.PreloadPrefab("Feedbacks/ShootLine");
    GameObjectExtension.PreloadPrefab("Feedbacks/ShadowLine");
    GameObjectExtension.PreloadPrefab("Feedbacks/ShadowTurret");
    GameObjectExtension.PreloadPrefab("Feedbacks/TurretHitGround");
    GameObjectExtension.PreloadPrefab("Feedbacks/TankExplosion");
    GameObjectExtension.PreloadPrefab("Feedbacks/PlayerSquadUI");
    GameObjectExtension.PreloadPrefab("Feedbacks/Track");
    GameObjectExtension.PreloadPrefab("TargetTurret");
    GameObjectExtension.PreloadPrefab("Feedbacks/Smoke");
    foreach (string toPrecach in CommonLoader.Instance.ScriptsToPrecache)
      ScriptAssetsManager.Precache(toPrecach);
    if (Application.loadedLevelName == "scene_tuto_micro")
    {
      ScriptAssetsManager.Precache("TutoFight1");
      ScriptAssetsManager.Precache("TutoMicroStart_1");
      ScriptAssetsManager.Precache("TutoCapture");
      ScriptAssetsManager.Precache("TutoMicroStart_2");
      ScriptAssetsManager.Precache("Def");
    }
    if (ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.None)
      return;
    GameObjectExtension.PreloadPrefab("Boss");
    GameObjectExtension.PreloadPrefab("Tank2");
    GameObjectExtension.PreloadPrefab("Tank3");
    ScriptAssetsManager.Precache("BossMode");
    ScriptAssetsManager.Precache("Crazy");
    ScriptAssetsManager.Precache("BossAI");
    ScriptAssetsManager.Precache("BossAI_phase2");
    ScriptAssetsManager.Precache("TankAI2");
    ScriptAssetsManager.Precache("TankAI3");
  }

  public void SetMedalsAndPrisonners(bool enable)
  {
    this.m_medalsParent.SetActive(enable);
    this.m_prisonnersParent.SetActive(enable);
  }

  /// <summary>
  /// The order matters: assets are preloaded, the medals and prisoners parents are cached for
  /// SetMedalsAndPrisonners and the spawn helpers, and only then are squads created. A "Start"
  /// object must exist in the scene, because its position is used right after the logged error.
  /// </summary>
  public void Initialize()
  {
    this.Preload();
    TeamInformations.Instance.SetPlayerIndexInfos(2, 1);
    this.m_medalsParent = this.MedalsParent;
    this.m_prisonnersParent = GameObject.Find("PrisonnersParent");
    GameObject gameObject = GameObject.Find("Start");
    if (gameObject == null)
      UnityEngine.Logger.LogError("Can't find the 'Start' position", LogLevel.Error, "NONE");
    Vector3 position = gameObject.transform.position;
    Squad playerSquad = null;
    if (MercenariesManager.Instance != null)
      MercenariesManager.Instance.Initialize();
    // Squad size is 9, or 27 in any scene whose name contains "Boss". The same number is added to
    // the ScoringLevel totals below.
    int soldierCount = 9;
    if (Application.loadedLevelName.Contains("Boss"))
      soldierCount = 27;
    // Navmesh state is reset before any soldier is created.
    Soldier.ResetNavMesh();
    // With a mercenary selected, the squad gets one soldier fewer and the mercenary is created 2
    // units behind it on z, then merged in. The team keeps soldierCount units, for example 8
    // soldiers plus the mercenary out of 9.
    if (MercenariesManager.MercenarySelected != -1)
    {
      playerSquad = SoldiersManager.Instance.CreateASquadOf(null, 0, position, FormationsManager.QuadFormation(soldierCount - 1, 2f), 1, true, string.Empty, false, false, true, true);
      MercenariesManager.MercenaryInfos currentMercenary = MercenariesManager.GetCurrentMercenary();
      GameObject mercenaryObject = UnityEngine.Object.Instantiate(Resources.Load("Mercenaries/Mercenary"), position + new Vector3(0.0f, 0.0f, -2f), Quaternion.identity) as GameObject;
      mercenaryObject.GetComponent<MercenaryMonoBehavior>().Infos = currentMercenary;
      mercenaryObject.GetComponent<MercenaryMonoBehavior>().Initialize();
      Squad mercenarySquad = SoldiersManager.Instance.CreateASquadOf(mercenaryObject, 0, position + new Vector3(0.0f, 0.0f, -2f), FormationsManager.QuadFormation(1, 2f), 1, false, string.Empty, false, false, true, false);
      SoldiersManager.Instance.MergeSquads(mercenarySquad, playerSquad, true);
    }
    else
      playerSquad = SoldiersManager.Instance.CreateASquadOf(null, 0, position, FormationsManager.QuadFormation(soldierCount, 2f), 1, true, string.Empty, false, false, true, true);
    // The gatling bonus adds a second mercenary unit, taken from collection item 2, merged into
    // the same squad. This unit is not included in the ScoringLevel totals below.
    if (ColorWarState.CurrentBonus != null && ColorWarState.CurrentBonus.BonusType == ColorWarState.ColorWarBonus.AddGatling && CollectionManager.HasItem(2, true))
    {
      MercenariesManager.MercenaryInfos mercenary = MercenariesManager.GetMercenary(2);
      GameObject mercenaryObject = UnityEngine.Object.Instantiate(Resources.Load("Mercenaries/Mercenary"), position + new Vector3(0.0f, 0.0f, -2f), Quaternion.identity) as GameObject;
      mercenaryObject.GetComponent<MercenaryMonoBehavior>().Infos = mercenary;
      mercenaryObject.GetComponent<MercenaryMonoBehavior>().Initialize();
      Squad mercenarySquad = SoldiersManager.Instance.CreateASquadOf(mercenaryObject, 0, position + new Vector3(0.0f, 0.0f, -2f), FormationsManager.QuadFormation(1, 2f), 1, false, string.Empty, false, false, true, false);
      SoldiersManager.Instance.MergeSquads(mercenarySquad, playerSquad, true);
    }
    ScoringLevel.LocalTotalSoldier = ScoringLevel.LocalTotalSoldier + soldierCount;
    ScoringLevel.LocalCurrentSolidier = ScoringLevel.LocalCurrentSolidier + soldierCount;
    SoldiersManager.Instance.SelectSquad(playerSquad);
    SoldiersManager.Instance.MoveCurrentSquad(position);
    this.FirstMoveDone = false;
    this.GameEnded = false;
    AudioController.ClearPaused();
    MusicsManager.Instance.PlayNormalMusic(Application.loadedLevelName, true);
    // Both coroutines run from here. State stays Cinematic until TransitionIn switches it to
    // Playing.
    this.StartCoroutine(this.CheckStartWithAMercenary());
    this.StartCoroutine(this.TransitionIn());
  }

  /// <summary>
  /// Timeline with no bonus outside the tutorial scene: the squad is shown after 0.6 seconds, the
  /// fade starts at 1.6, the camera zooms from size 35 to 15 at 1.8, and State becomes Playing at
  /// 2.6. The micro tutorial scene adds 0.4 seconds and never switches to Playing here unless a
  /// bonus or tutorial branch does.
  /// </summary>
  private IEnumerator TransitionIn()
  {
    // The start-with-power-up bonus spawns a non-random power-up at the start position and
    // collects it at once. SpawnPowerUp also sets DroppedPowerUp, which blocks combo power-up
    // drops.
    if (ColorWarState.CurrentBonus != null && ColorWarState.CurrentBonus.BonusType == ColorWarState.ColorWarBonus.StartWithPowerUp)
    {
      GameObject startObject = GameObject.Find("Start");
      PowerUp powerUp = this.SpawnPowerUp(startObject.transform.position, true);
      powerUp.ClickMedal();
    }
    GameObject rootVersus = GameObject.Find("RootVersus");
    yield return new WaitForSeconds(0.6f);
    if (Application.loadedLevelName == "scene_tuto_micro")
      yield return new WaitForSeconds(0.4f);
    Vector3 squadPosition = UI.Instance.ShowCurrentSquad();
    UI.Instance.SetCameraPosition(squadPosition);
    UI.Instance.SetCamSize(35f);
    if (GameTools.Player != null && GameTools.Player.TutorialStep == 8)
      UI.Instance.ForceCameraPosition = false;
    if (rootVersus != null)
      CameraFade.StartAlphaFade(Color.black, false, 1f, 0.0f, null);
    yield return new WaitForSeconds(1f);
    this.StartCoroutine(CameraFade.ShowFadeE(CommonLoader.Instance.TransitionType));
    yield return new WaitForSeconds(0.2f);
    UI.Instance.FadeCamSize(15f);
    yield return new WaitForSeconds(0.8f);
    // The more-soldiers bonus holds State in Cinematic until its extra soldiers have been added
    // further down.
    if (Application.loadedLevelName != "scene_tuto_micro" && (ColorWarState.CurrentBonus == null || ColorWarState.CurrentBonus.BonusType != ColorWarState.ColorWarBonus.MoreSoldiers))
      this.State = ClassicGameplay.GameState.Playing;
    CameraFade.StartAlphaFade(Color.black, true, 0.05f, 0.0f, null);
    if (rootVersus != null)
      UnityEngine.Object.Destroy(rootVersus);
    // At tutorial step 17 with division enabled, input is held in Cinematic while the pinch
    // tutorial runs, then play resumes.
    if (GameTools.Player != null && GameTools.Player.TutorialStep == 17 && GlobalsVariables.DividEnable)
    {
      this.State = ClassicGameplay.GameState.Cinematic;
      yield return this.StartCoroutine(this.ShowDivideTuto());
      this.State = ClassicGameplay.GameState.Playing;
    }
    yield return new WaitForSeconds(1f);
    // Three extra soldiers are created 4 units behind the first squad's center of mass, merged
    // into it, and the center is recomputed. Play starts about 3 seconds after this branch begins.
    if (ColorWarState.CurrentBonus != null && ColorWarState.CurrentBonus.BonusType == ColorWarState.ColorWarBonus.MoreSoldiers)
    {
      yield return new WaitForSeconds(1f);
      List<Vector3> formation = new List<Vector3>();
      formation.Add(new Vector3(2f, 0.0f, -4f));
      formation.Add(new Vector3(0.0f, 0.0f, -4f));
      formation.Add(new Vector3(-2f, 0.0f, -4f));
      Squad squad = SoldiersManager.Instance.GetSquad(0);
      Squad bonusSquad = SoldiersManager.Instance.CreateASquadOf(null, 0, squad.CenterOfMass, formation, 1, false, string.Empty, false, false, true, true);
      SoldiersManager.Instance.MergeSquads(bonusSquad, squad, false);
      squad.ComputeCenterOfMass();
      AudioController.Play("Gui_Bonus_AddSoldiers_Spawn");
      yield return new WaitForSeconds(1f);
      this.State = ClassicGameplay.GameState.Playing;
    }
    if (Application.loadedLevelName != "scene_tuto_micro")
      GoAction.CreateGo(CommonLoader.Instance.InitialDirection);
    if (GameTools.Player != null && GameTools.Player.TutorialStep == 8)
      Analytics.Instance.FirstTrainingAttackStart(true, LevelAttack.PlayerToAttack.ColorID, MercenariesManager.MercenarySelected);
    else
      Analytics.Instance.AttackStart(true);
    if (Application.loadedLevelName.Contains("Boss") && ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Test)
      SuccesManager.Instance.AddVarData("AP039", 1);
  }

  /// <summary>
  /// Public coroutine for the caller to run after Initialize. It only does anything at tutorial
  /// step 8.
  /// </summary>
  public IEnumerator PostInitialize()
  {
    if (GameTools.Player != null && GameTools.Player.TutorialStep == 8)
      yield return this.StartCoroutine(this.TutorialPreview());
  }

  /// <summary>
  /// Five seconds in, the presence of a mercenary is recorded as 1. SetVictory later records 2 if a
  /// mercenary is still alive at victory.
  /// </summary>
  private IEnumerator CheckStartWithAMercenary()
  {
    yield return new WaitForSeconds(5f);
    if (MercenariesManager.GetCurrentMercenary() != null)
      SuccesManager.Instance.SetVarData("AP004", 1, false);
  }

  /// <summary>
  /// The camera snaps to the bomb within 0.01 seconds, falling back to the origin if no bomb
  /// exists, then glides to the squad over 4 seconds after a 5 second hold. A "terrainsParent"
  /// object must exist in the scene.
  /// </summary>
  private IEnumerator TutorialPreview()
  {
    this.State = ClassicGameplay.GameState.Cinematic;
    Vector3 bombPosition = Vector3.zero;
    GameObject terrainsParent = GameObject.Find("terrainsParent");
    Transform bomb = terrainsParent.transform.FindChild("Bomb(Clone)");
    if (bomb != null)
      bombPosition = bomb.position;
    UI.Instance.MoveDuration = 0.01f;
    UI.Instance.InitialiseCameraMovement();
    UI.Instance.CameraForcedPosition = bombPosition;
    UI.Instance.ForceCameraPosition = true;
    yield return new WaitForSeconds(5f);
    UI.Instance.MoveDuration = 4f;
    UI.Instance.InitialiseCameraMovement();
    UI.Instance.CameraForcedPosition = SoldiersManager.Instance.GetSquad(0, 0).CenterOfMass;
  }

  /// <summary>
  /// Waits, checking every 0.1 seconds, until TexturesModifier is done. It then activates the
  /// reserve, takes the reserve's panel through a one-frame disable and enable cycle, and
  /// re-applies the Reserve2 sprite name after a second. Finally it flags the gauge for refresh.
  /// </summary>
  private IEnumerator ActivateGauge()
  {
    while (!TexturesModifier.IsDone)
      yield return new WaitForSeconds(0.1f);
    GameObject reserveManager = GameObject.Find("reserveManager");
    reserveManager.GetComponent<ReserveManager>().ActiveReserve(true);
    GameObject panel = reserveManager.GetComponentInParent<UIPanel>().gameObject;
    panel.SetActive(false);
    yield return new WaitForEndOfFrame();
    panel.SetActive(true);
    yield return new WaitForSeconds(1f);
    GameObject reserve = GameObject.Find("Reserve2");
    if (reserve != null)
    {
      UISprite sprite = reserve.GetComponent<UISprite>();
      string spriteName = sprite.spriteName;
      sprite.spriteName = string.Empty;
      sprite.spriteName = spriteName;
    }
    this.m_needRefreshReserve = true;
  }

  /// <summary>
  /// The low-soldier check and the Pause button hiding run every frame whatever the state; the rest
  /// runs only while Playing. An emptied current squad is swapped for squad 0 of team 0. If no
  /// current squad remains after that, the game is over.
  /// </summary>
  private void Update()
  {
    if (ScoringLevel.LocalCurrentSolidier < 4.0 && !this.m_playingLooseMusic)
      this.m_playingLooseMusic = true;
    if (Application.loadedLevelName == "scene_tuto_micro" || GameTools.Player != null && GameTools.Player.TutorialStep < 13)
    {
      GameObject gameObject = GameObject.Find("Pause");
      if (gameObject != null)
        gameObject.SetActive(false);
    }
    if (this.State != ClassicGameplay.GameState.Playing)
      return;
    if (this.m_tmpSoldierKillCount > 0)
      this.m_sendSuccesInfoTimer -= Time.deltaTime;
    if (this.m_sendSuccesInfoTimer < 0.0)
      this.PushLocalInfoToSucces();
    if (this.m_needRefreshReserve)
    {
      this.UpdateGaugeSprite();
      this.m_needRefreshReserve = false;
    }
    if (SoldiersManager.Instance.CurrentSquad != null && SoldiersManager.Instance.CurrentSquad.Count == 0)
      SoldiersManager.Instance.SelectSquad(SoldiersManager.Instance.GetSquad(0, 0));
    if (SoldiersManager.Instance.CurrentSquad != null)
      return;
    this.GameOver();
  }

  /// <summary>
  /// Sends the batched soldier kills to the achievement and daily quest systems, then zeroes the
  /// batch and re-arms the 20 second timer.
  /// </summary>
  private void PushLocalInfoToSucces()
  {
    SuccesManager.Instance.AddVarData("AA003", this.m_tmpSoldierKillCount, false, true);
    DailyQuestSingleton.Instance.PushDailyQuest("M1001", this.m_tmpSoldierKillCount);
    this.m_tmpSoldierKillCount = 0;
    this.m_sendSuccesInfoTimer = 20f;
  }

  /// <summary>
  /// Used by both SetGameOver and SetVictory, so pending kills are sent before the achievement data
  /// is pushed to the database.
  /// </summary>
  private void PushInfoToSucces()
  {
    this.PushLocalInfoToSucces();
    SuccesManager.Instance.PushToDataBase(false);
  }

  /// <summary>
  /// Waits the given time, fades to black over 1 second, then loads the level with
  /// SceneManager.ForcedAwake set.
  /// </summary>
  private IEnumerator LoadLevelGiveUp(string level, float time)
  {
    yield return new WaitForSeconds(time);
    CameraFade.StartAlphaFade(Color.black, false, 1f, 0.0f, null);
    yield return new WaitForSeconds(1f);
    SceneManager.ForcedAwake = true;
    LoadingScreen.LoadLevel(level);
  }

  /// <summary>
  /// SetGameOver does nothing if play has already ended, but the load of CreationMap six seconds
  /// later is always scheduled. This path never starts Restart, so OnFinishAttack is skipped.
  /// </summary>
  public void GiveUp()
  {
    SuccesManager.Instance.SetVarData("AP016", 1, false);
    this.SetGameOver();
    ColorTool.SetColorForCreationMap();
    this.StartCoroutine(this.LoadLevelGiveUp("CreationMap", 6f));
  }

  /// <summary>
  /// Loads the additive "Pinch" scene and waits 1 second for its objects to exist. It sets up the
  /// tutorial text pages on the hand root's button, advances the tutorial to step 18 and pauses.
  /// The QuitPinch collider stays disabled while the tutorial pause holds. The coroutine then waits
  /// until the pinch root is gone or inactive.
  /// </summary>
  private IEnumerator ShowDivideTuto()
  {
    yield return new WaitForSeconds(2.5f);
    Application.LoadLevelAdditive("Pinch");
    yield return new WaitForSeconds(1f);
    UILabel tutoText = GameObject.Find("TutoTxt").GetComponent<UILabel>();
    GameObject blackBackground = GameObject.Find("BlackBG");
    TweenAlpha.Begin(blackBackground, 0.2f, 1f);
    tutoText.OriginalText = "Tuto_59";
    GameObject handRoot = GameObject.Find("HandRoot");
    PauseButtonValider button = handRoot.transform.Find("Camera/Panel/bottom/container/button").GetComponent<PauseButtonValider>();
    button.LabelToWrite = tutoText;
    button.TutoTextPages.Add("Tuto_60");
    button.TutoTextPages.Add("Tuto_61");
    button.PauseMethod = new PauseButtonValider.PauseCallMethod(button.TutoMicroDisableMethod);
    GameTools.Player.TutorialStep = 18;
    this.TutoPause = true;
    yield return new WaitForSeconds(1f);
    GameObject quitPinch = GameObject.Find("QuitPinch");
    if (quitPinch != null && quitPinch.collider != null)
      quitPinch.collider.enabled = !this.TutoPause;
    yield return this.StartCoroutine(this.WaitForPinch());
  }

  /// <summary>
  /// The root is looked up once. The loop ends when it is destroyed, deactivated, or was never
  /// found.
  /// </summary>
  private IEnumerator WaitForPinch()
  {
    GameObject pinchRoot = GameObject.Find("PinchRoot");
    while (pinchRoot != null && pinchRoot.activeInHierarchy)
      yield return new WaitForSeconds(0.1f);
  }

  /// <summary>
  /// Does nothing past tutorial step 12. At step 8 it shows a text, pauses 3 seconds later, and
  /// waits for the pause to be lifted. Once paused the time scale is 0, so each 0.1 second wait
  /// only completes after unpausing resets it to 1. It then mutes three audio categories and moves
  /// to step 9.
  /// </summary>
  private IEnumerator VerifyTutoMacroText()
  {
    if (GameTools.Player == null || GameTools.Player.TutorialStep > 12)
      yield break;
    UILabel tutoText = GameObject.Find("TutoTxt").GetComponent<UILabel>();
    if (GameTools.Player != null && GameTools.Player.TutorialStep == 8)
    {
      tutoText.OriginalText = "Tuto_24";
      yield return new WaitForSeconds(3f);
      this.TutoPause = true;
      while (this.TutoPause)
        yield return new WaitForSeconds(0.1f);
      AudioController.SetCategoryVolume("musics", 0.0f, 0.0f, true);
      AudioController.SetCategoryVolume("foleys", 0.0f, 0.0f, true);
      AudioController.SetCategoryVolume("misc", 0.0f, 0.0f, true);
      GameTools.Player.TutorialStep = 9;
    }
    if (GameTools.Player != null)
    {
      ScenesManager.LastScene = null;
      if (GameTools.Player.TutorialStep != 9)
        GameTools.Player.Color = ColorTool.GetColorForTraining(GameTools.Player.ColorID);
    }
  }

  /// <summary>
  /// The game-ended flag and the tutorial analytics are set even when play has already ended; the
  /// rest runs only on the first end while Playing. In boss fights the boss's remaining life is
  /// checked: 0.9 or more, and 0.1 or less, each bump a different achievement variable. The next
  /// scene follows 3.5 seconds later through Restart.
  /// </summary>
  public void GameOver()
  {
    PowerUpsManager.PlayingPowerUpMusic = 0;
    AudioController.Stop("Misc_Special_PowerUp_End");
    this.GameEnded = true;
    this.SendTutoGameAnalytics(false);
    if (this.State != ClassicGameplay.GameState.Playing)
      return;
    this.SetGameOver();
    if (ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Fight || ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Challenge)
    {
      GameObject gameObjectWithTag = GameObject.FindGameObjectWithTag("BossRender");
      if (gameObjectWithTag != null)
      {
        BossGenericMonoBehavior component = gameObjectWithTag.GetComponent<BossGenericMonoBehavior>();
        if (component != null)
        {
          float remainingLifePercent = component.GetRemainingLifePercent();
          UnityEngine.Debug.Log("life Percent: " + remainingLifePercent);
          if ((double) remainingLifePercent >= 0.899999976158142)
            SuccesManager.Instance.AddVarData("AA028", 1, false);
          if ((double) remainingLifePercent <= 0.100000001490116)
            SuccesManager.Instance.AddVarData("AA027", 1, false);
        }
      }
    }
    this.StartCoroutine(this.Restart(3.5f));
  }

  /// <summary>
  /// Does nothing unless State is Playing, so it runs at most once per match. AssaultDuration is in
  /// whole seconds, truncated: a start at 12.3 and an end at 95.9 give 83.
  /// </summary>
  public void SetGameOver()
  {
    if (this.State != ClassicGameplay.GameState.Playing)
      return;
    ScoringLevel.AssaultDuration = (int) ((double) Time.time - this.m_timeStartAssault);
    ScoringLevel.SetRank(true);
    CommonLoader.Instance.SetEndFade();
    Medal.DestroyMedals();
    GameHistoriesManager.Instance.AddAttackerGameOver();
    GameHistoriesManager.Instance.StopHistory();
    SoldiersManager.Instance.RemoveAllBubble();
    this.State = ClassicGameplay.GameState.GameOver;
    this.PushInfoToSucces();
    AttackState.Instance.Victory = false;
    UI.Instance.GameOver.SetActive(true);
    GenericTool.TweenScaleBump(UI.Instance.GameOver, 2.2f * Vector3.one, 0.2f, 1.2f, 0.9f);
    this.StartCoroutine(this.ClearUIFeedback(UI.Instance.GameOver));
    ScoringLevel.Win = false;
    AudioController.Play("Mus_Jingle_Loose");
  }

  /// <summary>
  /// Overwrites the scoring references and counters with fixed values before going through the
  /// normal victory path, so it too requires State Playing.
  /// </summary>
  public void CheatVictory()
  {
    Camera.main.orthographicSize = 32f;
    ScoringLevel.MedalReference = 100;
    ScoringLevel.LocalTotalSoldier = 100;
    ScoringLevel.ComboReference = 100;
    ScoringLevel.TimeReference = 300;
    ScoringLevel.LocalMedalCount = 150;
    ScoringLevel.LocalCurrentSolidier = 100;
    ScoringLevel.LocalComboCount = 150;
    this.SetVictory();
  }

  public void SetWarning(bool active)
  {
    if (active)
      UI.Instance.Warning.GetComponent<BossWarning>().StartDisplay(GameTools.EnemyColor);
    else
      UI.Instance.Warning.GetComponent<BossWarning>().StopDisplay();
  }

  /// <summary>
  /// Only sent at tutorial step 8. Without map scoring data, the rank "Z" and -1 points are sent.
  /// </summary>
  private void SendTutoGameAnalytics(bool win)
  {
    if (GameTools.Player == null || GameTools.Player.TutorialStep != 8)
      return;
    string playerRank = "Z";
    int totalPoints = -1;
    if (ScoringLevel.MapScoringData != null)
    {
      int numStars = 0;
      playerRank = ScoringLevel.ComputeFinalRank(ScoringLevel.MapScoringData.TotalPoints, ref numStars);
      totalPoints = ScoringLevel.MapScoringData.TotalPoints;
    }
    Analytics.Instance.FirstTrainingAttackEnd(false, LevelAttack.CurrentMapToAttackSelected, CommonLoader.Instance.DifficultyIndex, MercenariesManager.MercenarySelected, LevelAttack.PlayerToAttack.ColorID, win, 0, ScoringLevel.LocalMedalCount, 0, playerRank, LevelAttack.PlayerToAttack.Level, LevelAttack.PlayerToAttack.Elo, totalPoints, ScoringLevel.LocalMedalCount, ScoringLevel.AssaultDuration, ScoringLevel.LocalComboCount, ScoringLevel.LocalCurrentSolidier, ScoringLevel.LocalTotalSoldier);
  }

  /// <summary>
  /// Does nothing unless State is Playing. Surviving units are summed over every squad of team 0,
  /// and exactly one survivor triggers an achievement check. The next scene follows 5 seconds later
  /// through Restart.
  /// </summary>
  public void SetVictory()
  {
    if (this.State != ClassicGameplay.GameState.Playing)
      return;
    this.GameEnded = true;
    this.SendTutoGameAnalytics(true);
    PowerUpsManager.PlayingPowerUpMusic = 0;
    PowerUpsManager.LockLogistic = true;
    AudioController.Stop("Misc_Special_PowerUp_End");
    if (Rain.Instance != null)
      Rain.Instance.StopRain();
    CommonLoader.Instance.PlayFireworks();
    Medal.DestroyMedals();
    this.State = ClassicGameplay.GameState.Victory;
    this.PushInfoToSucces();
    ScoringLevel.Win = true;
    GameHistoriesManager.Instance.AddAttackerVictory();
    GameHistoriesManager.Instance.StopHistory();
    UI.Instance.Victory.SetActive(true);
    GenericTool.TweenScaleBump(UI.Instance.Victory, 2.2f * Vector3.one, 0.2f, 1.2f, 0.9f);
    this.StartCoroutine(this.ClearUIFeedback(UI.Instance.Victory));
    if (ScoringLevel.Win)
    {
      int survivors = 0;
      foreach (Squad squad in SoldiersManager.Instance.GetSquads(0))
        survivors += squad.Count;
      if (survivors == 1)
        SuccesManager.Instance.CallVerifySucces("AA009", 1, false);
    }
    ScoringLevel.AssaultDuration = (int) ((double) Time.time - this.m_timeStartAssault);
    ScoringLevel.SetRank(true);
    AttackState.Instance.Victory = true;
    Mercenary currentMercenary = SoldiersManager.Instance.GetCurrentMercenary();
    if (currentMercenary != null)
      SuccesManager.Instance.SetVarData("AP004", 2, false);
    TutoSkip.SkipEnabled = false;
    this.StartCoroutine(this.Restart(5f));
    AudioController.Play("Bark_Ply_Victory_Rnd");
    AudioController.Play("Mus_Jingle_Win");
  }

  /// <summary>
  /// A lighter victory used by the tutorial. It starts no Restart and shows no victory banner, and
  /// it sets seven medals to add.
  /// </summary>
  public void SetTutoVictory()
  {
    if (this.State != ClassicGameplay.GameState.Playing)
      return;
    LevelCreation.ShowFade = true;
    this.State = ClassicGameplay.GameState.Victory;
    ScoringLevel.Win = true;
    GameHistoriesManager.Instance.StopHistory();
    ScoringLevel.MedalToAdd = 7;
    TutoSkip.SkipEnabled = false;
    AudioController.Play("Bark_Ply_Victory_Rnd");
    AudioController.Play("Mus_Jingle_Win");
  }

  /// <summary>
  /// The top corner anchors are hidden at once even when obj is null. Otherwise obj and each of its
  /// sprites fade out over 0.5 seconds after a 3 second hold, and obj is then deactivated.
  /// </summary>
  public IEnumerator ClearUIFeedback(GameObject obj)
  {
    UI.Instance.AnchorTopLeft.SetActive(false);
    UI.Instance.AnchorTopRight.SetActive(false);
    if (obj == null)
      yield break;
    yield return new WaitForSeconds(3f);
    TweenAlpha.Begin(obj, 0.5f, 0.0f);
    foreach (UISprite sprite in obj.GetComponentsInChildren<UISprite>())
      TweenAlpha.Begin(sprite.gameObject, 0.5f, 0.0f);
    yield return new WaitForSeconds(0.5f);
    obj.SetActive(false);
  }

  /// <summary>
  /// Needs a "HandTutoUI" object with a SpriteAnimable child. The login scene is loaded additively,
  /// on top of the current one.
  /// </summary>
  public void LoadLoginScene()
  {
    GameObject.Find("HandTutoUI").GetComponentInChildren<SpriteAnimable>().PlayAnimation("Hide");
    Application.LoadLevelAdditive("Login");
    this.StartCoroutine(this.LoginScene_Coroutine());
  }

  /// <summary>
  /// Fades the top corner sprites over 0.3 seconds, then clears the victory banner the same way
  /// SetVictory does.
  /// </summary>
  private IEnumerator LoginScene_Coroutine()
  {
    yield return new WaitForSeconds(0.2f);
    foreach (UISprite sprite in UI.Instance.AnchorTopLeft.GetComponentsInChildren<UISprite>())
      TweenAlpha.Begin(sprite.gameObject, 0.3f, 0.0f);
    foreach (UISprite sprite in UI.Instance.AnchorTopRight.GetComponentsInChildren<UISprite>())
      TweenAlpha.Begin(sprite.gameObject, 0.3f, 0.0f);
    yield return new WaitForSeconds(0.3f);
    this.StartCoroutine(this.ClearUIFeedback(UI.Instance.Victory));
  }

  /// <summary>
  /// After the delay, the tutorial text step runs first. The pool is cleared before any scene
  /// change. The micro tutorial reloads itself on a loss and goes to LevelAttack on a win; every
  /// other scene continues in OnFinishAttack.
  /// </summary>
  private IEnumerator Restart(float timer)
  {
    yield return new WaitForSeconds(timer);
    yield return this.StartCoroutine(this.VerifyTutoMacroText());
    PoolManager.Instance.Clear();
    if (Application.loadedLevelName == "scene_tuto_micro")
    {
      if (!ScoringLevel.Win)
      {
        Application.LoadLevel("scene_tuto_micro");
      }
      else
      {
        SceneManager.ForcedAwake = true;
        Application.LoadLevel("LevelAttack");
      }
    }
    else
      this.StartCoroutine(this.OnFinishAttack());
  }

  /// <summary>
  /// Routing: outside Challenge and Test, with no player or a tutorial step past 9, the Scoring
  /// scene is added. A loss in Challenge or Test adds BossRetry. Everything else, meaning a win in
  /// Challenge or Test or a tutorial at step 9 or below, fades out and loads CreationMap.
  /// </summary>
  private IEnumerator OnFinishAttack()
  {
    if (GameTools.Player != null && GameTools.Player.TutorialStep > 9)
      SuccesManager.Instance.AddVarData("AD012", 1, true);
    SuccesManager.Instance.CallVerifySucces("AA000", 1, false);
    if (ScoringLevel.Win)
    {
      if (ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.None || ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Fight)
      {
        SuccesManager.Instance.AddVarData("AA001", 1, false);
        SuccesManager.Instance.AddVarData("AA013", 1, false);
        DailyQuestSingleton.Instance.PushDailyQuest("M1028", 1);
        if (LevelAttack.PlayerToAttack != null)
          SuccesManager.Instance.CheckAllColorAttacked(LevelAttack.PlayerToAttack.ColorID);
      }
      if (GlobalsVariables.Stealth)
        DailyQuestSingleton.Instance.PushDailyQuest("M3010", 1);
      MercenariesManager.MercenaryInfos mercenary = MercenariesManager.GetCurrentMercenary();
      if (mercenary != null)
        DailyQuestSingleton.Instance.SetSpecificInfo("M3011", mercenary.Index);
    }
    else
    {
      // On a loss this variable is set back to 0 and the quest is reset, while a win above adds 1
      // to each.
      SuccesManager.Instance.SetVarData("AA013", 0, false);
      DailyQuestSingleton.Instance.ResetQuest("M1028");
    }
    bool isChallengeOrTest = ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Challenge || ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Test;
    if (!isChallengeOrTest && (GameTools.Player == null || GameTools.Player.TutorialStep > 9))
    {
      // Achievement display is paused, and note results are checked on a win, before the Scoring
      // scene loads additively. Fireworks stop once that load completes.
      SuccesManager.Instance.PauseSuccesOnly = true;
      yield return new WaitForSeconds(0.5f);
      if (ScoringLevel.Win)
      {
        SuccesManager.Instance.CheckNoteSucces(ScoringLevel.GetAllResults());
        SuccesManager.Instance.CheckSubNoteSucces(ScoringLevel.GetDetailResult());
      }
      yield return Application.LoadLevelAdditiveAsync("Scoring");
      FireWorksManager.Instance.Stop();
    }
    else if (!ScoringLevel.Win && isChallengeOrTest)
    {
      yield return Application.LoadLevelAdditiveAsync("BossRetry");
    }
    else
    {
      CameraFade.StartAlphaFade(Color.black, false, 2f, 0.5f, null);
      yield return new WaitForSeconds(2f);
      LoadingScreen.LoadLevel("CreationMap");
    }
  }

  /// <summary>
  /// The boost is the sum of percentage bonuses: one when the team has no more soldiers than the
  /// emergency threshold, one while a capture is in progress. With quantity 1 and boosts of 50 and
  /// 20, gain = 1 × 1.7 = 1.7. The batched kill count uses the raw quantity, not the boosted gain.
  /// </summary>
  public void AddGauge(float quantity, bool isSoldier = false)
  {
    float boost = 0.0f;
    int soldierCount = SoldiersManager.Instance.GetTeamSoldierCount(0);
    if (soldierCount <= GlobalsVariables.SoldierEmergencyTreshold)
      boost += GlobalsVariables.SupportBoostOnEmergency / 100f;
    if (this.IsDefendingCircle())
      boost += GlobalsVariables.DefenseSupportBoost / 100f;
    float gain = (float) ((double) quantity * (1.0 + (double) boost));
    this.m_nbKills = this.m_nbKills + gain;
    if (isSoldier)
      this.m_tmpSoldierKillCount += (int) ((double) quantity / this.ReservePerKill);
    this.m_needRefreshReserve = true;
  }

  /// <summary>
  /// Scans the whole current history each call. More capture starts than ends means a capture is in
  /// progress, for example 3 starts against 2 ends gives true.
  /// </summary>
  public bool IsDefendingCircle()
  {
    int capturesStarted = 0;
    int capturesEnded = 0;
    foreach (GameAction action in GameHistoriesManager.Instance.GetCurentHistory().Actions)
    {
      if (action.ActionType == GameAction.GameActionType.CapturePointStart)
        ++capturesStarted;
      if (action.ActionType == GameAction.GameActionType.CapturePointEnd)
        ++capturesEnded;
    }
    return capturesStarted > capturesEnded;
  }

  /// <summary>
  /// Needs no pause, a full gauge (10 steps) and a non-empty current squad, and returns false
  /// without side effects otherwise. On success the gauge drops to 0, and 10 + SoldierSupportBoost
  /// soldiers are created around the current squad and merged into it. A squad still moving is sent
  /// back along the last drawn line.
  /// </summary>
  public bool UseReserve()
  {
    if (this.GameplayPaused)
      return false;
    Squad currentSquad = SoldiersManager.Instance.CurrentSquad;
    if (this.GetCurrentGauge() < 10 || currentSquad == null || currentSquad.Count == 0)
      return false;
    if (ScoringLevel.LocalCurrentSolidier < 4.0)
      this.m_playingLooseMusic = false;
    GameHistoriesManager.Instance.AddGainSoldierAction(10 + GlobalsVariables.SoldierSupportBoost);
    ++this.m_callReserveCount;
    SuccesManager.Instance.AddVarData("AA006", 1, false, true);
    // The call counter is per match, so every call from the fifth on triggers this check.
    if (this.m_callReserveCount >= 5)
      SuccesManager.Instance.CallVerifySucces("AA007", 5, false);
    AudioController.Play("Gui_Bonus_Start");
    AudioController.Play("Mus_Jingle_Bonus_Start");
    this.m_nbKills = 0.0f;
    this.m_needRefreshReserve = true;
    GameObject.Find("Reserve2").transform.Find("filled").gameObject.SetActive(false);
    int count = 10 + GlobalsVariables.SoldierSupportBoost;
    ScoringLevel.LocalTotalSoldier = ScoringLevel.LocalTotalSoldier + count;
    ScoringLevel.LocalCurrentSolidier = ScoringLevel.LocalCurrentSolidier + count;
    Squad squad = SoldiersManager.Instance.CreateSquadOfAroundAnotherSquad(count, null, 0, currentSquad);
    // A fresh shoot-rate boost starts unless a power-up is running with at least ShootRateDuration
    // left, or is a Logistic one. With a duration of 10, 4 seconds left starts a new boost, while
    // 12 left does not. When no new boost starts, the new units copy the squad's unit size and
    // power-up animations instead.
    bool startShootRateBoost = true;
    GameObject gameObject = GameObject.Find("PowerUpConsumption");
    if (gameObject != null && GlobalsVariables.ShootRateBoost)
    {
      float timeLeft = gameObject.GetComponent<PowerUpConsumption>().GetTimeLeft();
      startShootRateBoost = (double) timeLeft < GlobalsVariables.ShootRateDuration && gameObject.GetComponent<PowerUpConsumption>().GetPowerUpType() != PowerUpsManager.PowerUpsType.Logistic;
    }
    if (!startShootRateBoost)
    {
      float unitSizeX = currentSquad.FirstUnit.UnitSizeX;
      float unitSizeY = currentSquad.FirstUnit.UnitSizeY;
      foreach (Unit unit in squad.Units)
      {
        unit.UnitSizeX = unitSizeX;
        unit.UnitSizeY = unitSizeY;
      }
      PowerUpsManager.Instance.AddAnimations(squad);
    }
    squad.Invulnerable = currentSquad.Invulnerable;
    squad.InvulnerableTuto = currentSquad.InvulnerableTuto;
    SoldiersManager.Instance.MergeSquads(squad, currentSquad, false);
    currentSquad.ComputeCenterOfMass();
    if (currentSquad.IsMoving())
      SoldiersManager.Instance.MoveSquad(currentSquad, UI.Instance.LastLine, false);
    if (startShootRateBoost && GlobalsVariables.ShootRateBoost)
      PowerUpsManager.Instance.PowerUpConsumption(PowerUpsManager.PowerUpsType.ShootFrequency, GlobalsVariables.ShootRateDuration, PowerUpsManager.PowerUpsType.ShootFrequency, false);
    return true;
  }

  /// <summary>
  /// Same merge and shoot-rate logic as UseReserve, for any squad and count. It skips the gauge
  /// check, the gauge reset, the reserve achievements and the sounds.
  /// </summary>
  public void AddSoldiers(Squad squad, int count)
  {
    GameHistoriesManager.Instance.AddGainSoldierAction(count);
    ScoringLevel.LocalTotalSoldier = ScoringLevel.LocalTotalSoldier + count;
    ScoringLevel.LocalCurrentSolidier = ScoringLevel.LocalCurrentSolidier + count;
    Squad addedSquad = SoldiersManager.Instance.CreateSquadOfAroundAnotherSquad(count, null, 0, squad);
    bool startShootRateBoost = true;
    GameObject gameObject = GameObject.Find("PowerUpConsumption");
    if (gameObject != null && GlobalsVariables.ShootRateBoost)
    {
      float timeLeft = gameObject.GetComponent<PowerUpConsumption>().GetTimeLeft();
      startShootRateBoost = (double) timeLeft < GlobalsVariables.ShootRateDuration && gameObject.GetComponent<PowerUpConsumption>().GetPowerUpType() != PowerUpsManager.PowerUpsType.Logistic;
    }
    if (!startShootRateBoost)
    {
      float unitSizeX = squad.FirstUnit.UnitSizeX;
      float unitSizeY = squad.FirstUnit.UnitSizeY;
      foreach (Unit unit in addedSquad.Units)
      {
        unit.UnitSizeX = unitSizeX;
        unit.UnitSizeY = unitSizeY;
      }
      PowerUpsManager.Instance.AddAnimations(addedSquad);
    }
    addedSquad.Invulnerable = squad.Invulnerable;
    addedSquad.InvulnerableTuto = squad.InvulnerableTuto;
    SoldiersManager.Instance.MergeSquads(addedSquad, squad, false);
    squad.ComputeCenterOfMass();
    if (squad.IsMoving())
      SoldiersManager.Instance.MoveSquad(squad, UI.Instance.LastLine, false);
    if (!startShootRateBoost || !GlobalsVariables.ShootRateBoost)
      return;
    PowerUpsManager.Instance.PowerUpConsumption(PowerUpsManager.PowerUpsType.ShootFrequency, GlobalsVariables.ShootRateDuration, PowerUpsManager.PowerUpsType.ShootFrequency, false);
  }

  public int CurrentComboChain()
  {
    return this.m_currentChain;
  }

  /// <summary>
  /// A kill within TimeToCombo of the previous one extends the chain; a slower kill resets it to 0
  /// and drops nothing. Each combo kill drops min(chain + 1, 5) items, so the third quick kill
  /// (chain 2) drops 3. The stored best is chain + 1, the number of squads in the chain.
  /// </summary>
  public void SquadKilledToCombo(Vector3 leaderPosition)
  {
    if ((double) Time.time - this.m_lastKilledSquadTime <= this.TimeToCombo)
    {
      Vector3 worldPoint = Camera.main.WorldToViewportPoint(leaderPosition + new Vector3(6f, 0.0f, 6f));
      worldPoint.z = 0.0f;
      Vector3 comboPosition = UI.Instance.CameraUI.ViewportToWorldPoint(worldPoint);
      ++ScoringLevel.LocalComboCount;
      ++this.m_currentChain;
      if (this.m_currentChain >= 3L)
        AudioController.Play("Mus_Jingle_MegaCombo");
      SuccesManager.Instance.SetVarData("AA005", System.Math.Max(SuccesManager.Instance.GetVarData("AA005"), this.m_currentChain + 1), false, true);
      GameObject anchorTopLeft = GameObject.Find("AnchorTopLeft");
      // Returning here also skips the drops and the kill time update at the end of the method.
      if (anchorTopLeft == null)
        return;
      if (this.m_currentChain < this.m_currentCombo.Length)
      {
        // The popup is placed in UI space 6 units ahead of the leader on x and z. It rises along a
        // custom curve over 1.5 seconds, and its alpha holds at 1 until 0.4 and fades to 0 at 1.
        this.m_currentCombo[this.m_currentChain] = UnityEngine.Object.Instantiate(Resources.Load("Feedbacks/LeadCombo")) as GameObject;
        this.m_currentCombo[this.m_currentChain].transform.parent = this.m_medalsParent.transform;
        this.m_currentCombo[this.m_currentChain].transform.position = comboPosition;
        this.m_currentCombo[this.m_currentChain].transform.localScale = (Vector3) Vector2.one;
        Vector3 localPosition = this.m_currentCombo[this.m_currentChain].transform.localPosition;
        TweenPosition tweenPosition = TweenPosition.Begin(this.m_currentCombo[this.m_currentChain], 1.5f, localPosition);
        tweenPosition.from = localPosition;
        tweenPosition.to = localPosition + new Vector3(0.0f, 1f);
        tweenPosition.enabled = true;
        tweenPosition.animationCurve.RemoveKey(0);
        tweenPosition.animationCurve.RemoveKey(0);
        tweenPosition.animationCurve.AddKey(0.0f, 0.0f);
        tweenPosition.animationCurve.AddKey(0.5f, 120f);
        tweenPosition.animationCurve.AddKey(1f, 175f);
        tweenPosition.animationCurve.AddKey(1.5f, 205f);
        tweenPosition.ignoreTimeScale = false;
        TweenAlpha tweenAlpha = TweenAlpha.Begin(this.m_currentCombo[this.m_currentChain], 1f, 0.0f);
        tweenAlpha.from = 0.0f;
        tweenAlpha.to = 1f;
        tweenAlpha.enabled = true;
        tweenAlpha.animationCurve.RemoveKey(0);
        tweenAlpha.animationCurve.RemoveKey(0);
        tweenAlpha.animationCurve.AddKey(0.0f, 1f);
        tweenAlpha.animationCurve.AddKey(0.2f, 1f);
        tweenAlpha.animationCurve.AddKey(0.4f, 1f);
        tweenAlpha.animationCurve.AddKey(1f, 0.0f);
        tweenAlpha.ignoreTimeScale = false;
        GameObject comboNumber = this.m_currentCombo[this.m_currentChain].transform.FindChild("LeadComboNumber").gameObject;
        if (comboNumber != null && comboNumber.GetComponentInChildren<UISprite>() != null)
        {
          comboNumber.GetComponentInChildren<UISprite>().spriteName = "Combo_Number_" + this.m_currentChain;
          comboNumber.transform.localPosition = new Vector3(20f, 0.0f, 0.0f);
        }
        // Every popup of the current chain gets its removal timer reset, so they all expire
        // together one combo window after the latest kill.
        for (int index = 1; index <= this.m_currentChain; ++index)
          this.m_currentCombo[index].GetComponent<RemoveTimer>().Timer = this.TimeToCombo;
      }
      // The roll uses Random.Range(0, rollRange), whose upper bound is excluded. Halving the range
      // to 50 doubles the odds of a power-up. With a threshold of 10, the odds are 10% at 100 and
      // 20% at 50.
      int rollRange = 100;
      if (ColorWarState.HasSupportBonus(ColorWarState.ColorWarBonusSupport.PowerUpMore))
        rollRange = 50;
      for (int index = 0; index < Mathf.Min(this.m_currentChain + 1, 5); ++index)
      {
        // Once SpawnPowerUp sets DroppedPowerUp, CanSpawnPowerUp returns false, so the remaining
        // rolls in this loop fall back to medals.
        if (UnityEngine.Random.Range(0, rollRange) < PowerUpsManager.Instance.DropChance * (double) GlobalsVariables.PowerUpDropChanceUpgrade && this.CanSpawnPowerUp())
          this.SpawnPowerUp(leaderPosition, false);
        else
          this.SpawnMedal(leaderPosition);
      }
    }
    else
      this.m_currentChain = 0;
    this.m_lastKilledSquadTime = Time.time;
  }

  /// <summary>
  /// A power-up can spawn only with a player, no power-up already dropped, outside the micro
  /// tutorial, and with at least one node in the power-up tree.
  /// </summary>
  public bool CanSpawnPowerUp()
  {
    if (GameTools.Player == null || PowerUpsManager.Instance.DroppedPowerUp || (Application.loadedLevelName == "scene_tuto_micro" || PowerUpsManager.Instance.PowerUpsTreeRef.Nodes.Count <= 0))
      return false;
    return true;
  }

  /// <summary>
  /// World positions are projected to the viewport and back out through the UI camera with z
  /// zeroed, which places the card in the NGUI layer. Cards and power-ups use an offset of -3 on x
  /// and z, medals and pieces +6, so the two kinds land apart.
  /// </summary>
  public InGameCollectionCard SpawnCollectionCard(Vector3 leaderPosition)
  {
    Vector3 worldPoint = Camera.main.WorldToViewportPoint(leaderPosition - new Vector3(3f, 0.0f, 3f));
    worldPoint.z = 0.0f;
    Vector3 position = UI.Instance.CameraUI.ViewportToWorldPoint(worldPoint);
    GameObject gameObject = GameObjectExtension.Instantiate("Collection/CollectionCard", position, Quaternion.identity);
    GenericTool.SetParentNGUI(gameObject, this.m_medalsParent);
    return gameObject.GetComponentInChildren<InGameCollectionCard>();
  }

  /// <summary>
  /// Marks a power-up as dropped before it is created, which blocks further combo power-ups.
  /// </summary>
  public PowerUp SpawnPowerUp(Vector3 leaderPosition, bool noRandom = false)
  {
    PowerUpsManager.Instance.DroppedPowerUp = true;
    Vector3 worldPoint = Camera.main.WorldToViewportPoint(leaderPosition - new Vector3(3f, 0.0f, 3f));
    worldPoint.z = 0.0f;
    Vector3 position = UI.Instance.CameraUI.ViewportToWorldPoint(worldPoint);
    GameObject gameObject = GameObjectExtension.Instantiate("PowerUp/NewPowerUp", position, Quaternion.identity);
    gameObject.GetComponent<PowerUp>().NoRandom = noRandom;
    GenericTool.SetParentNGUI(gameObject, this.m_medalsParent);
    return gameObject.GetComponent<PowerUp>();
  }

  private void SpawnMedal(Vector3 leaderPosition)
  {
    Vector3 worldPoint = Camera.main.WorldToViewportPoint(leaderPosition + new Vector3(6f, 0.0f, 6f));
    worldPoint.z = 0.0f;
    Vector3 position = UI.Instance.CameraUI.ViewportToWorldPoint(worldPoint);
    GameObject gameObject = GameObjectExtension.Instantiate("NewMedal", position, Quaternion.identity);
    GenericTool.SetParentNGUI(gameObject, this.m_medalsParent);
  }

  internal void EnableReserve(bool enable)
  {
    GameObject.Find("Reserve2").SetActive(enable);
  }

  /// <summary>
  /// Goes through Instance rather than this. The result is truncated and capped at 10: NbKills 7.9
  /// with KillToNextStep 1 gives 7, and 15 gives 10.
  /// </summary>
  public int GetCurrentGauge()
  {
    return Mathf.Min(10, (int) ((double) ClassicGameplay.Instance.NbKills / ClassicGameplay.Instance.KillToNextStep));
  }

  /// <summary>
  /// Skipped while paused or after the match ends. m_nbKills is clamped to [0,
  /// ReservePercentMaxValue × 10 × KillToNextStep] and truncated, and the fill is m_nbKills / (10 ×
  /// KillToNextStep). With KillToNextStep 1, 10.6 becomes 10, so the fill is 1.0 and the gauge
  /// value is 11, the full case; 13.4 clamps to 12, for a fill of 1.2.
  /// </summary>
  private void UpdateGaugeSprite()
  {
    if (ClassicGameplay.Instance.GameplayPaused || ClassicGameplay.Instance.State == ClassicGameplay.GameState.GameOver || ClassicGameplay.Instance.State == ClassicGameplay.GameState.Victory)
      return;
    this.m_nbKills = (int) Mathf.Clamp(ClassicGameplay.Instance.NbKills, 0.0f, this.ReservePercentMaxValue * (ClassicGameplay.Instance.KillToNextStep * 10f));
    float fill = this.m_nbKills / (ClassicGameplay.Instance.KillToNextStep * 10f);
    float clampedFill = Mathf.Clamp(fill, 0.0f, this.ReservePercentMaxValue);
    int gauge = ClassicGameplay.Instance.GetCurrentGauge() + 1;
    GameObject gameObject = GameObject.Find("Reserve2");
    if (gameObject == null)
      return;
    UISprite component = gameObject.GetComponent<UISprite>();
    component.fillAmount = clampedFill;
    // A value of 11 means the gauge is full (step 10 + 1). The full case starts the scale tween
    // and shows the filled overlay; any other value restores scale 1.5 and stops the tween.
    if (gauge == 11)
    {
      gameObject.GetComponent<TweenScale>().enabled = true;
      gameObject.transform.Find("filled").gameObject.SetActive(true);
      if (this.m_lastGauge != gauge)
        AudioController.Play("Gui_Bonus_Ready");
    }
    else
    {
      gameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
      gameObject.GetComponent<TweenScale>().enabled = false;
    }
    this.m_lastGauge = gauge;
  }

  /// <summary>
  /// Looks up "MedalsParent" by name on each call instead of using the cached field. The piece's
  /// spawn animation, fall style and pillaging flag are set before it is parented into the UI.
  /// </summary>
  public void SpawnPieces(Vector3 position, bool pillagingPiece, string animationName = "Spawn", bool StraightFall = false)
  {
    Vector3 worldPoint = Camera.main.WorldToViewportPoint(position + new Vector3(6f, 0.0f, 6f));
    worldPoint.z = 0.0f;
    Vector3 piecePosition = UI.Instance.CameraUI.ViewportToWorldPoint(worldPoint);
    GameObject medalsParent = GameObject.Find("MedalsParent");
    GameObject piece = GameObjectExtension.Instantiate("MicroPiece", piecePosition, Quaternion.identity);
    piece.GetComponent<SpriteAnimable>().DefaultAnimation = animationName;
    piece.GetComponent<Piece>().StraightFall = StraightFall;
    piece.GetComponent<Piece>().IsPillagingPiece = pillagingPiece;
    GenericTool.SetParentNGUI(piece, medalsParent);
  }

  /// <summary>
  /// Cinematic blocks the Playing-only logic in Update and the end methods. GameOver and Victory
  /// are final: every end method returns early once either is set.
  /// </summary>
  public enum GameState
  {
    Cinematic,
    Playing,
    GameOver,
    Victory,
  }

  /// <summary>
  /// This class only assigns Fight. It reads Challenge and Test to decide the end-of-match routing
  /// and the boss life checks.
  /// </summary>
  public enum BossModeState
  {
    None,
    Fight,
    Challenge,
    Test,
  }
}
