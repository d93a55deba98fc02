// Stand-in for NGUI (UI toolkit): UIDragPanelContents, passes the presses, drags and wheel scrolls on an item to its UIDraggablePanel.
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour
{
    /// <summary>
    /// The panel moved by this item; found among the parents at start when not set.
    /// </summary>
    public UIDraggablePanel draggablePanel;

    void Start()
    {
        if (draggablePanel == null)
            draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
    }

    void OnPress(bool pressed)
    {
        if (enabled && NGUITools.GetActive(gameObject) && draggablePanel != null)
            draggablePanel.Press(pressed);
    }

    void OnDrag(Vector2 delta)
    {
        if (enabled && NGUITools.GetActive(gameObject) && draggablePanel != null)
            draggablePanel.Drag();
    }

    void OnScroll(float delta)
    {
        if (enabled && NGUITools.GetActive(gameObject) && draggablePanel != null)
            draggablePanel.Scroll(delta);
    }
}
