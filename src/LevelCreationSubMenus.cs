/*
 * Opens and closes the lobby's modal sub-menus with one shared fade, scale and slide transition.
 * Each public Show method tests and sets the static MenuActivated flag, greys the background, then
 * starts a Prepare coroutine on NetworkWrapper.Instance, because this class is not a MonoBehaviour
 * and cannot run coroutines itself. A Prepare coroutine waits WaitingTime, calls ShowFloatingPanel
 * to hide the inner sliding panel and animate the outer one in, then reveals and fills the inner
 * panel about a second later. Hide methods go through HideFloatingPanel, whose coroutine clears
 * MenuActivated about 0.55 s later, so no new menu opens until the close animation ends.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Class des sous menus, avec leurs transitions (slides) chargées ici
/// </summary>
public class LevelCreationSubMenus
{
    /// <summary>
    /// Static lock shared by every instance: while true, the guarded Show methods return at once.
    /// </summary>
    public static bool MenuActivated;

    public UIPanel PanelSucces;
    public UIPanel PanelDailyQuest;
    public UIPanel PanelWarDiary;
    public UIPanel PanelRanking;
    public UIPanel PanelOptions;
    public UIPanel WorkShopPanel;
    public UIPanel PaintingPanel;
    public UIPanel CollectionPanel;
    public GameObject DebriefItemsParent;

    /// <summary>
    /// Filled lazily on the first ranking opening, then reused.
    /// </summary>
    private RankingPanelController m_rankingController;

    /// <summary>
    /// Base delay: 0.2 s before a panel appears, and 0.3 s (1.5×) inside the show animation.
    /// </summary>
    private const float WaitingTime = 0.2f;
    /// <summary>
    /// Duration passed to SetGreyBackGround on every opening.
    /// </summary>
    private const float AlphaFadeInTime = 0.1f;

    #region Show

    /// <summary>
    /// Lance all'ouverture du menu successes
    /// </summary>
    public void ShowSucces()
    {
        if (MenuActivated) return;
        MenuActivated = true;
        TutoMacroManager.WaitPlayerInput = false;

        if (LevelCreation.Instance != null)
            LevelCreation.Instance.SetGreyBackGround(AlphaFadeInTime);

        // NetworkWrapper hosts the coroutine, since this plain class cannot start one.
        NetworkWrapper.Instance.StartCoroutine(prepareShowSuccess());
    }

    /// <summary>
    /// Lance all'ouverture du menu daily quest
    /// </summary>
    public void ShowDailyQuest()
    {
        if (MenuActivated) return;
        MenuActivated = true;
        TutoMacroManager.WaitPlayerInput = false;
        // Paired with the NavigationEnd call in HideFloatingPanel.
        Analytics.Instance.NavigationStart(Analytics.NavigationType.Achievement);

        if (LevelCreation.Instance != null)
            LevelCreation.Instance.SetGreyBackGround(AlphaFadeInTime);

        NetworkWrapper.Instance.StartCoroutine(PrepareShowDailyQuest());
    }

    IEnumerator PrepareShowDailyQuest()
    {
        LevelCreation.Instance.DrawTips("DailyPastilleRoot", 6, 1.75f, "Tuto_69");

        yield return new WaitForSeconds(WaitingTime);

        // ShowFloatingPanel hides this inner child; it stays hidden for the next second while the
        // outer panel fades and bumps in.
        var _panelDic = PanelDailyQuest.transform.Find("chgt/PanelDiary").gameObject;
        ShowFloatingPanel(PanelDailyQuest, _panelDic);

        yield return new WaitForSeconds(1f);

        var uiPanel = _panelDic.GetComponent<UIPanel>();
        _panelDic.GetComponent<UIPanel>().alpha = 1;
        _panelDic.SetActive(true);
        // The quest list is activated only after the inner panel is visible.
        PanelDailyQuest.GetComponent<DailyQuestPanelControl>().OnActivation();
    }

	/// <summary>
	/// Montre la collection, on va simplement setup le grid pour avoir les bonnes infos, ce n'est qu'un menu d'affichage, pas d'interaction
	/// </summary>
	public void showCollection()
    {
        if (MenuActivated) return;
        MenuActivated = true;
        TutoMacroManager.WaitPlayerInput = false;

        if (LevelCreation.Instance != null)
            LevelCreation.Instance.SetGreyBackGround(AlphaFadeInTime);

        NetworkWrapper.Instance.StartCoroutine(PrepareShowCollection());
	}

	public void ShopToCollection()
	{
		// Switches straight from the shop with no transition, disabling objects by name;
		// CollectionToShop re-enables the same two names. MenuActivated is not set here.
		DisabledManager.Instance.DisableObject("Code");
		DisabledManager.Instance.DisableObject("Root_Gameplay");

		this.CollectionPanel.gameObject.SetActive(true);
	}
	public void ShopToWorkshop()
	{
		DisabledManager.Instance.DisableObject("Code");
		DisabledManager.Instance.DisableObject("Root_Gameplay");

		this.WorkShopPanel.gameObject.SetActive(true);
	}

	IEnumerator PrepareShowCollection()
    {
        LevelCreation.Instance.DrawTips("newCollectionPastille", 4, 2f, "Tuto_65", "Tuto_66");

        // The money labels are hidden for the transition and restored once the grid is set up.
        // GameObject.Find only returns active objects, so this needs the parent to be active.
        var HideParent = GameObject.Find("MoneyLabelsParent");
        HideParent.SetActive(false);

        // Waits for the end of the frame, then for the usual delay.
        yield return new WaitForEndOfFrame();

        yield return new WaitForSeconds(WaitingTime);

        // Falls back to a lookup by name when the field was not assigned; the lookup only finds an
        // active object.
        if (CollectionPanel == null)
        { CollectionPanel = GameObject.Find("CollectionTweenPanel").GetComponent<UIPanel>(); }

        if (CollectionPanel == null)
            Logger.LogError("le CollectionPanel n est pas referencée dans les sub menus");

        var _panelDic = CollectionPanel.transform.Find("chgt/PanelDiary").gameObject;
        ShowFloatingPanel(CollectionPanel, _panelDic);

        yield return new WaitForSeconds(1f);

        _panelDic.SetActive(true);
        _panelDic.GetComponent<UIPanel>().alpha = 1;

        // The grid is given its category, then flagged for an update, before the money labels come
        // back.
        GridCollection grids = _panelDic.GetComponentInChildren<GridCollection>();
        grids.ShowCategory();
        grids.NeedUpdate();

        HideParent.SetActive(true);

        // The collection data refresh runs half a second after the panel is shown.
        yield return new WaitForSeconds(0.5f);
        //quand on ouvre le menu collection on le met à jour
        CollectionPanel.GetComponent<CollectionRoot>().OnOpenCollection();
    }


    IEnumerator prepareShowSuccess()
    {
        yield return new WaitForSeconds(WaitingTime);
        // Success data is pushed and descriptions read before the panel is built from them.
        SuccesManager.Instance.PushToDataBase(false);
        SuccesManager.Instance.ReadDescription();
        var _panelDic = PanelSucces.transform.Find("chgt/PanelDiary").gameObject;
        ShowFloatingPanel(PanelSucces, _panelDic);

        yield return new WaitForSeconds(1f);

        var uiPanel = _panelDic.GetComponent<UIPanel>(); 
		_panelDic.GetComponent<UIPanel> ().alpha = 1;
        _panelDic.SetActive(true);
        GameObject parentContainer = PanelSucces.transform.Find("chgt/PanelDiary/GridDiary").gameObject;
        // Renames each entry by state: "A_" for unlocked, "Z_" for completed, another prefix
        // otherwise, so a name-ordered layout puts unlocked first and completed last. For example,
        // an unlocked success with ID 12 becomes "A_UnlockedSucces=12".
        for (int i = 0; i < parentContainer.transform.childCount; i++)
        {
            var uiContainer = parentContainer.transform.GetChild(i).GetComponent<SuccessUIContainer>();
            // Entries with no success attached keep their name.
            if (uiContainer.SuccesComponent == null)
                continue;
            if (uiContainer.SuccesComponent.State == SuccesState.Unlocked)
            {
                uiContainer.name = "A_UnlockedSucces=" + uiContainer.SuccesComponent.ID;
                continue;
            }
            if (uiContainer.SuccesComponent.State == SuccesState.Completed)
            {
                uiContainer.name = "Z_CompletedSucces=" + uiContainer.SuccesComponent.ID;
                continue;
            }
            uiContainer.name = "LnlockedSucces" + uiContainer.SuccesComponent.ID;

        }

        var uiGrid = parentContainer.GetComponentInChildren<SuccesGridManager>();
        uiGrid.ShowCategory(GetBestCategory());
        // repositionNow makes the NGUI grid lay out its children again with the new names and
        // category.
        PanelSucces.GetComponentInChildren<UIGrid>().repositionNow = true;

        var subTimsParent = PanelSucces.transform.FindChild("AttIcon");
        // Each category slider shows that category's completed ratio.
        PanelSucces.transform.FindChild("AttIcon").GetComponentInChildren<UISlider>().value = SuccesManager.Instance.GetCompletedSuccesRatio(SuccesCat.Attack);
        PanelSucces.transform.FindChild("DefIcon").GetComponentInChildren<UISlider>().value = SuccesManager.Instance.GetCompletedSuccesRatio(SuccesCat.Defence);
        PanelSucces.transform.FindChild("ProIcon").GetComponentInChildren<UISlider>().value = SuccesManager.Instance.GetCompletedSuccesRatio(SuccesCat.Progress);
       
        // clipRange is a Vector4 struct, so it is copied, edited and assigned back: y becomes -15
        // and the panel moves to (20, -460, 0).
        var clipRange = uiPanel.clipRange;
        clipRange.y = -15;
        uiPanel.clipRange = clipRange;
        uiPanel.transform.localPosition = new Vector3(20, -460, 0);
    }

    SuccesCat GetBestCategory()
    {
        return SuccesManager.Instance.GetUnlockedInCategory();
    }

    /// <summary>
    /// The sub-panel is made inactive and transparent so that only the caller reveals it later.
    /// Centring at (0, 0) undoes the x of -7000 set when a panel is hidden.
    /// </summary>
    void ShowFloatingPanel(UIPanel floatingPanel, GameObject subPanel = null)
    {
         AudioController.PlayFutur("Gui_Menu_Opening_Gen");

        if (subPanel != null)
        { subPanel.SetActive(false); subPanel.GetComponent<UIPanel>().alpha = 0; } // sales hacks
        floatingPanel.GetComponent<UIPanel>().alpha = 0;
        floatingPanel.gameObject.SetActive(true);
        floatingPanel.transform.SetXLocal(0);
        floatingPanel.transform.SetYLocal(0);
        NetworkWrapper.Instance.StartCoroutine(animationShowFloatingPanel(floatingPanel));
    }

    /// <summary>
    /// Waits for the black screen filter coroutine to finish, then 0.3 s more, then fades the panel
    /// to full alpha in 0.05 s and plays a scale bump back to Vector3.one.
    /// </summary>
    IEnumerator animationShowFloatingPanel(UIPanel floatingPanel)
    {
        //lance le filtre noir
        yield return NetworkWrapper.Instance.StartCoroutine(GenericTool.FadeAndFakeScreenIn(true));
        yield return new WaitForSeconds(WaitingTime * 1.5f);
        TweenAlpha.Begin(floatingPanel.gameObject, .05f, 1);
        GenericTool.TweenScaleBump(floatingPanel.gameObject, Vector3.one ,WaitingTime, 1.2f, 0.94f);
    }


    /// <summary>
    /// Options has no inner sliding panel, so only the outer panel animates.
    /// </summary>
    public void ShowOptions()
    {
        if (MenuActivated) return;
        MenuActivated = true;

        if (LevelCreation.Instance != null)
            LevelCreation.Instance.SetGreyBackGround(AlphaFadeInTime);

        NetworkWrapper.Instance.StartCoroutine(prepareShowOptions());
    }

    IEnumerator prepareShowOptions()
    {
        yield return new WaitForSeconds(WaitingTime);

        ShowFloatingPanel(PanelOptions);
    }

    public void ShowWorkshop()
    {
        if (MenuActivated)
            return;

        // The click sound plays only when the menu is not blocked.
        AudioController.Play("Gui_Click_Gen");


        TutoMacroManager.WaitPlayerInput = false;
        MenuActivated = true;

        if (LevelCreation.Instance != null)
            LevelCreation.Instance.SetGreyBackGround(AlphaFadeInTime);

        NetworkWrapper.Instance.StartCoroutine(PrepareShowWorkshop());
    }



    IEnumerator PrepareShowWorkshop()
    {
        yield return new WaitForSeconds(WaitingTime);

        var _panelDic = WorkShopPanel.transform.Find("SlidingPart").gameObject;
        ShowFloatingPanel(WorkShopPanel, _panelDic);

        yield return new WaitForSeconds(1f);

        _panelDic.SetActive(true);
        _panelDic.GetComponent<UIPanel>().alpha = 1;

        WorkShopPanel.GetComponent<BossWorkShopRoot>().OnOpenWorkshop();
    }



    public void ShowPainting(Color color)
    {
        // Unlike the other Show methods, sets the flag without testing it first.
        MenuActivated = true;

        if (LevelCreation.Instance != null)
            LevelCreation.Instance.SetGreyBackGround(AlphaFadeInTime);

        NetworkWrapper.Instance.StartCoroutine(PrepareShowPainting(color));
    }



    IEnumerator PrepareShowPainting(Color newColor)
    {
        yield return new WaitForSeconds(WaitingTime);

        // The colour is given to the popup before it becomes visible.
        PaintingPanel.GetComponent<RepaintingPopup>().SetColor(newColor);
        ShowFloatingPanel(PaintingPanel);
    }

    public void ShowWarDiary()
    {
        if (MenuActivated) return;
        MenuActivated = true;
        Analytics.Instance.NavigationStart(Analytics.NavigationType.Debrief);

        if (LevelCreation.Instance != null)
            LevelCreation.Instance.SetGreyBackGround(AlphaFadeInTime);

        NetworkWrapper.Instance.StartCoroutine(prepareShowWarDiary());
    }

    IEnumerator prepareShowWarDiary()
    {
        yield return new WaitForSeconds(WaitingTime);

        // The empty-list message is hidden when debrief items exist; nothing here shows it again.
        if (DebriefItemsParent.transform.childCount > 0)
        {
            // FindChild searches only the direct children of PanelWarDiary, by name.
            GameObject emptyTxt = PanelWarDiary.transform.FindChild("NoDebriefParent").gameObject;
            emptyTxt.SetActive(false);
        }

        var _panelDic = PanelWarDiary.transform.Find("chgt/PanelDiary").gameObject;
        ShowFloatingPanel(PanelWarDiary, _panelDic);
        // Here tips are drawn after the panel starts showing, not before the delay.
        LevelCreation.Instance.DrawTips("DebriefPastilleRoot", 0, 1.75f, "Tuto_51");

        yield return new WaitForSeconds(1f);

        _panelDic.SetActive(true);
        _panelDic.GetComponent<UIPanel>().alpha = 1;
    }

    public void ShowRanking()
    {
        if (MenuActivated) return;
        MenuActivated = true;
        Analytics.Instance.NavigationStart(Analytics.NavigationType.Ranking);

        if (LevelCreation.Instance != null)
            LevelCreation.Instance.SetGreyBackGround(AlphaFadeInTime);

        // Records the opening time in real seconds since startup, unaffected by time scale.
        PlateButton.TimerRankingOpen = Time.realtimeSinceStartup;
        NetworkWrapper.Instance.StartCoroutine(PrepareShowRanking());
    }

    IEnumerator PrepareShowRanking()
    {
        yield return new WaitForSeconds(WaitingTime);

        var _panelDic = PanelRanking.transform.Find("chgt/PanelDiary").gameObject;
        ShowFloatingPanel(PanelRanking, _panelDic);
        LevelCreation.Instance.DrawTips("LeaguePastilleRoot", 2, 1.75f, "Tuto_54", "Tuto_55", "Tuto_56");
        if (m_rankingController == null)
        { m_rankingController = PanelRanking.GetComponent<RankingPanelController>(); }

        // Unlike the other menus, the inner panel is shown at once, with no one-second wait, after
        // the plates are set up and before CallAwake.
        m_rankingController.OutOfListPersoContainer.SetActive(false);
        m_rankingController.InitializePlates();
        _panelDic.SetActive(true);
        _panelDic.GetComponent<UIPanel>().alpha = 1;
        m_rankingController.CallAwake();
        // AskLeagueRanking is a coroutine that this call does not start: the list stays on the
        // league that CallAwake selected (the player's).
        LevelCreation.Instance.AskLeagueRanking(0);
        // The trailing wait ends the coroutine after 0.3 s; nothing follows it.
        yield return new WaitForSeconds(0.3f);
    }


    #endregion

    #region Hide

    /// <summary>
    /// Each Hide method delegates the shared close sequence to HideFloatingPanel.
    /// </summary>
    public void HideOptions()
    {
        HideFloatingPanel(PanelOptions);
    }

    public void HideWorkshop()
    {
        HideFloatingPanel(WorkShopPanel);
    }

    public void HidePainting()
    {
        HideFloatingPanel(PaintingPanel);
    }

    public void HideWarDiary()
    {
        HideFloatingPanel(PanelWarDiary);

        // Hides the war diary tips; Find returns null when they are already inactive, which the
        // null test covers.
        GameObject tips = GameObject.Find("DebriefPastilleRoot");
        if (tips != null)
            tips.SetActive(false);

    }

    public void HideSucces()
    {
        HideFloatingPanel(PanelSucces);


        // The feedbacks start before the player check, so they run even with no player.
        NetworkWrapper.Instance.StartCoroutine(LevelCreation.Instance.PlayFeedbacks(null, false));
        if (GameTools.Player == null)
            return;

        LevelCreation.Instance.SetHardCurrencyToLabel();
        // Moves the tutorial on only from the Quest step, to OpenMenus.
        if (GameTools.Player.TutorialStep == TutoMacroManager.TutoStep.Quest)
        {
            GameTools.Player.TutorialStep = TutoMacroManager.TutoStep.OpenMenus;
        }
    }

    public void HideDailyQuest()
    {
        HideFloatingPanel(PanelDailyQuest);

        NetworkWrapper.Instance.StartCoroutine(LevelCreation.Instance.PlayFeedbacks(null, false));
        if (GameTools.Player == null)
            return;

        LevelCreation.Instance.SetHardCurrencyToLabel();
    }

    public void HideCollection()
    {
        // Same name-based fallback as in PrepareShowCollection.
        if (CollectionPanel == null)
        { CollectionPanel = GameObject.Find("CollectionTweenPanel").GetComponent<UIPanel>(); }

        if (CollectionPanel == null)
            Logger.LogError("le CollectionPanel n est pas referensé dans les sub menus");

        HideFloatingPanel(CollectionPanel);
    }

	public void CollectionToShop()
	{
		if (CollectionPanel == null)
		{ CollectionPanel = GameObject.Find("CollectionTweenPanel").GetComponent<UIPanel>(); }

		if (CollectionPanel == null)
			Logger.LogError("le CollectionPanel n est pas referencé dans les sub menus");

		// Closes without HideFloatingPanel's animation and clears MenuActivated at once instead of
		// after a delay.
		Analytics.Instance.NavigationEnd();

		DisabledManager.Instance.EnabledObject("Code");
		DisabledManager.Instance.EnabledObject("Root_Gameplay");
		AudioController.Play("Gui_Menu_Closing_Gen");

		this.CollectionPanel.gameObject.SetActive(false);
		LevelCreationSubMenus.MenuActivated = false;
	}

	public void HideRanking()
    {
        HideFloatingPanel(PanelRanking);

        NetworkWrapper.Instance.StartCoroutine(LevelCreation.Instance.PlayFeedbacks(null, false));

        if (GameTools.Player == null)
            return;

        LevelCreation.Instance.SetHardCurrencyToLabel();
    }



    /// <summary>
    /// Ends the analytics navigation and pushes success data on every close, fades out the screen
    /// filter, then starts the animated close.
    /// </summary>
    void HideFloatingPanel(UIPanel floatingPanel)
    {
        Analytics.Instance.NavigationEnd();
        SuccesManager.Instance.PushToDataBase(false);
        GenericTool.FadeAndFakeScreenOut();
        AudioController.Play("Gui_Menu_Closing_Gen");
        NetworkWrapper.Instance.StartCoroutine(HideFloatingPanelEnumerator(floatingPanel));
    }

    /// <summary>
    /// Total time is about 0.55 s: 0.15 s tweens, a 0.25 s wait, then 0.30 s more before the lock
    /// is released, so Show calls made during the close are ignored.
    /// </summary>
    IEnumerator HideFloatingPanelEnumerator(UIPanel floatingPanel)
    {
        var diaryPanel = floatingPanel.transform.Find("chgt/PanelDiary");
        if (diaryPanel != null)
            TweenAlpha.Begin(diaryPanel.gameObject, .15f, 0f);

        TweenScale.Begin(floatingPanel.gameObject, .15f, Vector3.one * 0.95f);
        TweenAlpha.Begin(floatingPanel.gameObject, .15f, 0f);

        yield return new WaitForSeconds(.25f);
        // Moves the panel far off screen before deactivating it; ShowFloatingPanel sets x back to
        // 0. The 0.95 scale from the close tween stays until the next bump restores Vector3.one.
        floatingPanel.transform.SetXLocal(-7000); // on degage le truc
        floatingPanel.gameObject.SetActive(false);
        yield return new WaitForSeconds(.30f);
        MenuActivated = false;
    }

    #endregion
}
