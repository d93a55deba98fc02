/*
 * Puts the message passed to Init into the label.
 */
using UnityEngine;
using SimpleJSON;

public class ServerMaintenance : MonoBehaviour
{
    public UILabel Label;

    public void Init(string message)
    {
        Label.text = message;
    }
}
