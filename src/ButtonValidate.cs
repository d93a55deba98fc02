/*
 * Confirm half of a yes/no pair. Start plays an appearance sound. A click disables the collider
 * and reports training validation at tutorial step 8. The button then bounces, and both buttons
 * fade and are destroyed before Validate is invoked.
 */
using UnityEngine;

public class ButtonValidate : MonoBehaviour
{
    public GameObject CancelButton;

    public delegate void PressedAction();
    public PressedAction Validate;

    private void Start()
    {
        AudioController.Play("Gui_YesNo_Apparition");
    }

    public void OnClick()
    {
        collider.enabled = false;

        if (GameTools.Player.TutorialStep == 8)
        {
            Analytics.Instance.ValidateTraining();
        }

        NetworkWrapper.Instance.StartCoroutine(Animation());
    }

    private System.Collections.IEnumerator Animation()
    {
        float duration = 0.25f;
        GenericTool.TweenBumpBounce(this.gameObject, 0.15f, 1f, 0.9f, true);
        yield return new WaitForSeconds(0.2f);

        TweenAlpha.Begin(this.gameObject, duration, 0f);
        Destroy(this.gameObject, duration);

        TweenAlpha.Begin(CancelButton.gameObject, duration, 0f);
        Destroy(CancelButton.gameObject, duration);

        // Validate is called directly, so it must be assigned before the button is clicked.
        Validate();
    }
}
