/*
 * Runs the same sprite animation playback as SpriteAnimable, but as a ScriptableObject acting on
 * its GameObject field. Unity does not call it each frame, so an owner such as
 * SpriteAnimableContainer must call Start once and then Update every frame. Timing, end handling
 * and transitions follow the same rules as SpriteAnimable.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;

[System.Serializable]
public class SpriteAnimableInternal : ScriptableObject
{
    public GameObject GameObject;
    public List<SpriteAnimableAnimation> Animations;

    public bool IgnoreTimeScale;

    public string DefaultAnimation;

    SpriteAnimableAnimation m_currentAnimation;
    int m_currentFrame;
    float m_currentTimer;

    /// <summary>
    /// Initialize computes each animation's RealDuration, so this must run before the first Update.
    /// </summary>
    public void Start()
    {
        foreach (SpriteAnimableAnimation anim in Animations)
        {
            anim.Initialize(GameObject);
        }

        if (!string.IsNullOrEmpty(DefaultAnimation))
        {
            PlayAnimation(DefaultAnimation);
        }
    }

    /// <summary>
    /// Samples first, then on end prefers the override, then looping, then NextAnimationName, else
    /// stops. Otherwise it advances the timer.
    /// </summary>
    public void Update()
    {
        if (m_currentAnimation == null)
        {
            return;
        }

        m_currentAnimation.Update(m_currentTimer);
        m_currentAnimation.UpdateFrame(m_currentTimer);

        if (m_currentAnimation.AnimationEnded(m_currentTimer))
        {
            if (!string.IsNullOrEmpty(m_currentAnimation.OverridedNextAnim))
            {
                string anim = m_currentAnimation.OverridedNextAnim;
                m_currentAnimation.OverridedNextAnim = null;
                PlayAnimation(anim);
            }
            else if (m_currentAnimation.Loop == SpriteAnimableAnimation.LoopMode.Loop)
            {
                PlayAnimation(m_currentAnimation);
            }
            else if (!string.IsNullOrEmpty(m_currentAnimation.NextAnimationName))
            {
                PlayAnimation(m_currentAnimation.NextAnimationName);
            }
            else
            {
                m_currentAnimation = null;
            }
        }
        else
        {
            if (IgnoreTimeScale)
            {
                // A fixed 16 ms step per frame that ignores the time scale.
                m_currentTimer += 16.0f / 1000f;
            }
            else
            {
                m_currentTimer += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Clears the outgoing animation's pending override. An unknown name is logged and playback
    /// continues.
    /// </summary>
    public void PlayAnimation(string animationName)
    {
        if (m_currentAnimation != null)
        {
            m_currentAnimation.OverridedNextAnim = null;
        }

        SpriteAnimableAnimation anim = GetAnimation(animationName);

        if (anim != null)
            PlayAnimation(anim);
        else
            Logger.LogError("can't find animation " + animationName);
    }

    public void ForceNextAnim(string animName)
    {
        m_currentAnimation.OverridedNextAnim = animName;
    }

    public SpriteAnimableAnimation GetCurrentAnimation()
    {
        return m_currentAnimation;
    }

    public float GetCurrentTimer()
    {
        return m_currentTimer;
    }

    /// <summary>
    /// Resets the timer and samples frame 0 at once. StopSounds is sent up from the GameObject
    /// field.
    /// </summary>
    public void PlayAnimation(SpriteAnimableAnimation anim)
    {
        m_currentAnimation = anim;
        m_currentFrame = 0;
        m_currentTimer = 0;

        m_currentAnimation.Update(0);
        m_currentAnimation.UpdateFrame(0);

        GameObject.SendMessageUpwards("StopSounds", SendMessageOptions.DontRequireReceiver);
    }

    public SpritePartAnimable GetAnimationPart(string animName, int i)
    {
        return GetAnimation(animName).GetAnimablePart(i);
    }

    /// <summary>
    /// Returns the first animation whose Name matches, or null.
    /// </summary>
    public SpriteAnimableAnimation GetAnimation(string animationName)
    {
        foreach (SpriteAnimableAnimation anim in Animations)
        {
            if (anim.Name == animationName)
            {
                return anim;
            }
        }
        return null;
    }
}
