using UnityEngine;

/// <summary>
/// NGUI-style tween of the object's world rotation (from and to are Euler angles, interpolated by
/// Slerp); TweenRotation tweens the local one.
/// </summary>
public class TweenRotationGlobal : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Quaternion rotation
    {
        get
        {
            return transform.rotation;
        }
        set
        {
            transform.rotation = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        rotation = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), factor);
    }

    /// <summary>
    /// Tweens from the current world rotation to the given one; a duration of 0 or less turns it
    /// at once.
    /// </summary>
    public static TweenRotationGlobal Begin(GameObject go, float duration, Quaternion rotation)
    {
        TweenRotationGlobal comp = Begin<TweenRotationGlobal>(go, duration);
        comp.from = comp.rotation.eulerAngles;
        comp.to = rotation.eulerAngles;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
