using System;
using System.IO;
using UnityEngine;
using System.Linq;
using SimpleJSON;

/// <summary>
/// Static wrapper around Unibiller: one purchase in flight at a time, with its callbacks kept until
/// the store reports success or failure.
/// </summary>
internal static class UniBillManager
{
    public static bool IsReady;
    private static bool s_initialized;
    private static Action<PurchaseEvent> s_actionBuy;
    private static Action<PurchaseFailedEvent> s_actionFail;

    private static readonly string PurchaseFilePath = Application.persistentDataPath + "/purchases.json";

    private static string s_isoCurrencyUsed;

    /// <summary>
    /// Safe to call repeatedly; only the first call after start-up or after Reset subscribes and
    /// starts Unibiller.
    /// </summary>
    public static void Initialize()
    {
        if (s_initialized)
        {
            return;
        }

        IsReady = false;
        Unibiller.onBillerReady += Unibiller_onBillerReady;
        Unibiller.Initialise(null);

        s_initialized = true;
    }

    /// <summary>
    /// IsReady becomes true even when initialisation failed, so it only means the biller has
    /// answered, not that purchases will work.
    /// </summary>
    private static void Unibiller_onBillerReady(UnibillState state)
    {
        IsReady = true;
        if (state == UnibillState.BILLER_INITIALISED_WITH_ERRORS)
        {   
            foreach (UnibillError error in Unibiller.Errors)
            {
                Logger.LogError(error, LogLevel.Error, "UniBill");
            }

            // Reset clears s_initialized, so a later Initialize subscribes and initialises
            // Unibiller again.
            Reset();
        }
        else
        {
            // Both completion handlers are attached here, so the receipt is written to disk only
            // for purchases completed after a clean start.
            Unibiller.onPurchaseCompleteEvent += Unibiller_onPurchaseCompleteEvent;
            Unibiller.onPurchaseCompleteEvent += Unibiller_saveSuccessFullPurchase;
            Unibiller.onPurchaseFailed += Unibiller_onPurchaseFailed;
        }
    }

    /// <summary>
    /// A second Buy while one is pending is logged and dropped, and neither of its callbacks is
    /// ever invoked.
    /// </summary>
    public static void Buy(string buyItem,Action<PurchaseEvent> buyAction, Action<PurchaseFailedEvent> failAction)
    {
        if (s_actionBuy != null || s_actionFail != null)
        {
            Logger.LogError("s_actionBuy != null || s_actionFail != null", LogLevel.Assert, "NONE");
            return;
        }

        s_actionBuy = buyAction;
        s_actionFail = failAction;

        PurchasableItem item = Unibiller.GetPurchasableItemById(buyItem);

        Unibiller.initiatePurchase(buyItem, string.Empty);
    }

    private static void Unibiller_onPurchaseCompleteEvent(PurchaseEvent obj)
    {
        if (s_actionBuy == null)
        {
            Logger.LogError("s_actionBuy == null ", LogLevel.Assert, "NONE");
            return;
        }

        // Callbacks are cleared after the user action runs; if buyAction throws they stay set and
        // every later Buy is refused.
        s_actionBuy(obj);

        s_actionBuy = null;
        s_actionFail = null;
    }

    private static void Unibiller_onPurchaseFailed(PurchaseFailedEvent obj)
    {
        if (s_actionFail == null)
        {
            Logger.LogError("s_actionFail == null " , LogLevel.Assert, "NONE");
            return;
        }

        s_actionFail(obj);

        s_actionBuy = null;
        s_actionFail = null;
    }

    private static void Reset()
    {
        s_initialized = false;
        Unibiller.onBillerReady -= Unibiller_onBillerReady;
        Unibiller.onPurchaseCompleteEvent -= Unibiller_onPurchaseCompleteEvent;
        Unibiller.onPurchaseCompleteEvent -= Unibiller_saveSuccessFullPurchase;
        Unibiller.onPurchaseFailed -= Unibiller_onPurchaseFailed;
    }

    public static string GetPackPrice(string packName)
    {
        PurchasableItem item = Unibiller.GetPurchasableItemById(packName);
        if (item == null)
        {
            Logger.LogError("can't find item  " + packName, LogLevel.Assert, "NONE");
            return "No price found $";
        }

        return item.localizedPriceString;
    }

    public static float GetPackPriceFloat(string packName)
    {
        PurchasableItem item = Unibiller.GetPurchasableItemById(packName);
        if (item == null)
        {
            Logger.LogError("can't find item  " + packName, LogLevel.Assert, "NONE");
            return -1;
        }

        return (float)item.priceInLocalCurrency;
    }

    public static bool HasCurrency()
    {
        return string.IsNullOrEmpty(s_isoCurrencyUsed) == false;
    }

    /// <summary>
    /// The first store item's currency is cached; ForceCurrency can override it, and "EUR" is
    /// returned uncached when the catalogue is empty.
    /// </summary>
    public static string GetCurrency()
    {
        if (string.IsNullOrEmpty(s_isoCurrencyUsed) == false)
        {
            return s_isoCurrencyUsed;
        }

        if (Unibiller.AllPurchasableItems != null && Unibiller.AllPurchasableItems.Count() > 0)
        {
            var item = Unibiller.AllPurchasableItems[0];

            s_isoCurrencyUsed = item.isoCurrencySymbol;

            return item.isoCurrencySymbol;

        }

        return ("EUR");
    }

    public static void ForceCurrency(string currency)
    {
        s_isoCurrencyUsed = currency;
    }

    ///////////////////////
    /// RestorePurchases

    public static void RestorePurchases()
    {
        if (File.Exists(PurchaseFilePath) == false)
        {
            return;
        }

        // Every stored receipt is sent for validation again on each call, because entries are
        // never removed from the file.
        JSONArray lArray = LoadPurchases();
        foreach (JSONNode json in lArray.Childs)
        {
            string receipt = json["receipt"].ToString();
            int transacId = (int)json["transactionId"].AsInt;
            string currency = json["currency"].ToString();
           
            NetworkWrapper.Instance.MobileValidateOrder(receipt, transacId, currency, OnOrderRestored);           
        }

    }

    private static void OnOrderRestored(HttpServiceJSONCall.ConnectionState cs, JSONNode node)
    {
        if (cs.Status == HttpServiceJSONCall.ConnectionStateStatus.Success)
        {
        }
    }

    private static JSONArray LoadPurchases()
    {
        string lReadedText = File.ReadAllText(PurchaseFilePath);
        JSONNode json = JSONNode.Parse(lReadedText);
        return json.AsArray;
    }

    /// <summary>
    /// Reads the whole file, appends one order and rewrites it, so the file grows by one entry per
    /// completed purchase.
    /// </summary>
    private static void Unibiller_saveSuccessFullPurchase(PurchaseEvent obj)
    {
        JSONArray lArray = new JSONArray();

        if (File.Exists(PurchaseFilePath))
        {
             lArray = LoadPurchases();
        }


        JSONClass lNewOrder = new JSONClass();


        lNewOrder["receipt"] = new JSONData(obj.Receipt); 

        // The order id comes from ShopPruchaseController at save time, not from the purchase
        // event.
        lNewOrder["transactionId"] = new JSONData(ShopPruchaseController.Instance.CurrentOrderId);

        string lcurrency = "EUR";

        if (obj.PurchasedItem != null)
        {
            lcurrency = obj.PurchasedItem.isoCurrencySymbol;

        }
        
        lNewOrder["currency"] = new JSONData(lcurrency);

        lArray.Add(lNewOrder);

        File.WriteAllText(PurchaseFilePath, lArray.ToString());
    }
}
