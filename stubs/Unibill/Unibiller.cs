// Stand-in for Unibill (in-app billing): Unibiller. Billing answers unpaid: initialising reports ready with no purchase, and every purchase fails through onPurchaseFailed, unless a test has marked the item paid.
using System;
using System.Collections.Generic;

public static class Unibiller
{
    private static readonly List<PurchasableItem> s_items = new List<PurchasableItem>();
    private static readonly HashSet<string> s_paidForTests = new HashSet<string>();

    public static event Action<UnibillState> onBillerReady;
    public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
    public static event Action<PurchaseFailedEvent> onPurchaseFailed;

    /// <summary>The errors of the last initialisation: always none here.</summary>
    public static UnibillError[] Errors
    {
        get { return new UnibillError[0]; }
    }

    /// <summary>The catalogue: empty unless items were given to Initialise.</summary>
    public static PurchasableItem[] AllPurchasableItems
    {
        get { return s_items.ToArray(); }
    }

    /// <summary>
    /// Adds the given items (if any) to the catalogue and reports ready through onBillerReady at once.
    /// </summary>
    public static void Initialise(IList<PurchasableItem> runtimeItems)
    {
        if (runtimeItems != null)
        {
            foreach (PurchasableItem item in runtimeItems)
            {
                if (GetPurchasableItemById(item.Id) == null)
                {
                    s_items.Add(item);
                }
            }
        }
        Action<UnibillState> ready = onBillerReady;
        if (ready != null)
        {
            ready(UnibillState.SUCCESS);
        }
    }

    /// <summary>The catalogue item with this id, or null.</summary>
    public static PurchasableItem GetPurchasableItemById(string id)
    {
        return s_items.Find(item => item.Id == id);
    }

    /// <summary>
    /// Answers at once: onPurchaseFailed, unless a test's own call to TestOnlyMarkAsPaid marked this id
    /// paid, in which case onPurchaseCompleteEvent.
    /// </summary>
    public static void initiatePurchase(string id, string developerPayload = "")
    {
        PurchasableItem item = GetPurchasableItemById(id);
        if (id != null && s_paidForTests.Contains(id))
        {
            Action<PurchaseEvent> complete = onPurchaseCompleteEvent;
            if (complete != null)
            {
                complete(new PurchaseEvent(item, "test-receipt:" + id));
            }
            return;
        }
        Action<PurchaseFailedEvent> failed = onPurchaseFailed;
        if (failed != null)
        {
            failed(new PurchaseFailedEvent(item, "Billing unavailable: the purchase was not paid"));
        }
    }

    /// <summary>
    /// For tests only (the game and the start never call it): later purchases of this id complete as paid.
    /// </summary>
    public static void TestOnlyMarkAsPaid(string id)
    {
        s_paidForTests.Add(id);
    }

    /// <summary>For tests only: empties the catalogue and forgets the ids marked paid. Subscribers stay.</summary>
    public static void TestOnlyReset()
    {
        s_items.Clear();
        s_paidForTests.Clear();
    }
}
