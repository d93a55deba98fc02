// Stand-in for NGUI (UI toolkit): UICamera, the camera script that turns touches into UI events; it keeps the shared input flags.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>
    /// While true, touches are not sent to the UI.
    /// </summary>
    public static bool DisableTouch;
    /// <summary>
    /// True while a text input has the keyboard focus.
    /// </summary>
    public static bool inputHasFocus;
}
