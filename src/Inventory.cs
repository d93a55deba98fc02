using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Contains all player items.
/// </summary>
public class Inventory
{
	/// <summary>
	/// The total count of item player have.
	/// </summary>
	public Dictionary<ItemInfos, int> inventoryTotalCount;

    /// <summary>
    /// number of item that are currently in use
    /// </summary>
    public Dictionary<ItemInfos, int> usedItem;
	/// <summary>
	/// Cleared after the first ReadInventory, so item reserve analytics go out once per run however
	/// many inventories are read.
	/// </summary>
	static bool s_sendAnalytic = true;

	/// <summary>
	/// Initializes a new instance of the <see cref="Inventory"/> class.
	/// Filled with empty item count.
	/// </summary>
	public Inventory ()
	{
		CreateDefaultInventory();
	}


	/// <summary>
	/// Initializes a new instance of the <see cref="Inventory"/> class.
	/// Filled with given item count.
	/// </summary>
	/// <param name="itemCount">Item count.</param>
	public Inventory (int itemCount)
	{
		CreateFullInventory(itemCount);
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="Inventory"/> class from string.
	/// </summary>
	/// <param name="description">Description.</param>
	public Inventory (JSONNode description)
	{
		ReadInventory (description);
	}

	/// <summary>
	/// Describes this instance.
	/// </summary>
	public override string ToString ()
	{
		throw new System.Exception("stop tostring inventory");
	}

	public JSONNode ToNode ()
	{
		// Keys are sorted so that every builder and the reader walk the items in the same order.
		List<ItemInfos> keys = new List<ItemInfos> (MacroItemInfos.Instance.Items);
		keys.Sort ();

		JSONArray result = new JSONArray ();

        result.Name = "items";
        result.AddBracket = true;
        result.UniqueItem = true;

		foreach (ItemInfos key in keys)
        {
			JSONClass item = new JSONClass ();
			// Throws KeyNotFoundException if an item was added to MacroItemInfos after this
			// inventory was filled.
			item.Add ("count", new JSONData (inventoryTotalCount [key]));
			
			JSONClass itemInfos = new JSONClass ();
            itemInfos.RemoveBracket = true;
            // Each entry is wrapped as "id<Index>" inside a node also keyed "id<Index>";
            // ReadInventory looks up "id" plus a running position instead.
            itemInfos.Add("id" + key.Index, item);

            result.Add("id" + key.Index, itemInfos);
        }
		
		return result;
	}

	/// <summary>
	/// Creates the default inventory.
	/// Fills item count with 0.
	/// </summary>
	public void CreateDefaultInventory ()
	{
		List<ItemInfos> keys = new List<ItemInfos> (MacroItemInfos.Instance.Items);
		keys.Sort ();

		// Unlike ReadInventory, usedItem is left empty here, so GetRemainingItem treats every item
		// as unused.
		usedItem = new Dictionary<ItemInfos, int>();
        inventoryTotalCount = new Dictionary<ItemInfos, int> ();
		
		foreach (ItemInfos key in keys)
		{
			inventoryTotalCount.Add(key, 0);
		}
	}

	/// <summary>
	/// Creates the full inventory.
	/// Fills item count with given count.
	/// </summary>
	/// <param name="itemCount">Item count.</param>
	public void CreateFullInventory (int itemCount)
	{
		List<ItemInfos> keys = new List<ItemInfos> (MacroItemInfos.Instance.Items);
		keys.Sort ();

		usedItem = new Dictionary<ItemInfos, int>();
		inventoryTotalCount = new Dictionary<ItemInfos, int> ();
		
		foreach (ItemInfos key in keys)
		{
			inventoryTotalCount.Add(key, itemCount);
		}
	}

	/// <summary>
	/// Reads inventory from given string description.
	/// </summary>
	/// <param name="description">Description.</param>
	public void ReadInventory (JSONNode description)
	{
		List<ItemInfos> keys = new List<ItemInfos>(MacroItemInfos.Instance.Items);
		keys.Sort();

		int i = 0;

		usedItem = new Dictionary<ItemInfos, int>();
		inventoryTotalCount = new Dictionary<ItemInfos, int>();

        foreach (ItemInfos key in keys)
        {
            // Entries are looked up by sorted position i, not by key.Index, so a saved file lines
            // up only while the sorted order matches the one it was written with.
            int totaCount = description ["id" + i] ["count"].AsInt;
			if (s_sendAnalytic)
			{
				Analytics.Instance.ItemsInReserve(key.TextureName, totaCount);
			}
            // Add throws on a duplicate key, which would need a duplicate in MacroItemInfos.Items.
            inventoryTotalCount.Add(key, totaCount);
			usedItem.Add(key, 0);
            i++;
        }
		
		s_sendAnalytic = false;
	}

	/// <summary>
	/// Gets the item total count.
	/// </summary>
	/// <returns>The item total count.</returns>
	/// <param name="itemInfos">Item infos.</param>
	public int GetItemTotalCount (ItemInfos itemInfos)
	{
		// Unlike GetRemainingItem, this throws for an item with no entry.
		return inventoryTotalCount[itemInfos];
	}

	/// <summary>
	/// Remaining is total minus in-use and can be negative, for example 2 owned with 3 in use gives
	/// -1; callers must not assume zero or more.
	/// </summary>
	public int GetRemainingItem (ItemInfos key)
	{
		if (!inventoryTotalCount.ContainsKey (key))
			return 0;
		int levelIndex = 0;
        if (usedItem.ContainsKey(key))
        {
            levelIndex = usedItem[key];
        }
		
		int totalAvailable = inventoryTotalCount[key] - levelIndex;
		if (totalAvailable < 0)
			return totalAvailable;
		return totalAvailable;
	}

	public void AddItem(ItemInfos info)
    {
		// Throws for an item with no entry, since the ++ reads before it writes.
		inventoryTotalCount[info]++;
    }

	public ItemInfos GetItemInfos(int index)
	{
		foreach (var item in MacroItemInfos.Instance.Items)
		{
			if (item.Index == index)
				return item;
		}
		// Null when no item has this index.
		return null;
	}
}
