/*
 * Toggles the login state from one button and keeps its caption in step. A click logs out at once
 * or starts a login, and a login disables the button until FacebookManager raises OnLoginComplete.
 * In offline mode the caption is left alone, and a click resets the offline state instead.
 */
using UnityEngine;

public class FacebookLoginButton : MonoBehaviour
{
    private const string LoginCaption = "Login";
    private const string LogoutCaption = "Logout";

    public GameObject LoginButton;

    private bool m_isWaiting;

    #region Monobehavior callbacks

    private void Start()
    {
        FacebookManager.OnLoginComplete += LoginCompleted;

        // Update caption only if we don't use offline version.
        if (OfflineVersion.IsOffline == false)
        {
            UpdateCaption();
        }
    }


    private void OnDestroy()
    {
        FacebookManager.OnLoginComplete -= LoginCompleted;
    }
    #endregion

    #region Public methods

    /// <summary>
    /// Called by new Ngui Event system
    /// </summary>
    public void OnClickNotified()
    {
        if (OfflineVersion.IsOffline)
        {
            OfflineVersion.Reset();
            return;
        }
        // Clicks while a login started here is pending are ignored.
        if (!m_isWaiting)
        {
    
            if (FB.IsLoggedIn)
            {
                FacebookManager.Logout();
                // Passes false so the caption reads "Login" whatever FB.IsLoggedIn returns at this
                // point.
                UpdateCaption(false);
                FacebookManager.FriendIds.Clear();
                FacebookManager.CallLogOut();
            }
            else
            {
                FacebookManager.Login();
                m_isWaiting = true;
                LoginButton.GetComponentInChildren<UIButton>().isEnabled = false;
            }
        }
    }
    #endregion

    #region Private methods

    /// <summary>
    /// With forceLoggedIn null the caption follows FB.IsLoggedIn; for example, FB.IsLoggedIn true
    /// or a forced true gives "Logout". The null check on LoginButton comes after the caption is
    /// chosen and skips only the label write.
    /// </summary>
    private void UpdateCaption(bool? forceLoggedIn = null)
    {
        var loggedIn = FB.IsLoggedIn;

        if (forceLoggedIn != null)
        {
            loggedIn = forceLoggedIn.Value;
        }
        string caption = (loggedIn == false) ? LoginCaption : LogoutCaption;
        if(LoginButton == null)
            return;
        LoginButton.GetComponentInChildren<UILabel>().text = caption;
    }


    /// <summary>
    /// Callback for detecting login is completed.
    /// </summary>
    private void LoginCompleted()
    {
        // Update label only if we want it.
        if (m_isWaiting)
        {
            // Only logins started from this button change the caption here; a failed login still
            // re-enables the button, and the caption then follows FB.IsLoggedIn.
            UpdateCaption();
            m_isWaiting = false;
            LoginButton.GetComponentInChildren<UIButton>().isEnabled = true;
        }
    }
    #endregion
}
