/*
 * Posts a screenshot of the current screen to the logged-in user's photos, logging in first when
 * needed. OnClick disables the button and sets m_isWaiting. The upload then starts at once, or
 * from LoginCompleted once FacebookManager reports the login. ScreenShotTaken clears the flag and
 * re-enables the button.
 */
using System.Collections;
using UnityEngine;

public class FacebookFeedButton : MonoBehaviour
{
    public GameObject FeedButton;

    /// <summary>
    /// True from a click until the upload finishes or the login fails; LoginCompleted uses it to
    /// ignore logins this button did not start.
    /// </summary>
    private bool m_isWaiting;

    #region Monobhevior callbacks

    public void Start()
    {
        // Catch notification when login is completed
        FacebookManager.OnLoginComplete += LoginCompleted;
    }
    #endregion

    /// <summary>
    /// Called by new Ngui Event system
    /// </summary>
    public void OnClick()
    {
        if (!FB.IsLoggedIn)
        {
            FacebookManager.Login();
        }
        else
        {
            StartCoroutine(TakeScreenshot());
        }

        m_isWaiting = true;

        FeedButton.GetComponentInChildren<UIButton>().isEnabled = false;
    }

    /// <summary>
    /// The event is static, so without removing the handler it would still call into this destroyed
    /// component.
    /// </summary>
    private void OnDestroy()
    {
        FacebookManager.OnLoginComplete -= LoginCompleted;
    }

    /// <summary>
    /// Related to FacebookManager status
    /// </summary>
    private void LoginCompleted()
    {
        if (!m_isWaiting)
            return;
        // Login can finish without success; then the flag is cleared and the button re-enabled
        // with no upload.
        if (FB.IsLoggedIn)
        {
            StartCoroutine(TakeScreenshot());
        }
        else
        {
            m_isWaiting = false;
            FeedButton.GetComponentInChildren<UIButton>().isEnabled = true;
        }
    }

    #region Screenshot

    private IEnumerator TakeScreenshot()
    {
        // ReadPixels copies the current frame buffer, so waiting until the frame is fully rendered
        // makes the capture match what is shown.
        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;
        var tex = new Texture2D(width, height, TextureFormat.RGB24, false);

        // Read screen contents into the texture
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();
        byte[] screenshot = tex.EncodeToPNG();

        var wwwForm = new WWWForm();
        wwwForm.AddBinaryData("image", screenshot, "InteractiveConsole.png");
        wwwForm.AddField("message", "J'ai obtenu un super score sur Evvidor Wars!");

        FB.API("me/photos", Facebook.HttpMethod.POST, ScreenShotTaken, wwwForm);
    }

    /// <summary>
    /// Runs whether or not the post succeeded, since result is not inspected.
    /// </summary>
    private void ScreenShotTaken(FBResult result)
    {
        m_isWaiting = false;
        FeedButton.GetComponentInChildren<UIButton>().isEnabled = true;
    }
    #endregion
}
