/*
 * Picks one random enabled tile item per area and restyles it as a blind box. The choice lives in
 * a static list shared by all instances, so PreparSnareList(false) reapplies the previous choice
 * without rerolling.
 */
using UnityEngine;
using System.Collections.Generic;

public class SnareItemManager
{
    /// <summary>
    /// Snare list contain an index of TilesMacro by area
    /// </summary>
    static List<int> s_snareList;

    public void PreparSnareList(bool recreateSnareList)
    {
        if (recreateSnareList)
        {
            CreateSnareList();
        }

        ReadSnareList(s_snareList);
    }

    public void CreateSnareList()
    {
        // One entry per area, in area order, holding a tile index, or -1 when the area has no tile
        // item that is free of tech-tree disabling.
        s_snareList = new List<int>();
        foreach (AreaBehavior area in MacroLevelCommon.Instance.Areas)
        {
            List<int> tempTilesIndex = new List<int>();
            foreach (TileMacro tileMacro in area.Tiles)
            {
                if (tileMacro.GetTileItem() != null && !tileMacro.GetTileItem().GetComponent<TileItem>().TechTreeDisable)
                {
                    tempTilesIndex.Add(tileMacro.Index);
                }
            }

            if(tempTilesIndex.Count > 0)
            {
                // Random.Range with ints excludes its upper bound, so three candidates give
                // position 0, 1 or 2.
                s_snareList.Add(tempTilesIndex[Random.Range(0, tempTilesIndex.Count)]);
            }
            else
            {
                s_snareList.Add(-1);
            }
        }
    }

    public void ReadSnareList(List<int> snareList)
    {
        if(snareList == null)
        {
            return;
        }

        for (int i = 0; i < snareList.Count; ++i)
        {
            if (snareList[i] != -1)
            {
                // Entries index each area's Tiles list, so the areas and their tiles must still
                // match the layout used when the list was built.
                UISprite logo = MacroLevelCommon.Instance.Areas[i].Tiles[snareList[i]].GetTileItem().GetComponentInChildren<UISprite>();
                if(logo == null)
                {
                    continue;
                }
                logo.spriteName = "Item_Blindbox";
                logo.width = 110;
                logo.height = 110;
                MacroLevelCommon.Instance.Areas[i].Tiles[snareList[i]].GetTileItem().transform.localPosition = new Vector3(0, -25,0);
                MacroLevelCommon.Instance.Areas[i].Tiles[snareList[i]].GetTileItem().transform.localScale = Vector3.one;
                logo.transform.localScale = Vector3.one;
            }
        }
    }



}
