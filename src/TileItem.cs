/*
 * Component for an item placed on a tile: its item info, count label, count value, and a depth
 * hook subclasses override.
 */
using UnityEngine;

public class TileItem : MonoBehaviour
{
    public UILabel LabelCount;

    [HideInInspector]
    public ItemInfos ItemInfos;

    /// <summary>
    /// Starts at 1; hidden in the inspector and set at runtime.
    /// </summary>
    [HideInInspector]
    public int CountValue = 1;

    [System.NonSerialized]
    [HideInInspector]
    public bool TechTreeDisable;

    public void SetItemInfos(ItemInfos itemInfos)
    {
        ItemInfos = itemInfos;
    }

    public virtual void SetDepth()
    {
    }
}
