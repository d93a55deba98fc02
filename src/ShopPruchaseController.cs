using System;
using System.Collections.Generic;
using HttpServiceJSONCall;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Runs the purchase of one shop article, chosen with Initialize, and reports its steps to the
/// callbacks the shop sets. An article priced in soft or hard currency asks for confirmation
/// (OnWeakBuyTry), then BuysoftCurrencyPack buys it from the shop server. An article sold for real
/// money opens an order on the shop server, is paid through the store (UniBillManager), and is
/// given only once the store has answered paid and the server has validated the receipt; a store
/// that does not answer paid ends in OnPurchaseDeny and gives nothing.
/// </summary>
public class ShopPruchaseController
{
    private static ShopPruchaseController s_instance;

    /// <summary>
    /// Items given by the purchase, with their counts.
    /// </summary>
    public Action<Dictionary<ItemInfos, int>> OnItemBought;
    /// <summary>
    /// A currency-priced article waits for confirmation: the handler must end with
    /// BuysoftCurrencyPack (accept) or OnPurchaseDeny (refuse).
    /// </summary>
    public Action OnWeakBuyTry;
    public Action OnPurchaseStart;
    /// <summary>
    /// The purchase was given; the player's currencies already hold its cost and purses.
    /// </summary>
    public Action OnPurchaseRecieved;
    public Action OnPurchaseEnd;
    public Action OnPurchaseDeny;

    /// <summary>
    /// Shop server order of the real-money purchase in progress; kept with the store receipt.
    /// </summary>
    public int CurrentOrderId;

    private Booster m_booster;

    public static ShopPruchaseController Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new ShopPruchaseController();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// Store product of a real-money article.
    /// </summary>
    public static string GetShopToUnibillPack(Booster booster)
    {
        return booster.CostRealID;
    }

    /// <summary>
    /// Chooses the article to buy and drops the callbacks of the previous purchase.
    /// </summary>
    public void Initialize(Booster booster)
    {
        m_booster = booster;
        OnItemBought = null;
        OnWeakBuyTry = null;
        OnPurchaseStart = null;
        OnPurchaseRecieved = null;
        OnPurchaseEnd = null;
        OnPurchaseDeny = null;
    }

    public void Buy()
    {
        if (m_booster == null)
        {
            return;
        }
        if (m_booster.CostWeak == 0 && m_booster.CostStrong == 0 && m_booster.IsRealCurency)
        {
            BuyRealMoney();
        }
        else if (OnWeakBuyTry != null)
        {
            OnWeakBuyTry();
        }
        else
        {
            BuysoftCurrencyPack();
        }
    }

    /// <summary>
    /// Buys the chosen article with the player's soft or hard currency.
    /// </summary>
    public void BuysoftCurrencyPack()
    {
        if (m_booster == null)
        {
            return;
        }
        Booster booster = m_booster;
        Call(OnPurchaseStart);
        NetworkWrapper.Instance.Buy(new List<int> { booster.ArticleID }, (state, node) => OnCurrencyBuyAnswered(booster, state, node));
    }

    public void RestorePurchases()
    {
        UniBillManager.RestorePurchases();
    }

    private void OnCurrencyBuyAnswered(Booster booster, ConnectionState state, JSONNode node)
    {
        if (state.Status == ConnectionStateStatus.Error)
        {
            state.CancelRetry = true;
            Call(OnPurchaseDeny);
            return;
        }

        // The server has taken the price; the local balance follows, soft currency first as in
        // ShopBranchUI.CheckMoneySold.
        NetworkPlayer player = GameTools.Player;
        if (booster.CostWeak > 0 && player.Money >= booster.CostWeak)
        {
            player.Money.AddValue(-booster.CostWeak);
        }
        else if (booster.CostStrong > 0)
        {
            player.HardCurrency -= booster.CostStrong;
        }
        Give(booster, node);
    }

    private void BuyRealMoney()
    {
        Booster booster = m_booster;
        Call(OnPurchaseStart);
        NetworkWrapper.Instance.Buy(new List<int> { booster.ArticleID }, (state, node) => OnOrderCreated(booster, state, node));
    }

    private void OnOrderCreated(Booster booster, ConnectionState state, JSONNode node)
    {
        if (state.Status == ConnectionStateStatus.Error)
        {
            state.CancelRetry = true;
            Call(OnPurchaseDeny);
            return;
        }
        CurrentOrderId = node["order_id"].AsInt;
        UniBillManager.Buy(GetShopToUnibillPack(booster),
            paid => OnPaid(booster, paid),
            failed =>
            {
                Logger.LogError("purchase not paid: " + failed.Message, LogLevel.Info, "Shop");
                Call(OnPurchaseDeny);
            });
    }

    private void OnPaid(Booster booster, PurchaseEvent paid)
    {
        string currency = paid.PurchasedItem != null ? paid.PurchasedItem.isoCurrencySymbol : UniBillManager.GetCurrency();
        int orderId = CurrentOrderId;
        NetworkWrapper.Instance.MobileValidateOrder(paid.Receipt, orderId, currency, (state, node) =>
        {
            if (state.Status == ConnectionStateStatus.Error)
            {
                state.CancelRetry = true;
                Call(OnPurchaseDeny);
                return;
            }
            GameTools.HasPaid = true;
            // The order's rewards hold the cards of a pack; the rest of the article is given
            // even when they cannot be read.
            NetworkWrapper.Instance.GetOrderRewards(orderId, (rewardState, rewards) =>
            {
                if (rewardState.Status == ConnectionStateStatus.Error)
                {
                    rewardState.CancelRetry = true;
                    rewards = null;
                }
                Give(booster, rewards);
            });
        });
    }

    /// <summary>
    /// Adds what the article holds to the player, then reports the purchase as received and ended.
    /// The cards of a pack come from the server's answer (its "drop"), opened in the booster area.
    /// </summary>
    private void Give(Booster booster, JSONNode answer)
    {
        NetworkPlayer player = GameTools.Player;
        player.Money.AddValue(booster.SoftPurse);
        player.HardCurrency += booster.HardPurse;
        player.Keys += booster.KeyQuantity;
        player.Xp += booster.XPQuantity;
        if (booster.KeyQuantity > 0 && LevelCreation.Instance != null)
        {
            LevelCreation.Instance.UpdateKeys();
        }
        if (booster.isUnique)
        {
            booster.AlreadyBought = true;
        }

        GiveItems(booster);
        GiveCards(booster, answer);

        if (booster.NewColor != null)
        {
            GameObject shopRoot = GameObject.Find("ShopRoot");
            if (shopRoot != null)
            {
                shopRoot.GetComponent<ShopRootUI>().Repaint(booster.NewColor.Value);
            }
        }

        Call(OnPurchaseRecieved);
        Call(OnPurchaseEnd);
    }

    private void GiveItems(Booster booster)
    {
        if (booster.UBItem.Count == 0 || LevelCreation.Instance == null || LevelCreation.Instance.Inventory == null)
        {
            return;
        }
        Inventory inventory = LevelCreation.Instance.Inventory;
        Dictionary<ItemInfos, int> items = new Dictionary<ItemInfos, int>();
        for (int i = 0; i < booster.UBItem.Count; i++)
        {
            ItemInfos infos = MacroItemInfos.Instance.GetItemFromType(booster.UBItem[i], booster.UBItem_upgrade[i]);
            if (infos == null)
            {
                continue;
            }
            inventory.AddItem(infos);
            int count;
            items.TryGetValue(infos, out count);
            items[infos] = count + 1;
        }
        NetworkWrapper.Instance.UpdatePlayerInventory(inventory.ToNode(), null);
        if (OnItemBought != null)
        {
            OnItemBought(items);
        }
    }

    private static void GiveCards(Booster booster, JSONNode answer)
    {
        if (answer == null || (!booster.isRandom && booster.CardsRarity.Count == 0))
        {
            return;
        }
        JSONNode drop = answer["return"] != null ? answer["return"]["drop"] : answer["drop"];
        if (drop == null || drop.AsArray == null)
        {
            return;
        }
        GameObject boosterMacroManager = GameObject.FindGameObjectWithTag("BoosterMacroManager");
        if (boosterMacroManager != null)
        {
            boosterMacroManager.GetComponent<BoosterArea>().CreateBoosterFromRewardHander(answer, booster.ArticleID);
        }
    }

    private static void Call(Action action)
    {
        if (action != null)
        {
            action();
        }
    }
}
