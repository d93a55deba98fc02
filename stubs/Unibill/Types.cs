// Stand-in for Unibill (in-app billing): PurchasableItem, PurchaseEvent, PurchaseFailedEvent, UnibillError and UnibillState.
/// <summary>A catalogue item and its store price.</summary>
public class PurchasableItem
{
    public PurchasableItem(string id, decimal priceInLocalCurrency, string isoCurrencySymbol, string localizedPriceString)
    {
        Id = id;
        this.priceInLocalCurrency = priceInLocalCurrency;
        this.isoCurrencySymbol = isoCurrencySymbol;
        this.localizedPriceString = localizedPriceString;
    }

    public string Id { get; private set; }

    public decimal priceInLocalCurrency { get; private set; }

    public string isoCurrencySymbol { get; private set; }

    public string localizedPriceString { get; private set; }
}

/// <summary>A completed (paid) purchase.</summary>
public class PurchaseEvent
{
    public PurchaseEvent(PurchasableItem purchasedItem, string receipt)
    {
        PurchasedItem = purchasedItem;
        Receipt = receipt;
    }

    /// <summary>The item bought, or null when it is not in the catalogue.</summary>
    public PurchasableItem PurchasedItem { get; private set; }

    public string Receipt { get; private set; }
}

/// <summary>A purchase that failed.</summary>
public class PurchaseFailedEvent
{
    public PurchaseFailedEvent(PurchasableItem purchasedItem, string message)
    {
        PurchasedItem = purchasedItem;
        Message = message;
    }

    /// <summary>The item asked for, or null when it is not in the catalogue.</summary>
    public PurchasableItem PurchasedItem { get; private set; }

    public string Message { get; private set; }
}

/// <summary>An initialisation error. Initialisation never fails here, so none is ever reported.</summary>
public enum UnibillError
{
}

/// <summary>How initialisation ended.</summary>
public enum UnibillState
{
    SUCCESS,
    BILLER_INITIALISED_WITH_ERRORS
}
