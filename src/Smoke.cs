/*
 * Animates a smoke sprite that follows a moving Transform for a fixed lifetime. Each
 * UpdateInternal call shifts the sprite by the Transform's movement since the previous call,
 * scaled by Speed. When an animation was supplied, it also evaluates that animation's curves at
 * the elapsed fraction of the lifetime to set size, rotation and alpha. UpdateInternal returns
 * false when the lifetime runs out or the Transform is gone. Dissipate and SmoothedDissipate
 * shorten the remaining lifetime, and CheckHelicopterTrigger tests whether a position lies within
 * range of the followed Transform.
 */
using UnityEngine;

class Smoke
{
    public Vector3 Velocity;
    float m_totalLifeTime;
    public Vector3 Destination;
    public float Distance;
    public float Speed;
    public Sprite Sprite;
    public float Size;
    private Transform m_transform;
    private SpritePartAnimable m_animation;
    float m_lifeTime;
    Vector3 m_currentPosition;
    Color m_currentColor;
    SpriteAnimable m_spriteAnimable;

    public Smoke(Transform transform, float lifeTime, SpriteAnimable anim, float speed = 1)
    {
        m_transform = transform;
        m_spriteAnimable = anim;

        if (anim != null)
            m_animation = anim.Animations[0].AnimableParts[0];

        m_currentPosition = transform.position;
        m_lifeTime = lifeTime;
        m_totalLifeTime = lifeTime;
        Speed = speed;
        m_currentColor = Color.white;
    }

    // fonction a appeller a chaque update
    public bool UpdateInternal()
    {
        // Unity's equality test reports a destroyed Transform as null, so the smoke ends as soon
        // as its Transform is destroyed.
        if (m_transform == null)
        {
            m_lifeTime = 0.0f;
            return false;
        }
        // The fraction runs from 0 at spawn to 1 at the end: a total of 4 s with 1 s left gives
        // 0.75.
        float percentageLifetimeDone = 1.0f - m_lifeTime / m_totalLifeTime;
        if (m_animation != null)
        {
            Sprite.SetSizeXY(
                ((m_animation.CurveWidth.Curve.Evaluate(percentageLifetimeDone) * m_animation.CurveWidth.Amplitude) + m_animation.CurveWidth.Offset) * Size,
                ((m_animation.CurveHeight.Curve.Evaluate(percentageLifetimeDone) * m_animation.CurveHeight.Amplitude) + m_animation.CurveHeight.Offset) * Size
                );

            Sprite.SetRotation(m_animation.Angle.Curve.Evaluate(percentageLifetimeDone) * m_animation.Angle.Amplitude);

            m_currentColor.a = (m_animation.Alpha.Curve.Evaluate(percentageLifetimeDone) * m_animation.Alpha.Amplitude);
            Sprite.SetColor(m_currentColor);
        }
        // Movement is measured from the Transform's position at the previous update, so the sprite
        // copies the Transform's motion; a Speed of 0.5 moves it half as far.
        Sprite.SetPosition(Sprite.offset + (m_transform.position - m_currentPosition) * Speed);

        m_lifeTime -= Time.deltaTime;
        m_currentPosition = m_transform.position;

        if (m_lifeTime < 0.0f)
        {
            return false;
        }

        return true;
    }

    public bool CheckHelicopterTrigger(Vector3 position, float range, float sqrtRange)
    {
        Vector3 middleSprite = Sprite.middle;
        Debug.DrawRay(middleSprite, position - m_transform.position, Color.green);
        Debug.DrawRay(middleSprite, (position - m_transform.position).normalized * sqrtRange, Color.red);

        // range is compared with a squared XZ distance, so callers must pass a squared range;
        // sqrtRange only sets the length of the debug rays.
        if (GenericTool.GetDistanceWithoutYSq(m_transform.position, position) < range)
        {
            Debug.DrawRay(m_transform.position, (position - m_transform.position).normalized * sqrtRange, Color.red);
            return true;
        }

        return false;
    }

    public void Dissipate()
    {
        // Leaves 0.1 s before expiry, whatever the total lifetime.
        m_lifeTime = 0.1f;
    }

    public void SmoothedDissipate()
    {
        // Moves the elapsed fraction to 0.8 so the curves play only their last fifth: a total of 5
        // s leaves 1 s.
        m_lifeTime = 0.2f * m_totalLifeTime;
    }

    public float GetLifeTimePercent()
    {
        // A total of 5 s with 2 s left gives 0.6. A total lifetime of zero makes this a division
        // by zero.
        return (m_totalLifeTime - m_lifeTime) / m_totalLifeTime;
    }
}
