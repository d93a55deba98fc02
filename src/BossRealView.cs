/*
 * Lets the player spin the rendered boss by dragging horizontally and counts each full turn toward
 * an achievement. OnPress records the drag start and pauses the child AutoRotate. While the button
 * is held, Update buffers recent mouse x positions and passes the drag offset. On release the
 * buffered movement becomes an impulse and rotation resumes. Every frame, Update also adds the
 * rotation speed to a running angle and reports once per 360 degrees in either direction.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossRealView : MonoBehaviour
{
    public BossRender BossRenderer;

    private float m_totalAngleCount = 0;

    /// <summary>
    /// Holds the last ten mouse x samples, one per frame while pressed, and is cleared on release.
    /// </summary>
    private List<float> m_inertia;

    private AutoRotate m_bossAutoRotate;

    private bool m_isPressed;

    private Vector3 m_mouseStartPosition;

    public void Awake()
    {
        m_inertia = new List<float>();
    }

    private void OnPress(bool isPressed)
    {
        if (isPressed && !m_isPressed)
        {
            m_mouseStartPosition = Input.mousePosition;
        }

        if (m_bossAutoRotate == null)
        {
            m_bossAutoRotate = BossRenderer.GetComponentInChildren<AutoRotate>();
        }

        if (isPressed)
        {
            m_bossAutoRotate.Stop();
        }
        else
        {
            // The differences telescope to newest sample minus start x, even after old samples are
            // dropped. Example: start 100, samples 110, 130, 160 → 10 + 20 + 30 = 60. With no
            // samples the impulse is 0.
            float impuls = 0;
            for (int i = 0; i < m_inertia.Count; i++)
            {
                float tmp = m_inertia[i];
                if (i > 0)
                {
                    tmp -= m_inertia[i - 1];
                }
                else
                {
                    tmp -= m_mouseStartPosition.x;
                }

                impuls += tmp;
            }

            m_inertia.Clear();
            m_bossAutoRotate.SetImpuls(impuls);
            m_bossAutoRotate.Play();
        }

        m_isPressed = isPressed;
    }

    public void Update()
    {
        // Runs before the lookup below, so it relies on OnPress having already found the
        // AutoRotate.
        if (m_isPressed)
        {
            m_inertia.Add(Input.mousePosition.x);
            if (m_inertia.Count > 10)
            {
                m_inertia.RemoveAt(0);
            }

            Vector3 outDiff = m_mouseStartPosition - Input.mousePosition;
            m_bossAutoRotate.SetOffset(outDiff.x);
        }

        if (m_bossAutoRotate == null)
        {
            m_bossAutoRotate = BossRenderer.GetComponentInChildren<AutoRotate>();
            if (m_bossAutoRotate == null)
            {
                return;
            }
        }

        m_totalAngleCount += m_bossAutoRotate.GetRotoSpeed();
        // Subtracting a signed 360 keeps the remainder, so 370 becomes 10 and -365 becomes -5, and
        // one crossing is counted per frame.
        if (Mathf.Abs(m_totalAngleCount) >= 360)
        {
            if (SuccesManager.Instance != null)
            {
                SuccesManager.Instance.AddVarData("AP036", 1);
            }

            m_totalAngleCount -= Mathf.Sign(m_totalAngleCount) * 360;
        }
    }
}
