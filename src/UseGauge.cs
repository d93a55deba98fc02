/*
 * Spends the gameplay reserve on press and ignores the release.
 */
using UnityEngine;

public class UseGauge : MonoBehaviour 
{
    public void OnPress(bool isPressed)
    {
        if (!isPressed)
            return;

        ClassicGameplay.Instance.UseReserve();
    }
}
