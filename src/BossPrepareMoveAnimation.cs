/*
 * Tilts a boss back to -5 degrees pitch before it moves, then tweens it level again after 0.45
 * seconds and returns false.
 */
using UnityEngine;


public class BossPrepareMoveAnimation : UnitAnimation
{
    private float m_startTimer;

    private bool m_isInitialized = false;

    public float AnimationLenght = 0.45f;

    public BossPrepareMoveAnimation()
        : base("BossPrepareMoveAnimation", 0f)
    {
        // The start time is taken at construction, so AnimationLenght counts from creation rather
        // than from the first update.
        m_startTimer = Time.time;
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        var boss = unit.GameObject.GetComponent<BossGenericMonoBehavior>();

        if (!m_isInitialized)
        {
            m_isInitialized = true;
            TweenRotation.Begin(unit.GameObject, 0.3f, Quaternion.Euler(-5, unit.GameObject.transform.eulerAngles.y, unit.GameObject.transform.eulerAngles.z));
        }

        if (Time.time >= m_startTimer + AnimationLenght)
        {
            // The return tween lasts 0.3 seconds and starts as this method returns false, so the
            // unit may still be tilting after the animation reports it is done.
            TweenRotation.Begin(unit.GameObject, 0.3f, Quaternion.Euler(0, unit.GameObject.transform.eulerAngles.y, unit.GameObject.transform.eulerAngles.z));
            return false;
        }

        return true;
    }
}
