// Stand-in for NGUI (UI toolkit): UIDraggablePanel, a clipped panel whose contents are moved by drags and the wheel, with momentum.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
    /// <summary>
    /// Axes the contents move along: (1,0,0) horizontal, (0,1,0) vertical.
    /// </summary>
    public Vector3 scale = new Vector3(1f, 0f, 0f);
    /// <summary>
    /// Distance moved per unit of mouse wheel.
    /// </summary>
    public float scrollWheelFactor = 50f;
    /// <summary>
    /// Part of the momentum kept from one frame to the next after a release.
    /// </summary>
    public float momentumDamping = 0.9f;
    /// <summary>
    /// Keeps the contents inside the clipped area (kept as set: contents are not measured here).
    /// </summary>
    public bool restrictWithinPanel = true;
    /// <summary>
    /// Centers the nearest item once the panel stops (kept as set).
    /// </summary>
    public bool forceItemOnCenter = false;
    public UIScrollBar verticalScrollBar;

    Vector3 m_momentum = Vector3.zero;
    bool m_pressed;
    Vector3 m_lastPointer;
    bool m_hasStart;
    Vector3 m_startPosition;
    UIPanel m_panel;

    /// <summary>
    /// Movement per frame that the panel still carries.
    /// </summary>
    public Vector3 currentMomentum
    {
        get { return m_momentum; }
        set { m_momentum = value; }
    }

    UIPanel Panel
    {
        get
        {
            if (m_panel == null)
                m_panel = GetComponent<UIPanel>();
            return m_panel;
        }
    }

    void Start()
    {
        RememberStart();
    }

    void RememberStart()
    {
        if (m_hasStart)
            return;
        m_hasStart = true;
        m_startPosition = transform.localPosition;
    }

    /// <summary>
    /// A press stops the panel and starts following the pointer; the release lets it glide.
    /// </summary>
    public void Press(bool pressed)
    {
        if (!enabled || !NGUITools.GetActive(gameObject))
            return;
        RememberStart();
        m_pressed = pressed;
        if (pressed)
        {
            m_momentum = Vector3.zero;
            m_lastPointer = Input.mousePosition;
        }
    }

    /// <summary>
    /// Moves the contents by the pointer's movement since the last press or drag, along the
    /// panel's axes.
    /// </summary>
    public void Drag()
    {
        if (!enabled || !NGUITools.GetActive(gameObject))
            return;
        Vector3 pointer = Input.mousePosition;
        Vector3 delta = pointer - m_lastPointer;
        m_lastPointer = pointer;
        Vector3 offset = new Vector3(delta.x * scale.x, delta.y * scale.y, 0f);
        MoveRelative(offset);
        m_momentum = offset;
    }

    /// <summary>
    /// Starts a glide of the contents for a mouse wheel turn.
    /// </summary>
    public void Scroll(float delta)
    {
        if (!enabled || !NGUITools.GetActive(gameObject))
            return;
        m_momentum += scale * (delta * scrollWheelFactor);
    }

    /// <summary>
    /// Drops the remaining momentum, so the panel stays where it is.
    /// </summary>
    public void StopPanel()
    {
        m_momentum = Vector3.zero;
    }

    /// <summary>
    /// Puts the contents back where they were when the panel started, with no momentum.
    /// </summary>
    public void ResetPosition()
    {
        m_momentum = Vector3.zero;
        if (!m_hasStart)
            return;
        Vector3 offset = m_startPosition - transform.localPosition;
        MoveRelative(offset);
    }

    /// <summary>
    /// Moves the panel's transform; the clip range moves the other way so that the clipped
    /// area stays in place on screen.
    /// </summary>
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        if (Panel != null)
        {
            Vector4 clip = Panel.clipRange;
            clip.x -= relative.x;
            clip.y -= relative.y;
            Panel.clipRange = clip;
        }
    }

    /// <summary>
    /// Moves the contents at once so that a point of the item (given in the space of the item's
    /// parent, like its localPosition) sits at the centre of the clipped area, along the panel's
    /// axes; the momentum is dropped.
    /// </summary>
    public void ForceItemOnCenter(UIDragPanelContents item, Vector3 localPosition)
    {
        if (item == null || Panel == null)
            return;
        Transform parent = item.transform.parent;
        Vector3 world = (parent != null) ? parent.TransformPoint(localPosition) : localPosition;
        Vector3 inPanel = transform.InverseTransformPoint(world);
        Vector4 clip = Panel.clipRange;
        Vector3 offset = new Vector3((clip.x - inPanel.x) * scale.x, (clip.y - inPanel.y) * scale.y, 0f);
        m_momentum = Vector3.zero;
        MoveRelative(offset);
    }

    void LateUpdate()
    {
        if (m_pressed || m_momentum == Vector3.zero)
            return;
        MoveRelative(m_momentum);
        m_momentum *= momentumDamping;
        if (m_momentum.sqrMagnitude < 0.0001f)
            m_momentum = Vector3.zero;
    }
}
