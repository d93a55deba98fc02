using UnityEngine;

/// <summary>
/// Moves the colour of an object's material from what it is when the animation starts to a target
/// colour in duration seconds.
/// </summary>
public class AnimationLerpColor : AnimationBase
{
    private readonly Color m_targetColor;
    private readonly float m_duration;

    private float m_timer;
    private bool m_started;
    private Color m_startColor;

    public AnimationLerpColor(Color targetColor, float duration)
    {
        m_targetColor = targetColor;
        m_duration = duration;
    }

    public override bool Update(GameObject target, float deltaTime)
    {
        Renderer targetRenderer = target != null ? target.renderer : null;
        if (targetRenderer == null)
        {
            return false;
        }
        if (!m_started)
        {
            m_started = true;
            m_startColor = targetRenderer.material.color;
        }

        m_timer += deltaTime;
        float progress = m_duration > 0f ? Mathf.Clamp01(m_timer / m_duration) : 1f;
        targetRenderer.material.color = Color.Lerp(m_startColor, m_targetColor, progress);
        return progress < 1f;
    }

    public override AnimationBase Copy()
    {
        return new AnimationLerpColor(m_targetColor, m_duration);
    }
}
