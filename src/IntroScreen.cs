/*
 * Runs at once on Awake: marks the intro done, turns off the gyroscope and loads LevelPlayed if it
 * is set, otherwise the LevelToLoad default.
 */
using UnityEngine;

public class IntroScreen : MonoBehaviour
{
    public string LevelToLoad = "scene_bg_2";
    public Texture2D Texture;

    public static string LevelPlayed;

    public static bool IntroDone;

    void Awake()
    {
        IntroDone = true;
        Input.gyro.enabled = false;
        FadeFinish();
    }

    void FadeFinish()
    {
        if (!string.IsNullOrEmpty(LevelPlayed))
        {
            Application.LoadLevel(LevelPlayed);
        }
        else
        {
            Application.LoadLevel(LevelToLoad);
        }
    }
}
