/*
 * Loads the LevelCreation scene when FadeFinish is called; a press does nothing.
 */
using UnityEngine;

public class LoginButton : MonoBehaviour
{
    void OnPress(bool isPressed)
    {
    }

    void FadeFinish()
    {
        Application.LoadLevel("LevelCreation");
    }
}
