/*
 * Tilts a boss forward to 2.5 degrees pitch when it ends a move, then tweens it back to level once
 * 0.6 seconds have passed and returns false.
 */
using UnityEngine;

class BossEndMoveAnimation : UnitAnimation
{
    private float m_startTimer;

    private bool m_isInitialized = false;

    public float AnimationLenght = 0.6f;

    public BossEndMoveAnimation()
        : base("BossEndMoveAnimation", 0f)
    {
        // The clock starts when the animation is constructed, not on its first update, so any
        // delay before the first update shortens the tilt.
        m_startTimer = Time.time;
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        var boss = unit.GameObject.GetComponent<BossGenericMonoBehavior>();

        if (!m_isInitialized)
        {
            m_isInitialized = true;
            // Only the X angle is tweened; the current Y and Z angles are kept, so the heading is
            // left alone.
            TweenRotation.Begin(unit.GameObject, 0.2f, Quaternion.Euler(2.5f, unit.GameObject.transform.eulerAngles.y, unit.GameObject.transform.eulerAngles.z));
        }

        if (Time.time >= m_startTimer + AnimationLenght)
        {
            TweenRotation.Begin(unit.GameObject, 0.1f, Quaternion.Euler(0, unit.GameObject.transform.eulerAngles.y, unit.GameObject.transform.eulerAngles.z));
            return false;
        }

        return true;
    }
}
