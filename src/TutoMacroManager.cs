/*
 * Scripts the macro-map tutorial around the player's TutorialStep. Start waits for the player and
 * map areas, hides or locks HUD buttons according to the step, and loads an overlay scene holding
 * the pointing hand and text drawer. Update then runs every frame: it refreshes hint pastilles
 * and, whenever TutorialStep differs from the last value it dispatched or the player owns exactly
 * two gatling cards, starts one step coroutine. Each coroutine shows texts through PauseTuto,
 * points the hand, waits on the static WaitPlayerInput flag or on scene objects found by name, and
 * usually writes the next TutorialStep, which Update picks up. EnableAllButtons and
 * m_buttonEnabled carry the HUD's locked state between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Apart from Unity calling Start and Update, the public ways in are ShowTuto, EnableAllButtons,
/// TutoTextDrawer and the static WaitPlayerInput flag.
/// </summary>
public class TutoMacroManager : MonoBehaviour
{
    /// <summary>
    /// Handshake between step coroutines and the UI they wait on: a coroutine sets it true and
    /// polls until it turns false. Within this class only UpdateStep6 clears it, and
    /// AnimationDragAndDrop stops soon after it reads false.
    /// </summary>
    public static bool WaitPlayerInput = false;

    /// <summary>
    /// Quest is the achievements step (UpdateStep9); OpenMenus follows it.
    /// </summary>
    public static class TutoStep
    {
        public const int Quest = 9;
        public const int OpenMenus = 10;
    }

	/// <summary>
	/// Lazy accessor: while the drawer is not built it starts LoadHandRoot and returns null on that
	/// call, and the drawer exists about one second later. Calls made during the load do not load
	/// the scene again, because LoadHandRoot checks m_isLoadingHand.
	/// </summary>
	public TutoMacroTextDrawer TutoTextDrawer
	{
		get
		{
			if( m_textDrawer == null ) // Fix weird timing bugs
				StartCoroutine(LoadHandRoot());
			return m_textDrawer;
		}
	}

	public GameObject OptionButton;
	public GameObject AttackButton;
	public GameObject SuccesButton;
	public GameObject CollecButton;
	public GameObject DebriefButton;
	public GameObject ShopButton;
	public GameObject TechTreeButton;
	public GameObject GridInventory;
	public GameObject RankingButton;
	public GameObject MissionsButton;
	public GameObject FreeBoosterButton;
	public GameObject WorkshopButton;
    public GameObject ChallengeButtonButton;
	/// <summary>
	/// UICamera projects HUD objects for the hand helpers, while MapCamera projects map objects
	/// such as tiles and training buttons.
	/// </summary>
	public Camera UICamera;
    public Camera MapCamera;

	/// <summary>
	/// True while LoadHandRoot is loading the overlay scene; a second LoadHandRoot started during
	/// that time ends at once without waiting for the first.
	/// </summary>
	private bool m_isLoadingHand = false;
	private SpriteAnimable m_handAnimator;
	private SpriteAnimable m_tutoPanelAnimator;
	private UIPlayTween m_tutoPanelTweenPlayer;
	private TutorialHandManager m_handManager;
	private UILabel m_label;
	private bool m_needUpdate = false;
	private bool m_isPaused = false;
	private float m_needUpdateTimer = 0f;
	/// <summary>
	/// Gates Update; set by LoadHandRoot once the hand and text drawer exist, and again at the end
	/// of Start's tutorial branch.
	/// </summary>
	private bool m_initialized = false;
	private PauseButtonValider m_pauseValider;
	private GameObject m_succesPanel;
	private GameObject m_techTreeRoot;
	private GameObject m_shopRoot;
    private TutoMacroTextDrawer m_textDrawer;
    /// <summary>
    /// Tile index last reported to Analytics as the first, second and third placed item; -1 means
    /// nothing reported yet. UpdateStep6 and UpdateStep8 share these, so a tile reported by one is
    /// not reported again by the other.
    /// </summary>
    private int firstMineTileIndex = -1;
    private int secondMineTileIndex = -1;
    private int thirdMineTileIndex = -1;
    /// <summary>
    /// Scene that LoadHandRoot loads additively; it must contain an object named HandRootMacro.
    /// </summary>
    private string m_tutoMacroPanelName = "TutoMacroText";
	/// <summary>
	/// Step value whose coroutine Update last dispatched. Starting at -1 makes the first eligible
	/// Update dispatch whatever step the player is on.
	/// </summary>
	private int m_previousTutoStep = -1;
	/// <summary>
	/// Mirrors the last EnableAllButtons argument, even when that call skipped the buttons.
	/// Starting true makes Update lock the HUD the first time a step is pending.
	/// </summary>
	private bool m_buttonEnabled = true;
	/// <summary>
	/// Filled lazily by EnableAllButtons with the ShowDifficultySelector child of each area's
	/// DifficultySelector; empty until that method has run.
	/// </summary>
	private List<GameObject> m_difficultyButtons = new List<GameObject>();
	/// <summary>
	/// Also filled by EnableAllButtons with each area's TrainingButton, each one added once. Step
	/// coroutines read element [0], so at least one area must have a training button by then.
	/// </summary>
	public List<GameObject> m_trainingButtons = new List<GameObject>();
    /// <summary>
    /// Stops Update from starting StartTutoBuyMercenary again; Update keeps seeing the two-card
    /// condition every frame while that sequence runs.
    /// </summary>
    private bool m_buyMercenaryTutoStarted = false;
	//tool class used to check if a tutorial transfert has already occured or not (use with TutorialStep state >= 6)
	private List<bool> m_pastilleAdded = new List<bool>();

	/// <summary>
	/// Runs once as a coroutine. Once the scene objects exist it normalises TutorialStep, hides or
	/// locks HUD parts for that step, and loads the hand overlay; Update does nothing until that
	/// load sets m_initialized.
	/// </summary>
	IEnumerator Start()
	{
		CreationCameraUpdater.DisableCamera = false;

		// Wait until the game objects are set up
		while (GameTools.Player == null || MacroLevelCommon.Instance == null || MacroLevelCommon.Instance.Areas.Count == 0)
		{
			yield return new WaitForSeconds(0.1f);
		}

        // -1 is treated as a fresh player and moved to step 1, which Update maps to UpdateStep0.
        if (GameTools.Player.TutorialStep == -1)
        {
            GameTools.Player.TutorialStep = 1;
        }

		// Players above level 8 who have not reached step 15 are moved to it, and the CreationMap
		// scene is loaded again; yield break stops this run before anything below touches the
		// scene being replaced.
		if (GameTools.Player.Level > 8 && GameTools.Player.TutorialStep < 15)
		{
			GameTools.Player.TutorialStep = 15;
			Application.LoadLevel("CreationMap");
			yield break;
		}
		
		// At step 2 or below the achievements button is hidden and its success pastille
		// suppressed; UpdateStep9 shows both again.
		if (GameTools.Player.TutorialStep <= 2)
		{
			SuccesButton.SetActive(false);
			SuccesManager.DisableSuccessPastille = true;
		}

		// Up to step 8 the attack and challenge buttons are hidden, along with the first area's
		// CostSpriteArea, which UpdateStep6 brings back with a pop once a first item is placed.
		if (GameTools.Player.TutorialStep <= 8)
		{
			AttackButton.SetActive(false);
			ChallengeButtonButton.SetActive(false);
			// Disable mission pillage fstar icons
			Transform firstArea = MacroLevelCommon.Instance.Areas[0].transform.Find("CostSpriteArea");
			if (firstArea != null)
                firstArea.gameObject.SetActive(false);
        }

		// Missions button visibility follows DailyQuestEnable each time the scene starts.
		if(!GlobalsVariables.DailyQuestEnable)
		{
			MissionsButton.SetActive(false);
		}
		else
		{
			MissionsButton.SetActive(true);
		}

		// Tutorial branch: any step below 17, step 17 when DividEnable is on, or exactly two
		// gatling cards. Otherwise the else branch only prepares m_pastilleAdded and loads the
		// overlay.
		if (GameTools.Player.TutorialStep < 17 || (GameTools.Player.TutorialStep < 18 && GlobalsVariables.DividEnable) || GameTools.Player.Collection.GetGatlingCardCount() == 2)
		{
            if (GameTools.Player.TutorialStep < 12 || GameTools.Player.TutorialStep == 14) // to force disable buttons during the bazooka fight s1
            {
                ShopButton.collider.enabled = false;
                ShopButton.GetComponent<UIButton>().UpdateColor(false, true);

                TechTreeButton.collider.enabled = false;
                TechTreeButton.GetComponent<UIButton>().UpdateColor(false, true);

                // Train buttons are disabled automatically when the animation end
                EnableAllButtons(false, false);
                AttackButton.collider.enabled = false;
                AttackButton.GetComponent<UIButton>().UpdateColor(false, true);
                AttackButton.GetComponent<TweenScale>().enabled = false;
                AttackButton.transform.localRotation = Quaternion.identity;

                foreach (GameObject button in m_trainingButtons)
                {
                    button.collider.enabled = false;
                    button.GetComponent<UIButton>().UpdateColor(false, true);
                }

                SuccesButton.collider.enabled = false;
                SuccesButton.GetComponent<UIButton>().UpdateColor(false, true);

                CollecButton.collider.enabled = false;
                CollecButton.GetComponent<UIButton>().UpdateColor(false, true);
                CollecButton.GetComponent<CollectionButtonEnabler>().AllowEnable = false;
            }

			// Options and debrief stay locked until step 15, when Update's inline step-15 case
			// calls EnableAllButtons(true).
			if (GameTools.Player.TutorialStep < 15)
			{
				OptionButton.collider.enabled = false;
				OptionButton.GetComponent<UIButton>().UpdateColor(false, true);

				DebriefButton.collider.enabled = false;
				DebriefButton.GetComponent<UIButton>().UpdateColor(false, true);
			}
		
			// Cached for UpdateStep9, UpdateStep5, UpdateStep10 and EnableQuitTree; the tech tree
			// and shop roots are looked up again in their steps if still null.
			m_succesPanel = LevelCreation.Instance.GetComponent<LevelCreation>().PanelSucces.gameObject;
			m_techTreeRoot = GameObject.Find("TreeRoot");
			m_shopRoot = GameObject.Find("ShopRoot");
                
			// Outside the two-card case the loop starts at 1, so only area 0 keeps its training
			// button and difficulty selector.
			if(GameTools.Player.Collection.GetGatlingCardCount() != 2)
			{
				for (int i = 1; i < MacroLevelCommon.Instance.Areas.Count; i++)
				{
					MacroLevelCommon.Instance.Areas[i].TrainingButton.SetActive(false);
					if (MacroLevelCommon.Instance.Areas[i].DifficultySelector != null)
						MacroLevelCommon.Instance.Areas[i].DifficultySelector.SetActive(false);
				}
			}
			
			foreach (GameObject button in m_difficultyButtons)
			{
				button.collider.enabled = false;
				button.GetComponent<UIButton>().UpdateColor(false, true);
			}

			RankingButton.collider.enabled = false;
			RankingButton.GetComponent<UIButton>().UpdateColor(false, true);

			// Marks the menus as in use and freezes the map camera for the scripted steps; later
			// steps set these back.
			MenusManager.Instance.IsUsed = true;
			CreationCameraUpdater.DisableCamera = true;
			// Waits for the overlay load. If a load was already running, this call returns at once
			// and m_initialized is still set right after.
			yield return StartCoroutine(LoadHandRoot());
			m_initialized = true;

			AddTipsPastilles();
		}
		else
		{
			// Outside the tutorial, one false entry is created per tooltip flag, but
			// AddTipsPastilles is not called here; Update calls it every frame once LoadHandRoot
			// has set m_initialized.
			if (GameTools.Player != null && GameTools.Player.ToolTipsNeeded != null)
			{
				for (int i = 0; i < GameTools.Player.ToolTipsNeeded.Count; i++)
				{
					m_pastilleAdded.Add(false);
				}
			}

			yield return StartCoroutine(LoadHandRoot());
		}
	}

	/// <summary>
	/// Adds at most one pastille per tooltip index: index i gets one when ToolTipsNeeded[i] is
	/// true, its root object is found by name, and m_pastilleAdded[i] is still false. A missing
	/// root leaves the flag false, so the next call from Update retries. Example: flags [true,
	/// false, false, true] put pastilles under DebriefPastilleRoot and DiffTipsRoot, once each.
	/// </summary>
	private void AddTipsPastilles()
	{
		bool diffTipsDone = true;
		if (GameTools.Player != null && GameTools.Player.ToolTipsNeeded != null)
		{
			for (int i = 0; i < GameTools.Player.ToolTipsNeeded.Count; i++)
			{
				// Grows the tracking list to cover i when ToolTipsNeeded is longer, for example
				// after UpdateStep14 replaces that list.
				if (m_pastilleAdded.Count <= i)
					m_pastilleAdded.Add (false);

				// Index 0, and every index above 9, keeps this default root name.
				string rootName = "DebriefPastilleRoot";
				if (i == 1)
					rootName = "CostPastilleRoot";
				if (i == 2)
					rootName = "LeaguePastilleRoot";
				if (i == 3)
					rootName = "DiffTipsRoot";
				// Indices 4, 5, 7, 8 and 9 never get a pastille here.
				if (i == 4)
				{
					continue;
				}
				if (i == 5)
				{
					continue;
				}
				if (i == 6)
				{
                    // Index 6 needs both its own flag and the daily quests feature, otherwise it
                    // is skipped before the generic check below.
                    diffTipsDone = GameTools.Player != null && GameTools.Player.ToolTipsNeeded != null && GameTools.Player.ToolTipsNeeded.Count > 6 && GameTools.Player.ToolTipsNeeded[6] == true;
					if (diffTipsDone == false || GlobalsVariables.DailyQuestEnable == false)
						continue;

					rootName = "DailyPastilleRoot";
				}
				if (i == 7)
				{
					continue;
				}
				if (i == 8)
				{
					continue;
				}
				if (i == 9)
				{
					continue;
				}

				bool free = !m_pastilleAdded [i];

				if (GameTools.Player.ToolTipsNeeded[i] == true)
				{
					if (free == true)
					{
						GameObject root = GameObject.Find(rootName);
						if (root != null)
						{
							AddTipsPastille(root.transform);
							m_pastilleAdded[i] = true;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Instantiates the newItemPastille prefab under parent with identity local position, scale and
	/// rotation, then fades each of its sprites in from alpha 0 to 1 over 0.25 s.
	/// </summary>
	private void AddTipsPastille(Transform parent)
	{
		GameObject pastille = GameObject.Instantiate(Resources.Load("Feedbacks/newItemPastille")) as GameObject;
		pastille.transform.parent = parent;
		pastille.transform.localPosition = Vector3.zero;
		pastille.transform.localScale = Vector3.one;
		pastille.transform.localRotation = Quaternion.Euler( Vector3.zero );
        pastille.GetComponent<NewPastilleBehavior>().SetIconRotation(Quaternion.Euler(Vector3.zero));
        pastille.GetComponent<NewPastilleBehavior>().setHelpIcon();
        
		UISprite[] sprites = pastille.GetComponentsInChildren<UISprite>();
		foreach (UISprite sprite in sprites)
		{
			sprite.alpha = 0;
			TweenAlpha.Begin(sprite.gameObject, 0.25f, 1f);
			if( parent.name == "CostPastilleRoot" || parent.name == "DiffTipsRoot" ) // place these pastilles under the loot/league ones 
				sprite.depth += 2000;
		}
	}

	/// <summary>
	/// Loads the overlay scene additively, waits a fixed second, then finds HandRootMacro by name
	/// and builds the hand manager, animator and text drawer from it. When a load is already in
	/// progress the coroutine ends at once without touching any field.
	/// </summary>
	IEnumerator LoadHandRoot()
	{
		if(!m_isLoadingHand)
		{
			m_isLoadingHand = true;
			Application.LoadLevelAdditive(m_tutoMacroPanelName);

			yield return new WaitForSeconds(1f); // wait for the other scene to load
		
			GameObject handRoot = GameObject.Find("HandRootMacro");

			m_handManager = handRoot.GetComponentInChildren<TutorialHandManager>();
			m_handAnimator = m_handManager.GetComponentInChildren<SpriteAnimable>();
			m_textDrawer = new TutoMacroTextDrawer(handRoot);
			
			m_initialized = true;
			m_isLoadingHand = false;

			yield break;
		}
	}

	/// <summary>
	/// Public entry: after delay seconds it starts the text sequence and finishes without waiting
	/// for it, so a caller that yields on ShowTuto resumes before the texts are dismissed. texts
	/// must hold at least one entry, because the array overload reads texts[0].
	/// </summary>
	public IEnumerator ShowTuto(float delay, params string[] texts)
	{
		yield return new WaitForSeconds(delay);
		StartCoroutine(PauseTuto(texts));
	}

	/// <summary>
	/// Waits until no text is showing, hands the texts to the drawer, then waits until the drawer
	/// unpauses again. Yielding on it therefore blocks the caller until the player has gone through
	/// every text, with both waits polling every 0.1 s. Calls with plain string arguments bind
	/// here, since C# prefers the params overload with more declared parameters.
	/// </summary>
	private IEnumerator PauseTuto(string text, params string[] texts)
	{
		while(m_textDrawer.IsPaused)
		{
			yield return new WaitForSeconds(0.1f);
		}
		m_textDrawer.PauseTuto(text, texts);
		while(m_textDrawer.IsPaused)
		{
			yield return new WaitForSeconds(0.1f);
		}
	}

    /// <summary>
    /// Only an explicit string[] reaches this overload, which ShowTuto passes. It is not an
    /// iterator: it splits the array when called and returns the other overload's iterator, so
    /// ["A","B","C"] becomes PauseTuto("A", ["B","C"]). An empty array makes RemoveAt(0) throw.
    /// </summary>
    private IEnumerator PauseTuto(params string[] texts)
    {
        List<string> texts2 = new List<string>();
        texts2.AddRange(texts);
        texts2.RemoveAt(0);

        return PauseTuto(texts[0], texts2.ToArray());
    }

	/// <summary>
	/// Turns the HUD's UIButton components and colliders on or off together. The work happens only
	/// before step 18, while the player owns exactly two gatling cards, or when forceUnlock is set;
	/// otherwise only m_buttonEnabled changes. It first collects training buttons and
	/// difficulty-selector children from all areas, which is how those lists get filled.
	/// </summary>
	public void EnableAllButtons(bool enable, bool forceUnlock = false)
	{
		if (GameTools.Player.TutorialStep < 18 || GameTools.Player.Collection.GetGatlingCardCount() == 2 || forceUnlock)
		{
			foreach(AreaBehavior area in MacroLevelCommon.Instance.Areas)
			{
				if (area.TrainingButton != null && !m_trainingButtons.Contains(area.TrainingButton))
				{
					m_trainingButtons.Add(area.TrainingButton);
				}
				if (area.DifficultySelector != null && !m_difficultyButtons.Contains(area.DifficultySelector))
				{
					m_difficultyButtons.Add(area.DifficultySelector.transform.Find("ShowDifficultySelector").gameObject);
				}
			}

			MissionsButton.GetComponent<UIButton>().enabled = enable;
			MissionsButton.collider.enabled = enable;

			AttackButton.GetComponent<UIButton>().enabled = enable;
			AttackButton.collider.enabled = enable;
			AttackButton.GetComponent<TweenScale>().enabled = enable;

			foreach (GameObject button in m_trainingButtons)
			{
				button.GetComponent<UIButton>().enabled = enable;
				button.collider.enabled = enable;
			}

			foreach (GameObject button in m_difficultyButtons)
			{
                if (button != null && button.GetComponent<UIButton>() != null)
                {
                    button.GetComponent<UIButton>().enabled = enable;
                    button.collider.enabled = enable;
                }
			}

			// Enabling the collection button goes through CollectionButtonEnabler.CheckEnable
			// instead of forcing it on, while disabling sets it off directly; AllowEnable follows
			// enable either way.
			if (enable)
			{
				CollecButton.GetComponent<CollectionButtonEnabler>().CheckEnable();
			}
			else
			{
				CollecButton.GetComponent<UIButton>().enabled = enable;
				CollecButton.collider.enabled = enable;
			}
			CollecButton.GetComponent<CollectionButtonEnabler>().AllowEnable = enable;

			DebriefButton.GetComponent<UIButton>().enabled = enable;
			DebriefButton.collider.enabled = enable;

			ShopButton.GetComponent<UIButton>().enabled = enable;
			ShopButton.collider.enabled = enable;

			TechTreeButton.GetComponent<UIButton>().enabled = enable;
			TechTreeButton.collider.enabled = enable;

			RankingButton.GetComponent<UIButton>().enabled = enable;
			RankingButton.collider.enabled = enable;

			WorkshopButton.GetComponent<UIButton>().enabled = enable;
			WorkshopButton.collider.enabled = enable;

			ChallengeButtonButton.GetComponent<UIButton>().enabled = enable;
			ChallengeButtonButton.collider.enabled = enable;

			ItemSelector[] itemSelectors = GridInventory.GetComponents<ItemSelector>();
			foreach(ItemSelector itemSelector in itemSelectors)
			{
				itemSelector.enabled = enable;
			}

			// The free booster button only has its child UIButton toggled, without a collider. The
			// option button toggles both, and only when a UIButton is found.
			if (FreeBoosterButton.GetComponentInChildren<UIButton>() != null)
			{
				FreeBoosterButton.GetComponentInChildren<UIButton>().enabled = enable;
			}

			if (OptionButton.GetComponentInChildren<UIButton>() != null)
			{
				OptionButton.GetComponentInChildren<UIButton>().enabled = enable;
				OptionButton.collider.enabled = enable;
			}

			SuccesButton.GetComponent<UIButton>().enabled = enable;
			SuccesButton.collider.enabled = enable;
		}

		// Recorded even when the guard above skipped everything, so Update's check reads the
		// requested state, not the applied one.
		m_buttonEnabled = enable;
	}

	/// <summary>
	/// Per-frame dispatcher. Once the overlay is loaded and LevelCreation's animation has ended, it
	/// refreshes pastilles and starts the matching coroutine when TutorialStep differs from the
	/// last dispatched value or the player owns exactly two gatling cards. Nothing is dispatched
	/// while a text is on screen.
	/// </summary>
	private void Update()
	{
		if (GameTools.Player == null || !m_initialized || !LevelCreation.Instance.AnimationEnded)
			return;

		AddTipsPastilles ();

		bool buyMerceanry = (GameTools.Player.Collection.GetGatlingCardCount() == 2);

		// Stays true every frame while the card count is two, because the mercenary branch does
		// not update m_previousTutoStep. m_buyMercenaryTutoStarted prevents repeated starts, and
		// the sequence only ends after the count reaches three.
		m_needUpdate = (m_previousTutoStep != GameTools.Player.TutorialStep) || buyMerceanry;
		if (!m_needUpdate || m_textDrawer.IsPaused)
			return;

        m_needUpdateTimer -= Time.deltaTime;
        // While a step is pending, every HUD button is locked first; steps 15, 16 and 17 are
        // excluded, and 16 and 17 call EnableAllButtons themselves.
        if (m_buttonEnabled && GameTools.Player.TutorialStep != 15 && GameTools.Player.TutorialStep != 16 && GameTools.Player.TutorialStep != 17)
        {
            EnableAllButtons(false, false);
        }
			
		if (m_needUpdateTimer > 0)
			return;

		if (buyMerceanry == true)
        {
            if (m_buyMercenaryTutoStarted == false)
            {
                StartCoroutine(StartTutoBuyMercenary());
            }
        }
        else
        {
            // Recorded before the coroutine starts, so each step value is dispatched once. The
            // coroutines advance TutorialStep themselves and the new value triggers the next
            // dispatch: UpdateStep0 sets 5, a later frame starts UpdateStep5, which sets 6, and so
            // on. Steps 2, 3, 7 and values above 17 start nothing.
            m_previousTutoStep = GameTools.Player.TutorialStep;

            if (GameTools.Player.TutorialStep == 0 || GameTools.Player.TutorialStep == 1)
            {
                StartCoroutine(UpdateStep0());
            }
            if (GameTools.Player.TutorialStep == 4)
            {
                StartCoroutine(UpdateStep4());
            }
            if (GameTools.Player.TutorialStep == 5)
            {
                StartCoroutine(UpdateStep5());
            }
            if (GameTools.Player.TutorialStep == 6)
            {
                StartCoroutine(UpdateStep6());
            }
            if (GameTools.Player.TutorialStep == 8)
            {
                StartCoroutine(UpdateStep8());
            }
            if (GameTools.Player.TutorialStep == 9)
            {
                StartCoroutine(UpdateStep9());
            }
            if (GameTools.Player.TutorialStep == 10)
            {
                StartCoroutine(UpdateStep10());
            }
            if (GameTools.Player.TutorialStep == 11)
            {
                StartCoroutine(UpdateStep11());
            }
            if (GameTools.Player.TutorialStep == 12 || GameTools.Player.TutorialStep == 13)
            {
                StartCoroutine(UpdateStep12());
            }
            if (GameTools.Player.TutorialStep == 14)
            {
                StartCoroutine(UpdateStep14());
            }
            // Step 15 is handled inline: the whole HUD and the map camera are released without a
            // coroutine.
            if (GameTools.Player.TutorialStep == 15)
            {
                EnableAllButtons(true, false);
                CreationCameraUpdater.DisableCamera = false;
            }
            if (GameTools.Player.TutorialStep == 16)
            {
                StartCoroutine(UpdateStep16());
            }
            if (GameTools.Player.TutorialStep == 17)
            {
                // Without DividEnable the recorded step is reset to -1, so the next eligible frame
                // sees a change again and checks the flag once more.
                if (GlobalsVariables.DividEnable)
                    StartCoroutine(UpdateStep17());
                else
                    m_previousTutoStep = -1;
            }
		}
	}

	/// <summary>
	/// Like the HandPointTarget overloads, it turns the target's screen position into 0..1
	/// fractions of the camera's pixel size, but passes it to PointScreenPosition and always plays
	/// Idle. Example: a target at (960, 540) on a 1920x1080 camera with offset (0, 0.04) becomes
	/// (0.5, 0.54).
	/// </summary>
	private void HandMoveToTarget(GameObject targetObj, Camera cam, Vector3 offset, string animName = "PointTR")
	{
		Vector3 screenPosition = cam.WorldToScreenPoint(targetObj.transform.position);
		screenPosition.x = screenPosition.x / cam.pixelWidth;
		screenPosition.y = screenPosition.y / cam.pixelHeight;
		m_handManager.PointScreenPosition(screenPosition + offset);
		m_handAnimator.PlayAnimation("Idle");
	}

	/// <summary>
	/// Shortcut with a zero offset.
	/// </summary>
	private void HandPointTarget(GameObject targetObj, Camera cam, string animName = "PointTR")
	{
		HandPointTarget(targetObj, cam, Vector3.zero, animName);
	}

	/// <summary>
	/// Places the hand with SetScreenPosition at the target's normalised screen position plus
	/// offset, which is in the same 0..1 units, then plays animName.
	/// </summary>
	private void HandPointTarget(GameObject targetObj, Camera cam, Vector3 offset, string animName = "PointTR")
	{
		Vector3 screenPosition = cam.WorldToScreenPoint(targetObj.transform.position);
		screenPosition.x = screenPosition.x / cam.pixelWidth;
		screenPosition.y = screenPosition.y / cam.pixelHeight;
		m_handManager.SetScreenPosition(screenPosition + offset);
		m_handAnimator.PlayAnimation(animName);
	}

	/// <summary>
	/// Takes a position already in normalised screen units, such as (0.6, 0.22), for spots with no
	/// GameObject to project.
	/// </summary>
	private void HandPointTarget(Vector3 position, string animName = "PointTR")
	{
		m_handManager.SetScreenPosition(position);
		m_handAnimator.PlayAnimation(animName);
	}

	/// <summary>
	/// Scripted collection sequence run while the player owns exactly two gatling cards: the player
	/// opens the collection, is shown the board with item ID 13, receives 10 hard money and
	/// collects it through the shop confirmation, then every control locked along the way is
	/// restored. Progress waits on WaitPlayerInput, objects found by name, and the gatling count
	/// reaching three; TutorialStep is not changed.
	/// </summary>
	private IEnumerator StartTutoBuyMercenary()
	{
        EnableAllButtons(false, false);
		CreationCameraUpdater.DisableCamera = false;
        CreationCameraUpdater.DontBlockCamera = false;

		// The start pack view is optional; its root collider is turned off here and back on at the
		// very end.
		StartPackMacroView startPackView = FindObjectOfType<StartPackMacroView>();
		if (startPackView != null)
			startPackView.Root.collider.enabled = false;

        m_buyMercenaryTutoStarted = true;
        foreach (GameObject button in m_trainingButtons)
        {
            button.GetComponent<UIButton>().enabled = false;
        }
        SuccesButton.GetComponent<UIButton>().collider.enabled = false;

        // Waits for LevelCreation's pending feedbacks to reach zero before the first text.
        while (LevelCreation.Instance.FeedbackCount > 0)
		{
			yield return new WaitForSeconds(0.1f);
		}

        yield return StartCoroutine(PauseTuto("Tuto_70"));

        yield return new WaitForSeconds(0.5f);

        // Hand: Click on Collection
        HandPointTarget(CollecButton, UICamera, new Vector3(0f, 0.04f, 0f), "PointBL");
        // The collection button's UIButton is turned on, but its collider stays off for one second
        // after the hand appears before clicks are accepted.
        this.CollecButton.GetComponent<UIButton>().enabled = true;
        this.CollecButton.GetComponent<UIButton>().collider.enabled = false;
        yield return new WaitForSeconds(1f);
        this.CollecButton.GetComponent<UIButton>().collider.enabled = true;

        // After the flag clears, the hand is hidden.
        TutoMacroManager.WaitPlayerInput = true;
        while (TutoMacroManager.WaitPlayerInput == true)
        {
            yield return new WaitForSeconds(0.05f);
        }

		m_handAnimator.PlayAnimation("Hidden");

		GameObject button2 = null;

		// The collection UI is polled by name every 0.1 s; its close button is disabled until
		// after Tuto_73 has been shown.
		while (button2 == null)
		{
			yield return new WaitForSeconds(0.1f);
			button2 = GameObject.Find("CloseCollectionButton");
		}

		button2.GetComponent<UIButton>().enabled = false;

		GameObject plate = GameObject.Find("Collection_Plate_OL");
		CollectionCategoryButton[] categories =  plate.GetComponentsInChildren<CollectionCategoryButton>();
		// Every category tab is switched off, made unclickable and has its unlocked-item indicator
		// hidden; at the end only the tabs are switched back on, not the indicators.
		for(int i = 0; i < categories.Length; i++)
		{
            CollectionCategoryButton category = categories[i];
			category.SetActive(false);
            category.collider.enabled = false;
			category.UnlockedItemIndicator.SetActive(false);
		}
		
		GameObject grid = GameObject.Find("Collection_Grid");
		
		while (grid == null)
		{
			yield return new WaitForSeconds(0.1f);
			grid = GameObject.Find("Collection_Grid");
		}

        // The shop button inside the collection is hidden for the sequence and shown again at the
        // end when CollectionRoot was found.
        CollectionRoot cRoot = (GameObject.Find("CollectionTweenPanel") as GameObject).GetComponent<CollectionRoot>() as CollectionRoot;
        
		if (cRoot != null)
		{
			cRoot.ShopButton.SetActive(false);
		}

		grid.GetComponent<GridCollection>().ShowCategory(CollectionCategory.Attack);

		CollectionBoard[] boards = (grid as GameObject).GetComponentsInChildren<CollectionBoard>();

        CollectionBoard boardToUnlock = null;
		// Boards may not exist yet after ShowCategory, so the grid is rescanned every 0.1 s until
		// the board whose item ID is "13" appears. Each scan also locks dragging, collecting and
		// the info button on every board, that one included.
		while (boardToUnlock == null)
		{
            boards = (grid as GameObject).GetComponentsInChildren<CollectionBoard>();
            foreach (CollectionBoard board in boards)
            {
                if (board.Item.ID == "13")
                {
                    boardToUnlock = board;
                }
                board.GetComponent<UIDragPanelContents>().enabled = false;
                board.CollectButton.GetComponent<UIButton>().enabled = false;
                board.transform.Find("Information_Button").collider.enabled = false;
            }

			yield return new WaitForSeconds(0.1f);
		}

        // Cards are read before the grid is repositioned, and their count decides whether the
        // Tuto_71 part runs.
        NewCardInUI[] cardsInBoardToUnlock = (boardToUnlock as CollectionBoard).GetComponentsInChildren<NewCardInUI>();

		yield return new WaitForSeconds(0.2f);

        // The board is renamed and the grid asked to reposition, so it is laid out again under the
        // new name.
        boardToUnlock.gameObject.name = "A_ForceTop_02";

		grid.GetComponent<UIGrid>().repositionNow = true;
		
		yield return new WaitForSeconds(0.1f);

        (grid.GetComponentInParent<UIDraggablePanel>() as UIDraggablePanel).enabled = false;
        (grid.GetComponentInParent<UIDraggablePanel>().verticalScrollBar as UIScrollBar).gameObject.SetActive(false);
        yield return new WaitForSeconds(2.5f);

        // Only when the board holds NewCardInUI components: Tuto_71, then OnPress(true) on each
        // one found at that moment, then 2.5 s.
        if (cardsInBoardToUnlock.Length > 0)
        {
            yield return StartCoroutine(PauseTuto("Tuto_71", new string[] { }));

            System.GC.Collect();

            while (m_textDrawer.IsPaused == true)
            {
                yield return new WaitForSeconds(0.1f);
            }

            yield return new WaitForSeconds(0.5f);

            NewCardInUI[] cardsInBoardAUO = (boardToUnlock as CollectionBoard).GetComponentsInChildren<NewCardInUI>();
            foreach (NewCardInUI card in cardsInBoardAUO)
            {
                card.OnPress(true);
            }
            
            yield return new WaitForSeconds(2.5f);
        }

        yield return StartCoroutine(PauseTuto("Tuto_72", new string[] { }));

		while (m_textDrawer.IsPaused == true)
		{
			yield return new WaitForSeconds(0.1f);
		}

		yield return new WaitForSeconds(0.5f);

		// Grants 1 hard money ten times, 0.15 s apart, 10 in total.
		for (int i = 0; i < 10; ++i)
		{
			LevelCreation.Instance.ModifyPlayerHardMoney(1, true);
			yield return new WaitForSeconds(0.15f);
		}

		(boardToUnlock as CollectionBoard).GetComponent<UIDragPanelContents>().enabled = true;
		(boardToUnlock as CollectionBoard).CollectButton.GetComponent<UIButton>().enabled = true;

		yield return new WaitForSeconds(0.5f);


		// The hand follows the shop confirmation: it points at the board's collect button while no
		// confirmation is showing, hides when one appears, and points again if it closes before
		// the flag clears. The local flag is true while the hand is pointing.
		TutoMacroManager.WaitPlayerInput = true;
	
		GameObject buyObject = GameObject.Find("ShopConfirmation");
		bool confirmationPanelShowFirstTime = false;

		while (TutoMacroManager.WaitPlayerInput == true)
		{
			if (buyObject == null)
				buyObject = GameObject.Find("ShopConfirmation");
			bool confirmationActive = buyObject != null && buyObject.activeInHierarchy == true;

			if (confirmationActive == true)
			{
				if (confirmationPanelShowFirstTime == true)
				{
					m_handAnimator.PlayAnimation("Hide");
					confirmationPanelShowFirstTime = false;
				}
			}
			else if (confirmationPanelShowFirstTime == false)
			{
				HandPointTarget(boardToUnlock.CollectButton, UICamera, new Vector3(0f, -0f, 0f), "PointTR");
				confirmationPanelShowFirstTime = true;
			}

			yield return new WaitForSeconds(0.1f);
		}

		// After the flag clears, the sequence waits for a third gatling card and for the board's
		// item to be available; a count of three also stops Update from restarting this sequence.
		while (GameTools.Player.Collection.GetGatlingCardCount() < 3)
		{
			yield return new WaitForSeconds(0.05f);
		}

		yield return new WaitForSeconds(0.5f);
		while (!(boardToUnlock as CollectionBoard).Item.IsAvailable())
		{
			yield return new WaitForSeconds(0.05f);
		}
		yield return new WaitForSeconds(2f);

		yield return StartCoroutine(PauseTuto("Tuto_73"));

        m_handAnimator.PlayAnimation("Hidden");

        button2.GetComponent<UIButton>().enabled = true;

		// Restores the boards from the last scan, the category tabs, scrolling and the scroll bar.
		foreach (CollectionBoard board in boards)
		{
			(board.GetComponent<UIDragPanelContents>() as UIDragPanelContents).enabled = true;
			board.CollectButton.GetComponent<UIButton>().enabled = true;
			(board.transform.Find("Information_Button") as Transform).collider.enabled = true;
		}

		CollectionCategoryButton[] buttons = plate.GetComponentsInChildren<CollectionCategoryButton>();
		foreach (CollectionCategoryButton button in buttons)
		{
			button.collider.enabled = true;
			button.SetActive(true);
		}
        (grid.GetComponentInParent<UIDraggablePanel>() as UIDraggablePanel).enabled = true;
        (grid.GetComponentInParent<UIDraggablePanel>().verticalScrollBar as UIScrollBar).gameObject.SetActive(true);

		// forceUnlock makes this apply even at step 18 or later, because the card count is no
		// longer two.
		EnableAllButtons(true, true);

		yield return new WaitForSeconds(1f);

		//unlock all the button
		foreach(GameObject button in m_difficultyButtons)
		{
			if (button != null)
			{
				button.GetComponent<UIButton>().enabled = true;
				button.collider.enabled = true;
			}
		}

        if (cRoot != null)
        {
            cRoot.ShopButton.SetActive(true);
        }

        // Reset last, so Update could start the sequence again only if the card count were exactly
        // two again.
        m_buyMercenaryTutoStarted = false;

        if (startPackView != null && startPackView.Root != null)
            startPackView.Root.collider.enabled = true;
	}

	/// <summary>
	/// Intro for steps 0 and 1: two texts, achievements reset, the first area highlighted with a
	/// ping-pong tint and its territory animation, then a zoom arrow over its centre. It ends by
	/// jumping to step 5, skipping steps 2 to 4.
	/// </summary>
	private IEnumerator UpdateStep0()
	{
		yield return new WaitForSeconds(2);

		yield return StartCoroutine(PauseTuto("Tuto_13", "Tuto_14"));

        SuccesManager.Instance.ResetSucces();

		// Select the first region
		AreaBehavior selectedArea = MacroLevelCommon.Instance.Areas[0];
        // The border object is found by path with the area ID appended; AreaId 1 gives
        // SelectedBorders/LevelBorders1.
        GameObject borders = GameObject.Find("SelectedBorders/LevelBorders" + selectedArea.AreaId);
        UISprite[] sprites = borders.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in sprites)
        {
            TweenColor tweenSprite = TweenColor.Begin(sprite.gameObject, 0.5f, new Color(0.8f, 0.8f, 0.8f));
            tweenSprite.style = UITweener.Style.PingPong;
        }

        LevelCreation.Instance.ShowTerritoryAnimation(selectedArea);
		
		yield return new WaitForSeconds(3.5f);

        sprites = borders.GetComponentsInChildren<UISprite>();
        foreach(UISprite sprite in sprites)
        {
            TweenColor.Begin(sprite.gameObject, 0.3f, new Color(1f, 1f, 1f));
        }

        yield return new WaitForSeconds(0.5f);

        yield return new WaitForSeconds(0.1f);

		yield return StartCoroutine(PauseTuto("Tuto_15"));
		
		// The area centre goes through the main camera to screen space, z is zeroed, and the UI
		// camera maps it back to world space, so the arrow sits over the area on the HUD before
		// being shifted by 120, 60 local units.
		Vector3 screenPosition = UnityEngine.Camera.main.WorldToScreenPoint(selectedArea.GetCenterArea());
		screenPosition.z = 0f;

		GameObject arrowToMove = GameObjectExtension.Instantiate("Macro3/ZoomTuto", Vector3.zero, Quaternion.identity);
		GenericTool.SetParentNGUI(arrowToMove, UICamera.gameObject);

		arrowToMove.transform.position = UICamera.ScreenToWorldPoint(screenPosition);
		arrowToMove.transform.localPosition += new Vector3(120f, 60f, 0f);
		arrowToMove.transform.localScale = Vector3.one * 0.5f;
		arrowToMove.GetComponent<UISprite>().alpha = 0f;
		TweenAlpha.Begin(arrowToMove, 0.2f, 1f);
		// Scale runs from 0.5 to 1 over 0.3 s; the added curve keys lift the curve above 1 at 60%
		// and drop it below 1 at 90%, so the arrow overshoots, then settles.
		TweenScale tweenScale = TweenScale.Begin(arrowToMove, 0.3f, Vector3.one * 1.0f);
		tweenScale.animationCurve.AddKey(0.6f, 1.25f);
		tweenScale.animationCurve.AddKey(0.9f, 0.9f);

		yield return new WaitForSeconds(2f);

		// Fades over 0.3 s and is destroyed after 0.4 s, once the fade has finished.
		TweenAlpha.Begin(arrowToMove, 0.3f, 0);
		Destroy(arrowToMove, 0.4f);

		yield return new WaitForSeconds(0.5f);
		
		GameTools.Player.TutorialStep = 5;

		yield break;
	}

    /// <summary>
    /// Locks training buttons, shows two texts and moves to step 10 after 2 s.
    /// </summary>
    private IEnumerator UpdateStep4()
    {
        foreach (GameObject button in m_trainingButtons)
        {
            button.GetComponent<UIButton>().enabled = false;
        }

        yield return StartCoroutine(PauseTuto("Tuto_27", "Tuto_28"));

        yield return new WaitForSeconds(2f);

        GameTools.Player.TutorialStep = 10;
        yield break;
	}
	
	/// <summary>
	/// Research centre step. If the TechTree object already reports upgrades, the step jumps
	/// straight to 6. Otherwise the player is led into the tech tree, shown a scroll across it,
	/// made to select the bomb branch and confirm, then to close it, after which the step becomes
	/// 6.
	/// </summary>
	private IEnumerator UpdateStep5()
	{
		GameObject ts = GameObject.Find("TechTree");

        if (ts != null)
        {
			TechTreeSpace.TechTree tt = ts.GetComponent<TechTreeSpace.TechTree>();

            if (tt != null && tt.GetUpgradeCount() > 0)
            {
				GameTools.Player.TutorialStep = 6;
                yield break;
			}
		}

        foreach (GameObject button in m_trainingButtons)
		{
			button.GetComponent<UIButton>().enabled = false;
		}

		SuccesButton.GetComponent<UIButton>().collider.enabled = false;

        yield return StartCoroutine(PauseTuto("Tuto_16", "Tuto_16_1"));
        yield return new WaitForSeconds(0.5f);

		//Hand: Click on Research Center
        HandPointTarget(TechTreeButton, UICamera, new Vector3(0f, 0.04f, 0f), "PointBL");
		this.TechTreeButton.GetComponent<UIButton>().enabled = true;
        this.TechTreeButton.GetComponent<UIButton>().collider.enabled = false;
        yield return new WaitForSeconds(1f);
        this.TechTreeButton.GetComponent<UIButton>().collider.enabled = true;
        // The root is looked up again when Start did not cache it; its first child is the tech
        // tree content used below for branches, camera and close button.
        if (m_techTreeRoot == null)
            m_techTreeRoot = GameObject.Find("TreeRoot");
        GameObject techTreeContent = m_techTreeRoot.transform.GetChild(0).gameObject;

		TutoMacroManager.WaitPlayerInput = true;
		
		while (TutoMacroManager.WaitPlayerInput == true)
		{
			yield return new WaitForSeconds(0.05f);
		}

        // Analytic
        Analytics.Instance.GoToResearchCenter();

		m_handAnimator.PlayAnimation("Hide");
		yield return new WaitForSeconds(2f);

        yield return StartCoroutine(PauseTuto("Tuto_17", "Tuto_18"));

        System.GC.Collect();

        yield return new WaitForSeconds(0.5f);

		// Scrolls the grid to local x -2020 over 4 s, then back to -670 over 0.7 s, keeping its
		// current y and z; the extra curve keys shape each move.
		GameObject grid = GameObject.Find("TechGrid");
		TweenPosition techTreeScrolling = TweenPosition.Begin(grid,
		                                                      4f,
		                                                      new Vector3(-2020f, grid.transform.localPosition.y, grid.transform.localPosition.z));
		techTreeScrolling.animationCurve.AddKey(0.8f, 0.85f);
		yield return new WaitForSeconds(4f);

		yield return StartCoroutine(PauseTuto("Tuto_19"));

		yield return new WaitForSeconds(0.3f);
		techTreeScrolling = TweenPosition.Begin(grid,
		                                 0.7f,
		                                 new Vector3(-670f, grid.transform.localPosition.y, grid.transform.localPosition.z));
		techTreeScrolling.animationCurve.AddKey(0.8f, 0.95f);
		yield return new WaitForSeconds(1f);

        TechTreeBranch[] branches = techTreeContent.GetComponentsInChildren<TechTreeBranch>();
        TechTreeBranch branchToEnable = null;
        // Every branch collider is turned off; only TreeBranch001_bomb gets its root collider
        // back, through ActiveBranchrootCollider.
        foreach (TechTreeBranch branch in branches)
        {
            branch.collider.enabled = false;
            if (branch.name == "TreeBranch001_bomb")
            {
                branchToEnable = branch;
            }
        }

        //TUTO HAND - CHOOSE STUTURE TO UNLOCK
        UnityEngine.Camera parentCam = techTreeContent.GetComponentInChildren<UnityEngine.Camera>();
        // The tech tree content has its own camera, which projects the branch node for the hand.
        HandPointTarget(branchToEnable.BranchNodeRootGameObject, parentCam, "PointTR");

        branchToEnable.ActiveBranchrootCollider();

        while (!branchToEnable.IsSelected())
        {
            yield return new WaitForSeconds(0.1f);
        }

        // Analytic
        Analytics.Instance.ClickMines();

        // Fixed point in normalised screen units, not tied to an object.
        HandPointTarget(new Vector3(0.6f, 0.22f, 0f), "PointTR");

        TutoMacroManager.WaitPlayerInput = true;

        while (TutoMacroManager.WaitPlayerInput == true)
        {
            yield return new WaitForSeconds(0.1f);
        }

        m_handAnimator.PlayAnimation("Hide");
        // The tech tree button is locked here; UpdateStep11 turns it back on.
        TechTreeButton.GetComponent<UIButton>().enabled = false;
        yield return new WaitForSeconds(1.15f);

        GameObject closeButton = techTreeContent.transform.parent.GetComponent<TechTreeSceneRoot>().CloseButton.gameObject;

        HandPointTarget(closeButton, techTreeContent.GetComponentInChildren<UnityEngine.Camera>(), "PointTR");
        yield return new WaitForSeconds(0.15f);

        // The close button is activated and set to white with a zero-length tween, then the flag
        // is raised again for the close click.
        closeButton.SetActive(true);
        TweenColor.Begin(closeButton, 0, Color.white);

        TutoMacroManager.WaitPlayerInput = true;

        while (TutoMacroManager.WaitPlayerInput == true)
            yield return new WaitForSeconds(0.05f);

        m_handAnimator.PlayAnimation("Hide");
        yield return new WaitForSeconds(1.5f);

        Analytics.Instance.GoesOutOfResearchCenter();
        GameTools.Player.TutorialStep = 6;
        yield break;
	}

	/// <summary>
	/// Placement step. If the tech tree exists with no upgrades, each node whose EnableNode targets
	/// Bomb is unlocked and the tree saved once per such node. It then shows two texts, runs the
	/// drag-and-drop hint and polls every 0.1 s until three tiles across all areas hold an item,
	/// then moves to step 8.
	/// </summary>
	private IEnumerator UpdateStep6()
    {
        GameObject ts = GameObject.Find("TechTree");

        if (ts != null)
        {
            TechTreeSpace.TechTree tt = ts.GetComponent<TechTreeSpace.TechTree>();

            if (tt != null && tt.GetUpgradeCount() == 0)
            {
                foreach (TechTreeNode node in tt.AllNodes)
                {
                    EnableNode en = node.GetComponent<EnableNode>();

                    if (en != null && en.ItemTarget == CommonLoader.SpecialItem.Bomb)
                    {
                        en.Unlocked = true;
                        tt.SaveTree();
                    }
                }
            }
        }

        CreationCameraUpdater.DisableCamera = true;

		yield return new WaitForSeconds(0.6f);
		yield return StartCoroutine(PauseTuto("Tuto_20", "Tuto_21"));
        MenusManager.Instance.IsUsed = true;

        // The flag must be raised before AnimationDragAndDrop starts, since that coroutine loops
        // only while it is true; it is cleared below once three items are placed.
        TutoMacroManager.WaitPlayerInput = true;
        StartCoroutine(AnimationDragAndDrop());

        int mineCount = 0;
        while (mineCount < 3)
        {
            // Dont't count mines that are not user's
            mineCount = 0;
            // Tiles are counted in area and tile order, and the nth tile holding an item is
            // reported as the nth mine when its index differs from the one last stored. Example: a
            // scan finds items on tiles 7 and 9, so 7 is reported first and 9 second; later scans
            // skip both unless their order changes.
            foreach (AreaBehavior area in MacroLevelCommon.Instance.Areas)
            {
                foreach (TileMacro tile in area.Tiles)
                {
                    GameObject tileItem = tile.GetTileItem();

                    if (tileItem != null)
                    {
                        mineCount++;

                        TileItem tileItemScript = tileItem.GetComponent<TileItem>();

                        if (mineCount == 1 && tileItemScript != null && firstMineTileIndex != tile.Index)
                        {
                            firstMineTileIndex = tile.Index;
                            Analytics.Instance.PlaceFirstMine(tileItemScript.ItemInfos.Index, area.AreaId, tile.Index);
                        }
                        else if (mineCount == 2 && tileItemScript != null && secondMineTileIndex != tile.Index)
                        {
                            secondMineTileIndex = tile.Index;
                            Analytics.Instance.PlaceSecondMine(tileItemScript.ItemInfos.Index, area.AreaId, tile.Index);
                        }
                        else if (mineCount == 3 && tileItemScript != null && thirdMineTileIndex != tile.Index)
                        {
                            thirdMineTileIndex = tile.Index;
                            Analytics.Instance.PlaceThirdMine(tileItemScript.ItemInfos.Index, area.AreaId, tile.Index);
                        }
                    }
                }
            }

            // The first area's cost sprite is revealed once, popping from a flat y scale to 1.75
            // on every axis.
            if (mineCount > 0)
            {
                GameObject costSpriteArea = MacroLevelCommon.Instance.Areas[0].transform.Find("CostSpriteArea").gameObject;
                if (costSpriteArea.activeSelf == false)
                {
                    costSpriteArea.SetActive(true);
                    costSpriteArea.transform.localScale = new Vector3(1.75f, 0, 1);
                    TweenScale t = TweenScale.Begin(costSpriteArea, 0.3f, Vector3.one * 1.75f);

                    // ! If you change the style, make sure to change it in MacroErrorManager
                    t.animationCurve.AddKey(0.6f, 1.5f);
                    t.animationCurve.AddKey(0.9f, 0.9f);
                }
            }

            yield return new WaitForSeconds(0.1f);
        }

		TutoMacroManager.WaitPlayerInput = false;
        yield return new WaitForSeconds(1f);

        CreationCameraUpdater.DisableCamera = false;
        // Undoes the rotation and move duration left by the drag animation before the map is
        // released.
        m_handManager.gameObject.transform.rotation = Quaternion.identity;
        m_handManager.MoveToTargetDuration = 0.5f;
        GameTools.Player.TutorialStep = 8;
        m_needUpdate = true;		

		yield break;
	}

	/// <summary>
	/// Achievements step. It locks the panel's scroll bar and back button, pushes a value for AD012
	/// and waits for the save, then shows two texts and unlocks the achievements button. Once the
	/// player opens the panel and the input flag clears, the back button bumps in; when the panel
	/// closes, scrolling is restored and the button locked again. TutorialStep is not changed here.
	/// </summary>
	private IEnumerator UpdateStep9()
	{
		m_succesPanel.transform.Find("ScrollBarRoot").gameObject.SetActive(false);
		SuccesButton.GetComponent<UIButton>().collider.enabled = false;
		foreach (GameObject button in m_trainingButtons)
		{
			button.GetComponent<UIButton>().enabled = false;
		}
		m_succesPanel.transform.Find("ButtonBack").gameObject.SetActive(false);
		SuccesManager.Instance.ResetSpecificSucces("AD012");
		yield return new WaitForSeconds(0.1f);

		// WaitForSaveResult is raised before the push; after a fixed 3 s the loop waits until the
		// save reports success or the flag is cleared, then drops the flag.
		SuccesManager.Instance.WaitForSaveResult = true;
		SuccesManager.Instance.SetVarData("AD012", 1, true);
		SuccesManager.Instance.PushToDataBase(false);
		yield return new WaitForSeconds(3f);

		while (SuccesManager.Instance.WaitForSaveResult && !SuccesManager.Instance.SuccesSaveSucces)
		{
			yield return new WaitForSeconds(0.1f);
		}
		SuccesManager.Instance.WaitForSaveResult = false;

		yield return StartCoroutine(PauseTuto("Tuto_25", "Tuto_26"));
		yield return new WaitForSeconds(0.4f);

		SuccesButton.SetActive(true);
		SuccesManager.DisableSuccessPastille = false;
		SuccesButton.GetComponent<UIButton>().collider.enabled = true;
		SuccesButton.GetComponent<UIButton>().enabled = true;

		while (!m_succesPanel.activeInHierarchy)
		{
			yield return new WaitForSeconds(0.1f);
		}

		TutoMacroManager.WaitPlayerInput = true;
		Analytics.Instance.FirstClickOnAchievementMenu();
		SuccesButton.GetComponent<UIButton>().collider.enabled = false;

		UIDraggablePanel dragPanel = null;
		while (dragPanel == null)
		{
			// Polls until the panel's drag panel exists; the loop still waits one more 0.1 s after
			// finding it.
			dragPanel = m_succesPanel.GetComponentInChildren<UIDraggablePanel>();
			yield return new WaitForSeconds(0.1f);
		}
		dragPanel.enabled = false;
		yield return new WaitForSeconds(0.5f);

		// The hand appears only if the input was not already given during the half-second wait.
		if (TutoMacroManager.WaitPlayerInput)
		{
			HandPointTarget(new Vector3(0.705f, 0.75f, 0f), "PointTR");
		}

		while (TutoMacroManager.WaitPlayerInput)
		{
			yield return new WaitForSeconds(0.1f);
		}

		m_handAnimator.PlayAnimation("Hide");
		m_succesPanel.transform.Find("ButtonBack").gameObject.SetActive(true);
		GenericTool.TweenScaleBump(m_succesPanel.transform.Find("ButtonBack").gameObject, Vector3.one, 0.3f, 1.5f, 0.9f);

		while (m_succesPanel.activeInHierarchy)
		{
			yield return new WaitForSeconds(0.1f);
		}

		m_succesPanel.transform.Find("ScrollBarRoot").gameObject.SetActive(true);
		dragPanel.enabled = true;
		Analytics.Instance.GoesOutOfAchievementMenu();
		yield return new WaitForSeconds(1f);

		SuccesButton.GetComponent<UIButton>().collider.enabled = false;
		SuccesButton.GetComponent<UIButton>().enabled = false;
	}

	/// <summary>
	/// Looping hint for step 6: the hand grabs the Bomb1 item on the HUD, carries a ghost selector
	/// to a free tile of the first area, drops it and returns. One pass takes about 4.25 s of
	/// waits, and the flag is checked after each wait, so the loop stops soon after WaitPlayerInput
	/// clears.
	/// </summary>
	private IEnumerator AnimationDragAndDrop()
	{
		yield return new WaitForSeconds(0.5f);

		// TutoHandWaitPosition and Bomb1 are found by name once; the hand rests at the wait
		// position between passes.
		GameObject handPosition = GameObject.Find("TutoHandWaitPosition");
		HandPointTarget(handPosition, UICamera, "PointTR");

		GameObject itemSelector = null;
		Transform itemTarget = GameObject.Find("Bomb1").transform;
		while (TutoMacroManager.WaitPlayerInput)
		{
			yield return new WaitForSeconds(1f);
			if (!TutoMacroManager.WaitPlayerInput) break;

			m_handManager.MoveToTargetDuration = 0.5f;
			HandMoveToTarget(itemTarget.gameObject,
			                 UICamera,
			                 new Vector3(-0.01f, -0.06f, 0f),
			                 "Fix");

			//Animation bump on the "Grab" hand
			TweenRotation.Begin(m_handManager.gameObject, 0.5f, Quaternion.Euler(new Vector3(0f, 0f, 280f)));
			yield return new WaitForSeconds(0.5f);
			if (!TutoMacroManager.WaitPlayerInput) break;
			// The hand shrinks to 85% of its current scale as a grab, and is set back to scale one
			// at the drop.
			TweenScale.Begin(m_handManager.gameObject, 0.15f, m_handManager.gameObject.transform.localScale * 0.85f);
			yield return new WaitForSeconds(0.25f);
			if (!TutoMacroManager.WaitPlayerInput) break;

			//Create the item selector that follow
			itemSelector = GameObjectExtension.Instantiate("Macro3/ItemSelectorTuto", Vector3.zero, Quaternion.identity);
			// Parented to the hand so it travels with it.
			GenericTool.SetParentNGUI(itemSelector, m_handManager.gameObject);
			itemSelector.transform.localPosition = new Vector3(-4f, 10f, 0f);

			//choose where the target will be

            TileMacro targetTile = MacroLevelCommon.Instance.Areas[0].GetTileMacro(3);
            if (targetTile.GetTileItem() != null)
            {
                targetTile = MacroLevelCommon.Instance.Areas[0].GetTileMacro(4);
                if (targetTile.GetTileItem() != null)
                {
                    targetTile = MacroLevelCommon.Instance.Areas[0].GetTileMacro(5);
                }
            }
            GameObject endTarget = targetTile.gameObject;
			m_handManager.MoveToTargetDuration = 1f;
			// Tiles are projected with MapCamera while HUD objects use UICamera; the hand tilts by
			// -40 degrees and the selector by +40 during the one-second move.
			HandMoveToTarget(endTarget, MapCamera, Vector3.zero, "Fix");
			TweenRotation.Begin(m_handManager.gameObject, 1f, Quaternion.Euler(new Vector3(0f, 0f, -40f)));
			TweenRotation.Begin(itemSelector, 1f, Quaternion.Euler(new Vector3(0f, 0f, 40f)));
			yield return new WaitForSeconds(1.25f);

			if (!TutoMacroManager.WaitPlayerInput) break;

			// Reparenting to the hand's parent leaves the selector at the drop point while the
			// hand goes back; it then fades out and is destroyed after 0.5 s.
			GenericTool.SetParentNGUI(itemSelector, m_handManager.transform.parent.gameObject);
			TweenScale.Begin(m_handManager.gameObject, 0.15f, Vector3.one);
			yield return new WaitForSeconds(0.25f);
			
			if (!TutoMacroManager.WaitPlayerInput) break;

			m_handManager.MoveToTargetDuration = 0.25f;
			HandMoveToTarget(handPosition, UICamera, Vector3.zero, "Fix");
			TweenRotation.Begin(m_handManager.gameObject, 0.25f, Quaternion.identity);
			TweenAlpha.Begin(itemSelector, 0.5f, 0f);
			Destroy(itemSelector, 0.5f);

			yield return new WaitForSeconds(1f);
		}
		// On exit the hand is hidden and any selector still referenced is faded and destroyed.
		m_handAnimator.PlayAnimation("Hide");
		if(itemSelector != null)
		{
			TweenAlpha.Begin(itemSelector, 0.5f, 0f);
			Destroy(itemSelector, 0.5f);
		}
		yield break;
	}

	/// <summary>
	/// Training step. After two texts it points at the first training button, then polls every 0.1
	/// s with no exit: training buttons are enabled only while more than two tiles hold items, and
	/// the hand is hidden once, when LevelCreation enters its Animation state. TutorialStep is not
	/// changed here.
	/// </summary>
	private IEnumerator UpdateStep8()
	{
        MenusManager.Instance.IsUsed = true;

        yield return StartCoroutine(PauseTuto("Tuto_22", "Tuto_23"));

        yield return new WaitForSeconds(0.4f);

        foreach (GameObject button in m_trainingButtons)
		{
			button.GetComponent<UIButton>().enabled = true;
		}

		yield return new WaitForSeconds(0.5f);
		// The offset is scaled by the button's world x scale; a lossy scale of 0.002 gives (0.01,
		// 0.03) in normalised screen units.
		HandPointTarget(m_trainingButtons[0].transform.GetChild(0).gameObject,
		                MapCamera,
		                new Vector3(5f, 15f, 0f) * m_trainingButtons[0].transform.lossyScale.x,
		                "PointTR");

		yield return new WaitForSeconds(0.5f);

		int mineCount = 0;
		bool handDisplayed = false;
		while (true)
		{
            mineCount = 0;
            foreach (AreaBehavior area in MacroLevelCommon.Instance.Areas)
            {
                foreach (TileMacro tile in area.Tiles)
                {
                    GameObject tileItem = tile.GetTileItem();

                    if (tileItem != null)
                    {
                        mineCount++;

                        TileItem tileItemScript = tileItem.GetComponent<TileItem>();

                        if (mineCount == 1 && tileItemScript != null && firstMineTileIndex != tile.Index)
                        {
                            firstMineTileIndex = tile.Index;
                            Analytics.Instance.PlaceFirstMine(tileItemScript.ItemInfos.Index, area.AreaId, tile.Index);
                        }
                        else if (mineCount == 2 && tileItemScript != null && secondMineTileIndex != tile.Index)
                        {
                            secondMineTileIndex = tile.Index;
                            Analytics.Instance.PlaceSecondMine(tileItemScript.ItemInfos.Index, area.AreaId, tile.Index);
                        }
                        else if (mineCount == 3 && tileItemScript != null && thirdMineTileIndex != tile.Index)
                        {
                            thirdMineTileIndex = tile.Index;
                            Analytics.Instance.PlaceThirdMine(tileItemScript.ItemInfos.Index, area.AreaId, tile.Index);
                        }
                    }
                }
            }

            foreach (GameObject button in m_trainingButtons)
            {
                button.GetComponent<UIButton>().enabled = (mineCount > 2);
            }

			if (LevelCreation.Instance.State == LevelCreation.LevelCreationState.Animation && !handDisplayed)
			{
				// handDisplayed only records that this hiding has happened, so the hiding and the
				// analytics call run once.
				m_handAnimator.transform.parent.gameObject.SetActive(false);
				handDisplayed = true;

				m_handAnimator.PlayAnimation("Hide");
	            Analytics.Instance.ClickTrainingButton();
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// Shop step. With more than 4 of the Bomb item returned for argument 1 in the inventory, it
	/// jumps to 11. Otherwise it raises money to at least 7, leads the player into the shop's
	/// defense page, through buying the first defense item and out again, then sets step 11.
	/// </summary>
	private IEnumerator UpdateStep10()
    {
        yield return new WaitForSeconds(1f);

        if (LevelCreation.Instance.Inventory.GetItemTotalCount(MacroItemInfos.Instance.GetItemFromType(CommonLoader.SpecialItem.Bomb, 1)) > 4)
        {
            GameTools.Player.TutorialStep = 11;
            yield break;
        }

        // Money below 7 becomes exactly 7, so 3 becomes 7 while 12 is left as it is.
        if (GameTools.Player.Money < 7)
        {
            GameTools.Player.Money = new SafeInt(7);
        }

        yield return StartCoroutine(PauseTuto("Tuto_29", "Tuto_30"));
        yield return new WaitForSeconds(0.5f);

		foreach (GameObject button in m_trainingButtons)
		{
			button.GetComponent<UIButton>().enabled = false;
		}
		SuccesButton.GetComponent<UIButton>().collider.enabled = false;

        //Hand: Click on Shop
		TechTreeButton.GetComponent<UIButton>().enabled = false;
		this.ShopButton.GetComponent<UIButton>().enabled = true;
        this.HandPointTarget(this.ShopButton, UICamera, new Vector3(-0.012f, 0.053f, 0f), "PointBL");

        if (m_shopRoot == null)
			m_shopRoot = GameObject.Find("ShopRoot");
        GameObject shopMenu = m_shopRoot.transform.GetChild(0).gameObject;
        
		while(!shopMenu.activeInHierarchy)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
        Analytics.Instance.FirstClickOnShop();

		UnityEngine.Camera parentCam = shopMenu.GetComponentInChildren<UnityEngine.Camera>();
		HandPointTarget(GameObject.Find("ShopBranch_0_def"),
		                 parentCam,
		                 "PointTR");
	
		while (m_shopRoot.GetComponent<ShopRootUI>().CurrentPageIndex == 0)
		{
			yield return new WaitForSeconds(0.1f);			
		}

		Analytics.Instance.FirstClickOnDefenseShopMenu();
		m_handAnimator.PlayAnimation("Hide");
		
		// Waits for the shop grid's boosters before locking its scrolling and pointing at the
		// first defense item.
		while (!m_shopRoot.GetComponentInChildren<ShopGridManager>().BoostersReady)
		{
			yield return new WaitForSeconds(0.1f);
		}

        yield return new WaitForSeconds(0.5f);

		UIDraggablePanel dragPanel = shopMenu.GetComponentInChildren<UIDraggablePanel>();
		dragPanel.enabled = false;

        TutoMacroManager.WaitPlayerInput = true;
		
		GameObject buyObject = GameObject.Find("ShopConfirmation");
		bool confirmationPanelShowFirstTime = false;

		// Same hand toggling as in StartTutoBuyMercenary, but before pointing it also waits for
		// CanLoadTextures and aims at the first child of DefenseGrid with the shop's own camera.
		while (TutoMacroManager.WaitPlayerInput == true)
		{
			if (buyObject == null)
				buyObject = GameObject.Find("ShopConfirmation");
			bool confirmationActive = buyObject != null && buyObject.activeInHierarchy == true;

			if (confirmationActive == true)
			{
				if (confirmationPanelShowFirstTime == true)
				{
					m_handAnimator.PlayAnimation("Hide");
					confirmationPanelShowFirstTime = false;
				}
			}
			else if (confirmationPanelShowFirstTime == false)
			{
				while (!m_shopRoot.GetComponentInChildren<ShopGridManager>().CanLoadTextures)
				{
					yield return new WaitForSeconds(0.1f);
				}

				HandPointTarget(GameObject.Find("DefenseGrid").transform.GetChild(0).gameObject, parentCam, "PointTR");
	            confirmationPanelShowFirstTime = true;
			}

			yield return new WaitForSeconds(0.1f);
		}

		// The quit button is activated and pointed at, and the HUD shop button locked, before
		// waiting for the shop menu to close.
		yield return new WaitForSeconds(1.5f);
		m_shopRoot.GetComponent<ShopRootUI>().QuitButton.SetActive(true);
		HandPointTarget(m_shopRoot.GetComponent<ShopRootUI>().QuitButton, parentCam, "PointTR");
		this.ShopButton.GetComponent<UIButton>().enabled = false;
		this.ShopButton.GetComponent<UIButton>().UpdateColor(false, true);
		
        while (shopMenu.activeInHierarchy)
		{			
			yield return new WaitForSeconds(0.1f);
		}
		dragPanel.enabled = true;
		m_handAnimator.PlayAnimation("Hidden");
        Analytics.Instance.GoesOutOfShop();
		yield return new WaitForSeconds(2f); // wait for the shop closing animation, and some more.
		
		GameTools.Player.TutorialStep = 11;
	}

	/// <summary>
	/// Unlocks the HUD for the first attack, points at the attack button and waits for the input
	/// flag to clear. Step 12 is set before that wait, so Update can dispatch UpdateStep12 on a
	/// later frame while this coroutine still waits; both enable the same buttons.
	/// </summary>
	private IEnumerator UpdateStep11()
    {
        CreationCameraUpdater.DisableCamera = false;
        CreationCameraUpdater.DontBlockCamera = false;

        yield return StartCoroutine(PauseTuto("Tuto_31", "Tuto_32", "Tuto_33"));
        yield return new WaitForSeconds(0.4f);

        foreach (GameObject button in m_trainingButtons)
        {
            button.GetComponent<UIButton>().enabled = true;
        }
        TechTreeButton.GetComponent<UIButton>().enabled = true;
        this.EnableQuitTree();
        ShopButton.GetComponent<UIButton>().enabled = true;
        CollecButton.GetComponent<CollectionButtonEnabler>().CheckEnable();
        CollecButton.GetComponent<CollectionButtonEnabler>().AllowEnable = true;
        AttackButton.GetComponent<UIButton>().enabled = true;
        AttackButton.GetComponent<TweenScale>().enabled = true;
        AttackButton.SetActive(true);
        SuccesButton.GetComponent<UIButton>().collider.enabled = true;
        ShopButton.GetComponent<UIButton>().enabled = true;

        HandPointTarget(AttackButton, UICamera, "PointTR");
        yield return new WaitForSeconds(0.5f);
        TutoMacroManager.WaitPlayerInput = true;

		GameTools.Player.TutorialStep = 12;
		NetworkWrapper.Instance.SetPlayerData(GameTools.Player.Name, GameTools.GetPlayerHash(), "ToolTipsId", 16, null);
		TechTreeSpace.TechTree ttt = GameObject.Find("TechTree").GetComponent<TechTreeSpace.TechTree>();
		ttt.HasNewNodeAtLevel(2);

        while (TutoMacroManager.WaitPlayerInput == true)
		{
			yield return new WaitForSeconds(0.05f);
		}	
        
		// The hand manager object is deactivated once the flag has cleared.
		m_handManager.gameObject.SetActive(false);

        yield break;
	}

	/// <summary>
	/// Needs m_techTreeRoot cached by Start or UpdateStep5, and enables the quit button through the
	/// TechTreeSceneRoot on the content's parent.
	/// </summary>
	private void EnableQuitTree()
	{
		GameObject techTreeContent = m_techTreeRoot.transform.GetChild(0).gameObject;
		techTreeContent.transform.parent.GetComponent<TechTreeSceneRoot>().EnableQuitButton(true);
	}
	
	/// <summary>
	/// Handles steps 12 and 13: frees the camera and enables the same buttons as step 11, with no
	/// text or hand, and leaves TutorialStep as it is.
	/// </summary>
	private IEnumerator UpdateStep12()
	{
        CreationCameraUpdater.DisableCamera = false;
        CreationCameraUpdater.DontBlockCamera = false;

        foreach (GameObject button in m_trainingButtons)
        {
            button.GetComponent<UIButton>().enabled = true;
        }

        SuccesButton.GetComponent<UIButton>().enabled = true;
        TechTreeButton.GetComponent<UIButton>().enabled = true;
        this.EnableQuitTree();
        ShopButton.GetComponent<UIButton>().enabled = true;
        CollecButton.GetComponent<CollectionButtonEnabler>().CheckEnable();
        CollecButton.GetComponent<CollectionButtonEnabler>().AllowEnable = true;
        AttackButton.GetComponent<UIButton>().enabled = true;
        AttackButton.GetComponent<TweenScale>().enabled = true;

        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// After seven texts it unlocks every HUD control, frees the camera and menus, replaces the
    /// tooltip flags and moves to step 15, where Update's inline case unlocks everything again.
    /// </summary>
    private IEnumerator UpdateStep14()
    {
        SuccesButton.GetComponent<UIButton>().collider.enabled = false;
        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(PauseTuto("Tuto_38", "Tuto_39", "Tuto_40", "Tuto_41", "Tuto_42", "Tuto_43", "Tuto_44"));
        yield return new WaitForSeconds(0.4f);

        foreach (GameObject button in m_trainingButtons)
        {
            button.GetComponent<UIButton>().enabled = true;
        }
        
        foreach (GameObject button in m_difficultyButtons)
        {
            if (button != null)
            {
                button.GetComponent<UIButton>().enabled = true;
            }
        }

        SuccesButton.GetComponent<UIButton>().enabled = true;
        TechTreeButton.GetComponent<UIButton>().enabled = true;
        this.EnableQuitTree();
        ShopButton.GetComponent<UIButton>().enabled = true;
        AttackButton.GetComponent<UIButton>().enabled = true;
        DebriefButton.GetComponent<UIButton>().enabled = true;
        CollecButton.GetComponent<CollectionButtonEnabler>().CheckEnable();
        CollecButton.GetComponent<CollectionButtonEnabler>().AllowEnable = true;
        ShopButton.GetComponent<UIButton>().enabled = true;
        RankingButton.GetComponent<UIButton>().enabled = true;
        OptionButton.GetComponent<UIButton>().enabled = true;
        AttackButton.GetComponent<TweenScale>().enabled = true;
        CreationCameraUpdater.DisableCamera = false;
        MenusManager.Instance.IsUsed = false;

        // The same value is stored remotely as ToolTipsId and turned into the ToolTipsNeeded list
        // by GetListFromConcatID; AddTipsPastilles then runs at once instead of waiting for the
        // next frame.
        int lastTip = 95;
        NetworkWrapper.Instance.SetPlayerData(GameTools.Player.Name, GameTools.GetPlayerHash(), "ToolTipsId", lastTip, null);
        GameTools.Player.ToolTipsNeeded = GameTools.GetListFromConcatID(lastTip, 2);
        AddTipsPastilles();

        GameTools.Player.TutorialStep = 15;
    }

    // Feedback chain
    private IEnumerator UpdateStep16()
    {
        // Advancing to 17 before the first yield means Update sees a new step on a later frame
        // and, with DividEnable set and no text paused, starts UpdateStep17 while this coroutine
        // still runs.
        GameTools.Player.TutorialStep = 17;

        EnableAllButtons(false, false);
        SuccesButton.GetComponent<UIButton>().collider.enabled = false;

		StartPackMacroView startPackView = FindObjectOfType<StartPackMacroView>();
		if (startPackView != null)
			startPackView.Root.collider.enabled = false;

        yield return new WaitForSeconds(0.1f);

        int delayCount = 0;
        while (LevelCreation.Instance.FeedbackCount > 0)
        {
            yield return new WaitForSeconds(0.1f);
            delayCount++;
        }

        // The extra wait shrinks by 0.1 s per feedback poll, with a floor of 0.1 s: three polls
        // give 0.7 s, ten or more give 0.1 s.
        yield return new WaitForSeconds(Math.Max(0.1f, 1 - delayCount * 0.1f));

        // Succes detected
        yield return StartCoroutine(PauseTuto("Tuto_67", "Tuto_68"));
        yield return new WaitForSeconds(0.4f);

        CreationCameraUpdater.DisableCamera = false;
        MenusManager.Instance.IsUsed = false;

        // Each area gets 5 in both PillagingPieces arrays, indexed by AreaId, before pillaging is
        // switched on.
        foreach (AreaBehavior area in MacroLevelCommon.Instance.Areas)
        {
            GameTools.Player.PillagingPieces1[area.AreaId] = 5;
            GameTools.Player.PillagingPieces2[area.AreaId] = 5;
        }
        LevelCreation.Instance.SetPillaging(true);

        EnableAllButtons(true, false);

        if (startPackView != null)
            startPackView.Root.collider.enabled = true;
    }

    // Merca - Beginning
    private IEnumerator UpdateStep17()
    {
		// In case of map change
		EnableAllButtons(false, false);
		// Freezes the map camera; below, the camera is moved by script to the first area's centre
		// with zoom 1.36.
		CreationCameraUpdater.DisableCamera = true;
		foreach(AreaBehavior area in MacroLevelCommon.Instance.Areas)
		{
			// Only the first area keeps a training button for this sequence. Areas without a
			// DifficultySelector are skipped for that part.
			area.TrainingButton.SetActive(area == MacroLevelCommon.Instance.Areas[0]);
			if (area.DifficultySelector != null)
				area.DifficultySelector.SetActive(false);
		}

		MenusManager.Instance.IsUsed = true;

        yield return StartCoroutine(PauseTuto("Tuto_62"));

		while (m_textDrawer.IsPaused)
			yield return new WaitForSeconds(0.1f);

		yield return new WaitForSeconds(1);

        AreaBehavior selectedArea = MacroLevelCommon.Instance.Areas[0];
		CreationCameraUpdater.Instance.SetDestination(selectedArea.GetCenterArea());
		CreationCameraUpdater.Instance.SetZoomDestination(1.36f);

        yield return new WaitForSeconds(1);
		
		HandPointTarget(m_trainingButtons[0].transform.GetChild(0).gameObject, MapCamera, "PointTR");
		yield return new WaitForSeconds(0.5f);

		// Reenable buttons
		foreach (GameObject button in m_trainingButtons)
		{
			button.GetComponent<UIButton>().enabled = true;
		}
		// Go to next tutorial step
		GameTools.Player.TutorialStep = 17;

		// Wait for #1 cream to be started
		bool handDisplayed = false;
		// TutorialStep is already 17 here, so reassigning it triggers no new dispatch; this loop
		// has no exit and only hides the hand once, when LevelCreation enters Animation.
		while (true)
		{
			if (LevelCreation.Instance.State == LevelCreation.LevelCreationState.Animation && !handDisplayed)
			{
				m_handAnimator.transform.parent.gameObject.SetActive(false);
				handDisplayed = true;
				
				m_handAnimator.PlayAnimation("Hide");
			}
			yield return new WaitForSeconds(0.1f);
		}
    }
}
