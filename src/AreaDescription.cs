using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// One area of a saved map: its id, its difficulty and the item id on each of its tiles (0 for an
/// empty tile), as in {"difficulty":1,"items":[{"id":0},{"id":6},...]}.
/// </summary>
public class AreaDescription
{
    public int ID;
    public int Difficulty;
    public List<int> Items = new List<int>();

    public AreaDescription(int id, int difficulty)
    {
        ID = id;
        Difficulty = difficulty;
    }

    public AreaDescription(int id, JSONNode node)
    {
        ID = id;
        Difficulty = node["difficulty"].AsInt;
        JSONNode items = node["items"];
        if (items == null)
        {
            return;
        }
        foreach (JSONNode item in items.Childs)
        {
            Items.Add(item["id"].AsInt);
        }
    }

    public JSONClass ToNode()
    {
        JSONClass node = new JSONClass();
        node["difficulty"].AsInt = Difficulty;
        JSONArray items = new JSONArray();
        foreach (int itemID in Items)
        {
            JSONClass item = new JSONClass();
            item["id"].AsInt = itemID;
            items.Add(item);
        }
        node.Add("items", items);
        return node;
    }
}
