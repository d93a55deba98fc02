/*
 * Draws a fading ground trail behind a moving laser. AddPoint stores positions 0.5 units apart
 * with interpolated spawn times, Update builds a Vectrosity line once two points exist and then
 * refreshes it, and LateUpdate draws it flat. Colors are recomputed at most every 0.05 s from
 * point ages, and the object destroys itself once its newest point is more than 5 seconds old.
 */
using UnityEngine;
using Vectrosity;
using System.Collections.Generic;

public class BossLaserGroundLines : MonoBehaviour
{
    public Material lineMaterial;

    private float m_lifeTime;
    private List<Vector3> m_points;
    private List<float> m_pointSpawnTime;
    private VectorLine m_line;
    private float m_redrawTimer;

    void CreateLine()
    {
        // If AddPoint has not run yet, this first call only allocates the lists.
        if (m_points == null)
        {
            m_points = new List<Vector3>();
            m_pointSpawnTime = new List<float>();
            return;
        }

        if (m_points.Count < 2)
        {
            return;
        }
        if (m_line == null)
        {
            Color[] colors = new Color[m_points.Count - 1];
            
            m_line = new VectorLine("beamGround", m_points.ToArray(), colors, lineMaterial, 1.2f, LineType.Continuous);

        }
        else
        {
            UpdateLine();
        }
    }

    void UpdateLine()
    {
        m_redrawTimer -= Time.deltaTime;
        if (m_redrawTimer > 0f)
        {
            return;
        }
        else
        {
            m_redrawTimer = 0.05f;
        }

        if (m_lastPointCount != m_points.Count)
        {
            m_line.Resize(m_points.Count);
            m_line.points3 = m_points.ToArray();
        }

        Color[] arrayColors = new Color[m_line.points3.Length - 1];

        for (int j = 0; j < m_line.points3.Length; j++)
        {
            if (arrayColors.Length > j)
            {
                float spawnDuration = 2f;
                // Overall alpha stays 0.7 until the newest point is 1 s old, then falls to 0 at
                // about 1.35 s. The first and last 10 segments also ramp in and out.
                float endAlpha = Mathf.Clamp(0.7f - ((m_lifeTime - m_pointSpawnTime[m_line.points3.Length - 1]) * spawnDuration - 2), 0, 0.7f);
                float endFade = 1f;
                if (j < 10)
                {
                    endFade = (float)j / 10f;
                }
                if (m_line.points3.Length > 10 && j > m_line.points3.Length - 10)
                {
                    endFade = (float)(m_line.points3.Length - j) / 10f;
                }
                float finalAlpha = Mathf.Min(endAlpha, endFade);

                float colorSpeed = 1.2f;
                // Each segment goes from orange to black over about 0.83 s of its own age.
                float color2value = Mathf.Clamp01(1 - ((m_lifeTime - m_pointSpawnTime[j]) * colorSpeed));
                arrayColors[j] = new Color(color2value, color2value * 71 / 255f, 0f, finalAlpha);

            }


        }		

        // The trail removes itself once its newest point is more than 5 seconds old.
        if (m_lifeTime - m_pointSpawnTime[m_line.points3.Length - 1] > 5f)
        {
            VectorLine.Destroy(ref m_line);
            Destroy(gameObject);
            return;
        }

        m_line.SetColors(arrayColors);
    }

    void LateUpdate()
    {
        if (m_line == null)
        {
            return;
        }

        m_line.active = true;
        m_line.Draw3DFlat(0.3f);
    }

    void Update()
    {
        m_lifeTime += Time.deltaTime;
        CreateLine();
    }

    int m_lastPointCount = -1;

    public void AddPoint(Vector3 point)
    {
        if (m_points == null)
        {
            m_points = new List<Vector3>();
            m_pointSpawnTime = new List<float>();
        }
        float minSpace = 0.5f;

        if (m_points.Count == 0)
        {
            m_points.Add(point);
            m_pointSpawnTime.Add(m_lifeTime);
        }

        if (m_points.Count > 0)
        {
            // Fills the gap with points every 0.5 units, with spawn times interpolated the same
            // way. A 1.6-unit gap adds points at 0.5, 1.0 and 1.5 and leaves the last 0.1 for the
            // next call.
            if ((m_points[m_points.Count - 1] - point).magnitude > minSpace)
            {
                float distance = (m_points[m_points.Count - 1] - point).magnitude;
                float save = distance;
                while (distance > minSpace)
                {
                    distance -= minSpace;
                    var newP = m_points[m_points.Count - 1] + (point - m_points[m_points.Count - 1]).normalized * (minSpace);
                    var newS = m_pointSpawnTime[m_points.Count - 1] + (m_lifeTime - m_pointSpawnTime[m_points.Count - 1]) * (minSpace / save);
                    m_points.Add(newP);
                    m_pointSpawnTime.Add(newS);
                }
                // Forces a redraw on the next UpdateLine.
                m_redrawTimer = -1f;
            }
        }
    }
}
