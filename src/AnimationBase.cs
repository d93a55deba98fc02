using UnityEngine;

/// <summary>
/// An animation of a plain game object, played over time by its Animable.
/// </summary>
public abstract class AnimationBase
{
    /// <summary>
    /// Advances the animation on target by deltaTime; returns false once it is over.
    /// </summary>
    public abstract bool Update(GameObject target, float deltaTime);

    /// <summary>
    /// A fresh copy, to play the same animation again elsewhere.
    /// </summary>
    public abstract AnimationBase Copy();
}
