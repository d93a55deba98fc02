/*
 * Loads the ChooseAttack scene as soon as the button is pressed down.
 */
using UnityEngine;

public class ButtonAttack : MonoBehaviour
{
    void OnPress(bool isPressed)
    {
        if (!isPressed) return;

        Application.LoadLevel("ChooseAttack");
    }
}
