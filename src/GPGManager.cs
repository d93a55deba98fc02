/*
 * Static front for the Google Play Games plugin; Initialize configures the platform and must run
 * before the other members, which all go through PlayGamesPlatform.Instance. Login authenticates
 * the local user, and LoginCallback records the result in PlayerPrefs and raises OnLoginComplete.
 * It then asks the game server through NetworkWrapper whether this Play Games identity is linked
 * to a game account, possibly offering to switch to it. Achievements are cached for the session,
 * so unlocks are reported once and increments are batched until flushed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

using GooglePlayGames.OurUtils;

internal static class GPGManager
{

    /// <summary>
    /// PlayerPrefs key, set to 1 after a failed login and to 0 after a successful one.
    /// </summary>
    public const string GPGAutoLoginUnactivated = "GPGAutoLoginUnactivated";

    public const string LoggerCategory = "GPGS";

    /// <summary>
    /// Starting with an empty delegate means raising the event never meets a null.
    /// </summary>
    public static event Action OnLoginComplete = delegate { };
    public static event Action OnLogOut = delegate { };

    /// <summary>
    /// Ids already reported as unlocked in this process; the set is lost when the app restarts.
    /// </summary>
    private static readonly Dictionary<string, bool> UnlockedAchievements = new Dictionary<string, bool>();
    /// <summary>
    /// Steps added since the last flush, per achievement id.
    /// </summary>
    private static readonly Dictionary<string, int> PendingIncrements = new Dictionary<string, int>();

    /// <summary>
    /// Linked-account data from the server, kept for GetOldGPGAccount in case the player accepts
    /// the switch.
    /// </summary>
    private static string s_name;
    private static string s_hash;
    private static int s_colorID;

    public static void Initialize(bool withSaveGames)
    {
        PlayGamesClientConfiguration.Builder builder = new PlayGamesClientConfiguration.Builder();

        // The linked-account lookup needs the ID token
        builder = builder.RequestIdToken();

        // Do we need save games ?
        if (withSaveGames)
        {
            builder = builder.EnableSavedGames();
        }

        PlayGamesClientConfiguration config = builder.Build();

        // Initialize play games
        PlayGamesPlatform.InitializeInstance(config);

        // Deactivate plugin logging facility
        PlayGamesPlatform.DebugLogEnabled = false;
    }

    public static void Login()
    {
        // Returns without raising OnLoginComplete when already signed in.
        if (Authenticated)
            return;

        PlayGamesPlatform.Instance.localUser.Authenticate(LoginCallback);
    }

    public static void Logout()
    {
        PlayGamesPlatform.Instance.SignOut();
        if (OnLogOut != null)
        {
            OnLogOut();
        }
    }

    public static bool Authenticated { get { return PlayGamesPlatform.Instance.localUser.authenticated; } }

    public static void PostScoreToLeaderBoard(long score, string boardId)
    {
        PostScoreToLeaderBoard(score, boardId, null);
    }

    public static void PostScoreToLeaderBoard(long score, string boardId, Action<bool> OnScorePosted)
    {
        PlayGamesPlatform.Instance.ReportScore(score, boardId, OnScorePosted);
    }

    public static void ShowAllLeaderBoards()
    {
        PlayGamesPlatform.Instance.ShowLeaderboardUI();
    }

    public static void ShowLeaderBoard(string boardId)
    {
        PlayGamesPlatform.Instance.ShowLeaderboardUI(boardId);
    }

    public static void ShowAchievements()
    {
        PlayGamesPlatform.Instance.ShowAchievementsUI();
    }

    public static void UnlockAchievement(string achievementId)
    {
        UnlockAchievement(achievementId, null);
    }

    public static void UnlockAchievement(string achievementId, Action<bool> onSuccess)
    {
        // When not signed in, nothing is reported or cached, so a later call can still unlock.
        if (!Authenticated)
            return;

        // Already unlocked
        if (UnlockedAchievements.ContainsKey(achievementId))
            return;

        // The id is recorded as soon as the report is sent, not when onSuccess gives the result,
        // so any later call for the same id returns early.
        PlayGamesPlatform.Instance.ReportProgress(achievementId, 100.0f, onSuccess);
        UnlockedAchievements[achievementId] = true;
    }

    public static void IncrementAchievement(string achievementId)
    {
        IncrementAchievement(achievementId, false);
    }

    public static void IncrementAchievement(string achievementId, bool thenFlush)
    {
        IncrementAchievement(achievementId, 1, thenFlush);
    }

    public static void IncrementAchievement(string achievementId, int steps, bool thenFlush)
    {
        // Example: two calls with 1 step each and no flush, then one with 3 steps and thenFlush
        // true, leave 5 pending and send 5 in one request.
        if (PendingIncrements.ContainsKey(achievementId))
            steps += PendingIncrements[achievementId];

        PendingIncrements[achievementId] = steps;

        if (!thenFlush)
            return;

        FlushAchievements();
    }

    public static void FlushAchievements()
    {
        FlushAchievements(null);
    }

    public static void FlushAchievements(Action<bool> onAchievementIncremented)
    {
        // When not signed in, the pending steps stay queued for a later flush.
        if (!Authenticated)
            return;

        foreach (var res in PendingIncrements.Keys)
        {
            PlayGamesPlatform.Instance.IncrementAchievement(res, PendingIncrements[res], onAchievementIncremented);
        }
        // Cleared after the loop, because removing keys while enumerating the dictionary would
        // throw; the callback is invoked once per id.
        PendingIncrements.Clear();
    }

    public static string GetDefaultSaveFileName()
    {
        // The save name is built from the signed-in user's access token.
        return "Save " + GetAccessToken();
    }

    static void LoginCallback(bool success)
    {
        if (success == false)
        {
            Logger.LogError("GPG login failed !", LogLevel.Error, LoggerCategory);

            PlayerPrefs.SetInt(GPGAutoLoginUnactivated, 1);
            return;
        }

        // User is connected
        PlayerPrefs.SetInt(GPGAutoLoginUnactivated, 0);

        // Notify everybody that login is complete.
        if (OnLoginComplete != null)
        {
            OnLoginComplete();
        }

        // Runs after OnLoginComplete, so listeners see the login before the server lookup returns.
        NetworkWrapper.Instance.GetGPGLinkedAccount(GetUserIdToken(), OnGetGPGLinkedAccount);
        PlayGamesHelperObject.RunOnGameThread(LogUserInfos);
    }

    private static void OnGetGPGLinkedAccount(HttpServiceJSONCall.ConnectionState connectionState, SimpleJSON.JSONNode jsonNode)
    {
        
        // A 422 error with a local pseudo set links the current Play Games id to that account;
        // other errors do nothing.
        if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
        {
            if (connectionState.StatusCode == 422 && string.IsNullOrEmpty(GameTools.GetPlayerPseudo()) == false)
            {
                ValidateLinkAccount();
            }
            return;
        }

        // Status 0 means the server returned a linked account; any other status links this Play
        // Games id to the current account instead.
        if (jsonNode["status"].AsInt == 0)
        {
            s_name = (string)jsonNode["name"];
            s_hash = (string)jsonNode["security_hash"];
            s_colorID = jsonNode["color"].AsInt;

            // The popup appears only when the linked name differs from the local pseudo. With no
            // local pseudo the text stays the key "Account_2"; otherwise both translated texts get
            // s_name filled in.
            if (s_name != GameTools.GetPlayerPseudo())
            {
                string presentationText = "Account_2";

                if (string.IsNullOrEmpty(GameTools.GetPlayerPseudo()) == false)
                {
                    // Find the [NAME] param
                    List<string> nameStringParameter = new List<string>();
                    nameStringParameter.Add(s_name);

                    presentationText = TranslationBase.Instance.GetTranslationFor("Account_2");
                    presentationText = UILabelParameters.GetParameterText(presentationText, nameStringParameter);
                    string logoutWarningText = TranslationBase.Instance.GetTranslationFor("Account_3");
                    logoutWarningText = UILabelParameters.GetParameterText(logoutWarningText, nameStringParameter);
                    presentationText += "\n" + logoutWarningText;
                }
                // GetOldGPGAccount is passed as the Yes action.
                NetworkWrapper.Instance.StartCoroutine(GenericPopup.CreatePopup("Warning",
                presentationText, GenericPopup.PopupType.YesNo, GetOldGPGAccount, null, null, 1.0f, new[] { s_name }, null));
            }
        }
        else
        {
            Logger.LogError("OnGetGPGLinkedAccount ERROR ", LogLevel.Log, LoggerCategory);
            ValidateLinkAccount();
        }
    }

    private static void ValidateLinkAccount()
    {
        NetworkWrapper.Instance.SetGooglePlayGamesID(GetUserId());
    }

    /// <summary>
    /// Overwrites the local identity with the linked account's name, hash and color. It then
    /// destroys the NetworkWrapper object and loads the Splash scene, so the game starts again
    /// under that identity.
    /// </summary>
    private static void GetOldGPGAccount()
    {
        Color col = ColorTool.GetColorFromIndex(s_colorID);
        PlayerPrefsX.SetColor("PlayerColor", col);
        PlayerPrefs.SetString("Hash", s_hash);
        PlayerPrefs.SetString("Login", s_name);
        UnityEngine.Object.DestroyImmediate(NetworkWrapper.Instance.gameObject);
        Application.LoadLevel("Splash");
    }

    static void LogUserInfos()
    {
    }

    public static Texture2D GetPortrait()
    {
        // The cast relies on the platform's local user being a PlayGamesLocalUser, as do the
        // accessors below.
        return ((PlayGamesLocalUser)PlayGamesPlatform.Instance.localUser).image;
    }

    #region Accessors

    private static string GetUserIdToken()
    {
        return ((PlayGamesLocalUser)(PlayGamesPlatform.Instance.localUser)).idToken;
    }

    private static string GetUserId()
    {
        return ((PlayGamesLocalUser)(PlayGamesPlatform.Instance.localUser)).id;
    }
    private static string GetEmail()
    {
        return ((PlayGamesLocalUser)(PlayGamesPlatform.Instance.localUser)).Email;
    }
    private static string GetAccessToken()
    {
        return ((PlayGamesLocalUser)(PlayGamesPlatform.Instance.localUser)).accessToken;
    }

    #endregion

}
