/// <summary>
/// Shop page that holds the booster grid.
/// </summary>
[System.Serializable]
public class ShopBoosterPage : ShopPageUI
{
    public ShopGridManager BoosterGrid;
}
