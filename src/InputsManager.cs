using UnityEngine;

/// <summary>
/// State of the first two fingers on the screen (the mouse stands for the first finger when no
/// touch is there), read from the engine's Input once per frame by Update. Scenes call Update
/// through InputsMonoBehaviour or by hand; later calls in the same frame do nothing.
/// </summary>
public class InputsManager
{
    /// <summary>
    /// One finger. Positions are in screen pixels.
    /// </summary>
    public class ScreenInput
    {
        /// <summary>
        /// The finger is on the screen.
        /// </summary>
        public bool IsDown;
        /// <summary>
        /// The finger touched the screen this frame.
        /// </summary>
        public bool OnDown;
        /// <summary>
        /// The finger left the screen this frame.
        /// </summary>
        public bool OnUp;
        /// <summary>
        /// Seconds (real time) since the finger touched the screen; 0 while it is up.
        /// </summary>
        public float PressedTimer;
        public Vector2 Position;
        /// <summary>
        /// Where the finger touched the screen.
        /// </summary>
        public Vector2 PressedPosition;
        /// <summary>
        /// Movement since the previous frame; zero on the frame it touches.
        /// </summary>
        public Vector2 DeltaPosition;

        private float m_pressTime;
        private bool m_ignoreUntilUp;

        /// <summary>
        /// Forgets the current press: the finger counts as up until it is lifted and put down
        /// again, so a touch that closed a popup does not act on what lies under it.
        /// </summary>
        public void Reset()
        {
            m_ignoreUntilUp = IsDown;
            IsDown = false;
            OnDown = false;
            OnUp = false;
            PressedTimer = 0f;
            DeltaPosition = Vector2.zero;
        }

        internal void Update(bool down, Vector2 position)
        {
            if (!down)
            {
                m_ignoreUntilUp = false;
            }
            else if (m_ignoreUntilUp)
            {
                down = false;
            }

            bool wasDown = IsDown;
            OnDown = down && !wasDown;
            OnUp = !down && wasDown;
            IsDown = down;
            if (!down)
            {
                PressedTimer = 0f;
                DeltaPosition = Vector2.zero;
                return;
            }

            float now = Time.realtimeSinceStartup;
            if (OnDown)
            {
                m_pressTime = now;
                PressedPosition = position;
                DeltaPosition = Vector2.zero;
            }
            else
            {
                DeltaPosition = position - Position;
            }
            Position = position;
            PressedTimer = now - m_pressTime;
        }
    }

    private static InputsManager s_instance;

    public static InputsManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new InputsManager();
            }
            return s_instance;
        }
    }

    public readonly ScreenInput InputScreen0 = new ScreenInput();
    public readonly ScreenInput InputScreen1 = new ScreenInput();

    private int m_lastUpdateFrame = -1;

    public void Update()
    {
        if (m_lastUpdateFrame == Time.frameCount)
        {
            return;
        }
        m_lastUpdateFrame = Time.frameCount;

        if (Input.touchCount > 0)
        {
            Touch first = Input.GetTouch(0);
            InputScreen0.Update(IsTouching(first), first.position);
            if (Input.touchCount > 1)
            {
                Touch second = Input.GetTouch(1);
                InputScreen1.Update(IsTouching(second), second.position);
            }
            else
            {
                InputScreen1.Update(false, InputScreen1.Position);
            }
        }
        else
        {
            InputScreen0.Update(Input.GetMouseButton(0), Input.mousePosition);
            InputScreen1.Update(false, InputScreen1.Position);
        }
    }

    /// <summary>
    /// Fingers on the screen now (the pressed mouse button counts as one), whether or not a Reset
    /// hides them from InputScreen0/1.
    /// </summary>
    public int GetRealTouchCount()
    {
        int count = 0;
        for (int i = 0; i < Input.touchCount; ++i)
        {
            if (IsTouching(Input.GetTouch(i)))
            {
                ++count;
            }
        }
        if (count == 0 && Input.GetMouseButton(0))
        {
            count = 1;
        }
        return count;
    }

    private static bool IsTouching(Touch touch)
    {
        return touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
    }
}
