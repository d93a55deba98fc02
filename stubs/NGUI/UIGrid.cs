// Stand-in for NGUI (UI toolkit): UIGrid, lays its children out in cells, in rows or columns, on Reposition.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    /// <summary>
    /// Horizontal fills rows left to right, Vertical fills columns top to bottom.
    /// </summary>
    public Arrangement arrangement = Arrangement.Horizontal;
    /// <summary>
    /// Cells per row (Horizontal) or column (Vertical); 0 = unlimited.
    /// </summary>
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    /// <summary>
    /// Orders the children by name before laying them out.
    /// </summary>
    public bool sorted = false;
    /// <summary>
    /// Leaves inactive children out of the layout.
    /// </summary>
    public bool hideInactive = true;
    /// <summary>
    /// Set to have the grid reposition its children at its next update.
    /// </summary>
    public bool repositionNow = false;

    public static int SortByName(Transform a, Transform b)
    {
        return string.Compare(a.name, b.name, System.StringComparison.Ordinal);
    }

    protected virtual void Start()
    {
        Reposition();
    }

    protected virtual void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    /// <summary>
    /// Places each child at its cell: the first at (0,0), the next one cellWidth to the right
    /// (Horizontal) or cellHeight lower (Vertical), starting a new line after maxPerLine
    /// cells. Each child keeps its z.
    /// </summary>
    public void Reposition()
    {
        Transform t = transform;
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            if (child != null && (!hideInactive || child.gameObject.activeSelf))
                children.Add(child);
        }
        if (sorted)
            children.Sort(SortByName);

        int x = 0;
        int y = 0;
        foreach (Transform child in children)
        {
            float z = child.localPosition.z;
            child.localPosition = (arrangement == Arrangement.Horizontal)
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}
