/*
 * Shows a post-level popup recommending a mercenary and sells it for hard currency.
 * InitialisePopup fills in the name, description, price and illustration. TryBuy checks the
 * balance and opens the currency store popup when it falls short. Otherwise it shows a validation
 * window; accepting either buys every missing collection part over the network, or unlocks the
 * mercenary directly when the price is zero. On a successful purchase, UnlockMercenary grants all
 * parts, selects the mercenary and invokes BuyValidate. ScoringSteps holds per-category step
 * values for A, B, C and S grades.
 */
using HttpServiceJSONCall;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public class ScoringSteps
{
    public int ComboStepA = -2;
    public int ComboStepB = -5;
    public int ComboStepC = -8;
    public int ComboStepS;
    public int MedalStepA = -5;
    public int MedalStepB = -10;
    public int MedalStepC = -15;
    public int MedalStepS = 5;
    public int SoldierLimitPoint = 50;
    public int SoldierStepA = 33;
    public int SoldierStepB = 26;
    public int SoldierStepC = 19;
    public int SoldierStepS = 40;
    public int TimeLimitPoint = 100;
    public int TimeStepA;
    public int TimeStepB = 4;
    public int TimeStepC = 6;
    public int TimeStepS = -2;
    public float TotalStepA = 124f;
    public float TotalStepB = 89.5f;
    public float TotalStepC = 50f;
    public float TotalStepS = 168f;
}

public class ScoringRecommendation : MonoBehaviour
{
    public UITexture MercsPreview;
    public UILabel MercsDesc;
    public UILabel PriceLabel;
    public ShopValidationWindow ValidationWindow;
    public UITexture CollectionTexture;
    [System.NonSerialized, HideInInspector]
    public ButtonValidate.PressedAction BuyValidate;
    [System.NonSerialized, HideInInspector]
    public ButtonValidate.PressedAction DenyBuy;
    public MercenariesManager.MercenaryInfos Mercenary;

    /// <summary>
    /// Stays 100 until InitialisePopup sets it; a price of 0 makes AcceptBuy skip the network
    /// purchase.
    /// </summary>
    private int m_retryPrice = 100;
    private GameObject m_openShopObject;


    public void InitialisePopup(int deadliestUnit, MercenariesManager.MercenaryInfos recommand, int mercsPrice)
    {
        if (recommand == null)
            return;
        Mercenary = recommand;
        if (recommand != null)
            MercsDesc.GetComponent<UILabelParameters>().Parameters[0] = TranslationBase.Instance.GetTranslationFor(recommand.Name);

        ItemInfos item = MacroItemInfos.Instance.GetItem(deadliestUnit);
        if (item != null)
            MercsDesc.OriginalText = item.ScoringMercDescription;
        Texture2D bonusTexture = Resources.Load<Texture2D>(Mercenary.UITextureName);
        Texture2D maskTexture = Resources.Load<Texture2D>("Mask/" + Mercenary.UITextureName);
        m_retryPrice = mercsPrice;
        PriceLabel.text = mercsPrice.ToString();
        if (recommand != null)
        {
            // Format item 0 padded to two digits, so index 7 gives "Illus/Illus_07" and 12 gives
            // "Illus/Illus_12".
            string textureName = "Illus/Illus_" + string.Format("{00:00}", recommand.Index);
            Debug.Log(textureName);
            CollectionTexture.material.mainTexture = Resources.Load(textureName) as Texture2D;
        }
    }

    public void ShowPopup()
    {
        GetComponent<SpriteAnimable>().PlayAnimation("Show");
    }

    internal void HidePopup()
    {
        GetComponent<SpriteAnimable>().PlayAnimation("Hide");
    }

    public void TryBuy()
    {
        // CheckMoney opens the currency store popup itself when the balance falls short.
        if (!CheckMoney())
            return;

        ValidationWindow.gameObject.SetActive(true);
        ValidationWindow.ChangeText(string.Empty, "SCA1");
        ValidationWindow.SetMoneySprite(false);
        ValidationWindow.SetMoneyButton(true);
        ValidationWindow.SetMoneyLabel(m_retryPrice.ToString());

        ValidationWindow.Validate = AcceptBuy;
        // DenyBuy is read at this moment, so it must already be set when TryBuy runs.
        ValidationWindow.Refuse = DenyBuy;

        ValidationWindow.Bump(true);
    }

    /// <summary>
    /// For each part whose state key "itemID_partID" is not yet set, builds a card key from the
    /// item ID and the rarity value plus one. For example, item 3 with rarity value 0 gives
    /// "TACTILEWARS_3_1". The key is then mapped to a shop article ID through DictionaryCards.
    /// </summary>
    public List<int> GetMercsItemToBuy()
    {
        List<int> mercsItemToBuy = new List<int>();

        CollectionItem mercsCollectionItem = CollectionManager.GetCollectionItem(Mercenary.Index);
        for (int i = 0; i < mercsCollectionItem.Parts.Count; i++)
        {
            if (!GameTools.Player.Collection.GetPartState(mercsCollectionItem.ID + "_" + mercsCollectionItem.Parts[i].ID))
            {
                string itemString = string.Format("TACTILEWARS_{0}_{1}", mercsCollectionItem.ID, (int)mercsCollectionItem.Parts[i].Rarity + 1);
                Logger.LogError(itemString);

                mercsItemToBuy.Add(ShopInfo.Instance.DictionaryCards[itemString]);
            }
        }

        return mercsItemToBuy;
    }
    private void AcceptBuy()
    {
        int buyPrice = m_retryPrice;
        
        if (buyPrice == 0)
        {
            UnlockMercenary();
            return;
        }
        List<int> mercsItemToBuy = GetMercsItemToBuy();

        NetworkWrapper.Instance.Buy(mercsItemToBuy, BuyReceived);

        // The window hides as soon as the request is sent, not when the reply arrives.
        ValidationWindow.gameObject.SetActive(false);
    }

    private void BuyReceived(ConnectionState connectionState, JSONNode jsonNode)
    {
        // On error, retries are cancelled and the mercenary stays locked.
        if (connectionState.Status == ConnectionStateStatus.Error)
        {
            JSONNode reason = jsonNode["reason"];

            connectionState.CancelRetry = true;
            string errorMessage = reason.ToString();

            // SimpleJSON's ToString on a string node keeps its quotes, hence the quoted
            // comparison.
            if (errorMessage == "\"PAIDFAILED\"")
            {
                Logger.LogError(" ! PAIDFAILED !");

            }
            return;
        }

        UnlockMercenary();
    }

    private void UnlockMercenary()
    {
        CollectionItem mercsCollectionItem = CollectionManager.GetCollectionItem(Mercenary.Index);

        // Unlocks the whole item first, then marks each of its parts as collected.
        GameTools.Player.Collection.UnlockFullItem(mercsCollectionItem);
        foreach (CollectionPart part in mercsCollectionItem.Parts)
        {
            GameTools.Player.Collection.CollectPart(mercsCollectionItem.ID, part.ID);
        }

        MercenariesManager.MercenarySelected = Mercenary.Index;
        TexturesModifier.SetAddonProperty("Mercenary", Mercenary.TextureName);

        // Called last, after the collection and the selected mercenary are updated; BuyValidate
        // must be set by then.
        BuyValidate.Invoke();
    }

    /// <summary>
    /// The check is strict, so a balance of 100 against a price of 100 passes.
    /// </summary>
    public bool CheckMoney()
    {
        if (GameTools.Player.HardCurrency < m_retryPrice)
        {
            OpenShopPopup();
            return false;
        }
        else
        {
            return true;
        }
    }

    private void OpenShopPopup()
    {
        GameObject page = Instantiate(Resources.Load("Shop/OpenShopCurrencyPack")) as GameObject;
        page.name = "OpenShopCurrencyPack";
        m_openShopObject = page;
        // No money, XP or store data and a short ribbon; RefuseAction is set before that page's
        // Start runs, so it replaces the default DestroyValidation.
        page.GetComponent<OpenShopCurencyPage>().Initialise(0, 0, null, true);
        page.GetComponent<OpenShopCurencyPage>().RefuseAction = DestroyShopPopup;
    }

    public void DestroyShopPopup()
    {
        Destroy(GameObject.Find("Popup"));
        Destroy(GameObject.Find("OpenShopCurrencyPack"));
    }

    /// <summary>
    /// Opens the store directly on the currency page object, then removes the popups two frames
    /// later.
    /// </summary>
    public void OnShopCall()
    {
        // m_openShopObject is assigned when the currency store popup is opened.
        m_openShopObject.GetComponent<OpenShopCurencyPage>().OnOpenShop(null);
        StartCoroutine(DestroyPopupCoroutine());
    }

    IEnumerator DestroyPopupCoroutine()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        // Destroying OpenShopCurrencyPack also stops any coroutines running on its
        // OpenShopCurencyPage.
        DestroyShopPopup();
    }
}
