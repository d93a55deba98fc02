using UnityEngine;

/// <summary>
/// One textured quad drawn by a SpriteBatch. Its rgb colour is added to the texture and its alpha
/// is the opacity; offset is the anchor point in world space. Sprites face the isometric camera
/// unless SetSizeXZ lays them flat on the ground. Every change marks the owning batch dirty, which
/// rebuilds its vertices at the end of the frame.
/// </summary>
public class Sprite
{
    public enum EnumAnchor
    {
        Center,
        Bottom,
        Top
    }

    /// <summary>
    /// Orientation of upright sprites: the fixed isometric camera angle used across the game.
    /// </summary>
    private static readonly Quaternion s_billboard = Quaternion.Euler(30f, 45f, 0f);

    private readonly SpriteBatch m_batch;
    private Vector3 m_offset;
    private float m_width;
    private float m_height;
    private bool m_flat;
    private EnumAnchor m_anchor = EnumAnchor.Center;
    private Color m_color = Color.black;
    private int m_drawLayer;
    private bool m_hidden;
    private Vector3 m_rotationAxis;
    private float m_rotation;
    private SpriteElement m_element;
    private Rect m_uvs = new Rect(0f, 0f, 1f, 1f);

    public Sprite(SpriteBatch batch, float width, float height, Vector3 position)
    {
        m_batch = batch;
        m_width = width;
        m_height = height;
        m_offset = position;
    }

    public Vector3 offset
    {
        get { return m_offset; }
        set
        {
            m_offset = value;
            SetDirty();
        }
    }

    public int drawLayer
    {
        get { return m_drawLayer; }
    }

    public Color color
    {
        get { return m_color; }
    }

    public bool hidden
    {
        get { return m_hidden; }
        set
        {
            m_hidden = value;
            SetDirty();
        }
    }

    public EnumAnchor Anchor
    {
        get { return m_anchor; }
        set
        {
            m_anchor = value;
            SetDirty();
        }
    }

    public float Width
    {
        get { return m_width; }
    }

    public float Height
    {
        get { return m_height; }
    }

    public SpriteElement Element
    {
        get { return m_element; }
    }

    /// <summary>
    /// UVs drawn; xMin greater than xMax mirrors the image.
    /// </summary>
    public Rect UVs
    {
        get { return m_uvs; }
    }

    /// <summary>
    /// Centre of the quad in world space.
    /// </summary>
    public Vector3 middle
    {
        get
        {
            Vector3 right;
            Vector3 up;
            GetAxes(out right, out up);
            return m_offset + up * AnchorShift();
        }
    }

    public void SetPosition(Vector3 position, bool updateBounds = true)
    {
        m_offset = position;
        SetDirty();
        if (updateBounds && m_batch != null)
        {
            m_batch.UpdateBounds();
        }
    }

    public void SetSizeXY(float width, float height)
    {
        m_width = width;
        m_height = height;
        m_flat = false;
        SetDirty();
    }

    /// <summary>
    /// Lays the sprite flat on the ground plane (marks, splashes) with the given size.
    /// </summary>
    public void SetSizeXZ(float width, float depth)
    {
        m_width = width;
        m_height = depth;
        m_flat = true;
        SetDirty();
    }

    public void SetColor(Color color)
    {
        m_color = color;
        SetDirty();
    }

    /// <summary>
    /// Higher layers are drawn over lower ones.
    /// </summary>
    public void SetDrawLayer(int layer)
    {
        if (m_drawLayer == layer)
        {
            return;
        }
        m_drawLayer = layer;
        if (m_batch != null)
        {
            m_batch.SetOrderDirty();
        }
    }

    /// <summary>
    /// Same depth rule as the units: further along x + z draws lower, x - z breaks ties.
    /// </summary>
    public void SetDrawLayerFromPosition(Vector3 position)
    {
        SetDrawLayer(-(int)((position.x + position.z) * 1000f + position.x - position.z));
    }

    /// <summary>
    /// Turns the sprite by angle degrees within its own plane.
    /// </summary>
    public void SetRotation(float angle)
    {
        m_rotationAxis = Vector3.zero;
        m_rotation = angle;
        SetDirty();
    }

    /// <summary>
    /// Turns the sprite by angle degrees around a world axis.
    /// </summary>
    public void SetRotation(Vector3 axis, float angle)
    {
        m_rotationAxis = axis;
        m_rotation = angle;
        SetDirty();
    }

    /// <summary>
    /// Shows an atlas element; uvs, when given, replaces the element's own rectangle (e.g. mirrored).
    /// </summary>
    public void SetUV(SpriteElement element, Rect? uvs)
    {
        m_element = element;
        if (uvs.HasValue)
        {
            m_uvs = uvs.Value;
        }
        else if (element != null)
        {
            m_uvs = element.UVs;
        }
        SetDirty();
    }

    /// <summary>
    /// Writes the four corners (bottom left, top left, top right, bottom right).
    /// </summary>
    public void GetCorners(Vector3[] corners, int start)
    {
        Vector3 right;
        Vector3 up;
        GetAxes(out right, out up);
        Vector3 center = m_offset + up * AnchorShift();
        Vector3 halfRight = right * (m_width * 0.5f);
        Vector3 halfUp = up * (m_height * 0.5f);
        corners[start] = center - halfRight - halfUp;
        corners[start + 1] = center - halfRight + halfUp;
        corners[start + 2] = center + halfRight + halfUp;
        corners[start + 3] = center + halfRight - halfUp;
    }

    private float AnchorShift()
    {
        switch (m_anchor)
        {
            case EnumAnchor.Bottom:
                return m_height * 0.5f;
            case EnumAnchor.Top:
                return -m_height * 0.5f;
            default:
                return 0f;
        }
    }

    private void GetAxes(out Vector3 right, out Vector3 up)
    {
        Quaternion orientation = m_flat ? Quaternion.Euler(90f, 45f, 0f) : s_billboard;
        Vector3 normal = orientation * Vector3.forward;
        Quaternion turn;
        if (m_rotationAxis == Vector3.zero)
        {
            turn = Quaternion.AngleAxis(m_rotation, normal);
        }
        else
        {
            turn = Quaternion.AngleAxis(m_rotation, m_rotationAxis);
        }
        right = turn * (orientation * Vector3.right);
        up = turn * (orientation * Vector3.up);
    }

    private void SetDirty()
    {
        if (m_batch != null)
        {
            m_batch.SetDirty();
        }
    }
}
