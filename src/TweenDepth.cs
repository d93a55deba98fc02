using UnityEngine;

/// <summary>
/// NGUI-style tween of the depth (drawing order) of the object's widget.
/// </summary>
public class TweenDepth : UITweener
{
    public int from;
    public int to;

    private UIWidget m_widget;

    public int depth
    {
        get
        {
            return Widget.depth;
        }
        set
        {
            Widget.depth = value;
        }
    }

    private UIWidget Widget
    {
        get
        {
            if (m_widget == null)
            {
                m_widget = GetComponent<UIWidget>();
            }
            return m_widget;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        depth = Mathf.RoundToInt(from * (1f - factor) + to * factor);
    }

    /// <summary>
    /// Tweens from the current depth to the given one; a duration of 0 or less sets it at once.
    /// </summary>
    public static TweenDepth Begin(GameObject go, float duration, int depth)
    {
        TweenDepth comp = Begin<TweenDepth>(go, duration);
        comp.from = comp.depth;
        comp.to = depth;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
