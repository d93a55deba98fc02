/*
 * Grants a node reward: finds the item matching the item kind and upgrade index, and adds Amount
 * copies to the player inventory. It can also list the item in an enclosing menu, then sends the
 * inventory to the network.
 */
using System.Collections.Generic;
using UnityEngine;

using TechTreeSpace;

public class TechTreeNodeReward : MonoBehaviour
{
    public CommonLoader.SpecialItem item;
    public int Item_Upgrade;
    public int Amount;

    public void GetGift(TechTreeBranch branch)
    {
        Inventory PlayerInventory = LevelCreation.Instance.Inventory;
        Dictionary<ItemInfos, int> NewItem = new Dictionary<ItemInfos, int>();

        ItemInfos CurrentItem = GetItemInfo(item, Item_Upgrade);
        if (CurrentItem != null)
        {
            NewItem.Add(CurrentItem, Amount);
            for (int i = 0; i < Amount; ++i)
            {
                PlayerInventory.AddItem(CurrentItem);
            }
        }

        // The menu only hears of the item when a branch is given and the tutorial is past step 10.
        // NewItem is empty if no item matched, and the inventory is sent either way.
        if (branch != null && GameTools.Player != null && GameTools.Player.TutorialStep > 10)
        {
            MenuDisableOtherTask menu = NGUITools.FindInParents<MenuDisableOtherTask>(branch.gameObject);

            menu.AddNewItemToList(NewItem);

        }
        NetworkWrapper.Instance.UpdatePlayerInventory(PlayerInventory.ToNode(), null);
    }

    /// <summary>
    /// First catalogue entry matching both kind and upgrade index wins; null if none does.
    /// </summary>
    private ItemInfos GetItemInfo(CommonLoader.SpecialItem item, int upgrade)
    {
        foreach (ItemInfos TempItem in MacroItemInfos.Instance.Items)
        {
            if (TempItem.MicroItem == item && TempItem.UpgradeIndex == upgrade)
            {
                return TempItem;
            }
        }
        return null;
    }
}
