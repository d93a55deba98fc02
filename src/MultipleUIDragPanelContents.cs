/*
 * Routes press, drag and scroll input on this object to a horizontal and a vertical draggable
 * panel, and locks each drag gesture to one axis once it has moved far enough.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/Interaction/Multiple Drag Panel Contents")]
public class MultipleUIDragPanelContents : UIDragPanelContents {

    public UIDraggablePanel HorizontaldraggablePanel;
    public UIDraggablePanel VerticaldraggablePanel;
    Vector2 DragDirection = Vector2.zero;
    Vector2 TotalDeltaDirection;

    void Start () 
    {
    }

	void OnPress (bool pressed)
    {
        if (enabled && NGUITools.GetActive(gameObject))
        {
            HorizontaldraggablePanel.Press(pressed); 
            VerticaldraggablePanel.Press(pressed); 
        }

        MenusManager.Instance.IsUsed = pressed;

        // Each press or release starts a fresh gesture by clearing both the accumulated movement
        // and the locked axis.
        TotalDeltaDirection = Vector2.zero;
        DragDirection = Vector2.zero;
	}

    void OnDrag(Vector2 delta)
    {
        TotalDeltaDirection += delta;

        // The axis is chosen once per gesture, when total movement first exceeds 25 units. For
        // example, (20, 18) has a magnitude of about 26.9, and because 20 > 18 the drag locks to
        // horizontal.
        if (DragDirection == Vector2.zero && TotalDeltaDirection.magnitude > 25)
        {
            if (Mathf.Abs(TotalDeltaDirection.x) > Mathf.Abs(TotalDeltaDirection.y))
            {
                DragDirection = Vector2.right;
            }
            else
            {
                DragDirection = Vector2.up;
            }
        }

        if (enabled && NGUITools.GetActive(gameObject)) 
        {
            // Only the panel for the locked axis receives Drag, so neither panel moves before the
            // threshold is crossed.
            if (DragDirection == Vector2.right)
            {
                gameObject.SendMessage("OnHorizontalScroll",  SendMessageOptions.DontRequireReceiver);
                HorizontaldraggablePanel.Drag(); 
            }
            if (DragDirection == Vector2.up)
            {
                gameObject.SendMessage("OnVerticalScroll",  SendMessageOptions.DontRequireReceiver);
                VerticaldraggablePanel.Drag(); 
            }
        }
    }

    void OnScroll(float delta)
    {
        if (enabled && NGUITools.GetActive(gameObject)) 
        {
            HorizontaldraggablePanel.Scroll(delta);
            VerticaldraggablePanel.Scroll(delta);
        }
    }
}
