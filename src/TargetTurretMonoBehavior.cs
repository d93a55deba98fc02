/*
 * Freezes the legacy "Timer" animation at 31 seconds by setting its speed to zero when the
 * component starts.
 */
using UnityEngine;

public class TargetTurretMonoBehavior : MonoBehaviour
{
    void Start()
    {
        Initialize();
    }

    void Update()
    {

    }

    public void Initialize()
    {
        animation["Timer"].time = 31.0f;
        animation["Timer"].speed = 0.0f;
        animation.Play("Timer");
    }
}
