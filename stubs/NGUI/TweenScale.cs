// Stand-in for NGUI (UI toolkit): TweenScale, tweens the object's local scale.
using UnityEngine;

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 scale
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        scale = from * (1f - factor) + to * factor;
    }

    /// <summary>
    /// Tweens from the current local scale to the given one; a duration of 0 or less sets it at
    /// once.
    /// </summary>
    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        return Launch(Begin<TweenScale>(go, duration), duration, scale);
    }

    /// <summary>
    /// Like Begin, but on a new TweenScale added beside any the object has, which keeps its
    /// own settings (a paused tween can be turned back on later).
    /// </summary>
    public static TweenScale BeginCreate(GameObject go, float duration, Vector3 scale)
    {
        return Launch(BeginNew<TweenScale>(go, duration), duration, scale);
    }

    static TweenScale Launch(TweenScale comp, float duration, Vector3 scale)
    {
        comp.from = comp.scale;
        comp.to = scale;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
