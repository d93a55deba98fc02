using UnityEngine;

/// <summary>
/// NGUI-style tween of the object's world position (TweenPosition tweens the local one).
/// </summary>
public class TweenGlobalPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 position
    {
        get
        {
            return transform.position;
        }
        set
        {
            transform.position = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        position = from * (1f - factor) + to * factor;
    }

    /// <summary>
    /// Tweens from the current world position to the given one; a duration of 0 or less moves it
    /// at once.
    /// </summary>
    public static TweenGlobalPosition Begin(GameObject go, float duration, Vector3 position)
    {
        TweenGlobalPosition comp = Begin<TweenGlobalPosition>(go, duration);
        comp.from = comp.position;
        comp.to = position;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
