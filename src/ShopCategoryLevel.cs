using System.Collections.Generic;

/// <summary>
/// A level of the booster page's category tree: its entries (Subs) and the level under them (LowerLevel, null at the
/// bottom). A branch's level has no entries of its own; the level under it lists the branch's upgrade categories.
/// </summary>
public class ShopCategoryLevel
{
    public List<CommonLoader.UpgradeCategoryInfo> Subs = new List<CommonLoader.UpgradeCategoryInfo>();
    public ShopCategoryLevel LowerLevel;
}
