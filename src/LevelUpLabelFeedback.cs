/*
 * Pops the level label in with a 0.1 s scale tween after StartDelay, then animates its outline
 * color from black to white over Duration and back to black.
 */
using System;
using UnityEngine;

public class LevelUpLabelFeedback : MonoBehaviour
{
    public float StartDelay;
    public float Duration;
    public Vector3 From;
    public Vector3 To;

    private float m_effectTimer = 0f;
    private int m_level = 0;

    private float m_timer = 0f;
    
    private Vector3 m_labelColor = Vector3.zero;
    private Vector3 m_objColor = Vector3.one;
        
    void Start()
    {
        TweenScale scale = GetComponent<TweenScale>();
        scale.delay = StartDelay;
        scale.from = From;
        scale.to = To;
        scale.duration = 0.1f;
        scale.enabled = true;
        m_timer = 0f;
    }

    void Update ()
    {
        m_timer += Time.deltaTime;
        if (m_timer > StartDelay)
        {
            m_effectTimer += Time.deltaTime;

            Color color = GetComponent<TweenColor>().color;
            
            Vector3 vectorColor;
            // Same test as m_effectTimer < Duration. In the other branch 1 - t/Duration is already
            // 0 or below and Vector3.Lerp clamps it, so the outline snaps to black. With Duration
            // 1, 0.5 s gives grey 0.5, and 1 s or later gives black.
            if (m_effectTimer / 2f < Duration / 2f)
            {
                vectorColor = Vector3.Lerp(m_labelColor, m_objColor, m_effectTimer * 1f / Duration);
            }
            else
            {
                if (m_level == 0)
                {
                    Int32.TryParse(GetComponent<UILabel>().text, out m_level);
                }
                vectorColor = Vector3.Lerp(m_labelColor, m_objColor, 1f - m_effectTimer * 1f /   Duration);
                GetComponent<UILabel>().text = string.Empty + m_level;
            }
            GetComponent<UILabel>().effectColor = new Color(vectorColor.x, vectorColor.y, vectorColor.z, 1f);
        }
    }
}
