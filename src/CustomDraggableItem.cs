/*
 * Classifies visibility and gestures each frame for an item inside a clipped, draggable NGUI
 * panel. LateUpdate compares the item's horizontal bounds, shifted by the panel's momentum, with
 * the clip range. It then sends OutOfPanelAction, InBorder with a fraction, or InPanelAction to
 * the item's own components. OnPress records where a press starts. A release within DragDistance
 * pixels becomes OnSingleClick, while a longer move seen in LateUpdate becomes OnHorizontalScroll
 * or OnVerticalScroll.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(UIDragPanelContents))]
public class CustomDraggableItem : MonoBehaviour
{
    public const int DragDistance = 25;

	/// <summary>
	/// Scales the panel momentum's x to shift the edge test ahead of movement; for example, 50 with
	/// a momentum of 2 shifts it by 100 units.
	/// </summary>
	public float anticipationFactor = 50f;

    public bool UsePanelClipping = true;

	[HideInInspector]
    public bool Refresh = true;

	public bool NeedUpdateMessage = true;

    private Bounds bounds;
	private UIPanel m_panel;
    private bool m_isPressed = false;
    private Vector3 m_mouseStartPosition;
    private UIDragPanelContents panelContent;
	/// <summary>
	/// Whether the item was inside the panel on the previous evaluation; an item that stays outside
	/// uses it to skip repeated OutOfPanelAction messages.
	/// </summary>
	private bool m_lastFrameEnable;
	/// <summary>
	/// Bounds are recalculated only when the clip range differs from this stored value.
	/// </summary>
	private Vector4 OldClipRange = Vector4.zero;

	void Awake()
	{
	}

	void Start() 
	{ 
		m_panel = NGUITools.FindInParents<UIPanel>(gameObject); 
        panelContent = GetComponent<UIDragPanelContents>();
	}

    void OnPress(bool isPressed)
    {
        // Presses are ignored while creation is in the ChooseDifficulty or ChooseCharacter state.
        if (LevelCreation.Instance != null &&
            (LevelCreation.Instance.State == LevelCreation.LevelCreationState.ChooseDifficulty ||
            LevelCreation.Instance.State == LevelCreation.LevelCreationState.ChooseCharacter))
            return;
		
        if (isPressed && !m_isPressed)
        {
            m_mouseStartPosition = Input.mousePosition;
        }
        if (m_isPressed && !isPressed)
        {
            // On click
            Vector3 vmoves = Input.mousePosition - m_mouseStartPosition;

            // A release within 25 pixels of the press start counts as a click. A scroll detected
            // in LateUpdate clears m_isPressed, so its release sends no click.
            if (vmoves.magnitude < DragDistance)
                gameObject.SendMessage("OnSingleClick", SendMessageOptions.DontRequireReceiver);
        }
        m_isPressed = isPressed;
    }

    void LateUpdate()
    {
       
        if (UsePanelClipping)
        {
            Vector4 range = m_panel.clipRange;

            if (OldClipRange != range)
            {
                bounds = NGUIMath.CalculateRelativeWidgetBounds(m_panel.cachedTransform, transform);
            }
            OldClipRange = range;

            Vector3 momentum = Vector3.zero;

            if (panelContent.draggablePanel != null)
            {
                momentum = panelContent.draggablePanel.currentMomentum;
            }

			// The item is inside when its left edge is at or right of the clip centre minus half
			// the width, and its right edge is at or left of the centre plus half the width, with
			// both edges shifted by momentum. Example: clip x=0 and z=400 give -200..200, so an
			// item spanning 150..250 with no momentum is outside.
			bool inPanel = (bounds.center.x - bounds.extents.x + anticipationFactor * momentum.x >= range.x - range.z * 0.5f &&
			        bounds.center.x + bounds.extents.x + anticipationFactor * momentum.x <= range.x + range.z * 0.5f);

            // An item that was outside last frame and is still outside, with no refresh, returns
            // early, so OutOfPanelAction is sent once per exit. This return also skips the press
            // and scroll checks and leaves Refresh unchanged.
            if (!inPanel && !m_lastFrameEnable && !Refresh)
            {
                m_lastFrameEnable = inPanel;
                return;
            }
            m_lastFrameEnable = inPanel;

            if (!inPanel)
            {
                gameObject.SendMessage("OutOfPanelAction", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
			
                // The border zone is reached when an edge comes within 1.1 item half-widths of the
                // matching clip edge.
                bool inBorder = (bounds.center.x - bounds.extents.x < range.x - range.z * 0.5f + bounds.extents.x * 1.1f ||
                                bounds.center.x + bounds.extents.x > range.x + range.z * 0.5f - bounds.extents.x * 1.1f);

                if (inBorder)
                {
                    float perInBorder = getBorderPercent(bounds, range);

                    if (perInBorder < 0.1f && perInBorder > 0.01f)
                    {
                        bounds = NGUIMath.CalculateRelativeWidgetBounds(m_panel.cachedTransform, transform);
                    }

                    gameObject.SendMessage("InBorder", perInBorder, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    gameObject.SendMessage("InPanelAction", SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        Refresh = false;

        if (m_isPressed)
        {
            Vector3 vmoves = Input.mousePosition - m_mouseStartPosition;

            if (vmoves.magnitude < DragDistance)
                return;

            vmoves.Normalize();
            // After normalizing, an x component above 0.9 (within about 26 degrees of horizontal)
            // counts as a horizontal scroll. Any other direction counts as vertical only once the
            // screen-0 press has lasted more than 0.1.
            if (Mathf.Abs(vmoves.x) > 0.9f)
            {
                m_isPressed = false;
                gameObject.SendMessage("OnHorizontalScroll", SendMessageOptions.DontRequireReceiver);
                return;
            }
            else if (InputsManager.Instance.InputScreen0.PressedTimer > 0.1f)
            {
                gameObject.SendMessage("OnVerticalScroll", SendMessageOptions.DontRequireReceiver);
                m_isPressed = false;
            }
        }

		if (NeedUpdateMessage)
			gameObject.SendMessage("NeedUpdate");
    }

    /// <summary>
    /// Takes each edge's distance from its inner border line, divides it by the half-width, and
    /// returns 1 minus the smaller result. Example: half-width 50 and clip -200..200 put the left
    /// line at -145; a left edge at -190 gives 45/50 = 0.9, the right side is farther, so the
    /// result is 0.1.
    /// </summary>
    private float getBorderPercent(Bounds bounds, Vector4 clipRange)
    {
        float lDist = bounds.center.x - bounds.extents.x - (clipRange.x - clipRange.z * 0.5f + bounds.extents.x * 1.1f);
        float rDist = bounds.center.x + bounds.extents.x - (clipRange.x + clipRange.z * 0.5f - bounds.extents.x * 1.1f);

        lDist = Mathf.Abs(lDist);
        rDist = Mathf.Abs(rDist);

        lDist /= bounds.extents.x;
        rDist /= bounds.extents.x;

        return 1f - Mathf.Min(lDist, rDist);
    }
}
