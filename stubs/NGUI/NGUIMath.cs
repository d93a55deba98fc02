// Stand-in for NGUI (UI toolkit): NGUIMath, the bounds of widgets measured in another transform's space.
using UnityEngine;

public static class NGUIMath
{
    /// <summary>
    /// Bounds, in root's local space, of the rectangles of every widget under child (child
    /// included). Zero-size bounds at the origin when there is no widget.
    /// </summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
    {
        UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
        if (widgets.Length == 0)
            return new Bounds(Vector3.zero, Vector3.zero);

        bool first = true;
        Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
        foreach (UIWidget widget in widgets)
        {
            Vector2 offset = widget.pivotOffset;
            float x0 = -offset.x * widget.width;
            float y0 = -offset.y * widget.height;
            float x1 = x0 + widget.width;
            float y1 = y0 + widget.height;
            Transform t = widget.cachedTransform;
            Vector3[] corners =
            {
                new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f),
                new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f)
            };
            foreach (Vector3 corner in corners)
            {
                Vector3 point = root.InverseTransformPoint(t.TransformPoint(corner));
                if (first)
                {
                    bounds = new Bounds(point, Vector3.zero);
                    first = false;
                }
                else
                {
                    bounds.Encapsulate(point);
                }
            }
        }
        return bounds;
    }
}
