/*
 * Opens the in-level shop overlay. After checking offline mode, the submenu flag and the
 * level-creation state, it sets the submenu flag and captures the main camera into a texture. It
 * then activates the shop's children and root UI and uses the capture as a backdrop sized from the
 * UI root. PageToOpen applies to one opening, then falls back to DefaultPageToOpen. PreBuyItem is
 * a coroutine that preselects a booster category and upgrade on the booster page, then plays that
 * page's tween after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OpenShopButton : MonoBehaviour
{
    public string GameObjectName;
    public string PageToOpen;
    public string DefaultPageToOpen;

    public string SoundOnOpening;

    public bool PreviousEnable;

	public bool NeedGreyTween = true;

    /// <summary>
    /// Returns true even when OnOpenShop returns early at one of its guards.
    /// </summary>
    public bool TryOpenShop()
    {
        GameObject obj = GameObject.Find("ShopInfos");
        ShopInfo infos = obj.GetComponent<ShopInfo>();
        OnOpenShop();
        return true;
    }

    public void OnOpenShop()
    {
        // Opening is blocked when offline, when a submenu is open, or outside the Normal state.
        if (OfflineVersion.IsOffline) return;
        if (LevelCreationSubMenus.MenuActivated) return;
        if(LevelCreation.Instance.State!=LevelCreation.LevelCreationState.Normal) return;
        ShopInfo infos = GameObject.Find("ShopInfos").GetComponent<ShopInfo>();
        if (GameObject.Find(GameObjectName) == null) return;

        // From here on, a second call stops at the MenuActivated guard until something clears the
        // flag.
        LevelCreationSubMenus.MenuActivated = true;

        Analytics.Instance.NavigationStart(Analytics.NavigationType.Shop);
        TutoMacroManager.WaitPlayerInput = false;
        AudioController.Play(SoundOnOpening);

        // The capture is taken before the shop's children are activated below.
        RenderTexture temp = DrawToTexture();

        GameObject go = GameObject.Find(GameObjectName);
        LevelCreation.Instance.DarkMoney = true;
        if (go != null)
        {

            for (int i = 0; i < go.transform.childCount; i++)
            {
                go.transform.GetChild(i).gameObject.SetActive(true);
            }
        }

        // The GameObject was confirmed present before opening began, even though the loop above
        // checks for null.
        ShopRootUI rootUI = go.GetComponent<ShopRootUI>();
        
        if (rootUI != null)
            rootUI.OnOpenShop();

        GameObject.Find("Root_Gameplay").SetActive(true);
        GameObject.Find("Code").SetActive(true);
        GameObject.Find("Root_Front").SetActive(true);
        UITexture rt = GameObject.Find("TechTreeRenderTexture").GetComponent<UITexture>();

        rt.mainTexture = temp;
        
        UIRoot root = go.GetComponentInChildren<UIRoot>();
        rt.height = root.manualHeight;
        // Width follows the UI camera's aspect at the manual height, e.g. 720 * 1.7778 = 1280,
        // plus 2 gives 1282.
        rt.width = (int)(root.manualHeight * root.GetComponentInChildren<Camera>().aspect) + 2;

        if (!string.IsNullOrEmpty(PageToOpen))
        {
            go.transform.GetComponentInChildren<ShopRootUI>().SetSpecificPage(PageToOpen, PreviousEnable);
        }

        // Resetting makes a page request set by a caller apply to this opening only.
        PageToOpen = DefaultPageToOpen;
    }

    /// <summary>
    /// Allocates a new RGB565 texture at the main camera's pixel size with no depth buffer, renders
    /// one frame into it and points the camera back at the screen; the caller keeps the texture.
    /// </summary>
    private RenderTexture DrawToTexture()
    {
        RenderTexture t = new RenderTexture((int)Camera.main.pixelWidth, (int)Camera.main.pixelHeight, 0, RenderTextureFormat.RGB565);
        t.filterMode = FilterMode.Trilinear;
        Camera.main.targetTexture = t;

        Camera.main.Render();

        Camera.main.targetTexture = null;

        return t;
    }

    public IEnumerator PreBuyItem(CommonLoader.SpecialItem item, int upgrade, float delay = 0.1f)
    {
        ShopRootUI root = GameObject.FindObjectOfType<ShopRootUI>();
        // Stays the main page if no booster page exists, and the tween below then plays on that
        // page instead.
        ShopPageUI general = root.MainPage;

        Booster booster = new Booster() { Category = item.CategoryToUpgrade.CategoryName, Count = 1, Upgrade = upgrade };

        List<ShopPageUI>.Enumerator enumerator = root.ShopPages.GetEnumerator();
        while (enumerator.MoveNext())
        {
            ShopPageUI page = enumerator.Current as ShopPageUI;
            if (page.PageType == ShopPageUI.ShopPage.Booster)
            {
                general = page;
                ShopGridManager mgr = (page as ShopBoosterPage).BoosterGrid;
                ShopBranchUI branch = mgr.BranchsUI[item.BranchParent];

                mgr.SelectedCategory = item.BranchParent;
                mgr.ClearProperties();
                mgr.RefreshBranchsDatas();
                mgr.RefreshTarget();

                mgr.RefreshCategories();
                // Maps the category index onto 0..1, e.g. category 2 of 5 subcategories gives 2 /
                // 4 = 0.5.
                mgr.Scrollbar.scrollValue = (float)item.UpgradeCategory / (branch.CategoryBranch.LowerLevel.Subs.Count - 1);

                // Written after the category refreshes, so the field and price refreshes below
                // read the chosen upgrade.
                mgr.SelectedArray[item.UpgradeCategory] = upgrade;
                mgr.RefreshFieldsUI();
                mgr.CheckBoosterPrices();
                break;
            }
        }
        yield return new WaitForSeconds(delay);
        general.Item.GetComponent<UITweener>().Play(true);
        // Sampling at factor 1 jumps the forward tween straight to its end state.
        general.Item.GetComponent<UITweener>().Sample(1f, true);
    }
}
