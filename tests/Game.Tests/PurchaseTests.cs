using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PurchaseTests : EngineTest
{
    /// <summary>
    /// Job 14: the shop's catalogue read from the server and the shop opened from the hub (a second
    /// tap refused while it is open); a gold-priced pack is bought and its price
    /// taken on both sides, the same pack then refused for want of gold, and a real-money pack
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
            ShopRootUI shop = ShopRoot();
            OpenShopButton button = new GameObject("ButtonShop").AddComponent<OpenShopButton>();
            button.GameObjectName = "ShopRoot";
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

            Booster silver = ShopInfo.Instance.GetBoosterByArticleID(103);
            Assert.Equal(500, silver.CostWeak);
            Assert.Equal("received", Purchase(server, silver));
            Assert.Equal(200, (int)GameTools.Player.Money);
            Assert.Equal(200, (int)server.Stored("Shopper")["money"]);

            Assert.Equal("denied", Purchase(server, silver));
            Assert.Equal(200, (int)GameTools.Player.Money);

            Booster prisms = ShopInfo.Instance.GetBoosterByArticleID(102);
            Assert.True(prisms.IsRealCurency);
            Assert.Equal("denied", Purchase(server, prisms));
            Assert.Equal(0, GameTools.Player.HardCurrency);
            Assert.Equal(0, (int)server.Stored("Shopper")["hard_currency"]);

            // Only the test's own call marks it paid: the order is validated and its prisms given.
            Unibiller.TestOnlyMarkAsPaid("hard_currency_pack_1");
            server.Server.Shop.TestOnlyMarkReceiptPaid("test-receipt:hard_currency_pack_1");
            Assert.Equal("received", Purchase(server, prisms));
            Assert.Equal(50, GameTools.Player.HardCurrency);
            Assert.Equal(50, (int)server.Stored("Shopper")["hard_currency"]);

            // The quit tap closes the shop and frees the hub's menus.
            shop.ForceQuit();
            EngineLoop.Run(30);
            Assert.False(shop.GetComponent<MenuDisableOtherTask>().Root.activeSelf);
            Assert.False(LevelCreationSubMenus.MenuActivated);
        }
    }

    /// <summary>The hub's shop screen ("ShopRoot") with its category grids, and the hub objects the shop button turns on.</summary>
    internal static ShopRootUI ShopRoot()
    {
        foreach (string name in new[] { "Root_Gameplay", "Code", "Root_Front" })
        {
            new GameObject(name);
        }
        new GameObject("TechTreeRenderTexture").AddComponent<UITexture>();
        new GameObject("MainCamera") { tag = "MainCamera" }.AddComponent<Camera>();
        GameObject go = new GameObject("ShopRoot");
        go.SetActive(false);
        GameObject uiRoot = MetaJobTests.Child(go, "UIRoot");
        uiRoot.AddComponent<UIRoot>();
        MetaJobTests.Child(uiRoot, "Camera").AddComponent<Camera>();
        ShopRootUI shop = go.AddComponent<ShopRootUI>();
        go.AddComponent<MenuDisableOtherTask>().Root = MetaJobTests.Child(go, "Visual");
        shop.ShopPages = new List<ShopPageUI>();
        shop.PreviousItem = MetaJobTests.Child(go, "Previous");
        shop.DragPanel = MetaJobTests.Child(go, "Panel").AddComponent<UIDraggablePanel>();
        shop.DragPanel.gameObject.AddComponent<UIPanel>();
        shop.NavRibbon = MetaJobTests.Child(go, "NavRibbon");
        shop.NavRibbonShort = MetaJobTests.Child(go, "NavRibbonShort");
        shop.QuitButton = MetaJobTests.Child(go, "Quit");
        shop.Grey = MetaJobTests.Child(go, "Grey");
        shop.Grey.AddComponent<UISprite>().enabled = false;
        shop.TitleLabel = MetaJobTests.Child(go, "Title").AddComponent<UILabel>();
        shop.SoftCurrencyLabel = MetaJobTests.Child(go, "Soft").AddComponent<UILabel>();
        shop.HardCurrencyLabel = MetaJobTests.Child(go, "Hard").AddComponent<UILabel>();
        shop.DefenseGrid = Grid(go, shop, ShopCategory.Defence);
        shop.CustomGrid = Grid(go, shop, ShopCategory.Promotion);
        shop.SkinGrid = Grid(go, shop, ShopCategory.Skin);
        shop.BoosterGrid = Grid(go, shop, ShopCategory.Booster);
        shop.TresorGrid = Grid(go, shop, ShopCategory.Tresor);
        shop.RepaintGrid = Grid(go, shop, ShopCategory.Repaint);
        go.SetActive(true);
        return shop;
    }

    private static GameObject Grid(GameObject shopRoot, ShopRootUI shop, ShopCategory category)
    {
        GameObject grid = MetaJobTests.Child(shopRoot, category + "Grid");
        grid.AddComponent<BoxCollider>();
        GameObject go = MetaJobTests.Child(grid, "Category");
        go.AddComponent<BoxCollider>();
        go.AddComponent<UIButton>();
        ShopCategoryButton button = go.AddComponent<ShopCategoryButton>();
        button.ShopRoot = shop;
        button.Category = category;
        button.OOSRoot = MetaJobTests.Child(go, "OOS");
        return grid;
    }

    /// <summary>Buys through the purchase controller, as a shop tile's tap does, and waits for its end.</summary>
    internal static string Purchase(Online server, Booster booster)
    {
        string result = null;
        ShopPruchaseController controller = ShopPruchaseController.Instance;
        controller.Initialize(booster);
        controller.OnPurchaseRecieved = () => result = "received";
        controller.OnPurchaseDeny = () => result = "denied";
        controller.Buy();
        server.RunUntil(() => result != null);
        return result;
    }

}
