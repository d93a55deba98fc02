/*
 * Implements the draggable callbacks by hiding every child sprite and label (alpha 0) when the
 * item leaves the panel, and showing them again (alpha 1) when it comes back. The scroll, border
 * and update callbacks do nothing.
 */
using UnityEngine;

public class BoosterSelector : MonoBehaviour, ICustomDraggable
{
    public void OutOfPanelAction()
    {
        // GetComponentsInChildren also returns this object's own widgets but skips inactive
        // children.
        UISprite[] sprites = GetComponentsInChildren<UISprite>();
        foreach (UISprite s in sprites)
        {
            s.alpha = 0f;
        }

        UILabel[] labels = GetComponentsInChildren<UILabel>();
        foreach (UILabel l in labels)
        {
            l.alpha = 0f;
        }
    }

    public void InPanelAction()
    {
        UISprite[] sprites = GetComponentsInChildren<UISprite>();
        foreach (UISprite s in sprites)
        {
            s.alpha = 1f;
        }

        UILabel[] labels = GetComponentsInChildren<UILabel>();
        foreach (UILabel l in labels)
        {
            l.alpha = 1f;
        }
    }

    public void OnVerticalScroll()
    {
        
    }

    public void OnHorizontalScroll()
    {
        
    }

    public void InBorder(float borderRatio)
    {

    }

    public void NeedUpdate()
    {
        
    }
}
