/*
 * Runs the attack-preparation scene, where the local player faces an opponent's map made of
 * several areas. Awake registers the singleton, clears drop data and loads two shared scenes
 * additively. The Start coroutine waits for the map and textures, then branches into replay,
 * view-only or attack mode. In attack mode it rebuilds the level from PlayerToAttack, picks a
 * random area not yet in AttackedMapIDs, asks the server to start the attack and fills the drop
 * table from the reply, then shows the mercenary picker and the color war bonus button. Static
 * fields keep the opponent, the selected area and the list of attacked areas with their scores
 * across scene loads, so StartNewAttack must run before a chain of attacks begins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TechTreeSpace;

/// <summary>
/// Scene controller. The live instance is exposed through the static Instance, which Awake sets and
/// OnDestroy clears.
/// </summary>
public class LevelAttack : MonoBehaviour
{
    public static LevelAttack Instance;

    /// <summary>
    /// Opponent being attacked. It must be set before the scene starts, because DefenderReceived,
    /// TreeReceived and SetPlatesAndEloScore read its level description, tech tree, pillaging data,
    /// league and ELO directly.
    /// </summary>
    public static NetworkPlayer PlayerToAttack;
    /// <summary>
    /// Parsed from PlayerToAttack.LevelDescription in Start. StartAttackOK empties its items and
    /// writes the result back when the server flags the defender.
    /// </summary>
    public static MapDescription OpponentMapDescription;
    /// <summary>
    /// Index into MacroLevelCommon.Instance.Areas, not an AreaId. StartNewAttack resets it to 0.
    /// </summary>
    public static int CurrentMapToAttackSelected;
    /// <summary>
    /// CurrentCost of the selected area, read right after ComputeMapCost(0) has run on it.
    /// </summary>
    public static int CurrentMapWeight;

    //Combat en mode continu :)
    public static List<int> AttackedMapIDs;
    /// <summary>
    /// Runs parallel to AttackedMapIDs. ApplyColorChanged appends one score text per call, and
    /// entry i labels the flag of the area AttackedMapIDs[i].
    /// </summary>
    public static List<string> AttackedMapResult;
    public static int LastAttackedID
    {
        get
        {
            // Gives 0 before any area has been attacked; otherwise gives the AreaId added most
            // recently.
            if(AttackedMapIDs.Count == 0)            
                return 0;            
            return AttackedMapIDs[AttackedMapIDs.Count - 1];
        }
    }
    /// <summary>
    /// Replaces both lists rather than clearing them. It must run before the attack-mode Start,
    /// because Start calls Contains and Add on AttackedMapIDs and DefenderReceived reads its Count.
    /// </summary>
    public static void StartNewAttack()
    {
        AttackedMapIDs = new List<int>();
        AttackedMapResult = new List<string>();
        CurrentMapToAttackSelected = 0;
    }

    /// <summary>
    /// Both mode flags are set before the scene loads. Start checks ReplayMode first, so it wins if
    /// both are true.
    /// </summary>
    public static bool ReplayMode = false;
    public static bool ViewOnlyMode = false;

    public ScoringDatas ScoringData;

    public MacroMedalRoot PlayerFameRoot;
    public MacroMedalRoot OpponentFameRoot;
    public GameObject LeftPlayerPanel;
    public GameObject RightPlayerPanel;
    public UILabel LeftPlayerELOLabel;
    public UILabel RightPlayerELOLabel;

    /// <summary>
    /// Set by CreateMacroSoldier to the soldier object it spawned.
    /// </summary>
    [HideInInspector]
    public GameObject Soldier;
    public GameObject VictorySprite;
    public GameObject GameOverSprite;
    public GameObject MercenaryContainer;
    public WindowMercenary MercenaryRoot;
    public GameObject MercenaryGrid;
    public GameObject MercenarySelector; 
    public GameObject ReplayParent;
    public GameObject BackgroundGrey;
    /// <summary>
    /// Set true at the end of DefenderReceived, once the defender's level has been built.
    /// </summary>
    [System.NonSerialized,HideInInspector]
    public bool Started = false; 
    /// <summary>
    /// If this, BlocCamera or an open menu is set, Update skips the manual camera update, except in
    /// view-only mode.
    /// </summary>
    [System.NonSerialized,HideInInspector]
    public bool Attacking = false;
    public bool BlocCamera = false; 
    [HideInInspector]
    public bool IsViewOnlyMode{get{return m_viewOnly;}}

    /// <summary>
    /// Copy of PlayerToAttack taken in DefenderReceived. SetPillaging and the UI fill read it.
    /// </summary>
    private NetworkPlayer m_defenderPlayer;

    private enum AttackMode{ Normal,Animation}

    public GameObject TopPanel;
    public GameObject TopPanelView;
    public GameObject BossSlot;

    public GameObject PrefabBonusPreview;
    public GameObject BonusCWButton;
    public Transform Bonus1Button;
    public Transform Bonus2Button;
    public Transform Bonus3Button;

    /// <summary>
    /// Set only by the view-only branch of Start. It tells DefenderReceived and SetPillaging to
    /// skip all attack setup.
    /// </summary>
    private bool m_viewOnly;

	void OnDestroy () 
    {
        // Clears the static reference so other scenes do not reach a destroyed controller.
        Instance = null;
    }

    void Awake()
    {
        Instance = this;
        Started = false;
        MenusManager.Instance.IsUsed = false;

        // The boss mode state is reset on every load of this scene.
        ClassicGameplay.BossModeActive = ClassicGameplay.BossModeState.None;

        MercenaryContainer.SetActive(false);
        // Empties the drop table before StartAttackOK fills it with the keys from this attack's
        // server reply.
        DropConfig.DropInformations.Clear();
        // Only a non-replay load hides the replay UI and wipes the game history. Replay needs that
        // history kept.
        if(!ReplayMode)
        {
            ReplayParent.SetActive(false);   
            GameHistoriesManager.Instance.CleanHistory();         
        }

        // The screen stays black until a later fade; the view-only branch fades in over 3 seconds.
        CameraFade.SetBlackScreen();

        // Both scenes load additively. Start polls MacroLevelCommon.Instance before it uses the
        // map.
        Application.LoadLevelAdditive("MacroCommon");
        Application.LoadLevelAdditive("ShopScene");
    }

    

    IEnumerator InitializeMercenaries()
    {
		// The picker appears only from tutorial step 15 on. It builds selectors in this order:
		// leading placeholder, gift pass, owned pass, unowned pass, trailing placeholder.
		if(GameTools.Player.TutorialStep >= 15)
		{
			// -1 means no mercenary is selected.
			MercenariesManager.MercenarySelected = -1;

			// Play animation for Mercenary
			AddFakeMercenary(true);
            AddMercenary(true, true);
		    AddMercenary(true);
		    AddMercenary(false);

            // War fighters have the AA026 counter increased by one; other players have it set to
            // 1.
            if (GameTools.Player.IsWarFighter)
            {
                SuccesManager.Instance.AddVarData("AA026", 1);
            }
            else
            {
                SuccesManager.Instance.SetVarData("AA026", 1);
            }

			AddFakeMercenary(false);
			MercenaryContainer.SetActive(true);

			MercenaryGrid.GetComponent<UIGrid>().sorted = false;
			MercenaryGrid.GetComponent<UIGrid>().repositionNow = true;
			// The grid's grandparent starts 300 units below its rest position. After 0.1 s it is
			// tweened to zero over 0.3 s. The extra curve keys make it reach the target at 54% of
			// the time and dip to 0.979 at 83%, which gives a small bounce.
			MercenaryGrid.transform.parent.parent.transform.localPosition = new Vector3(0,-300,0);
			
			yield return new WaitForSeconds(0.1f);
			TweenPosition tweenPos = TweenPosition.Begin(MercenaryGrid.transform.parent.parent.gameObject,0.3f,Vector3.zero);
			tweenPos.animationCurve.AddKey(0.54f,1);
			tweenPos.animationCurve.AddKey(0.83f,0.979f);
		}
    }
	
	
	/// <summary>
	/// Makes one pass over every mercenary and creates a selector for each one whose effective
	/// ownership equals addOwned. With onlyGift set, only temporary gifts under the SuperNono bonus
	/// pass, and they count as owned.
	/// </summary>
	private void AddMercenary(bool addOwned, bool onlyGift = false)
	{

        int mercenaryCountAvailable = 0;
        int mercenaryCountOwned = 0;
        int mercenariesUnlockedCount = CollectionManager.MercenaryUnlockedCount();

		foreach(MercenariesManager.MercenaryInfos mercenary in MercenariesManager.Instance.Mercenaries)
		{
			// A mercenary counts as owned if it is in the collection, or if the AllMercenary bonus
			// is active and it is not a temporary gift.
			bool isOwned = CollectionManager.HasItem(mercenary.Index,false) || 
                (ColorWarState.CurrentBonus != null && ColorWarState.CurrentBonus.BonusType == ColorWarState.ColorWarBonus.AllMercenary && !mercenary.TemporaryGift) ;

            // Mercenary index 2 is forced to owned under the AddGatling bonus when HasItem(2,
            // true) holds and at least one mercenary is unlocked.
            bool isChosenGatling = mercenary.Index == 2 &&
                                   ColorWarState.CurrentBonus != null && ColorWarState.CurrentBonus.BonusType == ColorWarState.ColorWarBonus.AddGatling && 
                                   CollectionManager.HasItem(mercenary.Index, true) && mercenariesUnlockedCount > 0;

			// When tooltip flag 5 is set and at least one mercenary is unlocked, the forced
			// Gatling choice is cancelled.
			if(GameTools.Player.ToolTipsNeeded != null && GameTools.Player.ToolTipsNeeded.Count >= 6 && GameTools.Player.ToolTipsNeeded[5] && CollectionManager.MercenaryUnlockedCount() >= 1)
			{
				isChosenGatling = false;
			}

            if (isChosenGatling)
                isOwned = true;

            bool isGift = (mercenary.TemporaryGift && ColorWarState.CurrentBonus != null && ColorWarState.CurrentBonus.BonusType == ColorWarState.ColorWarBonus.SuperNono);

            if (onlyGift)
            {
                if (isGift)
                {
                    isOwned = true;
                }
            }
            
            // Skips entries whose ownership does not match the pass, non-gifts in the gift pass,
            // and temporary gifts in the unowned pass. For example, a SuperNono gift that is not
            // in the collection is skipped in the owned and unowned passes and shown only in the
            // onlyGift pass.
            if (GameTools.Player == null || isOwned != addOwned || (onlyGift && !isGift) || (!addOwned && mercenary.TemporaryGift))
			{
				continue;
			}

            // Only real collection items are counted here, not bonus-granted ones. This count
            // feeds the AP011 value.
            if (CollectionManager.HasItem(mercenary.Index, false))
                mercenaryCountOwned++;
            mercenaryCountAvailable++;
			
			GameObject mercenaryObject = Instantiate(MercenarySelector,MercenaryGrid.transform.position,Quaternion.identity) as GameObject;
			GenericTool.SetParentNGUI(mercenaryObject, MercenaryGrid);
			
			Texture2D texture =  Resources.Load<Texture2D>(mercenary.UITextureName);
			Texture2D texture_mask =  Resources.Load<Texture2D>("Mask/"+mercenary.UITextureName);

			MercenarySelector component = mercenaryObject.GetComponent<MercenarySelector>();
			
			// The selector shader tints one mask channel with the enemy color and the other with
			// the player color. The mask texture is loaded from "Mask/" plus the portrait name.
			component.Texture.material.SetColor("_MyColor", GameTools.EnemyColor);
			component.Texture.material.SetColor("_TheirColor", GameTools.Player.Color);
			component.Texture.material.SetTexture("_MaskTex", texture_mask);
			
			component.Texture.mainTexture =  texture;
			component.MercenaryInfos = mercenary;
			
			component.Initialise();
			
			// An unowned selector is fully unavailable when nothing is unlocked yet. Otherwise it
			// is shown at half alpha and marked not available.
			if(GameTools.Player != null && !isOwned)
			{
				if (mercenariesUnlockedCount == 0)
				{
					component.SetUnAvailable();
				}
				else
				{
					component.SetAlpha(0.5f);
					component.Available = false;
				}

				mercenaryObject.name = mercenary.Name;
			    // The ZZ prefix applies only to temporary gifts in this unowned branch.
			    if (mercenary.TemporaryGift)
			    {
			        mercenaryObject.name = "ZZ" + mercenaryObject.name;
			    }
			}
			else
			{
				// Owned selectors become available and lose their Lock child.
				mercenaryObject.name = "AA_locked" + mercenary.Name;
				component.Available = true;
                GameObject.Destroy(mercenaryObject.transform.Find("Lock").gameObject);
			}

			// The forced Gatling is locked in and pre-selected, and the validate window shows that
			// choice.
			if(isChosenGatling)
			{
				component.Lock = true;
				component.Select();
				MercenaryWindowValidate.ShowMercenaryGatlingChoosed();
			}
		}
        
        
        // Only owned passes under an active bonus other than AllMercenary set AP011.
        // InitializeMercenaries runs two owned passes, so the value from the later, non-gift pass
        // is the one kept.
        if (addOwned && ColorWarState.CurrentBonus != null && ColorWarState.CurrentBonus.BonusType != ColorWarState.ColorWarBonus.AllMercenary)
        {
            SuccesManager.Instance.SetVarData("AP011", mercenaryCountOwned);
        }
	}
	

	
	
	/// <summary>
	/// Creates an invisible grid spacer: alpha 0, selector and drag disabled, collider left on,
	/// shadow and lock removed. It is named according to whether it goes at the start or the end.
	/// </summary>
	private void AddFakeMercenary(bool atBegin)
	{
		GameObject mercenaryObject = Instantiate(MercenarySelector,MercenaryGrid.transform.position,Quaternion.identity) as GameObject;
		GenericTool.SetParentNGUI(mercenaryObject, MercenaryGrid);
		
		mercenaryObject.GetComponent<MercenarySelector>().Texture.alpha = 0;
		mercenaryObject.GetComponent<MercenarySelector>().Texture.enabled = true;
		mercenaryObject.GetComponent<MercenarySelector>().enabled = false;
		mercenaryObject.GetComponent<CustomDraggableItem>().enabled = false;
		mercenaryObject.collider.enabled = true;
		
		GameObject.Destroy(mercenaryObject.transform.Find("Visual").Find("Shadow").gameObject);
		GameObject.Destroy(mercenaryObject.transform.Find("Lock").gameObject);
		
		if(atBegin)
			mercenaryObject.name = "A_Fake_mercenary";
		else
			mercenaryObject.name = "ZZZ_Fake_mercenary";
	}
	
	IEnumerator Start()
	{
        // Stops the loading screen before any waiting, so the black screen set in Awake is what
        // shows during the polls below.
        Analytics.Instance.StopLoadingScreen();
        

	    PlayMusic();

        // Polls every 0.5 s until the map manager from the additive scenes exists. Everything
        // below depends on it.
        while (MacroLevelCommon.Instance == null)
        {
            yield return new WaitForSeconds(0.5f);
        }

		while(!TexturesModifier.IsDone)
		{
			yield return new WaitForSeconds(0.1f);
		}

		if(ReplayMode)
		{
			// Replay hands control to LevelAttackReplay. Disabling this component stops Update,
			// but this coroutine keeps running to its end.
			gameObject.AddComponent<LevelAttackReplay>();
			enabled = false;
		}
        else if (ViewOnlyMode)
        {
            TopPanel.SetActive(false);
            TopPanelView.SetActive(true);
            m_viewOnly = true;
            // View-only builds the defender's level with m_viewOnly already true, so
            // DefenderReceived skips the soldier, sweeping and pillaging.
            ResetLevel();
            CameraFade.StartAlphaFade(Color.black, true, 3, 0);
            DisabledManager.Instance.DisableObject("ButtonAttack");
            StartCoroutine(AnimationZoom());
            RefreshPanels();
        }
		else
		{
			RefreshPanels();

            // Waits one frame after RefreshPanels so the roots it switched off come back before
            // the level is rebuilt.
            yield return new WaitForEndOfFrame();
            
			ResetLevel();

			// Pour la viz des alvéoles, on choisit aléatoirement quelle alvéole on capture.
			List<int> leftAreas = new List<int>();

			// Collects the indices, not the ids, of areas whose AreaId has not been attacked yet.
			// At least one must remain, or the random pick below indexes an empty list.
			for(int i = 0; i < MacroLevelCommon.Instance.Areas.Count; i++)
			{
				if(!AttackedMapIDs.Contains(MacroLevelCommon.Instance.Areas[i].AreaId))
				{
					leftAreas.Add(i);
				}
			}

            // Random.Range with ints excludes the upper bound. For example, with area ids [10, 11,
            // 12] and 10 already attacked, leftAreas is [1, 2] and the pick is 1 or 2.
            CurrentMapToAttackSelected = leftAreas[UnityEngine.Random.Range(0, leftAreas.Count)];

            MacroLevelCommon.Instance.Areas[CurrentMapToAttackSelected].ComputeMapCost(0);

            CurrentMapWeight = MacroLevelCommon.Instance.Areas[CurrentMapToAttackSelected].CurrentCost;
            // Recording the AreaId here makes later attacks in the chain skip this area, and
            // LastAttackedID returns it.
            AttackedMapIDs.Add(MacroLevelCommon.Instance.Areas[CurrentMapToAttackSelected].AreaId);
			
			OpponentMapDescription = new MapDescription(PlayerToAttack.LevelDescription);
			
			if(PlayerToAttack != null)
			{
			    int eloA, eloB;
			    // Computes ELO outcomes from the defender's score and both ratings. Only eloA is
			    // sent to the server.
			    Matchmaking.GetEloWinnerA(ScoringLevel.DefenderScore.S, GameTools.Player.Elo, PlayerToAttack.Elo, out eloA, out eloB);

                // The server reply arrives in StartAttackOK, which may wipe the defender's items
                // and fills the drop table.
                NetworkWrapper.Instance.StartAttack(PlayerToAttack.ID, eloA, MacroLevelCommon.Instance.Areas[CurrentMapToAttackSelected].AreaId, StartAttackOK);
            }

            SetBoss();


		    StartCoroutine(AssaultMicro.AnimationAttack());

		    StartCoroutine(InitializeMercenaries());

            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.1f);

	    if (!ReplayMode)
	    {
	        // Runs after both branches except replay: the attack button appears and the color war
	        // bonus button is set up.
	        LevelAttack.Instance.StartCoroutine(AssaultMicro.ShowButton());
	        InitColorWarBonus();
	    }
	}

    /// <summary>
    /// Shows the bonus button when there is a main bonus other than None or a support bonus. Under
    /// AddGatling, the main bonus counts only if the player holds item 2 and at least one mercenary
    /// is unlocked, which mirrors the Gatling rule in AddMercenary apart from the tooltip check.
    /// </summary>
    private void InitColorWarBonus()
    {
        ColorWarBonusInformations colorWarBonus = ColorWarState.CurrentBonus;
        ColorWarBonusSupportInformations colorWarBonusSupport = ColorWarState.GetSupportBonus();

        bool hasColorWarBonus = (colorWarBonus != null && !(colorWarBonus.BonusType == ColorWarState.ColorWarBonus.None));
        bool hasColorWarSupportBonus = ColorWarState.HasSupportBonus();

        if(colorWarBonus != null && colorWarBonus.BonusType == ColorWarState.ColorWarBonus.AddGatling)
        {
            bool isChosenGatling = CollectionManager.HasItem(2, true) &&
                                   CollectionManager.MercenaryUnlockedCount() >= 1;
            if(!isChosenGatling)
            {
                hasColorWarBonus = false;
            }
        }


        if (!hasColorWarBonus && !hasColorWarSupportBonus)
            return;

        BonusCWButton.SetActive(true);

        GenericTool.TweenScaleBump2(BonusCWButton, Vector3.one, 0.3f, Vector3.zero, 1.22f);

        Transform buttonBonusParent = BonusCWButton.transform.FindChild("Parent");
        buttonBonusParent.FindChild("BG_Color").GetComponent<UISprite>().color = GameTools.PlayerColor;
        // With both bonuses, the main one goes in slot 1 and the support one in slot 2, and the
        // background grows by 60. With only a support bonus, it takes slot 1.
        if (hasColorWarBonus)
        {
            SetButtonBonus(Bonus1Button, colorWarBonus.SpriteName, colorWarBonus.HasColorSprite);
        }
        if(hasColorWarSupportBonus)
        {            
            if (hasColorWarBonus)
            {
                SetButtonBonus(Bonus2Button, colorWarBonusSupport.SpriteName, colorWarBonusSupport.HasColorSprite);
                buttonBonusParent.FindChild("BG_Color").GetComponent<UISprite>().height += 60;
            }
            else
            {
                SetButtonBonus(Bonus1Button, colorWarBonusSupport.SpriteName, colorWarBonusSupport.HasColorSprite);
            }
        }
        
    }

    /// <summary>
    /// Sets the bonus icon. When hasColor is true, it also shows an overlay using spriteName +
    /// "_Color", tinted with the player color.
    /// </summary>
    private void SetButtonBonus(Transform bonusTransform, string spriteName, bool hasColor)
    {
        bonusTransform.gameObject.SetActive(true);

        bonusTransform.FindChild("Bonus_Img").GetComponent<UISprite>().spriteName = spriteName;
        if (hasColor)
        {
            UISprite spriteBonusColored = bonusTransform.FindChild("Bonus_Img_color").GetComponent<UISprite>();
            spriteBonusColored.spriteName = spriteName + "_Color";
            spriteBonusColored.gameObject.SetActive(true);
            spriteBonusColored.color = GameTools.PlayerColor;
        }

    }


    IEnumerator AnimationZoom()
    {
        // A single-area map zooms to 1.36 at speed 1; larger maps zoom to 2.45 at speed 0.35.
        // After 3 seconds the camera is freed and its zoom speed is raised to 10.
        if (MacroLevelCommon.Instance.Areas.Count == 1)
        {
            CreationCameraUpdater.Instance.SetZoomDestination(1.36f);
            CreationCameraUpdater.Instance.ZoomSpeedMax  = 1;
        }
        else
        {
            CreationCameraUpdater.Instance.SetZoomDestination(2.45f);
            CreationCameraUpdater.Instance.ZoomSpeedMax = 0.35f;
        }
        
        yield return new WaitForSeconds(3);        
        CreationCameraUpdater.DontBlockCamera = false;
        CreationCameraUpdater.CameraMoving = true;
        CreationCameraUpdater.DisableCamera = false;
        CreationCameraUpdater.Instance.ZoomSpeedMax = 10f;
    }

    void StartAttackOK(HttpServiceJSONCall.ConnectionState connectionState, SimpleJSON.JSONNode jsonNode)
    {
        // Only a successful reply is processed; on any other status the drop table stays empty.
        if (connectionState.Status == HttpServiceJSONCall.ConnectionStatus.Ok)
        {
            var cheaterNode = jsonNode["defender_cheater"];
            // When the defender is flagged, the opponent's items are removed from both the stored
            // description and the built map.
            if (cheaterNode != null && cheaterNode.AsInt == 1)
            {           
                OpponentMapDescription.ClearItems();
                PlayerToAttack.LevelDescription = OpponentMapDescription.ExportToString();
                MacroLevelCommon.Instance.ClearItems();
            }

            var bossDrop = jsonNode["boss_drop"];
            if (bossDrop != null)
            {
                if (bossDrop.ChildrenDict != null)
                {
                    foreach (KeyValuePair<string, SimpleJSON.JSONNode> node in bossDrop.ChildrenDict)
                    {
                        DropInformation info = new DropInformation();
                        // Boss drops are stored under negated keys and current drops under
                        // positive ones, so they share one table. For example, key "2" becomes -2
                        // for a boss drop and 2 for a current drop. int.Parse throws if a key is
                        // not numeric.
                        int key = int.Parse(node.Key);
                        info.ItemId = (string)node.Value["item_id"];
                        info.CardID = node.Value["card_id"].AsInt;
                        info.Rarity = node.Value["rarity"].AsInt;
                        // The rarity is stored one lower than the server sends, so 3 becomes 2.
                        info.Rarity--;
                        DropConfig.DropInformations.Add(-key, info);
                    }
                }
            }

            var currentDrop = jsonNode["current_drop"];
            if (currentDrop != null)
            {
                if (currentDrop.ChildrenDict != null)
                {
                    foreach (KeyValuePair<string, SimpleJSON.JSONNode> node in currentDrop.ChildrenDict)
                    {
                        DropInformation info = new DropInformation();
                        int key = int.Parse(node.Key);
                        info.ItemId = (string) node.Value["item_id"];
                        info.CardID = node.Value["card_id"].AsInt;
                        info.Rarity = node.Value["rarity"].AsInt;
                        info.Rarity--;
                        DropConfig.DropInformations.Add(key, info);
                    }
                }
            }
            
        }
    }



    void PlayMusic()
    {
        // Normal and view-only loads play the secondary music. Replay stops the current track and
        // loops the debrief music.
        if (!ReplayMode)
        {
            MusicsManager.Instance.PlaySecondaryMusic();
        }
        else
        {
            AudioObject currentMusic = AudioController.GetCurrentMusic();
            if (currentMusic != null)
            {
                currentMusic.Stop();
            }
            AudioController.Play("Mus_Debrief_Lp");
        }
    }

    public void OpenColorWarBonusController()
    {
        // The bonus window gets one-element arrays holding the current main bonus and support
        // bonus, and is attached under AnchorTop at the origin.
        GameObject bonusWindow = Instantiate(PrefabBonusPreview, Vector3.zero, Quaternion.identity) as GameObject;

        ColorWarBonusWindow bonusController = bonusWindow.GetComponent<ColorWarBonusWindow>();
        bonusController.Color = GameTools.PlayerColor;
        bonusController.Bonus = new ColorWarBonusInformations[1];
        bonusController.BonusSupport = new ColorWarBonusSupportInformations[1];
        bonusController.PanelParent.transform.localPosition = new Vector3(0, 0, 0);
        bonusController.Bonus[0] = ColorWarState.CurrentBonus;
        bonusController.BonusSupport[0] = ColorWarState.GetSupportBonus();

        GenericTool.SetParentNGUI(bonusWindow, GameObject.Find("AnchorTop").gameObject);

        bonusWindow.transform.localPosition = new Vector3(0, 0, 0);
        bonusWindow.SetActive(true);

    }

    public void ResetLevel()
    {
        // Initialize must run first, because DefenderReceived loads the defender's level into the
        // map manager.
        MacroLevelCommon.Instance.Initialize();
        DefenderReceived();
    }

    /// <summary>
    /// Marks the material of every panel under both UI roots as changed. It then switches the roots
    /// off for one frame through ReEnablePanel.
    /// </summary>
    public void RefreshPanels()
    {
        UIRoot gamePlayRoot = GameObject.Find("Root_Gameplay").GetComponent<UIRoot>();
        foreach (UIPanel panel in gamePlayRoot.GetComponentsInChildren<UIPanel>())
        {
            panel.MarkMaterialAsChanged(null, false);
        }

        UIRoot frontRoot = GameObject.Find("Root_Front").GetComponent<UIRoot>();
        foreach (UIPanel panel in frontRoot.GetComponentsInChildren<UIPanel>())
        {
            panel.MarkMaterialAsChanged(null, false);
        }

        StartCoroutine(ReEnablePanel(frontRoot.gameObject, gamePlayRoot.gameObject));
    }

    IEnumerator ReEnablePanel(GameObject rootFront, GameObject rootGameplay)
    {
        rootGameplay.SetActive(false);
        rootFront.SetActive (false);
        yield return new WaitForEndOfFrame();
        rootFront.gameObject.SetActive(true);
        rootGameplay.gameObject.SetActive(true);
    }

    void TreeReceived(SimpleJSON.JSONNode description)
    {
        GameObject techTree = GameObject.Find("TechTreeDefender");
        // A JSON value equal to "null" or a missing TechTreeDefender object leaves the tree
        // unapplied and Pillaging unchanged.
        if (description == "null" || techTree == null)
            return;

        TechTree tree = techTree.GetComponent<TechTree>();
        // The tree is flagged as defensive before it is read, and all node effects are applied
        // right after.
        tree.DefensiveTree = true;
        tree.ReadTechTree(description);

        tree.ApplyAllNodeEffect();

        if (GlobalsVariables.ActiveLeure)
        {
            SnareItemManager snareItemManager = new SnareItemManager();
            if (!ViewOnlyMode)
            {
                // Snares are prepared only outside view-only. The argument is true on the first
                // attack of a chain.
                snareItemManager.PreparSnareList(AttackedMapIDs == null || AttackedMapIDs.Count == 0);                               
            }               
        }

        // Pillaging is turned on only when the defender has pillaging data and the tree has an
        // InvestmentNode available. SetPillaging reads this flag next.
        if(PlayerToAttack.PillagingPieces1 != null && tree.IsNodeAvailable<InvestmentNode>())
            PlayerToAttack.Pillaging = true;
        else
            PlayerToAttack.Pillaging = false;
    }

    //Mettre a jour tout le rooter en recuperant les information des joueurs
    private void FillUiInformations(NetworkPlayer currentOpponent)
    {
        // Player names come from GameTools.Player and PlayerToAttack. The level, money and XP bars
        // come from GameTools.Player and the currentOpponent argument.
        GameObject.Find("LabelPseudo_left").GetComponent<UILabel>().text = GameTools.Player.Name;
        GameObject.Find("LabelOpponent").GetComponent<UILabel>().text = PlayerToAttack.Name;        

        StartCoroutine(PlayerFameRoot.InitialiseMedalAndTitle());
        OpponentFameRoot.OpponnentMedal = true;
        StartCoroutine(OpponentFameRoot.InitialiseMedalAndTitle());

        TitlesManager.Instance.GetTitleText(GameTools.Player.CurrentTitle);

        LeftPlayerPanel.GetComponent<UISlider>().value = GetXPPercent(GameTools.Player);
        LeftPlayerPanel.transform.FindChild("lvlTxt").GetComponent<UILabel>().text = GameTools.Player.Level.ToString();
        LeftPlayerPanel.transform.FindChild("WeakMoney").FindChild("WeakMoneyLabel").GetComponent<UILabel>().text = GameTools.Player.Money.ToString();

        RightPlayerPanel.GetComponent<UISlider>().value = GetXPPercent(currentOpponent);
        RightPlayerPanel.transform.FindChild("lvlTxt").GetComponent<UILabel>().text = currentOpponent.Level.ToString();
        RightPlayerPanel.transform.FindChild("WeakMoney").FindChild("WeakMoneyLabel").GetComponent<UILabel>().text = currentOpponent.Money.ToString();
    }

 

    //xp entre [0.0f -->1.0f]
    float GetXPPercent(NetworkPlayer player)
    {
        // The bar fill is progress between this level's XP and the next level's. For example, with
        // level XP 100, next level 300 and player XP 250, the result is 150 / 200 = 0.75.
        int xpDownLvl = PlayerProgression.Instance.GetLevelInfos(player.Level).Xp;
        int xpUpLvl = PlayerProgression.Instance.GetLevelInfos(player.Level+1).Xp;
        float xp = (player.Xp - xpDownLvl)*1.0f/(xpUpLvl-xpDownLvl);

        return xp;
    }

    /// <summary>
    /// Builds the defender's side: skin, UI, level, attack extras, tech tree, pillaging, camera,
    /// tile visibility and league plates.
    /// </summary>
    void DefenderReceived()
    {
        m_defenderPlayer = PlayerToAttack;
        SkinMacroBuilder.SoldierSkin = PlayerToAttack.SoldierSkinName;

        FillUiInformations(m_defenderPlayer);
        MacroLevelCommon.Instance.LoadLevel(m_defenderPlayer.LevelDescription);

        // Obligé de rééditer les masses pour set l'alphaColor
        GameObject masses = GameObject.Find("Masses");
        masses.SetActive(false);
        masses.SetActive(true);

        // Outside view-only, vehicles are swept, a soldier is requested and the chosen mercenary
        // is shown.
        if (!m_viewOnly)
        {
            SweepItemManager sweepManager = new SweepItemManager();

            sweepManager.SweepVehicles();

            CreateMacroSoldier();
            MercenaryWindowValidate.ShowMercenaryChoosed();
        }
        
		GameObject handTuto;
        // In attack mode, Start calls ResetLevel before adding the new id, so a Count above 0 here
        // means earlier areas of the chain were already attacked. Those areas are restyled as
        // captured. Otherwise the mercenary selection is cleared and the scoring is told how many
        // areas exist.
        if (!m_viewOnly && AttackedMapIDs.Count > 0)
        {
			if(GameTools.Player.TutorialStep != 13)
			{
                handTuto = GameObject.Find("HandTutoUI");
                if (handTuto != null)
					handTuto.SetActive(false);
			}

            ApplyColorChanged();
        }
        else
        {
            MercenariesManager.MercenarySelected = -1;

            ScoringLevel.SetMaxAreaCount(MacroLevelCommon.Instance.Areas.Count);
        }

        Started = true;

        foreach (AreaBehavior area in MacroLevelCommon.Instance.Areas)
        {
            // Every area's lock decorations are hidden.
            area.LocksParent.SetActive(false);
        }

        TreeReceived(m_defenderPlayer.TechTree);
        SetPillaging();

        Vector3 averageMapPosition = Vector3.zero;
        foreach (AreaBehavior Area in MacroLevelCommon.Instance.Areas)
        {
            averageMapPosition += Area.transform.position;
        }

        // Zooms to 3.2 with the camera at the origin and camera blocking turned off.
        CreationCameraUpdater.Instance.SetZoomDestination(3.2f);
        CreationCameraUpdater.DontBlockCamera = true;
        MacroLevelCommon.Instance.SetCameraPosition(new Vector3(0, 0, 0));

        StartCoroutine(HideUselessTile());

        SetPlatesAndEloScore();
    }

    void SetPillaging()
    {
        // Pillaging is skipped with no pillaging data, a defender below level 9, view-only mode,
        // or Pillaging off.
        if (m_defenderPlayer.PillagingPieces1 == null || m_defenderPlayer.Level < 9 || m_viewOnly)
            return;

        if (!PlayerToAttack.Pillaging)
            return;

        foreach (AreaBehavior area in MacroLevelCommon.Instance.Areas)
        {            
            if (AttackedMapIDs.Contains(area.AreaId))
                continue;              

            // Both pillaging arrays are indexed by AreaId. The small-circle pieces go on tile 3
            // with circle index 0, and the big-circle pieces on tile 9 with circle index 1.
            int piecesCountCricleSmall = m_defenderPlayer.PillagingPieces1[area.AreaId];
            int piecesCountCricleBig = m_defenderPlayer.PillagingPieces2[area.AreaId];           

            if(piecesCountCricleSmall > 0)
                CreatePillagingPieces(area, piecesCountCricleSmall, 3, 0);

            if(piecesCountCricleBig > 0)
                CreatePillagingPieces(area, piecesCountCricleBig, 9, 1);
        }       
    }

    /// <summary>
    /// The boss is shown only if the opponent has boss data. It is placed on tile 9 of the selected
    /// area.
    /// </summary>
    public void SetBoss()
    {
        GameObject Boss = BossSlot;
        if (PlayerToAttack.SaveBossData != null)
        {
            AreaBehavior area = MacroLevelCommon.Instance.Areas[CurrentMapToAttackSelected];
            Boss.transform.position = area.Tiles[9].transform.position;
            // The depth grows as the area and boss sit lower on screen. For example, area y -200
            // and boss local y 50 give z 4296, boss depth 4246, and 4247 for its first child.
            int z = -(int)area.transform.localPosition.y + 4096;
            Boss.GetComponent<UISprite>().depth = z - (int)Boss.transform.localPosition.y;
            Boss.transform.GetChild(0).GetComponent<UISprite>().depth = z - (int)Boss.transform.localPosition.y + 1;
            Boss.SetActive(true);
        }
        else
        {
            Boss.SetActive(false);
        }
    }
    /// <summary>
    /// Spawns a half-scale pillaging marker on the given tile and links it to the area and tile.
    /// </summary>
    void CreatePillagingPieces(AreaBehavior area, int count, int tileIndex, int circleIndex)
    {
        GameObject parent = area.GetTileMacro(tileIndex).gameObject;

        GameObject pillingPieces = GameObjectExtension.Instantiate("Macro3/PillagingPieces", parent.transform.position, Quaternion.identity);                        
        pillingPieces.GetComponent<PillagingPieceMacro>().Area = area;
        pillingPieces.GetComponent<PillagingPieceMacro>().PiecesCount = count;
        pillingPieces.GetComponent<PillagingPieceMacro>().CircleIndex = circleIndex;
        pillingPieces.GetComponent<PillagingPieceMacro>().TileID = tileIndex;
        
        GenericTool.SetParentNGUI(pillingPieces, parent);
        pillingPieces.transform.localScale = Vector3.one*0.5f;
        
        
        // The marker is pushed away from the area's start point: ±45 in x, ±30 in y, and a further
        // -20 when it lies below. For example, a tile left of and below the start, with an item on
        // it, gets an offset of (-45, -50). On an empty tile the offset is only -20 in y.
        Vector3 distance = pillingPieces.transform.parent.localPosition - area.GetStartPoint().transform.localPosition;

        float sensX = 1;
        float sensY = 1;
        float selfTilePositionModifYPlus = 0;

        if (distance.x < 0)
        {
            sensX *= -1;
        }

        if (distance.y < 0)
        {
            sensY *= -1;
            selfTilePositionModifYPlus = -20;
        }

        if (area.GetTileMacro(tileIndex).GetTileItem() == null)
        {
            sensX *= 0;
            sensY *= 0;
            selfTilePositionModifYPlus = -20;               
        }

        pillingPieces.transform.localPosition += new Vector3(sensX * 45, sensY * 30 + selfTilePositionModifYPlus, 0);
           
        int additionalDepth = 0;
        if (area.GetTileMacro(tileIndex).GetTileItem() != null)
        {
            // Mathf.Sign returns 1 for 0, so tiles at or above the start get -10 depth and tiles
            // below get +10. Empty tiles get none.
            additionalDepth += -(int)Mathf.Sign(distance.y)* 10;
        }
        pillingPieces.GetComponent<PillagingPieceMacro>().AdditionalDepth = additionalDepth;
        
        area.GetTileMacro(tileIndex).PillagingPiece = pillingPieces.GetComponent<PillagingPieceMacro>();        
    }


    void SetPlatesAndEloScore()
    {
        UISprite atttackPlate = GameObject.Find("LeagueAttack").GetComponent<UISprite>();
        NetworkPlayer player = GameTools.Player;
        // League ids 0 to 3 choose the bronze, silver, gold or platinum plate. Any other id leaves
        // the sprite unchanged.
        if (player.PlayerLeagueID == 0)
        {
            atttackPlate.spriteName = "Plate_1_bronze";
        }
		if (player.PlayerLeagueID == 1)
        {
            atttackPlate.spriteName = "Plate_2_silver";
        }
		if (player.PlayerLeagueID == 2)
        {
            atttackPlate.spriteName = "Plate_3_gold";
        }
		if (player.PlayerLeagueID == 3)
        {
            atttackPlate.spriteName = "Plate_4_platinium";
        }

        UISprite defenderPlate = GameObject.Find("LeagueDef").GetComponent<UISprite>();
        if (PlayerToAttack.PlayerLeagueID == 0)
        {
            defenderPlate.spriteName = "Plate_1_bronze";
        }
        if (PlayerToAttack.PlayerLeagueID == 1)
        {
            defenderPlate.spriteName = "Plate_2_silver";
        }
        if (PlayerToAttack.PlayerLeagueID == 2)
        {
            defenderPlate.spriteName = "Plate_3_gold";
        }
        if (PlayerToAttack.PlayerLeagueID == 3)
        {
            defenderPlate.spriteName = "Plate_4_platinium";
        }


        int playerStars = player.GetStarCount();
        // Star i is visible only when the star count is above i. For example, 2 stars show
        // StarAtt_0 and StarAtt_1 and hide StarAtt_2. Counts above 3 show all three.
        for (int i = 0; i < 3; i++)
        {
            GameObject.Find("StarAtt_" + i).GetComponent<UISprite>().alpha = (playerStars <= i) ? 0 : 1;
        }

        playerStars = PlayerToAttack.GetStarCount();
        for (int i = 0; i < 3; i++)
        {
            GameObject.Find("StarDef_" + i).GetComponent<UISprite>().alpha = (playerStars <= i) ? 0 : 1;
        }

        LeftPlayerELOLabel.text = player.Elo.ToString();
        RightPlayerELOLabel.text = PlayerToAttack.Elo.ToString();        
    }

    IEnumerator HideUselessTile()
    {
    	// Waits one frame, then shows each tile's sprite only when the tile holds an item. Tiles
    	// 0, 3 and 9 are never changed.
    	yield return new WaitForSeconds(0);

        foreach (AreaBehavior area in MacroLevelCommon.Instance.Areas)
        {
            foreach (TileMacro t in area.Tiles)
            {
                if (t.Index == 3 || t.Index == 9 || t.Index == 0)
                {
                    continue;
                }

                t.GetComponent<UISprite>().enabled = t.GetTileItem() != null ? true : false;
            }
        }       
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.F4))
        {
            // F4 saves a screenshot under a new GUID name.
            Application.CaptureScreenshot("c://"+System.Guid.NewGuid()+".png");
        }

        if (BackButtonHelper.IsBackDown())
        {
            // The back button leaves the scene only in replay or view-only mode.
            if (ReplayMode || ViewOnlyMode)
            {
                BackToCreationMap();     
            }
        }


        // && binds tighter than ||, so view-only always updates the camera. Otherwise it needs no
        // menu open, no attack running and no camera block.
        if (!MenusManager.Instance.IsUsed && !Attacking && !BlocCamera || m_viewOnly)
        CreationCameraUpdater.Instance.ManualUpdate();
    }

	public GameObject CreateMacroSoldier()
	{
        // No soldier is created outside replay mode; null is returned instead.
        if (!ReplayMode)
            return null;

	    // The soldier starts on tile 0 of the area before the selected one, clamped at 0. For
	    // example, selected index 0 gives area 0 and index 3 gives area 2. The camera centers on
	    // that area only when the selected index is above 0.
	    int index = (CurrentMapToAttackSelected - 1) < 0 ? 0 : (CurrentMapToAttackSelected - 1);
        AreaBehavior area = MacroLevelCommon.Instance.Areas[index];
		Vector3 startPositionArea = GetSoldierStartPosition(index); 
		
		GameObject soldierGameobject = GameObjectExtension.Instantiate("Macro3/MacroSoldier", startPositionArea, Quaternion.identity);
		GameObject gameBoard = GameObject.Find("GameBoard");
		
		GenericTool.SetParentNGUI(soldierGameobject, gameBoard);

        if (CurrentMapToAttackSelected > 0)
        {
            CreationCameraUpdater.Instance.SetPosition(area.transform.position);
        }


        if(!ReplayMode)
		    soldierGameobject.AddComponent<MacroSoldierAttack>();

        Soldier = soldierGameobject;
		
		return soldierGameobject;
	}
	
	public Vector3 GetSoldierStartPosition(int areaIndex)
	{
		AreaBehavior areabegin = MacroLevelCommon.Instance.Areas[areaIndex];		

		// Tile 0 of an area is its soldier start tile; this returns its world position.
		return areabegin.GetTileMacro(0).transform.position;
	}
	
	void ApplyColorChanged()
	{
        // Returns when no area has been attacked yet in this chain.
        bool mapAlreadyCaptured = AttackedMapIDs.Count < 1;

		if(mapAlreadyCaptured)
			return;

        AudioController.Play("Amb_Wind01_Lp");

        // Runs before Start adds the new id, so each call scores the previous attack and the lists
        // stay the same length. For example, after the first attack IDs = [5] and results becomes
        // [score of 5].
        AttackedMapResult.Add(ScoringLevel.GetAllResults());

        // Each score flag is placed at the area's difficulty point plus this offset, in the area's
        // local space.
        Vector3 offsetScore =  new Vector3(36,  8);
		
		for(int i = 0; i < AttackedMapIDs.Count; i++)
		{
            int mapID = AttackedMapIDs[i];
            AreaBehavior area = MacroLevelCommon.Instance.GetArea(mapID);

		    GameObject pp = area.GetStartPoint();
		    UISprite s = pp.GetComponent<UISprite>();
		    s.spriteName = "Cell_Start_Attack";
		    
			GameObject decorations = area.transform.FindChild("Decorations").gameObject;
			GameObject decorationsfix = null;
			if(area.transform.FindChild("Decorations_fix") != null)
				decorationsfix = area.transform.FindChild("Decorations_fix").gameObject;

			GameObject serieBD = GameObject.Find("DecoStandard_Level" + area.AreaId);

		    
            GameObject score = GameObjectExtension.Instantiate("Macro3/Feedbacks/FlagBase", Vector3.zero, Quaternion.identity);

            GenericTool.SetParentNGUI(score, area.gameObject);
            score.transform.position = area.DifficultyPoint.transform.position;
		    score.transform.localPosition += offsetScore ;
            score.GetComponent<ScoreFlagMacro>().Label.text = AttackedMapResult[i];
            score.GetComponent<ScoreFlagMacro>().Label.depth = 5200;

            score.GetComponent<ScoreFlagMacro>().Flag.color = GameTools.PlayerColor;

			// Plain cells switch to their captured sprite, and every tile item of the captured
			// area is hidden.
			foreach (TileMacro t in area.Tiles)
			{
			    UISprite sprite = t.GetComponent<UISprite>();
                if (sprite != null)
                {
                    if (sprite.spriteName == "Cell_0001")
                    {
                        sprite.spriteName = "Cell_0001Captured";
                    }
                }

			    foreach (TileItem tileItem in t.GetItems())
			    {
			        tileItem.gameObject.SetActive(false);
                }
			}

			
			// Collects the decorations, fixed decorations, "Tile" sprites of the area's standard
			// deco set, the start point and the area border. Each sprite among them that has an
			// "_attack" variant in its atlas is switched to it.
			List<Transform> allDecos = new List<Transform>();
			for(int j = 0; j < decorations.transform.childCount; j++)
			{
			    allDecos.Add(decorations.transform.GetChild(j));
			}

            if (decorationsfix != null)
            {
                UISprite[] decoFixes = decorationsfix.GetComponentsInChildren<UISprite>();
                for (int j = 0; j < decoFixes.Length; j++)
                {
                    allDecos.Add(decoFixes[j].transform);
                }
            }

		    if (serieBD != null)
		    {
                UISprite[] serieBDSprites = serieBD.GetComponentsInChildren<UISprite>();
                for (int j = 0; j < serieBDSprites.Length; j++)
                {
                    if (serieBDSprites[j].name == "Tile")
                    {
                        allDecos.Add(serieBDSprites[j].transform);
                    }
                }
            }


            allDecos.Add(area.transform.FindChild("Points/Point_Start"));

			GameObject border = GameObject.Find("LevelBorders" + mapID);
            allDecos.Add(border.transform);
		

            for (int j = 0; j < allDecos.Count; j++)
            {
                GameObject decoGo = allDecos[j].gameObject;
                UISprite[] sprites = decoGo.GetComponentsInChildren<UISprite>();

                foreach (var uiSprite in sprites)
                {
                    if (uiSprite != null)
                    {
                        if (uiSprite.HasSprite(uiSprite.spriteName + "_attack"))
                        {
                            uiSprite.spriteName = uiSprite.spriteName + "_attack";
                        }
                    }
                }
            }
		}

	    // Obligé de rééditer les masses pour set l'alphaColor
	    GameObject masses = GameObject.Find("Masses");
	    masses.SetActive(false);
	    masses.SetActive(true);  
	}



    

	/// <summary>
	/// Requires both a Decorations and a Decorations_fix child on the area. Its visible effect is
	/// switching the Masses object off and on.
	/// </summary>
	public static void PrepareDecorations(AreaBehavior area)
	{
		
		GameObject decorations = area.transform.FindChild("Decorations").gameObject;
		GameObject decorationsfix = area.transform.FindChild("Decorations_fix").gameObject;

        for (int i = 0; i < decorations.transform.childCount; i++)
        {
            GameObject deco = decorations.transform.GetChild(i).gameObject;
            UISprite uiSprite = deco.GetComponent<UISprite>();

            if (uiSprite != null)
            {
            }
            
        }
		
		
		
	    foreach (UISprite fixprite in decorationsfix.GetComponentsInChildren<UISprite>())
	    {
	        if (fixprite != null)
	        {
            }
	    }

	    // Obligé de rééditer les masses pour set l'alphaColor
	    GameObject masses = GameObject.Find("Masses");
	    masses.SetActive(false);
	    masses.SetActive(true);  
	}
	
	
	/// <summary>
	/// Capture animation. After an optional 2.5 s wait, decorations squash to zero height over 0.15
	/// s, tile items are hidden, sprites swap to their "_attack" variants, and decorations tween
	/// back. With doCapture set, plain cells are also marked captured.
	/// </summary>
	public static IEnumerator PlayAnimationGainTerritory(AreaBehavior area, bool wait, bool doCapture)
	{
		if(wait)
			yield return new WaitForSeconds(2.5f);

		AudioController.Play("Gui_Macro_CaptureCamp_Done");

		GameObject decorations = area.transform.FindChild("Decorations").gameObject;
		float timeSquishState = 0.15f;
        Dictionary<UISprite, Vector3> BackupSpriteDictionnary = new Dictionary<UISprite, Vector3>();

	    for (int i = 0; i < decorations.transform.childCount; i++)
	    {
	        GameObject deco = decorations.transform.GetChild(i).gameObject;
            UISprite uiSprite = deco.GetComponent<UISprite>();
            if (uiSprite != null)
            {
                Vector3 scale = deco.transform.localScale;
                // Scales are saved per sprite before squashing, so the tween back restores the
                // original scale rather than the flattened one.
                BackupSpriteDictionnary.Add(uiSprite, scale);
                TweenScale.Begin(deco, timeSquishState, new Vector3(scale.x, 0, scale.z));               
            }
	    }

        foreach (TileMacro t in area.Tiles)
        {
            foreach (TileItem tileItem in t.GetItems())
            {
                tileItem.gameObject.SetActive(false);
            }
        }

        yield return new WaitForSeconds(timeSquishState);
		
        GameObject decorationsFix = area.transform.FindChild("Decorations_fix").gameObject;

        UISprite[] sprites = decorationsFix.GetComponentsInChildren<UISprite>();
        for (int i = 0; i < sprites.Length; i++)
        {
            UISprite uiSprite = sprites[i];
            if (uiSprite != null)
            {
                if (uiSprite.HasSprite(uiSprite.spriteName+"_attack"))
                {
                    uiSprite.spriteName = uiSprite.spriteName + "_attack";
                }                
            }
        }

        // This border is looked up under SelectedBorders, unlike the root-level LevelBorders
        // lookup in ApplyColorChanged.
        GameObject border = GameObject.Find("SelectedBorders/LevelBorders" + area.AreaId);
        sprites = border.GetComponentsInChildren<UISprite>();
        for (int i = 0; i < sprites.Length; i++)
        {
            UISprite uiSprite = sprites[i];
            if (uiSprite.HasSprite(uiSprite.spriteName + "_attack"))
            {
                uiSprite.spriteName = uiSprite.spriteName + "_attack";
            }
        }

        for (int i = 0; i < decorations.transform.childCount; i++)
	    {
	        GameObject deco = decorations.transform.GetChild(i).gameObject;
            UISprite uiSprite = deco.GetComponent<UISprite>();
            if (uiSprite != null)
            {
                if (uiSprite.HasSprite(uiSprite.spriteName + "_attack"))
                {
                    uiSprite.spriteName = uiSprite.spriteName + "_attack";
                }

                Vector3 scale = deco.transform.localScale;
                TweenScale.Begin(deco, timeSquishState, BackupSpriteDictionnary[uiSprite]);
            }		       
	    }

        if(doCapture)
        foreach (TileMacro t in area.Tiles)
        {
            UISprite sprite = t.GetComponent<UISprite>();
            if (sprite != null)
            {
                if (sprite.spriteName == "Cell_0001")
                {
                    sprite.spriteName = "Cell_0001Captured";
                }
            }
        }
	}

	
	
	public void BackToCreationMap()
	{
        SkinMacroBuilder.Reversed = false;
		CameraFade.ShowFade(CameraFade.AnimationType.Fade);
        AudioController.Play("Gui_Click_Gen");
        // Restores the player's color saved in PlayerPrefsX before leaving.
        GameTools.Player.Color = PlayerPrefsX.GetColor("PlayerColor");
        // After the fade, LaunchLevel waits 1 second and then loads CreationMap through the
        // loading screen.
        StartCoroutine(LaunchLevel());
	}

    IEnumerator LaunchLevel()
    {
        yield return new WaitForSeconds(1.0f);
        LoadingScreen.LoadLevel("CreationMap");
    }
}
