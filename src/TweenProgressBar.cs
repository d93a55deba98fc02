using UnityEngine;

/// <summary>
/// NGUI-style tween of the value (0 to 1) of the object's slider, such as a progress bar.
/// </summary>
public class TweenProgressBar : UITweener
{
    public float from;
    public float to;

    private UISlider m_slider;

    public float value
    {
        get
        {
            return Slider.value;
        }
        set
        {
            Slider.value = value;
        }
    }

    private UISlider Slider
    {
        get
        {
            if (m_slider == null)
            {
                m_slider = GetComponent<UISlider>();
            }
            return m_slider;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }

    /// <summary>
    /// Tweens the slider from one value to another; a duration of 0 or less sets it at once.
    /// </summary>
    public static TweenProgressBar Begin(GameObject go, float duration, float from, float to)
    {
        TweenProgressBar comp = Begin<TweenProgressBar>(go, duration);
        comp.from = from;
        comp.to = to;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
