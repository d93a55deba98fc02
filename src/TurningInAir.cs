/*
 * A helicopter state that circles CenterPosition at Radius by moving the helicopter's destination
 * along the circle on each update. The first update after construction or Reset takes the start
 * angle from the helicopter's offset to the center, shifted by π/4 plus RotationSide × π/4.
 * UpdateInternal returns true once TimePerCircle seconds have passed.
 */
using UnityEngine;

public class TurningInAir : HeliPigmetState
{
    public Vector3 CenterPosition;

    public float Radius;

    public float TimePerCircle;

    public float RotationSpeed = 1f;

    private int m_turningIndex;

    private float m_turningAngle;

    private bool m_initialized;

    private float m_initialTurningAngle;

    private float m_turningTimer;

    public TurningInAir(HeliPigment helicopter, HeliTower ruche, HeliPigmentMonoBehavior helicopterBehavior)
        : base(helicopter, ruche, helicopterBehavior)
    {
    }

    public void Reset()
    {
        // The start angle is recomputed on the next update and m_turningTimer restarts from zero.
        m_initialized = false;
        m_turningTimer = 0f;
    }

    public bool UpdateInternal()
    {
        if (!m_initialized)
        {
            Vector3 vector = m_helicopter.Position - CenterPosition;
            m_initialTurningAngle = Mathf.Atan2(vector.x, vector.z) + (float)Mathf.PI / 4f + m_ruche.RotationSide * (float)Mathf.PI / 4f;
            m_initialized = true;
        }

        m_turningTimer += Time.deltaTime * 1f;
        // The angle grows with the elapsed fraction of a circle, scaled by RotationSpeed, the
        // helicopter-to-behaviour speed ratio and ProgressCircleSpeed over Radius; with all of
        // these at 1 it advances 2π per TimePerCircle.
        m_turningAngle = m_initialTurningAngle + RotationSpeed * (m_turningTimer / TimePerCircle * 2f * (float)Mathf.PI) * m_helicopter.FlyingSpeed / m_helicopterBehavior.FlyingSpeed * m_helicopterBehavior.ProgressCircleSpeed / Radius;
        m_helicopter.Destination = CenterPosition + new Vector3(Mathf.Cos(m_turningAngle), 0f, Mathf.Sin(m_turningAngle)) * Radius;
        if (m_turningTimer > TimePerCircle)
        {
            return true;
        }

        return false;
    }
}
