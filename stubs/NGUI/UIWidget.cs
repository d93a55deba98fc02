// Stand-in for NGUI (UI toolkit): UIWidget, the base of the drawn UI elements; it keeps colour, alpha, depth, size and pivot.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    /// <summary>
    /// The point of the widget's rectangle that sits at its transform's position.
    /// </summary>
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    public Color color = Color.white;
    /// <summary>
    /// Drawing order inside the panel: higher depths are drawn above lower ones.
    /// </summary>
    public int depth;
    public int width = 100;
    public int height = 100;
    public Pivot pivot = Pivot.Center;

    Material m_material;

    /// <summary>
    /// The material the widget is drawn with.
    /// </summary>
    public virtual Material material
    {
        get { return m_material; }
        set { m_material = value; }
    }

    public float alpha
    {
        get { return color.a; }
        set
        {
            Color c = color;
            c.a = value;
            color = c;
        }
    }

    public Transform cachedTransform
    {
        get { return transform; }
    }

    /// <summary>
    /// Where the pivot lies in the rectangle: (0,0) bottom-left to (1,1) top-right.
    /// </summary>
    public Vector2 pivotOffset
    {
        get
        {
            float x = 0.5f;
            float y = 0.5f;
            if (pivot == Pivot.TopLeft || pivot == Pivot.Left || pivot == Pivot.BottomLeft)
                x = 0f;
            else if (pivot == Pivot.TopRight || pivot == Pivot.Right || pivot == Pivot.BottomRight)
                x = 1f;
            if (pivot == Pivot.TopLeft || pivot == Pivot.Top || pivot == Pivot.TopRight)
                y = 1f;
            else if (pivot == Pivot.BottomLeft || pivot == Pivot.Bottom || pivot == Pivot.BottomRight)
                y = 0f;
            return new Vector2(x, y);
        }
    }

    /// <summary>
    /// Tells the widget that it moved under another panel. Nothing is drawn here, so there is
    /// nothing to rebuild.
    /// </summary>
    public void ParentHasChanged()
    {
    }
}
