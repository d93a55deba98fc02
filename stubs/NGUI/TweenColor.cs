// Stand-in for NGUI (UI toolkit): TweenColor, tweens the colour of the object's (or its first child's) widget, else of its renderer's material.
using UnityEngine;

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    UIWidget m_widget;
    Material m_material;
    bool m_cached;

    void Cache()
    {
        if (m_cached)
            return;
        m_cached = true;
        m_widget = GetComponentInChildren<UIWidget>();
        if (m_widget == null)
        {
            Renderer ren = GetComponent<Renderer>();
            if (ren != null)
                m_material = ren.material;
        }
    }

    /// <summary>
    /// The current colour of the target (black when there is none).
    /// </summary>
    public Color color
    {
        get
        {
            Cache();
            if (m_widget != null)
                return m_widget.color;
            if (m_material != null)
                return m_material.color;
            return Color.black;
        }
        set
        {
            Cache();
            if (m_widget != null)
                m_widget.color = value;
            else if (m_material != null)
                m_material.color = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        float f = Mathf.Clamp01(factor);
        color = new Color(
            from.r + (to.r - from.r) * f,
            from.g + (to.g - from.g) * f,
            from.b + (to.b - from.b) * f,
            from.a + (to.a - from.a) * f);
    }

    /// <summary>
    /// Tweens from the current colour to the given one; a duration of 0 or less sets it at once.
    /// </summary>
    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = Begin<TweenColor>(go, duration);
        comp.from = comp.color;
        comp.to = color;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
