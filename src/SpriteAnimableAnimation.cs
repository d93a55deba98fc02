/*
 * Describes one sprite animation: its animable parts, its timed events and what plays after it.
 * Initialize must run before playback because it sets RealDuration, which AnimationEnded compares
 * against the caller's timer in seconds. Update converts that timer into a fraction of
 * AnimDuration for both parts and events.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections.Generic;

[System.Serializable]
public class SpriteAnimableAnimation
{
    public enum LoopMode
    {
        None = 0,
        Loop,
    }

    public float AnimDuration = 1.0f;
    public string Name;
    public string NextAnimationName;
    [HideInInspector]
    [XmlIgnore]
    public string OverridedNextAnim;
    public LoopMode Loop = LoopMode.None;
    public List<SpriteAnimableEvent> Events;

    public List<SpritePartAnimable> AnimableParts;

    [HideInInspector]
    public float RealDuration;

    GameObject Parent;

    bool m_hasDelay = false;

    public bool AnimationEnded(float timer)
    {
        return (timer > RealDuration);
    }

    public void Initialize(GameObject parent)
    {
        // For example, AnimDuration 1 with part delays 0.2 and 0.5 gives RealDuration 1.5, so
        // delayed parts can complete their full run.
        RealDuration = AnimDuration;
        Parent = parent;

        foreach (SpritePartAnimable part in AnimableParts)
        {
            part.Initialize();
            if (part.AnimDelay > 0.0f)
            {
                m_hasDelay = true;
                // The largest positive delay sets RealDuration.
                RealDuration = Mathf.Max(RealDuration, AnimDuration + part.AnimDelay);
            }
        }
    }

    /// <summary>
    /// Resets every part and samples its first frame, using a duration of 1.
    /// </summary>
    public void Start()
    {
        foreach (SpritePartAnimable part in AnimableParts)
        {
            part.Initialize();
            part.Update(0);
            part.UpdateFrame(0, 1);
        }
    }
    
    public void Update(float timer)
    {
        // t is the fraction of AnimDuration elapsed; for example, 0.5 s into a 2 s animation gives
        // 0.25.
        float t = timer / AnimDuration;

        foreach (SpritePartAnimable part in AnimableParts)
        {
            if (part.AnimDelay > 0.0f)
            {
                // Apply the delay on the sampled value
                float tt = (timer - part.AnimDelay) / AnimDuration;
                // A delayed part is left untouched until its delay has passed, so it keeps its
                // last sampled state.
                if (tt > 0)
                    part.Update(tt);
            }
            else
            {
                part.Update(t);
            }
        }

        foreach (SpriteAnimableEvent evt in Events)
        {
            // A value lower than the last one means playback restarted. Pushing LastTimer below
            // zero lets events at 0 fire again; for example, with AnimDuration 1, LastTimer 0.98
            // becomes -0.02.
            if (evt.LastTimer > t)
            {
                evt.LastTimer = evt.LastTimer - AnimDuration;
            }

            // Fires once, when t crosses PercentAnimTime from at-or-below it to above it.
            if (evt.LastTimer <= evt.PercentAnimTime && t > evt.PercentAnimTime)
            {
                evt.TriggerEvent(Parent);
            }

            evt.LastTimer = t;
        }
    }

    public void UpdateFrame(float currentTimer)
    {
        foreach (SpritePartAnimable part in AnimableParts)
        {
            part.UpdateFrame(currentTimer, AnimDuration);
        }
    }

    public SpritePartAnimable GetAnimablePart(int i)
    {
        return AnimableParts[i];
    }

    /// <summary>
    /// Returns the first part bound to that object, or null.
    /// </summary>
    public SpritePartAnimable GetAnimablePart(GameObject objectAnimable)
    {
        foreach (SpritePartAnimable part in AnimableParts)
        {
            if (part.GameObject == objectAnimable)
            {
                return part;
            }
        }
        return null;
    }
}

[System.Serializable]
public class SpriteAnimableEvent
{
    public float PercentAnimTime;
    public string EventName;
    [System.NonSerialized]
    [HideInInspector]
    public float LastTimer;

    /// <summary>
    /// Sent with default options, so Unity reports an error if nothing up the hierarchy handles
    /// EventName.
    /// </summary>
    public void TriggerEvent(GameObject TriggerParent)
    {
        TriggerParent.SendMessageUpwards(EventName);
    }
}
