/// <summary>
/// What one reference of a shop article gives. Unknown (the default) is a reference the game
/// cannot read, and drops the whole article.
/// </summary>
public enum ShopDescriptionType
{
    Unknown,
    HardCurrency,
    SoftCurrency,
    Card,
    MacroItem,
    Special,
    Unique,
    Random_Pack,
    Color,
    Key,
    XP
}
