using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// A player's base map as saved on the server ("map_informations"): its areas by id, in their
/// order on the map, e.g. {"9":{"difficulty":1,"items":[{"id":0},...]},"1":{...}}. An area index
/// (as LevelAttack.CurrentMapToAttackSelected) is a position in that order.
/// </summary>
public class MapDescription
{
    public List<AreaDescription> AreasDescription = new List<AreaDescription>();

    /// <summary>
    /// Reads the map's JSON text; null, empty or unreadable text gives a map with no area.
    /// </summary>
    public MapDescription(string description)
    {
        if (string.IsNullOrEmpty(description) || description == "null")
        {
            return;
        }
        JSONNode root = JSON.Parse(description);
        if (root == null || root.ChildrenDict == null)
        {
            return;
        }
        foreach (KeyValuePair<string, JSONNode> area in root.ChildrenDict)
        {
            int id;
            if (int.TryParse(area.Key, out id))
            {
                AreasDescription.Add(new AreaDescription(id, area.Value));
            }
        }
    }

    /// <summary>
    /// The area with that id, or null.
    /// </summary>
    public AreaDescription GetArea(int areaID)
    {
        foreach (AreaDescription area in AreasDescription)
        {
            if (area.ID == areaID)
            {
                return area;
            }
        }
        return null;
    }

    /// <summary>
    /// Item id on a tile of the area at that index; 0 when there is none.
    /// </summary>
    public int GetItemAt(int areaIndex, int tileIndex)
    {
        if (areaIndex < 0 || areaIndex >= AreasDescription.Count)
        {
            return 0;
        }
        List<int> items = AreasDescription[areaIndex].Items;
        return tileIndex >= 0 && tileIndex < items.Count ? items[tileIndex] : 0;
    }

    /// <summary>
    /// Number of items of a sale family on the area at that index.
    /// </summary>
    public int GetCountItemsCategory(SalesGroups group, int areaIndex)
    {
        if (areaIndex < 0 || areaIndex >= AreasDescription.Count || MacroItemInfos.Instance == null)
        {
            return 0;
        }
        int count = 0;
        foreach (int itemID in AreasDescription[areaIndex].Items)
        {
            if (itemID == 0)
            {
                continue;
            }
            ItemInfos infos = MacroItemInfos.Instance.GetItemFromIndex(itemID);
            if (infos != null && infos.Family == group)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Empties every tile; the areas and their difficulties stay.
    /// </summary>
    public void ClearItems()
    {
        foreach (AreaDescription area in AreasDescription)
        {
            for (int i = 0; i < area.Items.Count; i++)
            {
                area.Items[i] = 0;
            }
        }
    }

    public JSONClass ToNode()
    {
        JSONClass root = new JSONClass();
        foreach (AreaDescription area in AreasDescription)
        {
            root.Add(area.ID.ToString(), area.ToNode());
        }
        return root;
    }

    /// <summary>
    /// The map as JSON text, in the form the constructor reads.
    /// </summary>
    public string ExportToString()
    {
        return ToNode().ToString();
    }
}
