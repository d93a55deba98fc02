// Stand-in for NGUI (UI toolkit): TweenWidth, tweens the width of the object's widget.
using UnityEngine;

public class TweenWidth : UITweener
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

    public int width
    {
        get { return Widget != null ? Widget.width : 0; }
        set
        {
            if (Widget != null)
                Widget.width = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        width = Mathf.RoundToInt(from + (to - from) * factor);
    }

    /// <summary>
    /// Tweens the widget from its current width to the given one; a duration of 0 or less sets
    /// it at once.
    /// </summary>
    public static TweenWidth Begin(UIWidget widget, float duration, int width)
    {
        TweenWidth comp = Begin<TweenWidth>(widget.gameObject, duration);
        comp.m_widget = widget;
        comp.from = widget.width;
        comp.to = width;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
