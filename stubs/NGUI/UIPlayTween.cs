// Stand-in for NGUI (UI toolkit): UIPlayTween, plays the tweens of one group on a target object and runs onFinished when they have all ended.
using System.Collections.Generic;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
    /// <summary>
    /// The object whose tweens are played; this object when not set.
    /// </summary>
    public GameObject tweenTarget;
    /// <summary>
    /// Only the tweens with this tweenGroup are played.
    /// </summary>
    public int tweenGroup = 0;
    /// <summary>
    /// Also plays the matching tweens of the target's children.
    /// </summary>
    public bool includeChildren = false;
    /// <summary>
    /// Puts each tween back at its starting end before playing it.
    /// </summary>
    public bool resetOnPlay = false;
    /// <summary>
    /// Run once every tween started by the last Play has ended.
    /// </summary>
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    List<UITweener> m_playing = new List<UITweener>();

    /// <summary>
    /// Plays the matching tweens forward (towards to) or backward (towards from).
    /// </summary>
    public void Play(bool forward)
    {
        GameObject go = (tweenTarget == null) ? gameObject : tweenTarget;
        UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();

        m_playing.Clear();
        foreach (UITweener tween in tweens)
        {
            if (tween.tweenGroup != tweenGroup)
                continue;
            tween.Play(forward);
            if (resetOnPlay)
                tween.Reset();
            m_playing.Add(tween);
        }
    }

    void Update()
    {
        if (m_playing.Count == 0)
            return;
        foreach (UITweener tween in m_playing)
        {
            if (tween != null && tween.enabled)
                return;
        }
        m_playing.Clear();
        EventDelegate.Execute(onFinished);
    }
}
