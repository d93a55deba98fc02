using UnityEngine;

/// <summary>
/// Camera of the map scenes (base creation, attack, replay). The map lies in the camera's x/y
/// plane and the zoom is the camera's orthographic size (bigger shows more). Scripts set the
/// position and zoom at once (SetPosition, ForceZoom) or send the camera towards them
/// (SetDestination, SetZoomDestination), which Update does at most MoveSpeedMax / ZoomSpeedMax a
/// second, slowing down on arrival. The scene's owner calls ManualUpdate each frame the player
/// may move the camera: one finger drags the map, two fingers pinch the zoom.
/// </summary>
public class CreationCameraUpdater : MonoBehaviour
{
    public static CreationCameraUpdater Instance;

    /// <summary>
    /// While set, the player's fingers do not move the camera; scripts still do.
    /// </summary>
    public static bool DisableCamera;
    /// <summary>
    /// While set, the zoom may leave ZoomMin..ZoomMax (scripted zooms on the whole map); otherwise
    /// it is held within them.
    /// </summary>
    public static bool DontBlockCamera;
    /// <summary>
    /// True while the camera travels towards a destination or the player drags it.
    /// </summary>
    public static bool CameraMoving;

    /// <summary>
    /// The camera moved; Camera.main when not set.
    /// </summary>
    public Camera MapCamera;
    /// <summary>
    /// World units a second.
    /// </summary>
    public float MoveSpeedMax = 5f;
    /// <summary>
    /// Orthographic size units a second.
    /// </summary>
    public float ZoomSpeedMax = 10f;
    public float ZoomMin = 0.9f;
    public float ZoomMax = 2.5f;

    /// <summary>
    /// Below this distance a move or zoom counts as arrived.
    /// </summary>
    private const float ArrivalDistance = 0.001f;
    /// <summary>
    /// Near the end, the speed is the remaining distance times this, so the camera slows down.
    /// </summary>
    private const float EaseRate = 4f;

    private bool m_hasDestination;
    private Vector3 m_destination;
    private bool m_hasZoomDestination;
    private float m_zoomDestination;
    private bool m_dragging;

    private Camera TargetCamera
    {
        get
        {
            return MapCamera != null ? MapCamera : Camera.main;
        }
    }

    /// <summary>
    /// Puts the camera over position at once (its depth is kept), ending any travel.
    /// </summary>
    public void SetPosition(Vector3 position)
    {
        m_hasDestination = false;
        Camera cam = TargetCamera;
        if (cam == null)
        {
            return;
        }
        cam.transform.position = new Vector3(position.x, position.y, cam.transform.position.z);
    }

    /// <summary>
    /// Sends the camera over position (its depth is kept).
    /// </summary>
    public void SetDestination(Vector3 position)
    {
        m_destination = position;
        m_hasDestination = true;
    }

    /// <summary>
    /// Sets the zoom at once, ending any zoom travel.
    /// </summary>
    public void ForceZoom(float zoom)
    {
        m_hasZoomDestination = false;
        Camera cam = TargetCamera;
        if (cam != null)
        {
            cam.orthographicSize = zoom;
        }
    }

    public void SetZoomDestination(float zoom)
    {
        m_zoomDestination = zoom;
        m_hasZoomDestination = true;
    }

    /// <summary>
    /// The player's fingers: a drag moves the map under the finger, a pinch zooms by the change of
    /// the fingers' distance. Either ends the scripted travel it replaces.
    /// </summary>
    public void ManualUpdate()
    {
        m_dragging = false;
        Camera cam = TargetCamera;
        if (DisableCamera || cam == null)
        {
            return;
        }

        InputsManager inputs = InputsManager.Instance;
        inputs.Update();
        InputsManager.ScreenInput first = inputs.InputScreen0;
        InputsManager.ScreenInput second = inputs.InputScreen1;

        if (first.IsDown && second.IsDown)
        {
            float before = Vector2.Distance(first.Position - first.DeltaPosition, second.Position - second.DeltaPosition);
            float now = Vector2.Distance(first.Position, second.Position);
            if (before > 0f && now > 0f && before != now)
            {
                m_hasZoomDestination = false;
                float zoom = cam.orthographicSize * before / now;
                if (!DontBlockCamera)
                {
                    zoom = Mathf.Clamp(zoom, ZoomMin, ZoomMax);
                }
                cam.orthographicSize = zoom;
            }
        }
        else if (first.IsDown && first.DeltaPosition != Vector2.zero)
        {
            Vector3 from = cam.ScreenToWorldPoint(first.Position - first.DeltaPosition);
            Vector3 to = cam.ScreenToWorldPoint(first.Position);
            Vector3 move = from - to;
            move.z = 0f;
            cam.transform.position += move;
            m_hasDestination = false;
            m_dragging = true;
        }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void Update()
    {
        Camera cam = TargetCamera;
        if (cam == null)
        {
            return;
        }
        float delta = Time.deltaTime;

        if (m_hasDestination)
        {
            Vector3 position = cam.transform.position;
            Vector3 target = new Vector3(m_destination.x, m_destination.y, position.z);
            cam.transform.position = Approach(position, target, MoveSpeedMax, delta);
            if (Vector3.Distance(cam.transform.position, target) < ArrivalDistance)
            {
                cam.transform.position = target;
                m_hasDestination = false;
            }
        }

        float zoom = cam.orthographicSize;
        float zoomTarget = m_hasZoomDestination ? m_zoomDestination : zoom;
        if (!DontBlockCamera)
        {
            zoomTarget = Mathf.Clamp(zoomTarget, ZoomMin, ZoomMax);
        }
        if (zoom != zoomTarget)
        {
            float remaining = Mathf.Abs(zoomTarget - zoom);
            float speed = Mathf.Min(ZoomSpeedMax, remaining * EaseRate);
            zoom = Mathf.MoveTowards(zoom, zoomTarget, Mathf.Max(speed * delta, 0f));
            if (Mathf.Abs(zoomTarget - zoom) < ArrivalDistance)
            {
                zoom = zoomTarget;
            }
            cam.orthographicSize = zoom;
        }
        if (m_hasZoomDestination && zoom == m_zoomDestination)
        {
            m_hasZoomDestination = false;
        }

        CameraMoving = m_hasDestination || m_dragging;
    }

    private static Vector3 Approach(Vector3 position, Vector3 target, float speedMax, float delta)
    {
        float remaining = Vector3.Distance(position, target);
        float speed = Mathf.Min(speedMax, remaining * EaseRate);
        return Vector3.MoveTowards(position, target, speed * delta);
    }
}
