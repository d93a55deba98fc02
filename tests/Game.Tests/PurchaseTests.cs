using UnityEngine;
using Xunit;

public class PurchaseTests : EngineTest
{
    /// <summary>
    /// The game's billing wrapper grants a pack only on the store's paid answer; the store here answers
    /// unpaid unless the test itself marks the pack paid.
    /// </summary>
    [Fact]
    public void PackIsRefusedUnlessTheStoreAnswersPaid()
    {
        Unibiller.TestOnlyReset();
        UniBillManager.Initialize();
        bool granted = false, refused = false;

        UniBillManager.Buy("hard_currency_pack_1", paid => granted = true, failed => refused = true);
        Assert.True(UniBillManager.IsReady);
        Assert.True(refused);
        Assert.False(granted);

        Unibiller.TestOnlyMarkAsPaid("hard_currency_pack_1");
        UniBillManager.Buy("hard_currency_pack_1", paid => granted = true, failed => refused = false);
        Assert.True(granted);
        Assert.True(refused);
    }

    /// <summary>
    /// Job 14: the shop's catalogue read from the server; a gold-priced pack is bought and its price
    /// taken on both sides, the same pack then refused for want of gold, and a real-money pack
    /// refused since billing answers unpaid, then given once the test marks it paid.
    /// </summary>
    [Fact]
    public void ShopSellsAGoldPackThenRefusesItUnaffordableAndARealMoneyPackUnpaid()
    {
        using (Online server = new Online())
        {
            server.Player("Shopper", 1, p => p["money"] = 700);
            Unibiller.TestOnlyReset();
            new GameObject("ShopInfos").AddComponent<ShopInfo>();
            server.RunUntil(() => ShopInfo.Instance.IsReady);
            Assert.Equal(5, ShopInfo.Instance.GetTokenPrice(ShopInfo.ShopTokenItem.BossActivation));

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
            Assert.Equal("received", Purchase(server, prisms));
            Assert.Equal(50, GameTools.Player.HardCurrency);
            Assert.Equal(50, (int)server.Stored("Shopper")["hard_currency"]);
        }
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
