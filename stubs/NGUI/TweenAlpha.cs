// Stand-in for NGUI (UI toolkit): TweenAlpha, tweens the alpha of the object's UIPanel, else of its (or its first child's) widget.
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    UIPanel m_panel;
    UIWidget m_widget;
    bool m_cached;

    void Cache()
    {
        if (m_cached)
            return;
        m_cached = true;
        m_panel = GetComponent<UIPanel>();
        if (m_panel == null)
            m_widget = GetComponentInChildren<UIWidget>();
    }

    /// <summary>
    /// The current alpha of the target (1 when there is none).
    /// </summary>
    public float alpha
    {
        get
        {
            Cache();
            if (m_panel != null)
                return m_panel.alpha;
            if (m_widget != null)
                return m_widget.alpha;
            return 1f;
        }
        set
        {
            Cache();
            if (m_panel != null)
                m_panel.alpha = value;
            else if (m_widget != null)
                m_widget.alpha = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        alpha = Mathf.Clamp01(from + (to - from) * factor);
    }

    /// <summary>
    /// Tweens from the current alpha to the given one; a duration of 0 or less sets it at once.
    /// </summary>
    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.alpha;
        comp.to = alpha;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
