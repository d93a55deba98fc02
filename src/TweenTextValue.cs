using UnityEngine;

/// <summary>
/// NGUI-style tween of a number shown by the object's label: the label shows format with {0}
/// replaced by the number, rounded to a whole one, as it counts from from to to.
/// </summary>
public class TweenTextValue : UITweener
{
    public float from;
    public float to;
    public string format = "{0}";

    private UILabel m_label;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (m_label == null)
        {
            m_label = GetComponent<UILabel>();
        }
        int number = Mathf.RoundToInt(from * (1f - factor) + to * factor);
        m_label.text = string.Format(format, number);
    }

    /// <summary>
    /// Counts the label from one number to another; a duration of 0 or less shows the last one at
    /// once.
    /// </summary>
    public static TweenTextValue Begin(GameObject go, float duration, float from, float to, string format)
    {
        TweenTextValue comp = Begin<TweenTextValue>(go, duration);
        comp.from = from;
        comp.to = to;
        comp.format = format;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
