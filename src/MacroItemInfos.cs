/*
 * A scene singleton holds the item catalogue and looks items up by Index, list position, or
 * special item plus upgrade; it can also count items per sales group. The lookups read
 * Instance.Items even when called on another component, return the first match, and return null
 * when nothing matches; GetItem instead returns a shared placeholder when the position is past the
 * end of the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class MacroItemInfos : MonoBehaviour {

    public static MacroItemInfos Instance;
	
	public List<ItemInfos> Items;
	
    private void Awake()
    {
        // The first instance to wake stays the singleton; later ones do not replace it.
        if (Instance != null) {
            return;;
        }
        Instance = this;

    }

	private static readonly ItemInfos FakeItemInfo = new ItemInfos(){DisplayName = "Unknown", TextureName = "Item_Blindbox", Index = -1, Type = ItemInfos.ItemType.Soldier};

	public ItemInfos GetItemFromIndex(int itemIndex) {
		foreach ( ItemInfos itemInfos in Instance.Items) {
			if (itemInfos.Index == itemIndex) {
				return itemInfos;
			}
		}
		return null;
	}

	public ItemInfos GetItem(int itemIndex) {
		// Uses the list position, not the Index field: with 5 items, GetItem(7) returns the
		// placeholder.
		return itemIndex < Instance.Items.Count ? Instance.Items[itemIndex] : FakeItemInfo;
	}

	public ItemInfos GetItemInfo(int value) {
		foreach (ItemInfos itemInfos in Instance.Items) {
			if (itemInfos.Index == value) {
				return itemInfos;
			}
		}
		return null;
	}

	public ItemInfos GetItemFromType(CommonLoader.SpecialItem item, int upgrade) {
		foreach (ItemInfos itemInfo in Instance.Items) {
			if (itemInfo.MicroItem == item && itemInfo.UpgradeIndex == upgrade) {
				return itemInfo;
			}
		}
		return null;
	}

	public int GetitemCountInGroup(SalesGroups group) {
		int count =0;
		// Counts this component's own list, not Instance's.
		foreach (ItemInfos itemInfo in Items) {
			if (itemInfo.Family == group) {
				count++;
			}
		}
		return count;
	}
}
