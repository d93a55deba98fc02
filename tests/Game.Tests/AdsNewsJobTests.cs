using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 26: the rate popup, the news popups, ads and keys.
/// </summary>
public class AdsNewsJobTests : EngineTest
{
    [Fact]
    public void RatePopupAnsweredLaterAsksAgainOneLevelUpTwoDaysLater()
    {
        GameTools.Player = new NetworkPlayer("Bob", JSON.Parse("{\"level\":6,\"time_server\":{\"date\":\"2026-03-30T10:00:00\"}}"));
        try
        {
            PlayerPrefs.SetString("ratePopupLevel", "6");
            Assert.True(RateUtils.AllowShowRatePopup());

            AndroidRatePopup.ShowRatePopup();
            EngineLoop.RunSeconds(0.3f);
            GenericPopup popup = Object.FindObjectOfType(typeof(GenericPopup)) as GenericPopup;
            Assert.Equal(AndroidRatePopup.TitleKey, popup.Title.text);
            Assert.True(popup.ParentYesNoLater.activeSelf);
            Assert.False(popup.ParentOK.activeSelf);

            popup.ClickLater();
            EngineLoop.Run(1);

            Assert.Equal("7_1", PlayerPrefs.GetString("ratePopupLevel"));
            Assert.False(RateUtils.AllowShowRatePopup());
            Assert.Null(Object.FindObjectOfType(typeof(GenericPopup)));
        }
        finally
        {
            GameTools.Player = null;
        }
    }
}
