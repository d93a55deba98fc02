// Stand-in for NGUI (UI toolkit): TweenHeight, tweens the height of the object's widget.
using UnityEngine;

public class TweenHeight : UITweener
{
    public int from = 100;
    public int to = 100;

    UIWidget m_widget;

    UIWidget Widget
    {
        get
        {
            if (m_widget == null)
                m_widget = GetComponent<UIWidget>();
            return m_widget;
        }
    }

    public int height
    {
        get { return Widget != null ? Widget.height : 0; }
        set
        {
            if (Widget != null)
                Widget.height = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        height = Mathf.RoundToInt(from + (to - from) * factor);
    }

    /// <summary>
    /// Tweens the widget from its current height to the given one; a duration of 0 or less sets
    /// it at once.
    /// </summary>
    public static TweenHeight Begin(UIWidget widget, float duration, int height)
    {
        TweenHeight comp = Begin<TweenHeight>(widget.gameObject, duration);
        comp.m_widget = widget;
        comp.from = widget.height;
        comp.to = height;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
