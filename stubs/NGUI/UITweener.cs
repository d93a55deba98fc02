// Stand-in for NGUI (UI toolkit): UITweener, the base of the tweens; its Update moves a factor from 0 to 1 over duration in the frame loop.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
        /// <summary>
        /// Forward to the end, back to the start, then finished (twice the duration).
        /// </summary>
        PingPongOnce,
    }

    /// <summary>
    /// The tween being finished while onFinished / callWhenFinished run.
    /// </summary>
    public static UITweener current;

    /// <summary>
    /// Maps the linear progress (0..1) to the factor handed to the tween; values outside 0..1
    /// overshoot.
    /// </summary>
    public AnimationCurve animationCurve = NewLinearCurve();
    public Style style = Style.Once;
    /// <summary>
    /// Uses real time instead of scaled game time, so the tween also runs at timeScale 0.
    /// </summary>
    public bool ignoreTimeScale = true;
    /// <summary>
    /// Seconds to wait, from the first update after Begin/Reset, before moving.
    /// </summary>
    public float delay = 0f;
    /// <summary>
    /// Seconds from one end to the other.
    /// </summary>
    public float duration = 1f;
    /// <summary>
    /// Lets UIPlayTween and callers pick a subset of the tweens of an object.
    /// </summary>
    public int tweenGroup = 0;
    /// <summary>
    /// Called (and SendMessage'd to eventReceiver with callWhenFinished) when a Once tween ends.
    /// </summary>
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    public GameObject eventReceiver;
    public string callWhenFinished;

    bool m_waitStarted;
    bool m_bounced;
    float m_startTime;
    float m_factor;
    float m_direction = 1f;
    float m_lastRealTime = -1f;
    int m_playCount;

    /// <summary>
    /// Progress of the tween, 0 at from, 1 at to.
    /// </summary>
    public float tweenFactor
    {
        get { return m_factor; }
        set { m_factor = Mathf.Clamp01(value); }
    }

    /// <summary>
    /// Adds T to the object (or reuses the one there) and starts it afresh: forward from 0,
    /// Style.Once, a linear curve, no finish callbacks, enabled. Callers then set from/to.
    /// </summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
            comp = go.AddComponent<T>();
        comp.Restart(duration);
        return comp;
    }

    /// <summary>
    /// Like Begin, but always adds a new component, leaving any existing one as it is.
    /// </summary>
    protected static T BeginNew<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.AddComponent<T>();
        comp.Restart(duration);
        return comp;
    }

    void Restart(float newDuration)
    {
        duration = newDuration;
        m_waitStarted = false;
        m_bounced = false;
        m_factor = 0f;
        m_direction = 1f;
        style = Style.Once;
        animationCurve = NewLinearCurve();
        onFinished.Clear();
        eventReceiver = null;
        callWhenFinished = null;
        ++m_playCount;
        enabled = true;
    }

    /// <summary>
    /// Runs the tween forward (towards to) or backward (towards from) from where it is.
    /// </summary>
    public void Play(bool forward)
    {
        m_direction = forward ? 1f : -1f;
        m_bounced = false;
        ++m_playCount;
        enabled = true;
    }

    /// <summary>
    /// Puts the tween back at its starting end (from when going forward, to when going
    /// backward), applies that value and waits for the delay again.
    /// </summary>
    public void Reset()
    {
        m_waitStarted = false;
        m_bounced = false;
        m_factor = (m_direction < 0f) ? 1f : 0f;
        ++m_playCount;
        Sample(m_factor, false);
    }

    /// <summary>
    /// Applies the value at the given progress (clamped to 0..1, then through animationCurve).
    /// </summary>
    public void Sample(float factor, bool isFinished)
    {
        float value = Mathf.Clamp01(factor);
        if (animationCurve != null)
            value = animationCurve.Evaluate(value);
        OnUpdate(value, isFinished);
    }

    /// <summary>
    /// Applies the tweened value for a curve-mapped factor (0 = from, 1 = to).
    /// </summary>
    protected abstract void OnUpdate(float factor, bool isFinished);

    protected virtual void OnEnable()
    {
        m_lastRealTime = Time.realtimeSinceStartup;
    }

    protected virtual void Update()
    {
        float realTime = Time.realtimeSinceStartup;
        float delta = ignoreTimeScale ? realTime - m_lastRealTime : Time.deltaTime;
        m_lastRealTime = realTime;
        float time = ignoreTimeScale ? realTime : Time.time;

        if (!m_waitStarted)
        {
            m_waitStarted = true;
            m_startTime = time + delay;
        }
        if (time < m_startTime)
            return;

        if (delta < 0f)
            delta = 0f;
        m_factor += (duration > 0f ? delta / duration : 1000f) * m_direction;

        bool finished = false;
        switch (style)
        {
            case Style.Loop:
                if (m_factor > 1f || m_factor < 0f)
                    m_factor -= Mathf.Floor(m_factor);
                break;
            case Style.PingPong:
                Bounce();
                break;
            case Style.PingPongOnce:
                if (m_bounced)
                    finished = m_factor > 1f || m_factor < 0f;
                else
                {
                    Bounce();
                    finished = m_bounced && (m_factor > 1f || m_factor < 0f);
                }
                break;
            default:
                finished = m_factor > 1f || m_factor < 0f;
                break;
        }

        if (!finished)
        {
            Sample(m_factor, false);
            return;
        }

        m_factor = Mathf.Clamp01(m_factor);
        Sample(m_factor, true);
        int playCount = m_playCount;
        UITweener previous = current;
        current = this;
        EventDelegate.Execute(onFinished);
        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
        current = previous;
        // A callback that restarted the tween (Begin, Play, Reset) keeps it running.
        if (playCount == m_playCount)
            enabled = false;
    }

    /// <summary>
    /// Reflects the factor back into 0..1 at either end and turns the direction round.
    /// </summary>
    void Bounce()
    {
        if (m_factor > 1f)
        {
            m_factor = 2f - m_factor;
            m_direction = -m_direction;
            m_bounced = true;
        }
        else if (m_factor < 0f)
        {
            m_factor = -m_factor;
            m_direction = -m_direction;
            m_bounced = true;
        }
        if (m_factor > 1f || m_factor < 0f)
            m_factor = Mathf.Clamp01(m_factor);
    }

    static AnimationCurve NewLinearCurve()
    {
        return new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
    }
}
