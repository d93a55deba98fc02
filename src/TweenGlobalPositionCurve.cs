using UnityEngine;

/// <summary>
/// NGUI-style tween of the object's world position along a curve: the cubic Bézier curve from
/// from to to with the control points Point1 and Point2 (a straight line until they are moved).
/// </summary>
public class TweenGlobalPositionCurve : UITweener
{
    public Vector3 from;
    public Vector3 to;
    public Vector3 Point1;
    public Vector3 Point2;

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
        float rest = 1f - factor;
        position = from * (rest * rest * rest)
            + Point1 * (3f * rest * rest * factor)
            + Point2 * (3f * rest * factor * factor)
            + to * (factor * factor * factor);
    }

    /// <summary>
    /// Tweens from the current world position to the given one, the control points at the two
    /// ends; a duration of 0 or less moves it at once.
    /// </summary>
    public static TweenGlobalPositionCurve Begin(GameObject go, float duration, Vector3 position)
    {
        TweenGlobalPositionCurve comp = Begin<TweenGlobalPositionCurve>(go, duration);
        comp.from = comp.position;
        comp.to = position;
        comp.Point1 = comp.from;
        comp.Point2 = position;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
