/*
 * Drives one sprite animation at a time on this object, with its timer in seconds. Start
 * initializes every animation so its RealDuration is known, then plays DefaultAnimation. Each
 * frame, from Update or LateUpdate depending on LateAnimation, UpdateAnimation samples the current
 * animation. Once its time passes RealDuration, UpdateAnimation picks what comes next. The
 * PoolObject Spawned hook replays the default animation when a pooled object is reused.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;

public class SpriteAnimable : MonoBehaviour
{
    public List<SpriteAnimableAnimation> Animations;
    public bool LateAnimation = false;
    public bool IgnoreTimeScale;

    /// <summary>
    /// Played on Start and on each pool respawn; if empty, the object starts idle.
    /// </summary>
    public string DefaultAnimation;

    SpriteAnimableAnimation m_currentAnimation;
    int m_currentFrame;
    float m_currentTimer;

    public void Start()
    {
        foreach (SpriteAnimableAnimation anim in Animations)
        {
            anim.Initialize(gameObject);
        }

        if (!string.IsNullOrEmpty(DefaultAnimation))
        {
            PlayAnimation(DefaultAnimation);
        }

        if (GetComponent<PoolObject>() != null)
            GetComponent<PoolObject>().Spawned += Restart;
    }


    public void Restart(object sender, System.EventArgs e)
    {
        if (!string.IsNullOrEmpty(DefaultAnimation))
        {
            PlayAnimation(DefaultAnimation);
        }
    }
    
    void LateUpdate()
    {
        if (LateAnimation)
            UpdateAnimation();
    }

    public void Update()
    {
        if (!LateAnimation)
            UpdateAnimation();
    }

	/// <summary>
	/// The sample is taken before the end check, so the last sample lies just past RealDuration. On
	/// end, a forced override comes first, then looping, then NextAnimationName; otherwise playback
	/// stops. The timer is not advanced on that frame.
	/// </summary>
	public void UpdateAnimation()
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
                // A fixed 16 ms step per frame that ignores Time.timeScale, so the animation keeps
                // running when the time scale is zero.
                m_currentTimer += 16.0f / 1000f;
            }
            else
            {
                m_currentTimer += Time.deltaTime;
            }
        }
	}

    /// <summary>
    /// Clears any pending override on the outgoing animation so a queued ForceNextAnim does not
    /// fire later. An unknown name is logged and the current animation keeps playing.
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

    /// <summary>
    /// Samples the current time once more and then stops, freezing the object in its present pose.
    /// </summary>
    public void StopAnimation()
    {
        if (m_currentAnimation == null)
        {
            return;
        }
        m_currentAnimation.Update(m_currentTimer);
        m_currentAnimation.UpdateFrame(m_currentTimer);

        m_currentAnimation = null;
    }

    /// <summary>
    /// Queues a name to play when the current animation ends, ahead of Loop and NextAnimationName.
    /// An animation must be playing when this is called.
    /// </summary>
    public void ForceNextAnim(string animName)
    {
        m_currentAnimation.OverridedNextAnim = animName;
    }

    /// <summary>
    /// Jumps to the end pose before clearing: parts are sampled at RealDuration and frames at
    /// AnimDuration.
    /// </summary>
    public void DisposeCurrentAnimation()
    {
        if (m_currentAnimation != null)
        {
            m_currentAnimation.Update(m_currentAnimation.RealDuration);
            m_currentAnimation.UpdateFrame(m_currentAnimation.AnimDuration);
            m_currentAnimation = null;
        }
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
    /// Restarts from zero even when anim is already current. The first frame is sampled at once so
    /// no frame shows the old state. StopSounds is sent up the hierarchy with no receiver required.
    /// </summary>
    public void PlayAnimation(SpriteAnimableAnimation anim)
    {
        m_currentAnimation = anim;
        m_currentFrame = 0;
        m_currentTimer = 0;

        m_currentAnimation.Update(0);
        m_currentAnimation.UpdateFrame(0);

        gameObject.SendMessageUpwards("StopSounds", SendMessageOptions.DontRequireReceiver);
    }

    public SpritePartAnimable GetAnimationPart(string animName, int i)
    {
        return GetAnimation(animName).GetAnimablePart(i);
    }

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

    /// <summary>
    /// Renames every sprite key frame whose Info equals name, across all animations and parts.
    /// </summary>
    internal void RenameSpriteKey(string name, string newName)
    {
        foreach (SpriteAnimableAnimation anim in Animations)
        {
            foreach (SpritePartAnimable part in anim.AnimableParts)
            {
                foreach (SpriteKeyFrameString frameStr in part.KeysImages)
                {
                    if(frameStr.Info == name)
                    {
                        frameStr.Info = newName;
                    }
                }
            }
        }
    }
}
