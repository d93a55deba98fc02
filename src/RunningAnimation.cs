/*
 * Holds one playing animation for one object and samples its curves each frame. Time is
 * normalized: m_timer runs from 0 to 1 over one cycle and starts negative to express the delay.
 * AnimableObjectAnimations.Update first restores the object's pose from InitialTransformByGo,
 * which the first pass reads as its base, then calls InternalUpdate twice per frame, without and
 * then with secondPass. Only the second call advances time and reports completion.
 */
using UnityEngine;
using System.Xml.Serialization;

public class RunningAnimation
{
    public string EventName;

    GameObject m_go;

    // When applying a directional rotation, we need to reuse initial data
    Vector3 m_orthogonalOfDirection;
    Vector3 m_rightOfDirection;
    // Animation data retrieved
    ObjectPartAnimable m_animablePart;
    float m_timer;
    float m_duration;
    float m_speed;
    float m_userAmplitude;
    bool m_loop;
    public bool Finished = false;
    public bool StopAsked = false;

    public bool AnimationAllowedToFinish { get { return m_animablePart.LoopAllowFinish; } }

    public Transform TransformAnimable { get { return m_go.transform; } }
    public GameObject GameObject { get { return m_go; } }

    /// <summary>
    /// orthogonal is the world axis for OrthogonalIsXAxis rotations. Its counterpart for
    /// OrthogonalIsZAxis is derived once here through GenericTool.QuaternionRotRight.
    /// </summary>
    public RunningAnimation(GameObject go, ObjectPartAnimable animable, float speed, Vector3 orthogonal, float delay = 0.0f, float amplitude = 1.0f)
    {
        m_go = go;
        m_speed = speed;
        m_userAmplitude = amplitude;

        m_animablePart = animable;

        m_duration = animable.Duration;
        m_loop = animable.Loop;

        m_orthogonalOfDirection = orthogonal;
        m_rightOfDirection = GenericTool.QuaternionRotRight * orthogonal;

        // Both delays are in cycle units. With Duration 2, speed 1 and delay 0.5, the timer starts
        // at -0.5 and reaches 0 after one second.
        m_timer = -delay - animable.Delay;
    }

    /// <summary>
    /// Returns true when the animation should be dropped: either its object is gone, or this is the
    /// second pass and it has finished.
    /// </summary>
    public bool InternalUpdate(bool secondPass = false)
    {
        if (m_go == null)
            return true;

        // A looping animation subtracts one cycle and keeps the overshoot, so 1.03 becomes 0.03.
        // Otherwise it clamps to 1 and marks itself finished, so the final pose is still applied
        // this frame before the second pass returns true. StopAsked turns a loop into a one-shot
        // at the next cycle boundary.
        if (m_timer > 1.0f)
        {
            if (m_loop && !StopAsked)
            {
                m_timer -= 1.0f;
            }
            else
            {
                Finished = true;
                m_timer = 1.0f;
            }
        }

        // Each channel runs in exactly one pass: non-additive channels in the first, additive ones
        // in the second.
        if (m_animablePart.Rotation.Enabled && m_animablePart.Rotation.Additive == secondPass)
        {
            Vector3 curveRotation = Vector3.zero; // EulerAngle for the updated frame

            // Absolute channels start from the baseline, so axes without a curve keep their stored
            // value. Additive ones start from zero, so such axes add nothing.
            if (!secondPass)
            {
                curveRotation = AnimableObjectAnimations.InitialTransformByGo[m_go].localRotation.eulerAngles;
            }

            // A curve counts only with at least two keys. Each value is curve(t) × user amplitude
            // × curve Amplitude + Offset; for example, 0.5 × 2 × 10 + 5 = 15 degrees.
            if (m_animablePart.Rotation.CurveX.Curve.keys.Length > 1)
            {
                curveRotation.x = m_animablePart.Rotation.CurveX.Curve.Evaluate(m_timer) * m_userAmplitude * m_animablePart.Rotation.CurveX.Amplitude + m_animablePart.Rotation.CurveX.Offset;
            }

            if (m_animablePart.Rotation.CurveY.Curve.keys.Length > 1)
            {
                curveRotation.y = m_animablePart.Rotation.CurveY.Curve.Evaluate(m_timer) * m_userAmplitude * m_animablePart.Rotation.CurveY.Amplitude + m_animablePart.Rotation.CurveY.Offset;
            }

            if (m_animablePart.Rotation.CurveZ.Curve.keys.Length > 1)
            {
                curveRotation.z = m_animablePart.Rotation.CurveZ.Curve.Evaluate(m_timer) * m_userAmplitude * m_animablePart.Rotation.CurveZ.Amplitude + m_animablePart.Rotation.CurveZ.Offset;
            }

            // The directional modes rotate the world rotation about a fixed world axis by the x or
            // z angle. The rotation is multiplied on the left, so it turns in world space.
            // OrthogonalIsXAxis wins if both flags are set.
            if (m_animablePart.Rotation.OrthogonalIsXAxis || m_animablePart.Rotation.OrthogonalIsZAxis)
            {
                if (m_animablePart.Rotation.OrthogonalIsXAxis)
                {
                    m_go.transform.rotation = Quaternion.AngleAxis(curveRotation.x, m_orthogonalOfDirection) * m_go.transform.rotation;
                }
                else
                {
                    m_go.transform.rotation = Quaternion.AngleAxis(curveRotation.z, m_rightOfDirection) * m_go.transform.rotation;
                }
            }
            else if (!m_animablePart.Rotation.Additive && !secondPass)
            {
                // Absolute rotation replaces the local rotation outright with the
                // baseline-plus-curve angles.
                m_go.transform.localRotation = Quaternion.Euler(curveRotation);
            }
            else
            {
                // Additive rotation adds Euler angles to the current local rotation, stacking onto
                // whatever the first pass produced.
                m_go.transform.localRotation = Quaternion.Euler(m_go.transform.localRotation.eulerAngles + curveRotation);
            }
        }

        if (m_animablePart.Position.Enabled && m_animablePart.Position.Additive == secondPass)
        {
            Vector3 curvePosition = Vector3.zero;

            if (!secondPass)
            {
                curvePosition = AnimableObjectAnimations.InitialTransformByGo[m_go].localPosition;
            }

            if (m_animablePart.Position.CurveX.Curve.keys.Length > 1)
            {
                curvePosition.x = m_animablePart.Position.CurveX.Curve.Evaluate(m_timer) * m_userAmplitude * m_animablePart.Position.CurveX.Amplitude + m_animablePart.Position.CurveX.Offset;
            }

            if (m_animablePart.Position.CurveY.Curve.keys.Length > 1)
            {
                curvePosition.y = m_animablePart.Position.CurveY.Curve.Evaluate(m_timer) * m_userAmplitude * m_animablePart.Position.CurveY.Amplitude + m_animablePart.Position.CurveY.Offset;
            }

            if (m_animablePart.Position.CurveZ.Curve.keys.Length > 1)
            {
                curvePosition.z = m_animablePart.Position.CurveZ.Curve.Evaluate(m_timer) * m_userAmplitude * m_animablePart.Position.CurveZ.Amplitude + m_animablePart.Position.CurveZ.Offset;
            }

            // With UseLocalAxis, the x, y and z values become offsets along the object's current
            // right, up and forward vectors.
            if (m_animablePart.Position.UseLocalAxis)
            {
                curvePosition = m_go.transform.right * curvePosition.x + m_go.transform.up * curvePosition.y + m_go.transform.forward * curvePosition.z;               
            }

            // Absolute position replaces localPosition; additive position adds onto the pose the
            // first pass left.
            if (!m_animablePart.Position.Additive && !secondPass)
            {
                m_go.transform.localPosition = curvePosition;
            }
            else
            {
                m_go.transform.localPosition += curvePosition;
            }
        }

        if (m_animablePart.Scale.Enabled && m_animablePart.Scale.Additive == secondPass)
        {
            Vector3 curveScale = Vector3.zero;

            if (!secondPass)
            {
                curveScale = AnimableObjectAnimations.InitialTransformByGo[m_go].localScale;
            }

            if (m_animablePart.Scale.CurveX.Curve.keys.Length > 1)
            {
                curveScale.x = m_animablePart.Scale.CurveX.Curve.Evaluate(m_timer) * m_userAmplitude * m_animablePart.Scale.CurveX.Amplitude + m_animablePart.Scale.CurveX.Offset;
            }

            if (m_animablePart.Scale.CurveY.Curve.keys.Length > 1)
            {
                curveScale.y = m_animablePart.Scale.CurveY.Curve.Evaluate(m_timer) * m_userAmplitude * m_animablePart.Scale.CurveY.Amplitude + m_animablePart.Scale.CurveY.Offset;
            }

            if (m_animablePart.Scale.CurveZ.Curve.keys.Length > 1)
            {
                curveScale.z = m_animablePart.Scale.CurveZ.Curve.Evaluate(m_timer) * m_userAmplitude * m_animablePart.Scale.CurveZ.Amplitude + m_animablePart.Scale.CurveZ.Offset;
            }

            // Same rule for scale: an additive x of 0.2 grows the scale by 0.2 rather than
            // multiplying it.
            if (!m_animablePart.Scale.Additive && !secondPass)
            {
                m_go.transform.localScale = curveScale;
            }
            else
            {
                m_go.transform.localScale += curveScale;
            }
        }

        if (m_animablePart.UVPosition.Enabled)
        {
            float x = 0;
            float y = 0;

            if (m_animablePart.UVPosition.CurveX.Curve.keys.Length > 1)
            {
                x = m_animablePart.UVPosition.CurveX.Curve.Evaluate(m_timer) * m_userAmplitude * m_animablePart.UVPosition.CurveX.Amplitude + m_animablePart.UVPosition.CurveX.Offset;
            }

            if (m_animablePart.UVPosition.CurveY.Curve.keys.Length > 1)
            {
                y = m_animablePart.UVPosition.CurveY.Curve.Evaluate(m_timer) * m_userAmplitude * m_animablePart.UVPosition.CurveY.Amplitude + m_animablePart.UVPosition.CurveY.Offset;
            }
        }
        
        // Returning here on the first pass means time advances once per frame, not twice.
        if (!secondPass)
        {
            return false;
        }

        // Advances by elapsed cycles. With speed 1 and Duration 2 at 60 frames per second, each
        // frame adds about 0.0083, so one cycle takes 120 frames.
        m_timer += Time.deltaTime * m_speed / m_duration;

        return (Finished);
    }

    /// <summary>
    /// Identity check used by AnimationRunning and StopAnimation to match on the animated object.
    /// </summary>
    public bool TargetIs(GameObject target)
    {
        if (m_go.Equals(target))
            return true;

        return false;
    }
}
