/*
 * Plays curve-driven transform animations on child objects of a target and advances them every
 * frame. PlayAnimation finds a category and a named part, saves the child's transform into the
 * shared static InitialTransformByGo, and queues a RunningAnimation. Update rebuilds each animated
 * object from that saved pose in two passes: absolute channels first, then additive ones.
 * StopEveryAnimations and StopAnimation either drop an animation at once or, when its part allows
 * finishing, flag it to stop after its current cycle. The saved-pose dictionary is static, so
 * every instance of this component shares one baseline per object.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;

public class AnimableObjectAnimations : MonoBehaviour
{
    public List<ObjectAnimationCategory> Categories;
    List<RunningAnimation> m_currentAnimations = new List<RunningAnimation>();



    static Quaternion s_up90 = Quaternion.AngleAxis(90.0f, Vector3.up);
    static Color s_color = Color.blue;

    /// <summary>
    /// Baseline pose for each animated object, which RunningAnimation's first pass reads. An entry
    /// must exist before an animation on that object updates, or the lookup throws.
    /// </summary>
    public static Dictionary<GameObject, StoreTransform> InitialTransformByGo = new Dictionary<GameObject, StoreTransform>();
    public class StoreTransform
    {
        public Vector3 localPosition;
        public Quaternion localRotation;
        public Vector3 localScale;

        public StoreTransform(Transform reference)
        {
            localPosition = reference.localPosition;
            localRotation = reference.localRotation;
            localScale = reference.localScale;
        }
    }

    /// <summary>
    /// Two passes let additive channels land on top of absolute ones. The first loop resets each
    /// object to its baseline and applies non-additive channels; the second applies additive
    /// channels, advances time and drops finished animations. Both loops run backwards so RemoveAt
    /// does not skip entries. The reset happens before each animation, so when several target one
    /// object, the last one processed (the lowest index) decides its absolute channels.
    /// </summary>
    void Update()
    {
        for (int i = m_currentAnimations.Count - 1; i > -1; --i)
        {
            RunningAnimation anim = m_currentAnimations[i];

            GameObject go = anim.GameObject;
            // A destroyed object is skipped here. The second loop then removes its animation,
            // because InternalUpdate returns true when its object is gone.
            if (go == null)
            {
                continue;
            }

            go.transform.localPosition = InitialTransformByGo[go].localPosition;
            go.transform.localRotation = InitialTransformByGo[go].localRotation;
            go.transform.localScale = InitialTransformByGo[go].localScale;

            anim.InternalUpdate();
        }

        for (int i = m_currentAnimations.Count - 1; i > -1; --i)
        {
            RunningAnimation anim = m_currentAnimations[i];

            if (anim.InternalUpdate(true))
            {
                m_currentAnimations.RemoveAt(i);
                anim = null;
            }
        }
    }


    /// <summary>
    /// Adds a RunningAnimation for every category whose name equals the descriptor's category, so
    /// duplicate category names start duplicate animations. A missing child ends the call before
    /// anything is queued.
    /// </summary>
    public void PlayAnimation(ObjectAnimationDescriptor anim, string eventName)
    {
        for (int i = 0; i < Categories.Count; ++i)
        {
            if (Categories[i].CategoryName == anim.Category)
            {
                Transform go = GenericTool.FindInChildren(anim.GameObject.transform, anim.ChildrenName);
                if (go == null)
                {
                    return;
                }
                GameObject obj = go.gameObject;

                if (obj != null)
                {
                    StoreTransform previousStore;
                    // The baseline is refreshed only when none exists or nothing is animating the
                    // object. If another animation is running, the current pose is already
                    // animated and would corrupt the baseline.
                    if (!InitialTransformByGo.TryGetValue(obj, out previousStore) || !AnimationRunningOnGameObject(obj))
                    {
                        InitialTransformByGo[obj] = new StoreTransform(obj.transform);
                    }
                }

                if (anim.Unit != null)
                {
                    // With a unit, the axis is its heading toward its destination turned 90
                    // degrees about world up; for example, heading (0,0,1) becomes (1,0,0).
                    // Without a unit, world up is used.
                    Vector3 targetDir = s_up90 * (anim.Unit.WantedDestination - anim.Unit.Position).normalized;

                    m_currentAnimations.Add(new RunningAnimation(obj, FindPartAnimable(anim.Animation, Categories[i]), anim.Speed, targetDir, anim.Delay, anim.Amplitude));
                }
                else
                {
                    m_currentAnimations.Add(new RunningAnimation(obj, FindPartAnimable(anim.Animation, Categories[i]), anim.Speed, Vector3.up, anim.Delay, anim.Amplitude));
                }
                // Set on the entry just added, which is what AnimationRunning and StopAnimation
                // match on.
                m_currentAnimations[m_currentAnimations.Count - 1].EventName = eventName;
            }
        }
    }

    /// <summary>
    /// Covers the object and all its descendants. Parts with LoopAllowFinish only get StopAsked, so
    /// a loop completes its current cycle. Others are removed at once, leaving the transform in
    /// whatever pose the last frame gave it.
    /// </summary>
    public void StopEveryAnimations(GameObject go)
    {
        List<Transform> objects = new List<Transform>(go.GetComponentsInChildren<Transform>());
        objects.Add(go.transform);

        for (int i = m_currentAnimations.Count - 1; i > -1; --i)
        {
            RunningAnimation anim = m_currentAnimations[i];
            if (objects.Contains(anim.TransformAnimable))
            {
                if (anim.AnimationAllowedToFinish)
                {
                    anim.StopAsked = true;
                }
                else
                {
                    m_currentAnimations.RemoveAt(i);
                    anim = null;
                }
            }
        }
    }

    /// <summary>
    /// True if any queued animation, finished or not, targets exactly this object. PlayAnimation
    /// uses this to decide whether the baseline may be captured again.
    /// </summary>
    public bool AnimationRunningOnGameObject(GameObject go)
    {
        foreach (var anim in m_currentAnimations)
        {
            if (anim.GameObject.Equals(go))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Resolves the child the same way PlayAnimation does and requires both the object and the
    /// event name to match. The same child animated under another event does not count.
    /// </summary>
    public bool AnimationRunning(ObjectAnimationDescriptor anim, string eventName)
    {
        Transform go = GenericTool.FindInChildren(anim.GameObject.transform, anim.ChildrenName);
        if (go == null)
        {
            return false;
        }

        GameObject obj = go.gameObject;

        for (int i = m_currentAnimations.Count - 1; i > -1; --i)
        {
            RunningAnimation currentAnim = m_currentAnimations[i];
            if (currentAnim.TargetIs(obj) && currentAnim.EventName.Equals(eventName))
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Matches like AnimationRunning, then applies the same finish-or-remove rule as
    /// StopEveryAnimations.
    /// </summary>
    public void StopAnimation(ObjectAnimationDescriptor anim, string eventName)
    {
        Transform go = GenericTool.FindInChildren(anim.GameObject.transform, anim.ChildrenName);
        if (go == null)
        {
            Logger.LogError("no child found for Event: " + anim.ChildrenName);
            return;
        }

        GameObject obj = go.gameObject;

        for (int i = m_currentAnimations.Count - 1; i > -1; --i)
        {
            RunningAnimation currentAnim = m_currentAnimations[i];
            if (currentAnim.TargetIs(obj) && currentAnim.EventName.Equals(eventName))
            {
                if (currentAnim.AnimationAllowedToFinish)
                {
                    currentAnim.StopAsked = true;
                }
                else
                {
                    m_currentAnimations.RemoveAt(i);
                    currentAnim = null;
                }
            }
        }
    }

    /// <summary>
    /// Returns the first animation in the category with that name, or null when none matches.
    /// </summary>
    ObjectPartAnimable FindPartAnimable(string animationName, ObjectAnimationCategory category)
    {
        for (int i = 0; i < category.Animations.Count; ++i)
        {
            if (animationName == category.Animations[i].AnimationName)
            {
                return category.Animations[i].AnimationPart;
            }
        }
        return null;
    }
}
