using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// The rate popup, the news popups, ads and keys.
/// </summary>
public class AdsNewsJobTests : EngineTest
{
    /// <summary>
    /// The rate popup answered later asks again one level up two days later; declined then, it asks no more.
    /// </summary>
    [Fact]
    public void RatePopupAnsweredLaterAsksAgainOneLevelUpTwoDaysLaterAndNoMoreOnceDeclined()
    {
        GameTools.Player = new NetworkPlayer("Bob", JSON.Parse("{\"level\":6,\"time_server\":{\"date\":\"2026-03-30T10:00:00\"}}"));
        try
        {
            PlayerPrefs.SetString("ratePopupLevel", "6");
            Assert.True(RateUtils.AllowShowRatePopup());
            SplashTests.Localisation();

            AndroidRatePopup.ShowRatePopup();
            EngineLoop.RunSeconds(0.3f);
            GenericPopup popup = Object.FindObjectOfType(typeof(GenericPopup)) as GenericPopup;
            Assert.Equal("EN RatePopup_Title", popup.Title.text);
            Assert.True(popup.ParentYesNoLater.activeSelf);
            Assert.False(popup.ParentOK.activeSelf);

            popup.ParentYesNoLater.transform.Find("Later").SendMessage("OnPress", true);
            EngineLoop.Run(1);

            Assert.Equal("7_1", PlayerPrefs.GetString("ratePopupLevel"));
            Assert.False(RateUtils.AllowShowRatePopup());
            Assert.Null(Object.FindObjectOfType(typeof(GenericPopup)));

            GameTools.Player = new NetworkPlayer("Bob", JSON.Parse("{\"level\":7,\"time_server\":{\"date\":\"2026-04-01T10:00:00\"}}"));
            Assert.True(RateUtils.AllowShowRatePopup());
            AndroidRatePopup.ShowRatePopup();
            EngineLoop.RunSeconds(0.3f);
            popup = Object.FindObjectOfType(typeof(GenericPopup)) as GenericPopup;
            popup.ParentYesNoLater.transform.Find("No").SendMessage("OnPress", true);
            EngineLoop.Run(1);

            Assert.False(RateUtils.AllowShowRatePopup());
            Assert.Null(Object.FindObjectOfType(typeof(GenericPopup)));
        }
        finally
        {
            GameTools.Player = null;
        }
    }

    [Fact]
    public void NewsOfTheConnectionAreShownOneAfterTheOtherAndThePushTokenIsRegistered()
    {
        using (Online online = new Online())
        {
            PlayerPrefs.SetString("push_token", "token-1");
            online.Player("Bob", 1);
            online.RunUntil(() => NetworkWrapper.Instance.Connected);
            Assert.Equal("token-1", (string)online.Stored("Bob")["push_token"]);

            // What LevelCreation does once the hub is shown.
            NetworkWrapper.Instance.StartCoroutine(NewsPopup.CreatePopup());
            online.RunUntil(() => Object.FindObjectOfType(typeof(GenericPopup)) != null);
            GenericPopup first = (GenericPopup)Object.FindObjectOfType(typeof(GenericPopup));
            Assert.Equal("Welcome", first.Title.text);
            Assert.True(first.ParentOK.activeSelf);
            first.ParentOK.transform.Find("OK").SendMessage("OnPress", true);
            EngineLoop.Run(1);
            online.RunUntil(() => Object.FindObjectOfType(typeof(GenericPopup)) != null);
            GenericPopup second = (GenericPopup)Object.FindObjectOfType(typeof(GenericPopup));
            Assert.Equal("A new season starts every Monday.", second.ClassicContent.text);
            second.ParentOK.transform.Find("OK").SendMessage("OnPress", true);
            EngineLoop.RunSeconds(1f);

            Assert.Null(Object.FindObjectOfType(typeof(GenericPopup)));
            Assert.False(NewsPopup.NewsAvailable());

            // The next launch's splash connects again: the news already shown do not come back.
            int session = NetworkWrapper.Instance.SessionID;
            SplashTests.BuildSplash();
            online.RunUntil(() => NetworkWrapper.Instance.SessionID != session);
            Assert.False(NewsPopup.NewsAvailable());
        }
    }

    [Fact]
    public void ChestOpensWithAKeyThenOffersTheKeyShopWhenNoneIsLeft()
    {
        using (Online online = new Online())
        {
            NetworkPlayer player = online.Player("Bob", 1, () => Online.SetData("Keys", 1));
            // A lost training on the player's own area, as the battle leaves it.
            LevelAttack.StartNewAttack();
            LevelAttack.PlayerToAttack = player;
            ScoringLevel.Win = false;
            ScoringLevel.MapScoringData = new ScoringMicroData();
            ScoringLevel scoring = BattleTests.BuildScoringScene();
            // The chest and the recommendation play their sprite animations.
            scoring.Chest.AddComponent<SpriteAnimable>().Animations = new List<SpriteAnimableAnimation>();
            new GameObject("ChestSprite").AddComponent<UISprite>().transform.parent = scoring.Chest.transform;
            scoring.Recommendation.gameObject.AddComponent<SpriteAnimable>().Animations = new List<SpriteAnimableAnimation>();
            EngineLoop.RunSeconds(1f);

            scoring.Chest.SendMessage("OnPress", true);
            Assert.Equal(0, player.Keys);
            Assert.Equal("0", scoring.LabelKeysCount.text);
            online.RunUntil(() => (int)online.Stored("Bob")["data"]["Keys"] == 0);
            // The chest's animation ends by giving the quit button back.
            online.RunUntil(() => scoring.QuitButton.activeSelf);

            // With no key left the tap offers the key shop; accepted, it opens the shop scene, loaded over the
            // scoring, and the chest can be tapped again.
            new GameObject("ShopInfos").AddComponent<ShopInfo>();
            online.RunUntil(() => scoring.Chest.collider.enabled);
            scoring.Chest.SendMessage("OnPress", true);
            ((ShopValidationKey)Object.FindObjectOfType(typeof(ShopValidationKey))).OnclickValidate();
            ShopRootUI shop = PurchaseTests.ShopRoot();
            online.RunUntil(() => shop.Grey.GetComponent<UISprite>().enabled);
            Assert.True(shop.NavRibbonShort.activeSelf);
            Assert.Null(Object.FindObjectOfType(typeof(ShopValidationKey)));

            // Offered again and refused, the chest stays shut: a tap on it does nothing.
            scoring.Chest.SendMessage("OnPress", true);
            ((ShopValidationKey)Object.FindObjectOfType(typeof(ShopValidationKey))).OnClickCancel();
            EngineLoop.Run(1);
            scoring.Chest.SendMessage("OnPress", true);
            Assert.Null(Object.FindObjectOfType(typeof(ShopValidationKey)));
        }
    }
}
