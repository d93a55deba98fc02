/// <summary>
/// One reference of a shop article, as ShopInfo reads it: what it gives and how many.
/// </summary>
public class ShopItemDescription
{
    public ShopDescriptionType ShopType = ShopDescriptionType.Unknown;
    public int Quantity;
    /// <summary>
    /// Rarity of a card.
    /// </summary>
    public CollectionRarity CardRarity;
    /// <summary>
    /// Base item given (MacroItem).
    /// </summary>
    public CommonLoader.SpecialItem item;
    /// <summary>
    /// Upgrade level of a MacroItem, or colour index of a Color.
    /// </summary>
    public int ItemUpgrade;
    /// <summary>
    /// Hidden collection item of a Special reference (e.g. "Gold_Name").
    /// </summary>
    public string PurchaseName;
}
