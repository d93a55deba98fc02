using System.Collections.Generic;

/// <summary>
/// Before an attack, takes out of the defender's map the vehicles that the defender's tech tree
/// does not allow yet: an item whose look depends on a tech branch the defender has not reached is
/// marked TechTreeDisable and hidden, so it does not fight (see AssaultMicro).
/// </summary>
public class SweepItemManager
{
    private static readonly List<CommonLoader.SpecialItem> s_vehicles = new List<CommonLoader.SpecialItem>
    {
        CommonLoader.SpecialItem.Tank,
        CommonLoader.SpecialItem.Van,
        CommonLoader.SpecialItem.RotoTank,
        CommonLoader.SpecialItem.Turtle
    };

    public void SweepVehicles()
    {
        if (MacroLevelCommon.Instance == null)
        {
            return;
        }
        foreach (AreaBehavior area in MacroLevelCommon.Instance.Areas)
        {
            foreach (TileMacro tile in area.Tiles)
            {
                foreach (TileItem item in tile.GetItems())
                {
                    if (IsSwept(item))
                    {
                        item.TechTreeDisable = true;
                        item.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    private static bool IsSwept(TileItem item)
    {
        ItemInfos infos = item.ItemInfos;
        if (infos == null || !s_vehicles.Contains(infos.MicroItem) || infos.TexturesByLevels == null || infos.TexturesByLevels.Count == 0)
        {
            return false;
        }
        return !infos.Initialize();
    }
}
