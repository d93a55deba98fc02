/*
 * Behavior-tree node that shakes the main camera for Timer seconds, using random offsets up to
 * Force and roll up to RotationAngle degrees, then restores the camera. The static IsActive flag,
 * shared by every instance, lets only one shake run at a time; a node that starts while another is
 * active succeeds without shaking. UpdateInternal records the camera's starting pose and end time,
 * then hands the work to a coroutine run on ClassicGameplay. Reset is needed before the node
 * records a new pose.
 */
using UnityEngine;
using System.Collections;
using System.ComponentModel;
using System;
using System.Xml.Serialization;

[Serializable, CategorizeClass("Macro")]
public class CameraShake : BehaviorNode
{
    [BrowsableAttribute(false)]
    public static bool IsActive = false;

    #region Member variables
    public float Timer;
    public float Force;
    public float RotationAngle;
    #endregion

    #region Private
    private bool m_initialized = false;
    private float m_timeToEnd;
    private Vector3 m_oldOffset;
    private Vector3 m_initialPosition;
    private float m_oldRotationOffset;
    private Quaternion m_initialRotation;

    #endregion

    #region Properties
    public override Vector2 EditorSize { get { return new Vector2(250, 80); } }
    [XmlIgnore]
    public override Color Color { get { return Color.yellow; } }

    public override string TypeName
    {
        get { return "Camera shake " + Timer; }
    }
    #endregion

    #region Constructor

    public CameraShake()
    {
    }

    public CameraShake(float timer, float force)
    {
        Timer = timer;
        Force = force;
    }

    #endregion

    #region Behavior implementation
    protected override NodeState UpdateInternal()
    {
        //Avoid shaking while being on pause in the tutorial
        if (ClassicGameplay.Instance == null || ClassicGameplay.Instance.State != ClassicGameplay.GameState.Playing)
        {
            // Returning Running keeps the node waiting until the game state is Playing.
            return NodeState.Running;
        }

        if (!m_initialized)
        {
            if (IsActive)
            {
                return NodeState.Success;
            }

            m_initialized = true;

            m_initialPosition = Camera.main.transform.position;
            m_initialRotation = Camera.main.transform.localRotation;

            m_timeToEnd = Time.time + Timer;

            IsActive = true;
        }
        // The coroutine runs on its own after Success is returned; the node does not wait for the
        // shake to end.
        ClassicGameplay.Instance.StartCoroutine(ShakeCam());
        return NodeState.Success;
    }

    IEnumerator ShakeCam()
    {
        while (Time.time < m_timeToEnd)
        {
            Transform cam = Camera.main.transform;
            Vector3 newOffset = new Vector3(UnityEngine.Random.Range(-Force, Force), UnityEngine.Random.Range(-Force, Force), 0);
            float newRotationDeltaAngle = UnityEngine.Random.Range(-RotationAngle, RotationAngle);
            // Last frame's offset and roll are undone before new ones are applied, so the shake
            // never adds up into drift. Example: Force 0.2 gives x and y offsets each in [-0.2,
            // 0.2].
            cam.position = cam.position - m_oldOffset + newOffset;
            cam.Rotate(0, 0, -m_oldRotationOffset);
            cam.Rotate(0, 0, newRotationDeltaAngle);
            m_oldOffset = newOffset;
            m_oldRotationOffset = newRotationDeltaAngle;

            yield return null;
        }

        // The pose recorded at start is restored and the flag is cleared, so the next shake can
        // run.
        Camera.main.transform.position = m_initialPosition;
        Camera.main.transform.localRotation = m_initialRotation;
        IsActive = false;
        yield break;
    }

    public override void Reset()
    {
        // Clears the runtime state so the node can record a fresh pose on its next run.
        m_initialized = false;
        m_oldOffset = Vector3.zero;
        m_oldRotationOffset = 0f;
    }
    #endregion
    #region Copy
    protected override BehaviorNode CopyInternal()
    {
        // Only the configuration is copied; runtime state starts fresh.
        var result = new CameraShake();
        result.Timer = Timer;
        result.Force = Force;
        result.RotationAngle = RotationAngle;
        return result;
    }
    #endregion
}
