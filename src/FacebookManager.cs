/*
 * Wraps the Facebook SDK for the game: initialization, login with email, publish and friends
 * permissions, fetching the friend list, app-request invites, and linking the Facebook identity to
 * a game-server account. Public entry points call the SDK, and its callbacks raise the static
 * events and pass results on to NetworkWrapper, SocialManager or popups. A successful login starts
 * both a linked-account lookup on the server and a friends request. The static fields hold the
 * last friend list and the account details from the lookup, so GetOldFacebookAccount only has data
 * after OnGetFacebookLinkedAccount has filled them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook;
using Json = Facebook.MiniJSON.Json;
using Encoding = System.Text.Encoding;
using Convert = System.Convert;
using JSONNode = SimpleJSON.JSONNode;
using IDictionary = System.Collections.IDictionary;
using JSONArray = SimpleJSON.JSONArray;

internal static class FacebookManager {

    #region Params

    /// <summary>
    /// One list reused across fetches: PopulateFriendIds clears and refills it, and Logout clears
    /// it. FriendIds returns this same list, so callers see it change in place.
    /// </summary>
    private static  readonly List<SocialFriend> s_friendIds = new List<SocialFriend>();
    /// <summary>
    /// Latched by the first CheckLinkedAccount call, so the Facebook ID is sent from there at most
    /// once per run.
    /// </summary>
    private static bool s_checkAccountDone;
    /// <summary>
    /// Account details from the linked-account lookup, kept until the user accepts the popup that
    /// applies them.
    /// </summary>
    private static int s_colorID;
    private static string s_hash;
    private static string s_name;

    #endregion

    #region Events

    /// <summary>
    /// Each event starts with an empty delegate, so raising it never throws when nothing has
    /// subscribed.
    /// </summary>
    public static event Action OnInitComplete = delegate { };
    public static event Action OnLoginComplete = delegate { };
    public static event Action OnLogOut = delegate { };
    public static event Action OnGetFriendsComplete = delegate { };
    #endregion

    #region accessors

    public static List<SocialFriend> FriendIds {
        get { return s_friendIds; }
    }

    public static string MyPictureURL {
        // Graph profile-picture address for the current user; for example, user ID 42 gives
        // .../42/picture.
        get { return "https://graph.facebook.com/" + FB.UserId + "/picture"; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Work is only done when the SDK is not yet initialized; an already initialized SDK is left
    /// alone, logged in or not.
    /// </summary>
    public static void Initialize() {
        if(!FB.IsInitialized) {
            FB.Init(InitCallback, OnHideUnity);
        }
        else if(FB.IsLoggedIn) {

        }
    }

    public static void Login() {
        // Logging out first makes every login start from a signed-out state.
        FB.Logout();
        FB.Login("email,publish_actions,user_friends", LoginCallback);
    }

    public static void Logout() {
        FB.Logout();
        // The cache is cleared before OnLogOut fires, so handlers see an empty FriendIds.
        s_friendIds.Clear();
        OnLogOut();
    }

    public static void GetFriends() {
        FB.API("/me/friends?fields=id,name", HttpMethod.GET, GetFriendsCallback);
    }

    #endregion

    #region CallBacks

    private static void InitCallback() {
        // A session that survives init raises OnLoginComplete and fetches friends, but unlike
        // LoginCallback it skips the linked-account lookup.
        if(FB.IsLoggedIn) {
            OnLoginComplete();
            GetFriends();
        }
    }

    internal static void InviteFriends() {
        if(!FB.IsLoggedIn) {
            // Without a session the call only starts a login; the invite has to be requested again
            // afterwards.
            FacebookManager.Login();
        }
        else {
            // No recipients, filters or data are passed, so the SDK shows its own friend picker;
            // the reply goes to Callback.
            FB.AppRequest(
            "Hey join me on Tactile Wars !",
            null,
            null,
            null,
            string.Empty,
            string.Empty,
            Callback);
        }
    }

    static void  Callback (FBResult result) {
		// Counts the recipient IDs in "to"; a reply without that array returns early. Three
		// invited friends report 3 to the server and lower InviteRemaining by 3.
		JSONNode jsonObject = JSONNode.Parse(result.Text);
        var toArray = jsonObject["to"] as JSONArray;
        if(toArray == null) return;
        int count = toArray.Count;
        NetworkWrapper.Instance.InviteFriends(count, FriendsInvited);
		GameTools.Player.InviteRemaining -= count;

	}
    static void FriendsInvited(HttpServiceJSONCall.ConnectionState connectionState, JSONNode jsonNode)
    {
        if(connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error) return;
        // "won" from the server is added to PrismToAdd, and any positive value hides the ranking.
        int nbFriendInvitedWhoPlay = jsonNode["won"].AsInt;
        ScoringLevel.PrismToAdd += nbFriendInvitedWhoPlay;
        if(nbFriendInvitedWhoPlay > 0)  
            LevelCreation.Instance.HideRanking();

    }

    private static void OnHideUnity(bool isGameShown) {
    }

    private static void LoginCallback(FBResult result) {
        // Recorded for every login attempt, whether or not it succeeds.
        Analytics.Instance.FacebookConnect();
        if(string.IsNullOrEmpty(result.Error) && FB.IsLoggedIn) {
            OnLoginComplete();
            // The access token goes to the server; the reply is handled by
            // OnGetFacebookLinkedAccount.
            NetworkWrapper.Instance.GetFacebookLinkedAccount(FB.AccessToken, OnGetFacebookLinkedAccount);
            GetFriends();
        }
        else{
            // A failed or cancelled login is reported too, then falls back to reading cloud data
            // through the iOS native listener, if one is present.
            OnLoginComplete();
            GetCloudData();
        }
    }
    public static void CheckLinkedAccount()
    {
        if (s_checkAccountDone)
            return;
        s_checkAccountDone = true;
        NetworkWrapper.Instance.SetFacebookID(FB.UserId);
    }

    /// <summary>
    /// Returns false when the listener object or its component is absent, otherwise the result of
    /// ReadCloudDatas.
    /// </summary>
    public static bool GetCloudData()
    {
        GameObject nativeListener = GameObject.Find("IOSNativeListener");
        
        if (nativeListener != null)
        {
            IOSNativeListener iosNativeListener = nativeListener.GetComponent<IOSNativeListener>();
            if (iosNativeListener != null)
            {
                return iosNativeListener.ReadCloudDatas();
            }
        }
        return false;
    }
    /// <summary>
    /// Yes action of the Account_1 popup; unlike CheckLinkedAccount it is not latched.
    /// </summary>
    static void ValidateLinkAccount()
    {
        NetworkWrapper.Instance.SetFacebookID(FB.UserId);
    }

    static void OnGetFacebookLinkedAccount(HttpServiceJSONCall.ConnectionState connectionState, JSONNode jsonNode)
    {
        if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
        {
            // Only a 422 with a local pseudonym offers to link; other errors are dropped silently.
            if (connectionState.StatusCode == 422
                && !string.IsNullOrEmpty(GameTools.GetPlayerPseudo()))
                NetworkWrapper.Instance.StartCoroutine(GenericPopup.CreatePopup("Warning", "Account_1", GenericPopup.PopupType.YesNo, ValidateLinkAccount, null, null, 1f, new string[] { GameTools.GetPlayerPseudo() }));
            return;
        }

        // Status 0 stores the returned account and, if its name differs from the local pseudonym,
        // asks whether to switch to it; a matching name does nothing more.
        if (jsonNode["status"].AsInt == 0)
        {
            s_name = (string)jsonNode["name"];
            s_hash = (string)jsonNode["security_hash"];
            s_colorID = jsonNode["color"].AsInt;
            if (s_name != GameTools.GetPlayerPseudo())
            {
                string content = "Account_2";
                // With no local pseudonym the popup gets the raw key Account_2; otherwise it gets
                // translated Account_2 and Account_3, both filled with s_name and joined by a
                // newline.
                if (!string.IsNullOrEmpty(GameTools.GetPlayerPseudo()))
                {
                    List<string> parameters = new List<string>();
                    parameters.Add(s_name);
                    content = TranslationBase.Instance.GetTranslationFor("Account_2");
                    content = UILabelParameters.GetParameterText(content, parameters);

                    string contentTemp = TranslationBase.Instance.GetTranslationFor("Account_3");
                    contentTemp = UILabelParameters.GetParameterText(contentTemp, parameters);
                    content += "\n" + contentTemp;
                }
                NetworkWrapper.Instance.StartCoroutine(GenericPopup.CreatePopup("Warning", content, GenericPopup.PopupType.YesNo, GetOldFacebookAccount, null, null, 1f, new string[] { s_name }));
            }
        }
        else 
        {
            // Any nonzero status is logged, then handled like the 422 case by offering to link.
            Logger.LogError("OnGetFacebookLinkedAccount ERROR ", default(LogLevel), "Facebook");
            NetworkWrapper.Instance.StartCoroutine(GenericPopup.CreatePopup("Warning", "Account_1", GenericPopup.PopupType.YesNo, ValidateLinkAccount, null, null, 1f, new string[] { GameTools.GetPlayerPseudo() }));
        }
        
           
    }

    static void  GetOldFacebookAccount()
    {
        // Credentials are saved to prefs before NetworkWrapper is destroyed and Splash is
        // reloaded, so the restarted game reads the switched account.
        Color newColor = ColorTool.GetColorFromIndex(s_colorID);
        PlayerPrefsX.SetColor("PlayerColor", newColor);
        PlayerPrefs.SetString("Hash", s_hash);
        PlayerPrefs.SetString("Login", s_name);

        UnityEngine.Object.DestroyImmediate(NetworkWrapper.Instance.gameObject);
        Application.LoadLevel("Splash");
    }


    private static void GetFriendsCallback(FBResult result) {
        // On error parsing is skipped and the previous list kept, but OnGetFriendsComplete still
        // fires so listeners are not left waiting.
        if(string.IsNullOrEmpty(result.Error)) {
            PopulateFriendIds(result.Text);
        }
        OnGetFriendsComplete();
    }

    private static void PopulateFriendIds(string response) {
        // Replaces rather than appends; each record must carry a string "id". The whole list is
        // then handed to SocialManager if one exists.
        s_friendIds.Clear();
        foreach(var record in DeserializeJSONFriends(response)) {
            Dictionary<string, object> recordDict = (Dictionary<string, object>) record;
            s_friendIds.Add(new SocialFriend("FACEBOOK", (string)recordDict["id"]));
            Debug.Log("FRIEND RECIEVED : " + (string)recordDict["id"]);
        }
        GameObject sm = GameObject.Find("SocialManager");
        if(sm != null) {
            SocialManager socialManager = sm.GetComponent<SocialManager>();
            if(socialManager != null) {
                socialManager.AddFriend(s_friendIds);
            }
        }
    }
    private static List<object> DeserializeJSONFriends(string response) {
        var responseObject = Json.Deserialize(response) as Dictionary<string, object>;
        object dataResponseObject;
        List<object> dataResponse = new List<object>();
        // A response without a "data" key yields an empty list.
        if(responseObject.TryGetValue("data", out dataResponseObject)) {
            dataResponse = (List<object>)dataResponseObject;
        }
        return dataResponse;
    }

    /// <summary>
    /// Only raises OnGetFriendsComplete; the session and friend list stay as they are.
    /// </summary>
    internal static void CallLogOut() {
        OnGetFriendsComplete();
    }

    #endregion
}
