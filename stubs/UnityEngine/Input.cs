// Stand-in for UnityEngine (engine core): Input - no touch, key or button unless a test sets one
// (SetTouches, SetKey, SetMouseButton, mousePosition); "down"/"up" are worked out frame by frame by EngineLoop; the first
// touch moves mousePosition along, as a device's default mouse simulation does.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    /// <summary>
    /// Has only some of Unity's Touch members: no pressure, radius, type or raw position.
    /// </summary>
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public sealed class Gyroscope
    {
        public bool enabled { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_heldLastFrame = new HashSet<KeyCode>();
        static readonly bool[] s_buttons = new bool[3];
        static readonly bool[] s_buttonsLastFrame = new bool[3];
        static readonly HashSet<KeyCode> s_heldNow = new HashSet<KeyCode>();
        static readonly bool[] s_buttonsNow = new bool[3];
        static Touch[] s_touches = new Touch[0];

        /// <summary>
        /// Settable here so tests can place the pointer; in Unity, Input.mousePosition is
        /// read-only.
        /// </summary>
        public static Vector3 mousePosition { get; set; }

        public static Gyroscope gyro { get; } = new Gyroscope();

        internal static void Reset()
        {
            s_held.Clear();
            s_heldLastFrame.Clear();
            s_heldNow.Clear();
            for (int i = 0; i < s_buttons.Length; i++)
            {
                s_buttons[i] = false;
                s_buttonsLastFrame[i] = false;
                s_buttonsNow[i] = false;
            }
            s_touches = new Touch[0];
            mousePosition = Vector3.zero;
            gyro.enabled = false;
        }

        /// <summary>Start of a frame: what the test holds now becomes this frame's state.</summary>
        internal static void BeginFrame()
        {
            s_heldLastFrame.Clear();
            s_heldLastFrame.UnionWith(s_heldNow);
            s_heldNow.Clear();
            s_heldNow.UnionWith(s_held);
            for (int i = 0; i < s_buttons.Length; i++)
            {
                s_buttonsLastFrame[i] = s_buttonsNow[i];
                s_buttonsNow[i] = s_buttons[i];
            }
        }

        // ---- set by tests ----

        public static void SetKey(KeyCode key, bool held)
        {
            if (held)
            {
                s_held.Add(key);
            }
            else
            {
                s_held.Remove(key);
            }
        }

        public static void SetMouseButton(int button, bool held)
        {
            s_buttons[button] = held;
        }

        public static void SetTouches(params Touch[] touches)
        {
            s_touches = touches ?? new Touch[0];
            if (s_touches.Length > 0)
            {
                mousePosition = s_touches[0].position;
            }
        }

        // ---- read by scripts ----

        public static int touchCount
        {
            get { return s_touches.Length; }
        }

        public static Touch[] touches
        {
            get { return (Touch[])s_touches.Clone(); }
        }

        public static Touch GetTouch(int index)
        {
            return s_touches[index];
        }

        public static bool GetKey(KeyCode key)
        {
            return s_heldNow.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_heldNow.Contains(key) && !s_heldLastFrame.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !s_heldNow.Contains(key) && s_heldLastFrame.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return s_buttonsNow[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return s_buttonsNow[button] && !s_buttonsLastFrame[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return !s_buttonsNow[button] && s_buttonsLastFrame[button];
        }
    }
}
