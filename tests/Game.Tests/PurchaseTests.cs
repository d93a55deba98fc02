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
}
