/*
 * Runs a scripted, step-based tutorial for the boss workshop, driven by the player's BossTutoStep.
 * Each frame, Update refreshes the two menu buttons when the step changes. At step 2 it starts the
 * main tutorial coroutine. At step 4 it advances to 5 and starts the closing coroutine. Both
 * coroutines poll LevelCreation state, find the workshop instance by its clone name, and move
 * through pointer placement, text pages and waits on the static TutoMacroManager.WaitPlayerInput
 * flag. FindHandRoot fills the hand and text fields that every hand and text call reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BossTuto : MonoBehaviour {
	public GameObject			WorkshopButton = null;
	public GameObject			DailyBossButton = null;
	/// <summary>
	/// Hand manager, animator and text drawer are all filled by FindHandRoot and read by the hand
	/// and text helpers.
	/// </summary>
	private TutorialHandManager m_handManager = null;
	private SpriteAnimable		m_handAnimator = null;
	private TutoMacroTextDrawer m_textDrawer = null;
	/// <summary>
	/// Set by FindHandRoot; the step-2 branch checks it so the lookup starts only once.
	/// </summary>
	private bool				m_initialized = false;
	private BossWorkShopRoot	m_bossWorkshop = null;
	private TutoMacroManager	m_tutoManager = null;
	/// <summary>
	/// Set when PlayTutorial starts and not cleared in this class, so the step-2 branch launches
	/// the tutorial once per component.
	/// </summary>
	private bool				m_playingTuto = false;
	/// <summary>
	/// Public flag; when set, the next Update outside step 4 resets the boss tutorial to step 0 and
	/// clears the flag.
	/// </summary>
	public  bool				TMPNEEDTUTO	= false;

	private bool				m_initialised = false;

	/// <summary>
	/// Starts at -1, which differs from any step of 0 or more, so the first Update with a player
	/// always refreshes the buttons.
	/// </summary>
	private int					m_previousTutoVar = -1;

	/* change le visuel du bouton et la valeur de la tuto var */
	private void Update() {
		if (GameTools.Player == null) {
			return ;
		}

		int	tutoStep = GameTools.Player.BossTutoStep;

		if (tutoStep != m_previousTutoVar) {
			m_initialised = true;
			m_previousTutoVar = tutoStep;

			// Workshop button is enabled only from step 2. Daily boss button is locked only below
			// step 1. Example: at step 1 the workshop is disabled and the daily boss is unlocked.
			WorkshopButton.GetComponent<BossWorkshopButton>().Enable(tutoStep > 1);
			DailyBossButton.GetComponent<BossChallengeButton>().SetLock(tutoStep < 1);

		}

		// While a creation sub-menu is open, the tutorial logic is skipped unless that menu is the
		// boss workshop.
		if (LevelCreationSubMenus.MenuActivated == true && GameObject.Find("BossWorkshop(Clone)") == null)
			return ;

		// The step is moved to 5 before the coroutine starts, so later frames take the else branch
		// and never start PlayFinishTuto twice.
		if (tutoStep == 4) {
			if (!LevelCreation.Instance.InitLevelFinished)
				return ;
			
			GameTools.Player.ClearBossData();
			
			GameTools.Player.BossTutoStep = 5; // FINAL STEP
			StartCoroutine(PlayFinishTuto());
		} else {
			// The reset returns at once, so the tutorial can only start on a later frame, once the
			// step is 2 again.
			if (TMPNEEDTUTO == true) {
				GameTools.Player.BossStatus = NetworkPlayer.BossState.NeverUsed;
				GameTools.Player.BossTutoStep = 0;
				TMPNEEDTUTO = false;
				return ;
			}

			// The loop returns on its first pass, so it acts as a single check: the start is
			// retried on the next frame until the level has finished loading and is in Normal
			// state.
			if ((tutoStep == 2) && !m_playingTuto) {
				while (LevelCreation.Instance.InitLevelFinished == false)
					return ;
				if (LevelCreation.Instance.State != LevelCreation.LevelCreationState.Normal)
					return ;

				// FindHandRoot is started, not awaited. Its first part runs at once and sets the
				// hand manager and animator before PlayTutorial reaches its first hand call.
				if (!m_initialized) {
					StartCoroutine(FindHandRoot());
				}
				
				m_playingTuto = true;
				TMPNEEDTUTO = false;
				// Boss save data is emptied before the tutorial assembles its own modules.
				GameTools.Player.SaveBossData = BossSaveData.EmptyData;
				StartCoroutine(PlayTutorial());
			}
		}
	}

	/* Tuto d'apparition du boss pour la premiere fois */
	IEnumerator PlayTutorial() {
		// Waits for the level, switches LevelCreation to Tutorial state and disables the tutorial
		// manager's buttons. It then guides the player through opening the workshop, placing
		// modules, picking an inventory item, upgrading, equipping and testing. Text pages are
		// mostly fire-and-forget, so the script continues while they show. Player actions are
		// awaited by setting WaitPlayerInput and polling until it is cleared.
		while (LevelCreation.Instance.InitLevelFinished == false)
			yield return new WaitForSeconds(0.1f);
		
		while (LevelCreation.Instance.State != LevelCreation.LevelCreationState.Normal)
			yield return new WaitForSeconds(0.1f);
		
		LevelCreation.Instance.State = LevelCreation.LevelCreationState.Tutorial;
		
		m_tutoManager = FindObjectOfType<TutoMacroManager>();
		m_tutoManager.EnableAllButtons(false, true);
		
		CreationCameraUpdater.DisableCamera = false;
		CreationCameraUpdater.DontBlockCamera = false;
		
		// Appeler le Boss en haut a droite du screen
		Camera	finalCam = GameObject.FindGameObjectWithTag("FinalCamera").GetComponent<Camera>();
		HandPointTarget(WorkshopButton, finalCam, new Vector3(-0.0f, 0.08f, 0.0f), "PointBL");
		WorkshopButton.GetComponent<UIButton>().enabled = true;

		if (LevelCreation.Instance == null) {
			Debug.LogError("===");
		}

		if (WorkshopButton == null || WorkshopButton.GetComponent<UIButton>() == null) {
			Debug.LogError("==... " + WorkshopButton + ", " + WorkshopButton.GetComponent<UIButton>());			
		}

		if (finalCam == null) {
			Debug.LogError("=.= " + finalCam);
		}

		// The workshop button's collider stays off for one second after the pointer appears, then
		// is re-enabled.
		WorkshopButton.GetComponent<UIButton>().collider.enabled = false;
		TutoMacroManager.WaitPlayerInput = true;

		yield return new WaitForSeconds(1f);

		WorkshopButton.GetComponent<UIButton>().collider.enabled = true;
		StartCoroutine(PauseTuto("Tuto_74"));

		while (TutoMacroManager.WaitPlayerInput)
			yield return new WaitForSeconds(0.05f);
		
		// The workshop is detected by its instance name, which Unity gives to instantiated prefab
		// copies, and is polled every 0.05 s.
		while (GameObject.Find("BossWorkshop(Clone)") == null)
			yield return new WaitForSeconds(0.05f);

		yield return new WaitForSeconds(0.1f);

		m_bossWorkshop = GameObject.Find("BossWorkshop(Clone)").GetComponent<BossWorkShopRoot>();
		// Right panel and inventory are made invisible and the close button hidden before
		// PrepareForTuto.
		m_bossWorkshop.RightPanel.GetComponent<UIPanel>().alpha = 0;
		m_bossWorkshop.Inventory.Panel.alpha = 0;
		m_bossWorkshop.CloseButton.SetActive(false);
		
		/* Preparer les panels pour l'animation */
		yield return new WaitForSeconds(0.05f);
		m_bossWorkshop.PrepareForTuto();
		m_handAnimator.PlayAnimation("Hidden");
		
		yield return new WaitForSeconds(1.5f);
		StartCoroutine(PauseTuto("Tuto_75_1", "Tuto_75_2"));
		
		yield return new WaitForSeconds(0.5f);
		
		// Modules are added to one BossSaveData in stages. Each stage reassigns BossData, and
		// later stages also reassign CurrentData, so the workshop reflects the growing set. Module
		// ids are passed as they are.
		BossSaveData	bskData = BossSaveData.EmptyData;
		bskData.Legs = new ModuleSaveData(800);
		m_bossWorkshop.BossData = bskData;

		m_bossWorkshop.TutoSetMoveModule();
		
		yield return new WaitForSeconds(1.5f);
		
		StartCoroutine(PauseTuto("Tuto_76"));
		
		bskData.Cannon0 = new ModuleSaveData(822);
		bskData.Cannon1 = new ModuleSaveData(820);
		
		m_bossWorkshop.TutoUnlockModule(820, 1);
		m_bossWorkshop.TutoUnlockModule(822, 1);
		
		m_bossWorkshop.BossData = bskData;
		
		yield return new WaitForSeconds(0.5f);
		m_bossWorkshop.TutoSetShortModuleLeft();
		
		yield return new WaitForSeconds(0.5f);
		m_bossWorkshop.TutoSetShortModuleRight();
		
		yield return new WaitForSeconds(2.25f);
		
		StartCoroutine(PauseTuto("Tuto_77"));
		
		bskData.LongCannon = new ModuleSaveData(841);
		m_bossWorkshop.BossData = bskData;
		m_bossWorkshop.CurrentData = bskData;
		
		yield return new WaitForSeconds(0.5f);
		m_bossWorkshop.TutoSetLongModule();
		
		m_bossWorkshop.TutoUnlockModule(841, 1);
		
		yield return new WaitForSeconds(1f);
		
		StartCoroutine(PauseTuto("Tuto_78"));
		
		bskData.FrontDeco = new ModuleSaveData(880);
		bskData.BackDeco = new ModuleSaveData(860);
		m_bossWorkshop.BossData = bskData;
		m_bossWorkshop.CurrentData = bskData;
		
		yield return new WaitForSeconds(0.5f);
		m_bossWorkshop.TutoSetDecoFrontModule();
		
		m_bossWorkshop.TutoUnlockModule(860, 0);
		m_bossWorkshop.TutoUnlockModule(880, 0);
		
		yield return new WaitForSeconds(1f);
		m_bossWorkshop.TutoSetDecoBackModule();
		
		yield return new WaitForSeconds(1f);
		StartCoroutine(PauseTuto("Tuto_78_1"));
		
		m_bossWorkshop.UpgradeRoot.GetComponent<ModuleUpgradeRoot>().SetEnable(false, false);
		m_bossWorkshop.ButtonRoot.SetActive(false);

		yield return new WaitForSeconds(1f);
		yield return StartCoroutine(m_bossWorkshop.TutoSlideToLeft());

		yield return new WaitForSeconds(1f);
		// Every slot button is disabled, so only the scripted OnClic on the right short slot opens
		// the inventory.
		m_bossWorkshop.ModuleRoot.MoveModule.GetComponent<UIButton>().enabled = false;
		m_bossWorkshop.ModuleRoot.ShortModuleRight.GetComponent<UIButton>().enabled = false;
		m_bossWorkshop.ModuleRoot.ShortModuleLeft.GetComponent<UIButton>().enabled = false;
		m_bossWorkshop.ModuleRoot.LongModule.GetComponent<UIButton>().enabled = false;
		m_bossWorkshop.ModuleRoot.FrontModule.GetComponent<UIButton>().enabled = false;
		m_bossWorkshop.ModuleRoot.BackModule.GetComponent<UIButton>().enabled = false;
		
		m_bossWorkshop.ModuleRoot.ShortModuleRight.OnClic();
		
		yield return new WaitForSeconds(0.1f);
		m_bossWorkshop.Inventory.gameObject.SetActive(true);
		m_bossWorkshop.Inventory.DragPanel.enabled = false;
		
		// Only the inventory entry with id 821 and type SHORT gets an enabled collider and the
		// pointer.
		GameObject	moduleButton = m_bossWorkshop.Inventory.GetModule(821, ModuleType.SHORT);
		moduleButton.collider.enabled = true;
		
		HandPointTarget(moduleButton, finalCam, Vector3.zero);
		TutoMacroManager.WaitPlayerInput = true;
		
		yield return new WaitForSeconds(0.1f);
		// LevelCreation is in Normal state only while waiting for this inventory pick, then goes
		// back to Tutorial.
		LevelCreation.Instance.State = LevelCreation.LevelCreationState.Normal;

		while (TutoMacroManager.WaitPlayerInput)
			yield return new WaitForSeconds(0.05f);
		
		LevelCreation.Instance.State = LevelCreation.LevelCreationState.Tutorial;
		
		m_handAnimator.PlayAnimation("Hide");
		
		yield return new WaitForSeconds(0.5f);
		StartCoroutine(PauseTuto("Tuto_79_1", "Tuto_79_2"));
		
		// The flag is cleared here without waiting, unlike the other input waits.
		TutoMacroManager.WaitPlayerInput = false;
		
		// Upgrade buttons are shown with clicks disabled. The pointer visits each in turn (2.4 s,
		// then 2 s, then 2 s), and then only Upgrade01 is made clickable.
		m_bossWorkshop.UpgradeRoot.GetComponent<ModuleUpgradeRoot>().SetEnable(true, false);
		ModuleUpgradeRoot	upgradeRoot = m_bossWorkshop.UpgradeRoot.gameObject.GetComponent<ModuleUpgradeRoot>();
		upgradeRoot.Upgrade02.GetComponent<UIButton>().enabled = false;
		upgradeRoot.Upgrade03.GetComponent<UIButton>().enabled = false;
		upgradeRoot.Upgrade01.GetComponent<UIButton>().enabled = false;
		
		yield return new WaitForSeconds(1f);
		HandPointTarget(upgradeRoot.Upgrade01.gameObject, finalCam, Vector3.zero);
		
		yield return new WaitForSeconds(2.4f);
		HandPointTarget(upgradeRoot.Upgrade02.gameObject, finalCam, Vector3.zero, "PointTR_Idle");
		
		yield return new WaitForSeconds(2f);
		HandPointTarget(upgradeRoot.Upgrade03.gameObject, finalCam, Vector3.zero, "PointTR_Idle");
		
		yield return new WaitForSeconds(2f);
		m_handAnimator.PlayAnimation("Hide");

		StartCoroutine(PauseTuto("Tuto_79_3"));
		
		yield return new WaitForSeconds(1f);
		
		HandPointTarget(upgradeRoot.Upgrade01.gameObject, finalCam, Vector3.zero);
		upgradeRoot.Upgrade01.GetComponent<UIButton>().enabled = true;
		upgradeRoot.Upgrade02.GetComponent<UIButton>().enabled = false;
		upgradeRoot.Upgrade03.GetComponent<UIButton>().enabled = false;
		
		TutoMacroManager.WaitPlayerInput = true;
		
		while (TutoMacroManager.WaitPlayerInput)
			yield return new WaitForSeconds(0.05f);
		
		upgradeRoot.Upgrade01.GetComponent<UIButton>().enabled = false;
		
		m_bossWorkshop.PreviewPanel.SetActive(true);
		m_bossWorkshop.EquipeButton.SetActive(true);
		
		m_handAnimator.PlayAnimation("Hide");
		EquipeModuleButton	equipeButton = m_bossWorkshop.EquipeButton.GetComponent<EquipeModuleButton>();
		equipeButton.setTutoState(true);
		
		yield return new WaitForSeconds(1f);
		StartCoroutine(PauseTuto("Tuto_79_4"));
		
		HandPointTarget(m_bossWorkshop.EquipeButton, finalCam, Vector3.zero);
		TutoMacroManager.WaitPlayerInput = true;
		
		while (TutoMacroManager.WaitPlayerInput)
			yield return new WaitForSeconds(0.05f);
		
		yield return new WaitForSeconds(0.5f);
		
		m_handAnimator.PlayAnimation("Hide");
		
		StartCoroutine(PauseTuto("Tuto_80", "Tuto_81"));
		
		m_bossWorkshop.EquipeButton.GetComponent<UIButton>().enabled = false;
		
		m_bossWorkshop.ButtonRoot.SetActive(true);
		
		BossButtonRoot	buttonRoot = m_bossWorkshop.ButtonRoot.GetComponent<BossButtonRoot>();
		
		buttonRoot.ActiveButton.enabled = false;
		buttonRoot.TestButton.enabled = true;
		
		// Step 3 is written before the test button is pressed. Step 4, which triggers the closing
		// branch in Update, is not written in this class.
		GameTools.Player.BossTutoStep = 3;
		
		HandPointTarget(buttonRoot.TestButton.gameObject, finalCam, Vector3.zero, "PointBL");
		
		TutoMacroManager.WaitPlayerInput = true;
		
		while (TutoMacroManager.WaitPlayerInput)
			yield return new WaitForSeconds(0.05f);
		
		m_handAnimator.PlayAnimation("Hide");
	}

	/* boss tuto finish */
	IEnumerator PlayFinishTuto() {
		// Unlike the step-2 path, this waits for FindHandRoot to finish, so the text drawer exists
		// before the first page. It opens the workshop itself and locks the test, activate and
		// close controls while the three pages play, because that PauseTuto call is awaited. It
		// then adds two tooltips and restores every control.
		while (LevelCreation.Instance.InitLevelFinished == false) {
			yield return new WaitForSeconds(0.1f);
		}

		m_tutoManager = FindObjectOfType<TutoMacroManager>();
		m_tutoManager.EnableAllButtons(false, false);

		// Find the textDrawer by finding the TutoManager
		yield return StartCoroutine(FindHandRoot());

		yield return new WaitForSeconds(0.5f);
		
		LevelCreation.Instance.ShowWorkShop();
		
		while (GameObject.Find("BossWorkshop(Clone)") == null)
			yield return new WaitForSeconds(0.05f);
		
		yield return new WaitForSeconds(0.05f);
		
		m_bossWorkshop = GameObject.Find("BossWorkshop(Clone)").GetComponent<BossWorkShopRoot>();
		m_bossWorkshop.CloseButton.SetActive(false);
		
		BossButtonRoot	buttonRoot = m_bossWorkshop.ButtonRoot.GetComponent<BossButtonRoot>();
		Camera			finalCam = GameObject.FindGameObjectWithTag("FinalCamera").GetComponent<Camera>();
		
		buttonRoot.TestButton.enabled = false;
		buttonRoot.ActiveButton.enabled = false;
		
		yield return new WaitForSeconds(2f);
		yield return StartCoroutine(PauseTuto("Tuto_81_1", "Tuto_82", "Tuto_83"));
		
		GameTools.Player.AddTooltip((int)NetworkPlayer.ToolTips.BossSkillButton);
		GameTools.Player.AddTooltip((int)NetworkPlayer.ToolTips.BossUltimateButton);
		
		yield return new WaitForSeconds(1.5f);
		
		buttonRoot.TestButton.enabled = true;
		buttonRoot.ActiveButton.enabled = true;
		
		m_bossWorkshop.CloseButton.SetActive(true);
		m_tutoManager.EnableAllButtons(true, false);
	}

	/* find tuto root */
	IEnumerator FindHandRoot() {
		// Hand objects come from the scene object named HandRootMacro. The text drawer is polled
		// every 0.1 s until a TutoMacroManager exposes one. If the drawer is already set, the loop
		// never runs and nothing yields.
		m_initialized = true;
		GameObject	root = GameObject.Find("HandRootMacro");
		m_handManager = root.GetComponentInChildren<TutorialHandManager>();
		m_handAnimator = m_handManager.GetComponentInChildren<SpriteAnimable>();
		m_tutoManager = FindObjectOfType<TutoMacroManager>();

		while (this.m_textDrawer == null) {
			m_tutoManager = FindObjectOfType<TutoMacroManager>();
			if (m_tutoManager != null) {
				m_textDrawer = m_tutoManager.TutoTextDrawer;
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	/* tuto helpers */
	IEnumerator PauseTuto(string text, params string[] texts) {
		// Waits for any page still showing, so overlapping calls queue rather than interrupt. It
		// then shows the given pages and waits until the drawer leaves its paused state. Callers
		// that do not yield on this coroutine continue at once.
		while (m_textDrawer.IsPaused)
			yield return new WaitForSeconds(0.1f);
		m_textDrawer.PauseTuto(text, texts);
		while (m_textDrawer.IsPaused)
			yield return new WaitForSeconds(0.1f);
	}

	/// <summary>
	/// Computes the same normalized target position as HandPointTarget, but moves the hand with
	/// PointScreenPosition and plays the Idle animation.
	/// </summary>
	void HandMoveToTarget(GameObject targetObj, Camera cam, Vector3 offset, string animName = "PointTR") {
		Vector3 HandPos = cam.WorldToScreenPoint(targetObj.transform.position);
		HandPos.x = HandPos.x / cam.pixelWidth;
		HandPos.y = HandPos.y / cam.pixelHeight;
		
		m_handManager.PointScreenPosition(HandPos + offset);
		m_handAnimator.PlayAnimation("Idle");
	}

	void HandPointTarget(GameObject targetObj, Camera cam, Vector3 offset, string animName = "PointTR") {
		// WorldToScreenPoint gives pixels, and dividing x and y by the camera size gives 0–1
		// screen fractions. Example: a target at (960, 540) on a 1920×1080 camera gives (0.5,
		// 0.5). With the offset (0, 0.08, 0) used for the workshop button, the hand goes to (0.5,
		// 0.58). The z depth is kept unscaled.
		Vector3 HandPos = cam.WorldToScreenPoint(targetObj.transform.position);
		HandPos.x = HandPos.x / cam.pixelWidth;
		HandPos.y = HandPos.y / cam.pixelHeight;
		
		m_handManager.SetScreenPosition(HandPos + offset);
		m_handAnimator.PlayAnimation(animName);
	}
}
