/*
 * Cancel half of a yes/no pair. A click disables the collider, bounces the button, fades and
 * destroys both buttons, then runs the stored Action and plays the "no" sound.
 */
using UnityEngine;

public class ButtonCancel : MonoBehaviour
{
    public GameObject ValidateButton;

    public ButtonValidate.PressedAction Action;

    public void OnClick()
    {
        collider.enabled = false;

        NetworkWrapper.Instance.StartCoroutine(Animation());
    }

    private System.Collections.IEnumerator Animation()
    {
        GenericTool.TweenBumpBounce(this.gameObject, 0.15f, 1f, 0.9f, true);
        yield return new WaitForSeconds(0.2f);

        float duration = 0.25f;
        TweenAlpha.Begin(this.gameObject, duration, 0f);
        Destroy(this.gameObject, duration);

        TweenAlpha.Begin(ValidateButton.gameObject, duration, 0f);
        Destroy(ValidateButton.gameObject, duration);

        Action();
        AudioController.Play("Gui_YesNo_Button_No");
    }
}
