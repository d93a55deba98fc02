/// <summary>
/// Tab of the shop an article is listed under, from the name of its shop category. None is a
/// category name the game does not know; its articles are not loaded.
/// </summary>
public enum ShopCategory
{
    None,
    Defence,
    Tresor,
    Promotion,
    Skin,
    Repaint,
    Booster,
    Item,
    Forfait
}
