using UnityEngine;

/// <summary>
/// Paint splash left where a unit dies: Initialize colours its sprites and sizes it; it stays
/// LifeTime seconds, fades out over the last FadeDuration, then goes back to its pool (or is
/// destroyed).
/// </summary>
public class DeadSplash : MonoBehaviour
{
    public float LifeTime = 1.5f;
    public float FadeDuration = 0.5f;

    private Vector3 m_baseScale;
    private bool m_hasBaseScale;
    private Color m_color;
    private float m_timer;
    private bool m_running;

    public void Initialize(Color color, float scale)
    {
        if (!m_hasBaseScale)
        {
            m_baseScale = transform.localScale;
            m_hasBaseScale = true;
        }
        transform.localScale = m_baseScale * scale;
        m_color = new Color(color.r, color.g, color.b, 1f);
        m_timer = LifeTime;
        m_running = true;
        SetColor(m_color);
    }

    private void Update()
    {
        if (!m_running)
        {
            return;
        }

        m_timer -= Time.deltaTime;
        if (m_timer < FadeDuration && FadeDuration > 0f)
        {
            SetColor(new Color(m_color.r, m_color.g, m_color.b, Mathf.Clamp01(m_timer / FadeDuration)));
        }
        if (m_timer > 0f)
        {
            return;
        }

        m_running = false;
        PoolObject pooled = GetComponent<PoolObject>();
        if (pooled != null)
        {
            pooled.Despawn();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void SetColor(Color color)
    {
        foreach (exSprite sprite in GetComponentsInChildren<exSprite>())
        {
            sprite.color = color;
        }
    }
}
