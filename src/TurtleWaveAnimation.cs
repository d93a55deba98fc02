/*
 * Each update advances a timer and turns it into a sine phase; the signed sine swings the shell
 * sideways and its absolute value bobs it. The first update records every shell part's rest
 * position and rotation in three parallel lists. Apply offsets each part from that rest pose,
 * never from its current pose, and stopping or disposing applies zero to restore it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Waddle of a walking Turtle, for as long as it is in the unit's list: its shell objects bob up by
/// upDown and rock by angleX/Y/Z degrees, one left-right swing every 2 * phasePeriod seconds and a
/// bob on each step.
/// </summary>
public class TurtleWaveAnimation : UnitAnimation
{
    private readonly float m_upDown;
    private readonly float m_angleX;
    private readonly float m_angleY;
    private readonly float m_angleZ;
    private readonly float m_phasePeriod;

    private float m_timer;
    private List<Transform> m_parts;
    private List<Vector3> m_restPositions;
    private List<Quaternion> m_restRotations;

    public TurtleWaveAnimation(float upDown, float angleX, float angleY, float angleZ, float phasePeriod)
        : base("TurtleWaveAnimation", 0f)
    {
        m_upDown = upDown;
        m_angleX = angleX;
        m_angleY = angleY;
        m_angleZ = angleZ;
        m_phasePeriod = phasePeriod;
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        // Runs once; with no Turtle data it still leaves empty lists, so it is not retried.
        if (m_parts == null)
        {
            CollectParts(unit as Turtle);
        }

        if (m_disposed)
        {
            Apply(0f, 0f);
            return false;
        }

        m_timer += deltaTime;
        // With phasePeriod 0.5, a timer of 0.25 gives π/2 (sin 1, full swing and bob), and 0.5
        // gives π (sin 0, back at rest); a period of 0 keeps the angle at 0, so nothing moves.
        float angle = m_phasePeriod > 0f ? m_timer * Mathf.PI / m_phasePeriod : 0f;
        // The absolute value makes the bob always upward, peaking twice per left-right cycle.
        Apply(Mathf.Sin(angle), Mathf.Abs(Mathf.Sin(angle)));
        return true;
    }

    public override bool Dispose()
    {
        Apply(0f, 0f);
        return base.Dispose();
    }

    private void CollectParts(Turtle turtle)
    {
        m_parts = new List<Transform>();
        m_restPositions = new List<Vector3>();
        m_restRotations = new List<Quaternion>();
        if (turtle == null || turtle.TurtleMono == null || turtle.TurtleMono.TurtleGameObjects == null)
        {
            return;
        }
        foreach (GameObject part in turtle.TurtleMono.TurtleGameObjects)
        {
            if (part == null)
            {
                continue;
            }
            // Null parts are skipped here, so the three lists stay the same length and index
            // together.
            m_parts.Add(part.transform);
            m_restPositions.Add(part.transform.localPosition);
            m_restRotations.Add(part.transform.localRotation);
        }
    }

    private void Apply(float swing, float bob)
    {
        if (m_parts == null)
        {
            return;
        }
        // Multiplied after the rest rotation, so the rock is about each part's own local axes.
        Quaternion rock = Quaternion.Euler(m_angleX * bob, m_angleY * swing, m_angleZ * swing);
        for (int i = 0; i < m_parts.Count; i++)
        {
            if (m_parts[i] == null)
            {
                continue;
            }
            m_parts[i].localPosition = m_restPositions[i] + Vector3.up * (m_upDown * bob);
            m_parts[i].localRotation = m_restRotations[i] * rock;
        }
    }
}
