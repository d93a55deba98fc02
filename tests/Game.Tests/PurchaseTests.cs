using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PurchaseTests : EngineTest
{
    /// <summary>The shop opens from a hub with no menu open, whatever the menus of an earlier test's hub left.</summary>
    public PurchaseTests()
    {
        LevelCreationSubMenus.MenuActivated = false;
    }

    /// <summary>
    /// The shop's catalogue read from the server and the shop opened from the hub (a second
    /// tap refused while it is open); a gold-priced pack's tile tapped, the pack is bought and its price
    /// taken on both sides, the same tile then refused for want of gold, and a real-money pack's tile
    /// refused since billing answers unpaid, then given once the test marks it paid.
    /// </summary>
    [Fact]
    public void ShopSellsAGoldPackThenRefusesItUnaffordableAndARealMoneyPackUnpaid()
    {
        using (Online server = new Online())
        {
            MetaJobTests.Succes();
            server.Player("Shopper", 1, () => Online.Update(("money", 700), ("tutorial_step", 50)));
            Unibiller.TestOnlyReset();
            new GameObject("ShopInfos").AddComponent<ShopInfo>();
            server.RunUntil(() => ShopInfo.Instance.IsReady);
            Assert.Equal(5, ShopInfo.Instance.GetTokenPrice(ShopInfo.ShopTokenItem.BossActivation));

            // The hub's shop button opens the shop on the player's purses; a category with no pack is disabled.
            MetaJobTests.Hub();
            OpenShopButton button = ShopButton();
            // A tap before the shop's scene has come opens nothing and leaves the hub's menus free.
            button.OnOpenShop();
            Assert.False(LevelCreationSubMenus.MenuActivated);
            ShopRootUI shop = ShopRoot();
            button.OnOpenShop();
            EngineLoop.Run(30);
            Assert.Equal("700", shop.SoftCurrencyLabel.text);
            Assert.True(shop.BoosterGrid.GetComponentInChildren<ShopCategoryButton>().collider.enabled);
            Assert.False(shop.DefenseGrid.GetComponentInChildren<ShopCategoryButton>().collider.enabled);
            // A second tap while the shop is open is refused.
            GameTools.Player.Money.AddValue(1);
            button.OnOpenShop();
            Assert.Equal("700", shop.SoftCurrencyLabel.text);
            GameTools.Player.Money.AddValue(-1);

            // The booster page, opened from its category, offers the silver pack: its tile's tap is confirmed, the pack
            // bought and its price taken on both sides; 200 gold left, the tile refuses it.
            Booster silver = ShopInfo.Instance.GetBoosterByArticleID(103);
            Assert.Equal(500, silver.CostWeak);
            BuyAtTile(server, shop, shop.BoosterGrid, silver);
            server.RunUntil(() => (int)GameTools.Player.Money == 200);
            Assert.Equal(200, (int)server.Stored("Shopper")["money"]);
            server.RunUntil(() => Tile(silver).collider.enabled);
            TapTile(silver);
            EngineLoop.RunSeconds(1f);
            Assert.False(shop.ItemValidationWindow.gameObject.activeSelf);
            Assert.Equal(200, (int)GameTools.Player.Money);

            // Back on the main page, the treasury's prisms pack is sold for real money: refused since billing answers
            // unpaid, then given once the test marks it paid.
            shop.PreviousItem.SendMessage("OnPress", true);
            OpenPage(shop, shop.TresorGrid);
            Booster prisms = ShopInfo.Instance.GetBoosterByArticleID(102);
            Assert.True(prisms.IsRealCurency);
            TapTile(prisms);
            server.RunUntil(() => Tile(prisms).collider.enabled);
            Assert.Equal(0, GameTools.Player.HardCurrency);
            Assert.Equal(0, (int)server.Stored("Shopper")["hard_currency"]);
            Unibiller.TestOnlyMarkAsPaid("hard_currency_pack_1");
            server.Server.Shop.TestOnlyMarkReceiptPaid("test-receipt:hard_currency_pack_1");
            TapTile(prisms);
            server.RunUntil(() => GameTools.Player.HardCurrency == 50);
            Assert.Equal(50, (int)server.Stored("Shopper")["hard_currency"]);

            // The quit tap closes the shop and frees the hub's menus.
            shop.ForceQuit();
            EngineLoop.Run(30);
            Assert.False(shop.GetComponent<MenuDisableOtherTask>().Root.activeSelf);
            Assert.False(LevelCreationSubMenus.MenuActivated);
        }
    }

    /// <summary>
    /// A player still in the tutorial (step 10 or lower) opens the shop: only the defence category is usable, and
    /// the others stay locked once the opening animation is over.
    /// </summary>
    [Fact]
    public void ShopOpenedDuringTheTutorialKeepsItsOtherCategoriesLocked()
    {
        using (Online server = new Online())
        {
            MetaJobTests.Succes();
            server.Player("Learner", 1, () => Online.Update(("tutorial_step", 5)));
            Unibiller.TestOnlyReset();
            new GameObject("ShopInfos").AddComponent<ShopInfo>();
            server.RunUntil(() => ShopInfo.Instance.IsReady);
            MetaJobTests.Hub();
            ShopRootUI shop = ShopRoot();
            ShopButton().OnOpenShop();
            EngineLoop.Run(30);
            Assert.True(shop.DefenseGrid.collider.enabled);
            Assert.False(shop.BoosterGrid.collider.enabled);
        }
    }

    /// <summary>
    /// The hub's shop screen ("ShopRoot"): its main page of category grids, each category's button opening the category's
    /// page under the scrolled panel, the purse labels with their feedback, the purchase confirmation, the navigation
    /// buttons; and the hub objects the shop button turns on.
    /// </summary>
    internal static ShopRootUI ShopRoot()
    {
        foreach (string name in new[] { "Root_Gameplay", "Code", "Root_Front" })
        {
            new GameObject(name);
        }
        new GameObject("TechTreeRenderTexture").AddComponent<UITexture>();
        new GameObject("MainCamera") { tag = "MainCamera" }.AddComponent<Camera>();
        GameObject mercenaries = new GameObject("MercenariesManager");
        mercenaries.SetActive(false);
        mercenaries.AddComponent<MercenariesManager>().Mercenaries = new List<MercenariesManager.MercenaryInfos>();
        mercenaries.SetActive(true);
        GameObject go = new GameObject("ShopRoot");
        go.SetActive(false);
        GameObject uiRoot = MetaJobTests.Child(go, "UIRoot");
        uiRoot.AddComponent<UIRoot>();
        GameObject camera = MetaJobTests.Child(uiRoot, "Camera");
        camera.AddComponent<Camera>();
        ShopRootUI shop = go.AddComponent<ShopRootUI>();
        go.AddComponent<MenuDisableOtherTask>().Root = MetaJobTests.Child(go, "Visual");
        shop.ShopPages = new List<ShopPageUI>();
        shop.PreviousItem = HubJobTests.Button(MetaJobTests.Child(go, "Previous"), shop, "OnPreviousPressed");
        shop.DragPanel = MetaJobTests.Child(camera, "Panel").AddComponent<UIDraggablePanel>();
        shop.DragPanel.gameObject.AddComponent<UIPanel>();
        shop.NavRibbon = MetaJobTests.Child(go, "NavRibbon");
        shop.NavRibbonShort = MetaJobTests.Child(go, "NavRibbonShort");
        shop.QuitButton = MetaJobTests.Child(go, "Quit");
        shop.QuitButton.AddComponent<BoxCollider>();
        shop.CloseButton = shop.QuitButton.AddComponent<UIButton>();
        shop.Grey = MetaJobTests.Child(go, "Grey");
        shop.Grey.AddComponent<UISprite>().enabled = false;
        shop.TitleLabel = MetaJobTests.Child(go, "Title").AddComponent<UILabel>();
        shop.SoftCurrencyLabel = MetaJobTests.Child(go, "Soft").AddComponent<UILabel>();
        shop.HardCurrencyLabel = MetaJobTests.Child(go, "Hard").AddComponent<UILabel>();
        foreach (string purse in new[] { "Weak", "Strong" })
        {
            GameObject loss = MetaJobTests.Child(go, purse + "Loss");
            loss.AddComponent<UILabel>();
            loss.AddComponent<TweenPosition>().enabled = false;
            loss.AddComponent<TweenAlpha>().enabled = false;
            MetaJobTests.Child(go, purse + "Cost");
            MetaJobTests.Child(go, purse + "Title");
            MetaJobTests.Child(go, purse + "Light").AddComponent<TweenScale>().enabled = false;
        }
        shop.ItemValidationWindow = Confirmation(camera);
        GameObject main = MetaJobTests.Child(go, "Main");
        shop.ShopPages.Add(new ShopPageUI { Item = main, PageDepth = 0 });
        GameObject tile = Tile();
        shop.DefenseGrid = Grid(main, shop, ShopCategory.Defence, tile);
        shop.CustomGrid = Grid(main, shop, ShopCategory.Promotion, tile);
        shop.SkinGrid = Grid(main, shop, ShopCategory.Skin, tile);
        shop.BoosterGrid = Grid(main, shop, ShopCategory.Booster, tile);
        shop.TresorGrid = Grid(main, shop, ShopCategory.Tresor, tile);
        shop.RepaintGrid = Grid(main, shop, ShopCategory.Repaint, tile);
        go.SetActive(true);
        return shop;
    }

    /// <summary>The hub's shop button, which opens the shop screen.</summary>
    internal static OpenShopButton ShopButton()
    {
        OpenShopButton button = new GameObject("ButtonShop").AddComponent<OpenShopButton>();
        button.GameObjectName = "ShopRoot";
        return button;
    }

    /// <summary>A category of the main page, whose button opens the category's page: a grid laying out a tile per pack.</summary>
    private static GameObject Grid(GameObject main, ShopRootUI shop, ShopCategory category, GameObject tile)
    {
        GameObject grid = MetaJobTests.Child(main, category + "Grid");
        grid.AddComponent<BoxCollider>();
        GameObject go = MetaJobTests.Child(grid, "Category");
        ShopCategoryButton button = go.AddComponent<ShopCategoryButton>();
        HubJobTests.Button(go, button, "ClickEvent");
        button.ShopRoot = shop;
        button.Category = category;
        button.OOSRoot = MetaJobTests.Child(go, "OOS");
        button.Name = MetaJobTests.Child(go, "Name").AddComponent<UILabel>();
        button.PageToShow = MetaJobTests.Child(shop.DragPanel.gameObject, category + "Page");
        button.PageToShow.SetActive(false);
        button.PageToShow.AddComponent<UIGrid>();
        ShopGridManager page = button.PageToShow.AddComponent<ShopGridManager>();
        page.ShopRoot = shop;
        page.Category = category;
        page.BoosterBranchPrefab = tile;
        page.SoftCurrencyLabel = shop.SoftCurrencyLabel;
        page.HardCurrencyLabel = shop.HardCurrencyLabel;
        shop.ShopPages.Add(new ShopPageUI { Item = button.PageToShow, PageDepth = 1 });
        return grid;
    }

    /// <summary>
    /// The pages' tile prefab (an asset, out of the scene): a pack's picture, title, description, price and buy button,
    /// its info button, out-of-stock stamp and lock; a tap that is not a drag takes the pack.
    /// </summary>
    private static GameObject Tile()
    {
        GameObject assets = new GameObject("ShopAssets");
        assets.SetActive(false);
        GameObject go = MetaJobTests.Child(assets, "Branch");
        go.AddComponent<BoxCollider>();
        go.AddComponent<UIDragPanelContents>();
        go.AddComponent<CustomDraggableItem>().NeedUpdateMessage = false;
        ShopBranchUI tile = go.AddComponent<ShopBranchUI>();
        tile.BuyButton = MetaJobTests.Child(go, "Buy");
        tile.BuyButton.AddComponent<UIButton>();
        tile.CostLabel = MetaJobTests.Child(tile.BuyButton, "Cost").AddComponent<UILabel>();
        tile.RealPricePosition = MetaJobTests.Child(go, "RealPrice").transform;
        tile.IlluRoot = MetaJobTests.Child(go, "Illu").transform;
        MetaJobTests.Child(tile.IlluRoot.gameObject, "Title").AddComponent<UILabel>();
        tile.WeakCostSprite = MetaJobTests.Child(go, "Weak");
        tile.StrongCostSprite = MetaJobTests.Child(go, "Strong");
        tile.DescriptionLabel = MetaJobTests.Child(go, "Description").AddComponent<UILabel>();
        tile.OOSSprite = MetaJobTests.Child(go, "OOS");
        MetaJobTests.Child(tile.OOSSprite, "Label").AddComponent<UILabel>();
        tile.TechTreeLock = MetaJobTests.Child(go, "Lock");
        tile.TechTreeLock.AddComponent<UISprite>();
        tile.Picture = MetaJobTests.Child(go, "Picture").AddComponent<UITexture>();
        tile.InfoButton = MetaJobTests.Child(go, "Info");
        tile.InfoButton.AddComponent<BoxCollider>();
        tile.InfoButton.AddComponent<ShopInfoPackButton>();
        return go;
    }

    /// <summary>The purchase confirmation: the pack's picture and price, and the button that pays it.</summary>
    internal static ShopValidationWindow Confirmation(GameObject camera)
    {
        GameObject go = MetaJobTests.Child(camera, "ItemValidation");
        go.SetActive(false);
        ShopValidationWindow window = go.AddComponent<ShopValidationWindow>();
        window.GlobalWindow = MetaJobTests.Child(go, "Window");
        window.Title = MetaJobTests.Child(go, "Title").AddComponent<UILabel>();
        window.Description = MetaJobTests.Child(go, "Description").AddComponent<UILabel>();
        window.MoneySpriteWeak = MetaJobTests.Child(go, "Weak").AddComponent<UISprite>();
        window.MoneySpriteHard = MetaJobTests.Child(go, "Hard").AddComponent<UISprite>();
        window.ItemTexture = MetaJobTests.Child(go, "Picture").AddComponent<UITexture>();
        window.YesMoneyButton = HubJobTests.Button(MetaJobTests.Child(go, "YesMoney"), window, "Accept");
        window.YesButtonLabel = MetaJobTests.Child(window.YesMoneyButton, "Label").AddComponent<UILabel>();
        window.Ribbon = MetaJobTests.Child(go, "Ribbon").AddComponent<ShopBranchRibbon>();
        window.Ribbon.PromoCountSoft = MetaJobTests.Child(window.Ribbon.gameObject, "PromoSoft");
        window.Ribbon.PromoCountHard = MetaJobTests.Child(window.Ribbon.gameObject, "PromoHard");
        window.Ribbon.Ribbon = MetaJobTests.Child(window.Ribbon.gameObject, "Band").AddComponent<UISprite>();
        window.Ribbon.BonusCountToColor = MetaJobTests.Child(window.Ribbon.gameObject, "Count").AddComponent<UISprite>();
        window.Ribbon.RibbonText = MetaJobTests.Child(window.Ribbon.gameObject, "Text").AddComponent<UILabel>();
        return window;
    }

    /// <summary>The player taps a category of the shop's main page: its page, with its tiles laid out.</summary>
    private static void OpenPage(ShopRootUI shop, GameObject category)
    {
        category.GetComponentInChildren<ShopCategoryButton>().SendMessage("OnPress", true);
        EngineLoop.RunSeconds(1f);
    }

    /// <summary>The pack's tile on the open page.</summary>
    private static ShopBranchUI Tile(Booster booster)
    {
        return System.Array.Find(Object.FindObjectsOfType<ShopBranchUI>(), tile => tile.ShopInfoID == booster.ArticleID);
    }

    /// <summary>The player taps the pack's tile, which takes taps while its collider is on.</summary>
    private static void TapTile(Booster booster)
    {
        ShopBranchUI tile = Tile(booster);
        Assert.True(tile.collider.enabled);
        tile.SendMessage("OnPress", true);
        tile.SendMessage("OnPress", false);
    }

    /// <summary>In the open shop, the player opens the pack's page from its category, taps its tile and confirms its price.</summary>
    internal static void BuyAtTile(Online server, ShopRootUI shop, GameObject category, Booster booster)
    {
        OpenPage(shop, category);
        TapTile(booster);
        server.RunUntil(() => shop.ItemValidationWindow.gameObject.activeSelf);
        shop.ItemValidationWindow.YesMoneyButton.SendMessage("OnPress", true);
    }
}
