// Stand-in for NGUI (UI toolkit): UIScrollBar, the scroll bar shown beside a draggable panel; its alpha fades its widgets.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
    float m_alpha = 1f;
    public float scrollValue;

    /// <summary>
    /// Alpha of the bar, given to every widget under it.
    /// </summary>
    public float alpha
    {
        get { return m_alpha; }
        set
        {
            m_alpha = Mathf.Clamp01(value);
            foreach (UIWidget widget in GetComponentsInChildren<UIWidget>())
                widget.alpha = m_alpha;
        }
    }
}
