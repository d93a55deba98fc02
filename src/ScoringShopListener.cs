/*
 * Added to the shop root when the currency store opened after scoring closes. On close, it buys
 * the retry article and advances the retry counter. After a one-second fade to black, it loads the
 * versus scene if the purchase succeeded, or returns to map creation if it failed.
 */
using HttpServiceJSONCall;
using SimpleJSON;
using System.Collections;
using UnityEngine;

public class ScoringShopListener : ShopCurrencyPageListener
{
    private int m_moneyToAdd;
    private int m_xpToAdd;
    private GameStoreDatas m_gameData;

    public void Initialise(int moneyToAdd, int XpToAdd, GameStoreDatas gamedata)
    {
        m_moneyToAdd = moneyToAdd;
        m_xpToAdd = XpToAdd;
        m_gameData = gamedata;
    }

    public override void OnClose()
    {
        NetworkWrapper.Instance.Buy(ScoringLevel.RetryArticleToBuy, BuyReceived);
        // Kept within the retry list; with 3 entries the counter stays in 0..2, and at 2 it stays
        // 2.
        ScoringLevel.CurentRetryCount = Mathf.Clamp(ScoringLevel.CurentRetryCount + 1, 0, ShopInfo.Instance.RetryList.Count - 1);
    }

    private bool IsReloading;

   
    private void BuyReceived(ConnectionState connectionState, JSONNode jsonNode)
    {
        if (connectionState.Status == ConnectionStateStatus.Error)
        {
            connectionState.CancelRetry = true;
            IsReloading = false;
        }
        else
        {
            IsReloading = true;
        }

        StartCoroutine( LoadNextMap(IsReloading));
    }
    IEnumerator LoadNextMap(bool success)
    {
        CameraFade.StartAlphaFade(Color.black, false, 1);
        yield return new WaitForSeconds(1);
        
        // Removed only after the fade, while the screen is black.
        Destroy(GameObject.Find("OpenShopCurrencyPack"));
        if (success)
        {
            int moneyBuy = GameTools.Player.HardCurrency;

            Application.LoadLevel("VersusScene");
        }
        else
        {
            LoadingScreen.LoadLevel("CreationMap");

        }
    }
}
