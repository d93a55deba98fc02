using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShopGridManager : MonoBehaviour
{
    public GameObject BoosterBranchPrefab;
    public ShopRootUI ShopRoot;

    public ShopCategory Category;
    public string CategoryName; // ie : repaint, pieces, prisms
    public UILabel SoftCurrencyLabel;
    public UILabel HardCurrencyLabel;

    public bool TresorRealCurrencyOnly = false; // hack pour la gestion du tresor
    public bool BoostersReady;
    public bool CanLoadTextures = false;

    /// <summary>
    /// Booster page selection: the branch (its index in BranchsUI), the upgrade chosen for each of its categories, and
    /// the scroll bar over those categories.
    /// </summary>
    public int SelectedCategory;
    public int[] SelectedArray = new int[0];
    public UIScrollBar Scrollbar;

    private bool m_initialised = false;

    private int m_categoryID;
    private List<ShopBranchUI> m_shopBranches = new List<ShopBranchUI>();

    /// <summary>
    /// The grid's branches in grid order; on the booster page, branch i holds the upgrade categories of branch i.
    /// </summary>
    public List<ShopBranchUI> BranchsUI
    {
        get { return m_shopBranches; }
    }

    /// <summary>
    /// The first frame builds the grid once; every later frame re-checks ownership so branches
    /// bought elsewhere turn unique without a reload.
    /// </summary>
    private void Update()
    {
        if (m_initialised)
        {
            CheckUniqueBoosters();
        }
        else
        {
            ManageBoosters();
            m_initialised = true;
        }
    }

    private void OnEnable()
    {
        CheckUniqueBoosters();
        // Restarts image loading on every enable, so each reopen of the page runs
        // PrepareIlluReload and reloads all branch images.
        StartCoroutine(LoadBanchTextures(m_shopBranches));
    }

    /// <summary>
    /// Checks the unicity of Skins and colours
    /// </summary>
    private void CheckUniqueBoosters()
    {
        // Assumes a "ShopInfos" object with a ShopInfo component exists; if not, this call throws.
        ShopInfo shopInfo = GameObject.Find("ShopInfos").GetComponent<ShopInfo>();

        List<Booster> boostersInList = shopInfo.GetBoosterInCategory(Category);
        // A branch whose article no longer appears in the category's booster list is treated as
        // already owned and forced unique; the check is skipped if it is already unique.
        for (int i = m_shopBranches.Count - 1; i >= 0; i--)
        {
            ShopBranchUI shopBranch = m_shopBranches[i];
            bool found = false;
            for (int j = 0; j < boostersInList.Count; j++)
            {
                if (boostersInList[j].ArticleID == shopBranch.ArticleID)
                {
                    found = true;
                    break;
                }
            }

            if (!found && !(m_shopBranches[i].IsSetUnique()))
            {
                m_shopBranches[i].ForceSetUnique();
            }
        }

        // Unicity of colour
        if (Category == ShopCategory.Repaint)
        {
            for (int i = m_shopBranches.Count - 1; i >= 0; i--)
            {
                int? newColor = m_shopBranches[i].GetBooster().NewColor;

                // Only a repaint whose target colour equals the player's current colour is marked
                // unique; a null NewColor never matches.
                if (newColor == GameTools.Player.ColorID && newColor != null)
                {
                    m_shopBranches[i].ForceSetUnique();
                }
            }
        }

        // Unicity of skins
        if (Category == ShopCategory.Skin)
        {
            for (int i = m_shopBranches.Count - 1; i >= 0; i--)
            {
                int skinId = -1;
                // Fixed article-to-skin pairs; any other article keeps skinId -1 and is never
                // marked unique by this loop.
                if (m_shopBranches[i].ArticleID == 7788)
                {
                    skinId = 706;
                }
                if (m_shopBranches[i].ArticleID == 7787)
                {
                    skinId = 704;
                }
                if (m_shopBranches[i].ArticleID == 7786)
                {
                    skinId = 703;
                }
                if (m_shopBranches[i].ArticleID == 7785)
                {
                    skinId = 701;
                }
                if (m_shopBranches[i].ArticleID == 7784)
                {
                    skinId = 700;
                }
                if (skinId != -1 && CollectionManager.HasItem(skinId, true))
                {
                    m_shopBranches[i].ForceSetUnique();
                }
            }
        }
    }

    /// <summary>
    /// Manages the boosters.
    /// </summary>
    private void ManageBoosters()
    {
        // Get shopInfo from gameObject that is present in all scenes
        ShopInfo shopInfo = GameObject.Find("ShopInfos").GetComponent<ShopInfo>();

        // Get the number of booster in the categories
        int nbBoosterInCategory = 0;
        // Counts every booster in the category before the Tresor filter below, so the split point
        // can differ from the number of branches actually created.
        int boosterToDisplay = shopInfo.GetBoosterInCategory(Category).Count;

        // Instanciate all sub menus
        foreach (Booster booster in shopInfo.Boosters)
        {
            //if not in this category, skip it
            if (booster.ShopCategory != Category)
            {
                continue;
            }

            // In real-currency-only mode, treasure offers with any soft or hard cost are left out
            // of the grid.
            if (booster.ShopCategory == ShopCategory.Tresor && TresorRealCurrencyOnly && (booster.CostStrong != 0 || booster.CostWeak != 0))
            {
                continue;
            }

            nbBoosterInCategory += 1;

            // creates Branch object
            GameObject branch = Instantiate(BoosterBranchPrefab) as GameObject;
            
            branch.transform.parent = transform;
            branch.transform.localScale = BoosterBranchPrefab.transform.localScale;
            branch.transform.localPosition = Vector3.zero;
            branch.GetComponent<ShopBranchUI>().ShopInfoID = booster.ArticleID;
            branch.GetComponent<ShopBranchUI>().Initialize();
            // Branches in the first half get even indices 0, 2, 4…; the second half below reuses
            // 2, 4, 6…, so the two rows interleave.
            branch.GetComponent<ShopBranchUI>().ShopBranchIndex = (nbBoosterInCategory - 1) * 2;

            // the padding computed by Unity seems to be useless, so we use an index that places the items relative to each other, and they are left-aligned in the table.
            if (nbBoosterInCategory > boosterToDisplay / 2)
            {
                // With boosterToDisplay = 6, the 4th booster gets index (4 - 3) * 2 = 2 and is
                // inserted at list position 6 - 6 + 1 = 1, after the 1st.
                branch.GetComponent<ShopBranchUI>().ShopBranchIndex = (nbBoosterInCategory - boosterToDisplay / 2) * 2;
                int indexInTable = (nbBoosterInCategory - 1) * 2 - boosterToDisplay + 1;
                // Insert needs indexInTable <= Count; the interleaving keeps the list ordered
                // column by column, first row then second row.
                m_shopBranches.Insert(indexInTable, branch.GetComponent<ShopBranchUI>());

            }
            else
            {
                m_shopBranches.Add(branch.GetComponent<ShopBranchUI>());
            }
        }
        // Runs after all branches exist so the first ownership pass covers every one of them.
        CheckUniqueBoosters();

        // load branches textures
        StartCoroutine(LoadBanchTextures(m_shopBranches));

        // Make the container always pair.
        if (Category == ShopCategory.Forfait || Category == ShopCategory.Tresor)
        {
            // Adds one empty slot so the two-row split below divides an even count.
            nbBoosterInCategory += 1;
        }

        // Precise that it should display 2 lines max
        int boosterPerLine = !TresorRealCurrencyOnly && Category != ShopCategory.Repaint && Category != ShopCategory.Skin && Category != ShopCategory.Booster && Category != ShopCategory.Promotion ?
            (nbBoosterInCategory + 1) / 2 :
            nbBoosterInCategory;

        // Categories other than those listed get half the items (rounded up) per line, giving two
        // lines; listed ones and real-currency mode put everything on one line. E.g. 7 items → 4
        // per line.
        GetComponent<UIGrid>().maxPerLine = boosterPerLine;
        GetComponent<UIGrid>().repositionNow = true;

        if (GameTools.Player != null)
        {
            // Seeds the soft label with the current balance so ModifyLabels can later diff against
            // it.
            SoftCurrencyLabel.text = GameTools.Player.Money.ToString();
        }

        // Call back
        BoostersReady = true;
    }

    IEnumerator LoadBanchTextures(List<ShopBranchUI> allBranches)
    {
        // Works on a copy so the branch list itself is not drained.
        List<ShopBranchUI> workingList = new List<ShopBranchUI>(allBranches);
        List<ShopBranchUI> currentlyLoadingBranches = new List<ShopBranchUI>();

        foreach (ShopBranchUI branchUI in workingList)
        {
            branchUI.PrepareIlluReload();
        }

        //do all of this until the list is empty
        while (workingList.Count > 0)
        {
            //if there is space in the current loading list, add an item from the work list
            if (currentlyLoadingBranches.Count < 5)
            {
                currentlyLoadingBranches.Add(workingList[0]);
                workingList.RemoveAt(0);
                StartCoroutine(currentlyLoadingBranches[currentlyLoadingBranches.Count - 1].SetBoosterIlluFromParent());
            }

            //remove from the currently loading list the componets that have finish to load
            foreach (ShopBranchUI loadingBranch in currentlyLoadingBranches)
            {
                // Only one finished branch is removed per tick; the break also avoids changing the
                // list while enumerating it.
                if (loadingBranch.TextureLoaded)
                {
                    currentlyLoadingBranches.Remove(loadingBranch);
                    break;
                }
            }

            //tempo de 100ms
            yield return new WaitForSeconds(0.1f);
        }

        yield return null;
    }

    // Allow alpha tween on the boosters
    public void PlayAnimation()
    {
        StartCoroutine(PlayAnimationCoroutine());
    }

    public IEnumerator PlayAnimationCoroutine()
    {
        // Texture loading is held off until the fade-in ends.
        CanLoadTextures = false;
        while (!BoostersReady)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // Wait so that positions have been updated
        yield return new WaitForSeconds(0.05f);

        // Disable children alpha
        UIPanel[] panels = GetComponentsInChildren<UIPanel>();
        foreach (UIPanel t_panel in panels)
        {
            // 0.01 rather than 0 keeps panels just visible so the tween can bring them to full
            // opacity.
            t_panel.alpha = 0.01f;
        }

        // Wait so that positions have been updated
        yield return new WaitForSeconds(0.05f);

        // Enable parent alpha
        UIDraggablePanel parentPanel = GetComponentInParent<UIDraggablePanel>();
        if (parentPanel != null)
        {
            // A drag, a small scroll and a tiny momentum nudge the draggable panel so it refreshes
            // its layout before the fade.
            parentPanel.Drag();
            parentPanel.Scroll(10f);
            parentPanel.currentMomentum = new Vector3(-0.01f, 0, 0);

            TweenAlpha.Begin(GetComponentInParent<UIPanel>().gameObject, 0.2f, 1f);
        }

        // Enable children alpha
        UIPanel[] panels2 = GetComponentsInChildren<UIPanel>();
        for (int i = 0; i < panels2.Length; ++i)
        {
            UIPanel t_panel = panels2[i];
            TweenAlpha tweenAlpha = TweenAlpha.Begin(t_panel.gameObject, 0.2f, 1f);
        }

        yield return new WaitForSeconds(0.2f);
        CanLoadTextures = true;
    }

    public void ModifyLabels()
    {
        int lossCount;

        // Feedback on weak currency
        lossCount = (int)GameTools.Player.Money - int.Parse(SoftCurrencyLabel.text);
        MenuDisableOtherTask.PieceDrop += lossCount;
        // The drop counters are clamped so they never go below zero.
        if (MenuDisableOtherTask.PieceDrop < 0) { MenuDisableOtherTask.PieceDrop = 0; }
        // Runs on ShopRoot so the feedback keeps running if this object is disabled.
        ShopRoot.StartCoroutine(PlayFeedback(SoftCurrencyLabel, "Weak", lossCount, (int)GameTools.Player.Money));

        // Feedback on Strong currency
        lossCount = GameTools.Player.HardCurrency - int.Parse(HardCurrencyLabel.text);
        MenuDisableOtherTask.PrismDrop += lossCount;
        if (MenuDisableOtherTask.PrismDrop < 0) { MenuDisableOtherTask.PrismDrop = 0; }
        ShopRoot.StartCoroutine(PlayFeedback(HardCurrencyLabel, "Strong", lossCount, GameTools.Player.HardCurrency));
    }

    private IEnumerator PlayFeedback(UILabel label, string moneyType, int lossCount, int finalCount)
    {
        if (lossCount != 0)
        {
            yield return new WaitForSeconds(0.5f);
        }

        // Display lossCount
        if (lossCount < 0)
        {
            // Expects sibling objects named from moneyType plus "Loss", "Cost", "Title" and
            // "Light" under the label's parent.
            Transform objectLoss = label.transform.parent.Find(moneyType + "Loss");
            objectLoss.GetComponent<UILabel>().text = lossCount.ToString();
            objectLoss.gameObject.SetActive(true);
            objectLoss.GetComponent<TweenPosition>().enabled = true;
            objectLoss.GetComponent<TweenPosition>().Reset();
            objectLoss.GetComponent<TweenPosition>().Play(true);
            objectLoss.GetComponent<TweenAlpha>().enabled = true;
            objectLoss.GetComponent<TweenAlpha>().Reset();
            objectLoss.GetComponent<TweenAlpha>().Play(true);

            // DECREMENT preCharge SON
            AudioController.Play("Gui_Shop_Account_Decrement");

            GenericTool.TweenBumpBounce(label.transform.parent.Find(moneyType + "Cost").gameObject, 0.1f, 1f, 0.9f, true);
            GenericTool.TweenBumpBounce(label.transform.parent.Find(moneyType + "Title").gameObject, 0.1f, 1f, 0.9f, true);

            yield return new WaitForSeconds(0.1f);
            // The new balance is shown shortly after the loss text starts animating.
            label.text = finalCount.ToString();

            yield return new WaitForSeconds(1);
            objectLoss.gameObject.SetActive(false);
            objectLoss.GetComponent<TweenPosition>().enabled = false;
            objectLoss.GetComponent<TweenAlpha>().enabled = false;
        }

        // Feedback on count
        if (lossCount > 0)
        {
            int stepCount = 10;

            float stepDuration = 1 / (float)(stepCount);
            // Integer division: with lossCount 25 the step is 2, so values run finalCount-18 up to
            // finalCount and the last step always lands exactly on finalCount; gains under 10 show
            // finalCount on every step.
            int stepDecrement = lossCount / stepCount; // Decrement per step

            Transform lightTransform = label.transform.parent.Find(moneyType + "Light");
            lightTransform.gameObject.SetActive(true);
            TweenScale tweenScale = lightTransform.GetComponent<TweenScale>();
            
            // PrÈCHARGE SON
            if (moneyType == "Weak")
            {
                AudioController.Play("Gui_Shop_Account_Increment_Lp");
            }
            else
            {
                AudioController.Play("Gui_Shop_Account_Prisms_Lp");
            }

            // Ten steps of 0.1 s make the count-up last about one second.
            for (int i = 1; i < stepCount + 1; ++i)
            {
                tweenScale.enabled = true;
                tweenScale.Reset();
                tweenScale.Play(true);
                int labelValue = finalCount - (stepCount - i) * stepDecrement;
                label.text = labelValue.ToString();
                GenericTool.TweenBumpBounce(label.transform.parent.Find(moneyType + "Title").gameObject, stepDuration, 1f, 0.9f, true);

                yield return new WaitForSeconds(stepDuration);
                tweenScale.enabled = false;
            }
            // STOP preCharge SON
            if (moneyType == "Weak")
            {
                AudioController.Stop("Gui_Shop_Account_Increment_Lp");
            }
            else
            {
                AudioController.Stop("Gui_Shop_Account_Prisms_Lp");
            }

            lightTransform.gameObject.SetActive(false);
            // Resets the title scale that the bounce tweens may have left changed.
            label.transform.parent.Find(moneyType + "Title").localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Checks the booster prices (disables the non affordable)
    /// </summary>
    public void CheckBoosterPrices()
    {
        // Update labels
        ModifyLabels();
        // The nav button is always re-enabled here, while the branches re-check their sale state
        // with true.
        ShopRoot.EnableNavButton(true);

        // Update boosters
        ShopBranchUI[] shopBranches = GetComponentsInChildren<ShopBranchUI>();
        foreach (ShopBranchUI branch in shopBranches)
        {
            branch.CheckSaleEnable(true);
        }
    }

    /// <summary>
    /// enables or disables all boosters
    /// </summary>
    public void EnableAllBooster(bool enable)
    {
        ShopRoot.EnableNavButton(enable);
        
        // Update boosters
        ShopBranchUI[] shopBranches = GetComponentsInChildren<ShopBranchUI>();
        foreach (ShopBranchUI branch in shopBranches)
        {
            branch.CheckSaleEnable(enable);
        }
    }

    /// <summary>
    /// Returns null when no child branch has the booster's article ID.
    /// </summary>
    public ShopBranchUI GetBrancheUI(Booster booster)
    {
        ShopBranchUI[] shopBranches = GetComponentsInChildren<ShopBranchUI>();
        foreach (ShopBranchUI branch in shopBranches)
        {
            if (branch.ArticleID == booster.ArticleID)
            {
                return branch;
            }
        }

        return null;
    }

    /// <summary>
    /// Clears the selection: every category of the selected branch back to upgrade 0.
    /// </summary>
    public void ClearProperties()
    {
        SelectedArray = new int[BranchsUI[SelectedCategory].CategoryBranch.LowerLevel.Subs.Count];
    }

    /// <summary>
    /// Every branch reads its booster again into its title, description, price and sale state.
    /// </summary>
    public void RefreshBranchsDatas()
    {
        foreach (ShopBranchUI branch in m_shopBranches)
        {
            branch.PrepareBranch();
        }
    }

    /// <summary>
    /// The shop title names the selected branch.
    /// </summary>
    public void RefreshTarget()
    {
        ShopRoot.TitleLabel.text = BranchsUI[SelectedCategory].GetTitle();
    }

    /// <summary>
    /// The scroll bar shows only when the selected branch has more than one category to scroll through.
    /// </summary>
    public void RefreshCategories()
    {
        Scrollbar.gameObject.SetActive(BranchsUI[SelectedCategory].CategoryBranch.LowerLevel.Subs.Count > 1);
    }

    /// <summary>
    /// The selected branch's description lists its categories, one a line, each with the upgrade chosen for it.
    /// </summary>
    public void RefreshFieldsUI()
    {
        List<CommonLoader.UpgradeCategoryInfo> categories = BranchsUI[SelectedCategory].CategoryBranch.LowerLevel.Subs;
        BranchsUI[SelectedCategory].DescriptionLabel.text = string.Join("\n", categories.Select(c => c.CategoryName + " " + SelectedArray[c.Index]));
    }
}
