using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays AnimationBase animations on the object it is attached to, each frame, dropping the ones
/// that are over. AddAnimation attaches it when needed.
/// </summary>
public class Animable : MonoBehaviour
{
    private readonly List<AnimationBase> m_animations = new List<AnimationBase>();

    /// <summary>
    /// Starts animation on obj. An animation of the same kind already playing there is replaced, so
    /// the newest colour change wins.
    /// </summary>
    public static void AddAnimation(GameObject obj, AnimationBase animation)
    {
        if (obj == null)
        {
            return;
        }
        Animable animable = obj.GetComponent<Animable>();
        if (animable == null)
        {
            animable = obj.AddComponent<Animable>();
        }
        animable.m_animations.RemoveAll(playing => playing.GetType() == animation.GetType());
        animable.m_animations.Add(animation);
    }

    private void Update()
    {
        for (int i = m_animations.Count - 1; i >= 0; i--)
        {
            // An animation may have been removed by one ended earlier in the loop.
            if (i >= m_animations.Count)
            {
                continue;
            }
            if (!m_animations[i].Update(gameObject, Time.deltaTime))
            {
                m_animations.RemoveAt(i);
            }
        }
    }
}
