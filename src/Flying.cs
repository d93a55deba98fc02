/*
 * Drives the hover motion of one helicopter's FlyingParent while it flies. Each UpdateInternal
 * call clamps the frame delta and lets the tower update its loop sound. It then eases the local
 * height toward a target made of a sine bob, a random offset, the configured maximum height and a
 * decaying lift. Last, it eases the local rotation toward a left or right tilt. ResetRotation asks
 * the tower for a side and queues one side pick through ChangeSide; with repetitive set,
 * UpdateRotation queues another pick each time the tilt is reached, so the helicopter rocks from
 * side to side. FlyingParent must be assigned before any update.
 */
using UnityEngine;

class Flying : HeliPigmetState
{
    #region Fields

    public Transform FlyingParent;
    /// <summary>
    /// Pending side switches: each SetSide call consumes one while the value is positive.
    /// </summary>
    public int ChangeSide = 0;

    /// <summary>
    /// Extra z tilt, set only when the first side is picked from None (toward the tower's
    /// SideDirection) and cleared on each later flip.
    /// </summary>
    private Vector3 BonusAmplitudeRotation = Vector3.zero;
    private State m_state = State.None;
    private float m_flyingTimer = 0.0f;
    /// <summary>
    /// Random height offset, redrawn once per 1/FlyingHeightVariationFrequency seconds.
    /// </summary>
    private float m_currentRandomMove = 0.0f;
    private float m_rotatingTimer = 0.0f;
    /// <summary>
    /// Multiplier on SelfRotationSpeed; it starts at 1 and BackToZero raises it to 7.5, where it
    /// stays.
    /// </summary>
    private float m_speed = 1f;
    private Flying m_flyingState = null;
    /// <summary>
    /// Target Euler angles that UpdateRotation eases toward.
    /// </summary>
    private Vector3 m_currentRotation;
    /// <summary>
    /// Extra lift above MaxFlyingHeight, decayed toward zero by UpdateHeight.
    /// </summary>
    private float m_currentLightHeight;
    private Vector3 m_lastPosition;
    private Vector3 m_lastDirection;
    private RotationSide m_rotationSide = RotationSide.None;
    private bool m_repetitive;

    #region Private Enums

    private enum State
    {
        None = 0,
        GoingDown,
        GoingUp
    }

    private enum RotationSide
    {
        None = 0,
        Left,
        Right
    }

    #endregion

    #endregion

    #region Properties

    /// <summary>
    /// These statics are shared by every Flying instance.
    /// </summary>
    public static Vector3 InitialRotation = new Vector3(30, 45, 0);
    public static Vector3 RotationRight = new Vector3(0, 0, 45);
    public static Vector3 RotationLeft = new Vector3(0, 0, -45);
    private static bool s_initialized = false;

    #endregion

    #region Methods

    public Flying(
        HeliPigment helicopter,
        HeliTower ruche,
        HeliPigmentMonoBehavior helicopterBehavior) : base(helicopter, ruche, helicopterBehavior)
    {
        // Runs on every construction, so the shared RotationRight and RotationLeft take the
        // SelfRotationAmplitude of the most recently built helicopter's behaviour.
        Initialize(helicopterBehavior);
    }

    public void Reset()
    {
        m_state = State.None;
    }

    private Vector3 GetRotation()
    {
        // Only the current z angle is kept, mapped into -180..180 (350 becomes -10); x and y
        // always come from InitialRotation, so the lerp in UpdateRotation starts from that rebuilt
        // angle.
        var rotZ = FlyingParent.transform.localRotation.eulerAngles.z;

        if (rotZ > 180) rotZ -= 360;


        var rot = new Vector3(0f, 0f, rotZ) + InitialRotation;

        return rot;
    }

    /// <summary>
    /// Moves the up the hélico by height units.
    /// </summary>
    public void UpMove(float height)
    {
        // Replaces the lift rather than adding to it; UpdateHeight subtracts
        // SpeedComingBackToHeight per second while it is above zero, so the last step can leave it
        // slightly negative.
        m_currentLightHeight = height;
    }

    public void BackToZero()
    {
        // Targets zero rotation with a 7.5x faster lerp until the next SetSide switch overwrites
        // m_currentRotation.
        m_currentRotation = Vector3.zero;
        m_speed = 7.5f;
    }

    private static void Initialize(HeliPigmentMonoBehavior behavior)
    {
        s_initialized = true;

        RotationRight = new Vector3(0, 0, behavior.SelfRotationAmplitude);
        RotationLeft = new Vector3(0, 0, -behavior.SelfRotationAmplitude);
    }

    public bool UpdateInternal(bool updateHeight = true)
    {
        // A long frame is capped so the delta-driven lerps cannot jump; a 0.1 s frame is treated
        // as 0.032 s.
        var dt = Mathf.Min(0.032f, Time.deltaTime);

        m_ruche.CheckLoopSound(m_helicopter);

        if (updateHeight) UpdateHeight(dt);
        UpdateRotation(dt);

        return false;
    }

    public void ResetRotation(bool repetitive = false)
    {
        // Refreshes the tower's SideDirection before SetSide reads it in its None branch.
        m_ruche.CheckSideDirection();

        m_rotatingTimer = 0;
        // Clearing the side and queueing one switch forces SetSide into the None branch, which
        // picks a side from SideDirection and applies the launch bonus tilt.
        m_rotationSide = RotationSide.None;
        ChangeSide = 1;
        SetSide();

        m_repetitive = repetitive;
    }

    private void UpdateHeight(float delta)
    {
        var dot = m_helicopter.Position - m_lastPosition;
        var forward = dot.normalized;

        m_lastPosition = m_helicopter.Position;

        float offset = (1f - Vector3.Dot(m_lastDirection, forward)) * 30f;

        m_lastDirection = forward;

        m_flyingTimer += delta;

        // The threshold is the period of the height variation; a frequency of 0.5 draws a new
        // random offset every 2 s.
        if (m_flyingTimer > 1f / m_helicopterBehavior.FlyingHeightVariationFrequency)
        {
            m_currentRandomMove = UnityEngine.Random.Range(-1f, 1f) * m_helicopterBehavior.RandomHeightAmplitude;
            m_flyingTimer = 0f;
        }

        if (m_currentLightHeight > 0f)
        {
            m_currentLightHeight -= delta * m_helicopterBehavior.SpeedComingBackToHeight;
        }

        // Target y is sin(realtime × frequency) × RandomHeightAmplitude + random offset +
        // MaxFlyingHeight + lift; the lerp factor is the clamped delta, so each frame covers at
        // most 3.2% of the remaining distance.
        FlyingParent.transform.localPosition = Vector3.Lerp(FlyingParent.transform.localPosition, 
            new Vector3(0f, Mathf.Sin(Time.realtimeSinceStartup * m_helicopterBehavior.FlyingHeightVariationFrequency) * m_helicopterBehavior.RandomHeightAmplitude + m_currentRandomMove + m_helicopterBehavior.MaxFlyingHeight + m_currentLightHeight, 0f), delta);
    }

    private void SetSide()
    {
        if (ChangeSide > 0)
        {
            ChangeSide--;

            // Flipping from one side to the other clears the bonus tilt and re-applies
            // LaunchingHeightGain as lift.
            if (m_rotationSide == RotationSide.Left)
            {
                m_rotationSide = RotationSide.Right;
                BonusAmplitudeRotation.z = 0f;
                UpMove(m_helicopterBehavior.LaunchingHeightGain);

            }
            else if (m_rotationSide == RotationSide.Right)
            {
                m_rotationSide = RotationSide.Left;
                BonusAmplitudeRotation.z = 0f;
                UpMove(m_helicopterBehavior.LaunchingHeightGain);
            }
            else
            {
                // A SideDirection of -1 picks Left with a negative bonus; any other value picks
                // Right with a positive bonus.
                if (m_ruche.SideDirection == -1)
                {
                    m_rotationSide = RotationSide.Left;
                    BonusAmplitudeRotation.z = -m_helicopterBehavior.BonusRotationAmplitudeLaunchingBomb;
                }
                else
                {
                    m_rotationSide = RotationSide.Right;
                    BonusAmplitudeRotation.z = m_helicopterBehavior.BonusRotationAmplitudeLaunchingBomb;
                }
            }

            // Target = side tilt + InitialRotation + bonus; for an amplitude of 45 and a bonus of
            // 10 on the Right, it is (30, 45, 55).
            if (m_rotationSide == RotationSide.Right)
            {
                m_currentRotation = RotationRight + InitialRotation + BonusAmplitudeRotation;
            }
            else if (m_rotationSide == RotationSide.Left)
            {
                m_currentRotation = RotationLeft + InitialRotation + BonusAmplitudeRotation;
            }

            m_rotatingTimer = 0;
        }
    }

    private void UpdateRotation(float delta)
    {
        // Called every frame, but SetSide only acts while a switch is queued.
        SetSide();

        // The lerp factor is delta × SelfRotationSpeed × m_speed; Vector3.Lerp clamps any factor
        // above 1, which then jumps straight to the target.
        FlyingParent.transform.localRotation = Quaternion.Euler(Vector3.Lerp(GetRotation(), m_currentRotation, delta * m_helicopterBehavior.SelfRotationSpeed * m_speed));

        // Once the rotation is within a squared distance of 1 of the target, no switch is pending
        // and repetitive is set, this queues one more switch, so the next frame's SetSide flips
        // the side.
        if (GenericTool.GetDistanceWithoutYSq(GetRotation(), m_currentRotation) < 1f && ChangeSide <= 0 && m_repetitive)
        {
            ChangeSide++;
        }
    }


    #endregion
}
