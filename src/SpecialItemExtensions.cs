/// <summary>
/// The shop's view of an item: which booster category upgrades it and where that category sits on
/// the booster page.
/// </summary>
public static class SpecialItemExtensions
{
    extension(CommonLoader.SpecialItem item)
    {
        public CommonLoader.UpgradeCategoryInfo CategoryToUpgrade
        {
            get { return CommonLoader.GetUpgradeCategory(item); }
        }

        /// <summary>
        /// Branch of the booster page that holds the item's category.
        /// </summary>
        public int BranchParent
        {
            get { return CommonLoader.GetUpgradeCategory(item).Branch; }
        }

        /// <summary>
        /// Position of the item's category in its branch.
        /// </summary>
        public int UpgradeCategory
        {
            get { return CommonLoader.GetUpgradeCategory(item).Index; }
        }
    }
}
