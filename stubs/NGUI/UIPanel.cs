// Stand-in for NGUI (UI toolkit): UIPanel, the container that draws and clips its widgets; it keeps alpha, clip range and sorting.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    /// <summary>
    /// Alpha applied over every widget of the panel.
    /// </summary>
    public float alpha = 1f;
    /// <summary>
    /// Clipping rectangle in the panel's local space: x, y = centre, z, w = width, height.
    /// </summary>
    public Vector4 clipRange = Vector4.zero;
    /// <summary>
    /// Draws the widgets in depth order.
    /// </summary>
    public bool sortByDepth;

    public Transform cachedTransform
    {
        get { return transform; }
    }

    /// <summary>
    /// Asks the panel to rebuild the draw calls of a material. Nothing is drawn here.
    /// </summary>
    public void MarkMaterialAsChanged(Material mat, bool sort)
    {
    }
}
