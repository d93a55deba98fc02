using System.Collections.Generic;
using UnityEngine;
using TouchButton = TactileWars.Button;

/// <summary>
/// The level's interface: the player's touches, the camera over the battlefield and the HUD
/// objects. The ground is the plane y = 0 seen through Camera.main.
/// Touches: a press first goes to the touch buttons under the finger (see ExecuteButtons). A press
/// on one of the player's squads selects it and, while the finger moves, draws its path, which
/// becomes LastLine and the squad's order on release. A stroke that starts off the squads and cuts
/// through one of them divides it in two (when dividing is allowed); any other release sends the
/// selected squad to where the finger left the screen.
/// Camera: Camera.main stays at the followed point plus CameraOffset. It follows the selected squad
/// while the level is played (also in cinematics with ClassicCamMoveInCinematic), or
/// CameraForcedPosition while ForceCameraPosition is set; InitialiseCameraMovement makes the next
/// move take MoveDuration seconds.
/// The level's scene holds it; it is kept in Instance from Awake.
/// </summary>
public class UI : MonoBehaviour
{
    /// <summary>
    /// What the player's touches may do; the level's scripts change it.
    /// </summary>
    public class GameplayInputs
    {
        /// <summary>
        /// Squads may be given orders.
        /// </summary>
        public bool CanMove = true;
        /// <summary>
        /// A path may be drawn from a squad; otherwise a squad only goes straight to a point.
        /// </summary>
        public bool CanDrawLines = true;
        /// <summary>
        /// A stroke through a squad may divide it (once the tech tree allows it too).
        /// </summary>
        public bool CanDivide = true;
    }

    public static UI Instance;

    /// <summary>
    /// Camera of the HUD; the first camera under this object when not set.
    /// </summary>
    public Camera CameraUI;
    public GameObject AnchorTopLeft;
    public GameObject AnchorTopRight;
    public GameObject Victory;
    public GameObject GameOver;
    public GameObject Warning;

    /// <summary>
    /// Touch buttons laid on the HUD; they register themselves from Start to OnDestroy.
    /// </summary>
    public readonly List<TouchButton> ScreenButtons = new List<TouchButton>();
    /// <summary>
    /// Touch buttons standing on the ground; they register themselves from Start to OnDestroy.
    /// </summary>
    public readonly List<TouchButton> WorldButtons = new List<TouchButton>();

    public readonly GameplayInputs InputsGameplay = new GameplayInputs();
    /// <summary>
    /// Kill markers flying to the reserve gauge; initialised in Start, updated every frame.
    /// </summary>
    public readonly FeedbackKillManager FeedbackKillManager = new FeedbackKillManager();

    /// <summary>
    /// The last path given to the selected squad (or its position when it was selected).
    /// </summary>
    public LineNormal LastLine = new LineNormal();

    /// <summary>
    /// Camera position relative to the point it looks at.
    /// </summary>
    public Vector3 CameraOffset;
    /// <summary>
    /// While set the camera is left alone (a script moves it).
    /// </summary>
    public bool DisableCamera;
    /// <summary>
    /// The camera follows the squad during cinematics too.
    /// </summary>
    public bool ClassicCamMoveInCinematic;
    public bool ForceCameraPosition;
    public Vector3 CameraForcedPosition;
    /// <summary>
    /// Seconds the move started by InitialiseCameraMovement takes.
    /// </summary>
    public float MoveDuration = 1f;
    /// <summary>
    /// Out of a timed move, share of the way to its target the camera goes in a second.
    /// </summary>
    public float FollowSpeed = 4f;
    /// <summary>
    /// Seconds FadeCamSize takes.
    /// </summary>
    public float CamSizeFadeDuration = 1f;
    /// <summary>
    /// Ground distance between two points of a drawn path.
    /// </summary>
    public float LinePointSpacing = 1f;

    private bool m_cameraMoving;
    private float m_cameraMoveTime;
    private Vector3 m_cameraMoveStart;

    private bool m_camSizeFading;
    private float m_camSizeTime;
    private float m_camSizeFrom;
    private float m_camSizeTo;

    /// <summary>
    /// Ground points of the stroke in progress, null when none.
    /// </summary>
    private LineNormal m_stroke;
    /// <summary>
    /// Squad whose path is being drawn, null when the stroke started off the squads.
    /// </summary>
    private Squad m_strokeSquad;
    private LineNormal m_drawnLine;

    /// <summary>
    /// Forgets the stroke in progress, so a half-drawn path gives no order.
    /// </summary>
    public void ResetLine()
    {
        m_stroke = null;
        m_strokeSquad = null;
        m_drawnLine = null;
    }

    /// <summary>
    /// Makes the next camera move, from where the camera is now, take MoveDuration seconds.
    /// </summary>
    public void InitialiseCameraMovement()
    {
        Camera cam = Camera.main;
        if (cam == null)
        {
            return;
        }
        m_cameraMoveStart = cam.transform.position - CameraOffset;
        m_cameraMoveTime = 0f;
        m_cameraMoving = true;
    }

    /// <summary>
    /// Puts the camera over position at once.
    /// </summary>
    public void SetCameraPosition(Vector3 position)
    {
        m_cameraMoving = false;
        Camera cam = Camera.main;
        if (cam != null)
        {
            cam.transform.position = position + CameraOffset;
        }
    }

    /// <summary>
    /// Sets the camera's orthographic size at once.
    /// </summary>
    public void SetCamSize(float size)
    {
        m_camSizeFading = false;
        Camera cam = Camera.main;
        if (cam != null)
        {
            cam.orthographicSize = size;
        }
    }

    /// <summary>
    /// Takes the camera's orthographic size to size over CamSizeFadeDuration seconds.
    /// </summary>
    public void FadeCamSize(float size)
    {
        Camera cam = Camera.main;
        if (cam == null)
        {
            return;
        }
        m_camSizeFrom = cam.orthographicSize;
        m_camSizeTo = size;
        m_camSizeTime = 0f;
        m_camSizeFading = true;
    }

    /// <summary>
    /// Selects the player's first squad when none is selected and returns where the selected squad
    /// stands (the origin when the player has none).
    /// </summary>
    public Vector3 ShowCurrentSquad()
    {
        SoldiersManager soldiers = SoldiersManager.Instance;
        Squad squad = soldiers.CurrentSquad;
        if (squad == null)
        {
            squad = soldiers.GetSquad(0, TeamInformations.TeamPlayer);
            if (squad == null)
            {
                return Vector3.zero;
            }
            soldiers.SelectSquad(squad);
        }
        return squad.CenterOfMass;
    }

    /// <summary>
    /// Screen position (pixels) of a world point.
    /// </summary>
    public Vector3 ComputeScreenPosition(Vector3 worldPosition)
    {
        return Camera.main.WorldToScreenPoint(worldPosition);
    }

    private void Awake()
    {
        Instance = this;
        if (CameraUI == null)
        {
            CameraUI = GetComponentInChildren<Camera>();
        }
    }

    private void Start()
    {
        FeedbackKillManager.Initialize();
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
        InputsManager inputs = InputsManager.Instance;
        inputs.Update();
        InputsManager.ScreenInput touch = inputs.InputScreen0;
        bool paused = ClassicGameplay.Instance != null && ClassicGameplay.Instance.GameplayPaused;
        if (paused)
        {
            ResetLine();
        }
        else if (touch.OnDown)
        {
            OnPress(touch.Position);
        }
        else if (touch.IsDown)
        {
            OnDrag(touch.Position);
        }
        else if (touch.OnUp)
        {
            OnRelease();
        }

        FeedbackKillManager.Update();
    }

    private void LateUpdate()
    {
        Camera cam = Camera.main;
        if (cam == null)
        {
            return;
        }
        float delta = Time.deltaTime;

        if (m_camSizeFading)
        {
            m_camSizeTime += delta;
            float t = CamSizeFadeDuration > 0f ? m_camSizeTime / CamSizeFadeDuration : 1f;
            cam.orthographicSize = Mathf.Lerp(m_camSizeFrom, m_camSizeTo, Mathf.SmoothStep(0f, 1f, t));
            m_camSizeFading = t < 1f;
        }

        if (DisableCamera)
        {
            return;
        }

        Vector3 target;
        if (ForceCameraPosition)
        {
            target = CameraForcedPosition;
        }
        else if (FollowsSquad() && SoldiersManager.Instance != null && SoldiersManager.Instance.CurrentSquad != null)
        {
            target = SoldiersManager.Instance.CurrentSquad.CenterOfMass;
        }
        else
        {
            return;
        }

        Vector3 focus = cam.transform.position - CameraOffset;
        if (m_cameraMoving)
        {
            m_cameraMoveTime += delta;
            float t = MoveDuration > 0f ? m_cameraMoveTime / MoveDuration : 1f;
            focus = Vector3.Lerp(m_cameraMoveStart, target, Mathf.SmoothStep(0f, 1f, t));
            m_cameraMoving = t < 1f;
        }
        else
        {
            focus = Vector3.Lerp(focus, target, FollowSpeed * delta);
        }
        cam.transform.position = focus + CameraOffset;
    }

    private bool FollowsSquad()
    {
        ClassicGameplay gameplay = ClassicGameplay.Instance;
        return gameplay == null
            || gameplay.State == ClassicGameplay.GameState.Playing
            || (gameplay.State == ClassicGameplay.GameState.Cinematic && ClassicCamMoveInCinematic);
    }

    /// <summary>
    /// Squads take orders only while the level is played.
    /// </summary>
    private bool CanOrder()
    {
        ClassicGameplay gameplay = ClassicGameplay.Instance;
        return InputsGameplay.CanMove
            && SoldiersManager.Instance != null
            && (gameplay == null || gameplay.State == ClassicGameplay.GameState.Playing);
    }

    private void OnPress(Vector2 screenPosition)
    {
        ResetLine();
        if (ExecuteButtons(screenPosition) || !CanOrder())
        {
            return;
        }

        Vector3 ground;
        if (!GroundPoint(screenPosition, out ground))
        {
            return;
        }
        m_stroke = new LineNormal(ground);
        Squad squad = SoldiersManager.Instance.SquadAtPos(ground, TeamInformations.TeamPlayer);
        if (squad != null)
        {
            SoldiersManager.Instance.SelectSquad(squad);
            m_strokeSquad = squad;
            m_drawnLine = new LineNormal(squad.CenterOfMass);
        }
    }

    private void OnDrag(Vector2 screenPosition)
    {
        Vector3 ground;
        if (m_stroke == null || !GroundPoint(screenPosition, out ground))
        {
            return;
        }
        Vector3 last = m_stroke.GetPosition(m_stroke.PointCount - 1);
        if (Vector3.Distance(last, ground) < LinePointSpacing)
        {
            return;
        }
        m_stroke.AddPoint(new LineNormal.LinePointNormal() { Position = ground });
        if (m_drawnLine != null && InputsGameplay.CanDrawLines)
        {
            m_drawnLine.AddPoint(new LineNormal.LinePointNormal() { Position = ground });
        }
    }

    private void OnRelease()
    {
        LineNormal stroke = m_stroke;
        Squad strokeSquad = m_strokeSquad;
        LineNormal drawnLine = m_drawnLine;
        ResetLine();
        if (stroke == null || !CanOrder())
        {
            return;
        }
        SoldiersManager soldiers = SoldiersManager.Instance;
        Vector3 end = stroke.GetPosition(stroke.PointCount - 1);

        if (strokeSquad != null)
        {
            // A tap on a squad only selects it.
            if (stroke.PointCount < 2)
            {
                return;
            }
            if (InputsGameplay.CanDrawLines)
            {
                LastLine = drawnLine;
                soldiers.MoveSquad(strokeSquad, drawnLine);
                ClassicGameplay.Instance.FirstMoveDone = true;
                return;
            }
        }
        else if (stroke.PointCount > 1 && InputsGameplay.CanDivide && GlobalsVariables.DividEnable)
        {
            Squad cut = CrossedSquad(stroke);
            if (cut != null)
            {
                LineNormal cutLine = new LineNormal(stroke.GetPosition(0));
                cutLine.AddPoint(new LineNormal.LinePointNormal() { Position = end });
                Squad otherSquad;
                soldiers.SplitSquadHalf(cut, cutLine, out otherSquad);
                return;
            }
        }

        Squad current = soldiers.CurrentSquad;
        if (current == null)
        {
            return;
        }
        LineNormal line = new LineNormal(current.CenterOfMass);
        line.AddPoint(new LineNormal.LinePointNormal() { Position = end });
        LastLine = line;
        soldiers.MoveCurrentSquad(end);
        ClassicGameplay.Instance.FirstMoveDone = true;
    }

    /// <summary>
    /// The player's squad a stroke goes through, starting and ending outside it; null when none.
    /// </summary>
    private static Squad CrossedSquad(LineNormal stroke)
    {
        SoldiersManager soldiers = SoldiersManager.Instance;
        int team = TeamInformations.TeamPlayer;
        Squad atEnd = soldiers.SquadAtPos(stroke.GetPosition(stroke.PointCount - 1), team);
        for (int i = 1; i < stroke.PointCount - 1; ++i)
        {
            Squad squad = soldiers.SquadAtPos(stroke.GetPosition(i), team);
            if (squad != null && squad != atEnd)
            {
                return squad;
            }
        }
        return null;
    }

    /// <summary>
    /// Runs the enabled touch button under the finger with the highest Priority (the nearest one
    /// on a tie), and with ExecuteAllSame every other one of that priority under the finger too.
    /// A screen button is hit within Radius pixels of its position plus ButtonOffset on screen, a
    /// world button within Radius ground units. Returns whether a button took the press.
    /// </summary>
    private bool ExecuteButtons(Vector2 screenPosition)
    {
        List<TouchButton> hits = new List<TouchButton>();
        List<float> distances = new List<float>();

        Camera screenCamera = CameraUI != null ? CameraUI : Camera.main;
        if (screenCamera != null)
        {
            foreach (TouchButton button in ScreenButtons)
            {
                if (button == null || !button.Enabled)
                {
                    continue;
                }
                Vector2 buttonPosition = screenCamera.WorldToScreenPoint(button.transform.position + button.ButtonOffset);
                float distance = Vector2.Distance(buttonPosition, screenPosition);
                if (distance <= button.Radius)
                {
                    hits.Add(button);
                    distances.Add(distance);
                }
            }
        }

        Vector3 ground;
        if (GroundPoint(screenPosition, out ground))
        {
            foreach (TouchButton button in WorldButtons)
            {
                if (button == null || !button.Enabled)
                {
                    continue;
                }
                Vector3 offset = button.transform.position + button.ButtonOffset - ground;
                offset.y = 0f;
                float distance = offset.magnitude;
                if (distance <= button.Radius)
                {
                    hits.Add(button);
                    distances.Add(distance);
                }
            }
        }

        if (hits.Count == 0)
        {
            return false;
        }

        int best = 0;
        for (int i = 1; i < hits.Count; ++i)
        {
            if (hits[i].Priority > hits[best].Priority
                || (hits[i].Priority == hits[best].Priority && distances[i] < distances[best]))
            {
                best = i;
            }
        }

        TouchButton first = hits[best];
        first.Execute();
        if (first.ExecuteAllSame)
        {
            for (int i = 0; i < hits.Count; ++i)
            {
                if (i != best && hits[i] != null && hits[i].Priority == first.Priority)
                {
                    hits[i].Execute();
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Where the ray of Camera.main through a screen position meets the ground.
    /// </summary>
    private static bool GroundPoint(Vector2 screenPosition, out Vector3 point)
    {
        point = Vector3.zero;
        Camera cam = Camera.main;
        if (cam == null)
        {
            return false;
        }
        Ray ray = cam.ScreenPointToRay(screenPosition);
        if (Mathf.Abs(ray.direction.y) < 1e-6f)
        {
            return false;
        }
        float distance = -ray.origin.y / ray.direction.y;
        if (distance < 0f)
        {
            return false;
        }
        point = ray.origin + ray.direction * distance;
        return true;
    }
}
