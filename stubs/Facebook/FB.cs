// Stand-in for the Facebook SDK for Unity (sign-in service): FB, its loader base and callback delegates. Init calls back; Login answers cancelled, unless a test's own call (TestOnlySignInAs) names the user who signs in; API calls answer with an error.
using System.Collections.Generic;
using Facebook;
using UnityEngine;

public delegate void InitDelegate();

public delegate void HideUnityDelegate(bool isUnityShown);

public delegate void FacebookDelegate(FBResult result);

public static class FB
{
    /// <summary>
    /// Base of the platform loaders: a loader names the IFacebook implementation of its platform.
    /// </summary>
    public abstract class CompiledFacebookLoader : MonoBehaviour
    {
        protected abstract IFacebook fb { get; }
    }

    private static string s_account;
    private static string s_userId;

    public static bool IsInitialized { get; private set; }

    /// <summary>True once a login signed the user in, until Logout.</summary>
    public static bool IsLoggedIn
    {
        get { return s_userId != null; }
    }

    public static string UserId
    {
        get { return s_userId ?? string.Empty; }
    }

    /// <summary>The user's id: the server stand-in takes a token for the id it stands for.</summary>
    public static string AccessToken
    {
        get { return s_userId ?? string.Empty; }
    }

    /// <summary>Test only: the logins that follow sign in as this user (null: they are cancelled again).</summary>
    public static void TestOnlySignInAs(string userId)
    {
        s_account = userId;
        s_userId = null;
    }

    /// <summary>Marks the SDK initialised and calls onInitComplete at once. onHideUnity is never called: no dialog is shown.</summary>
    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        IsInitialized = true;
        if (onInitComplete != null)
        {
            onInitComplete();
        }
    }

    /// <summary>The login dialog is cancelled (a result with "cancelled", the user stays logged out), unless a test named who signs in.</summary>
    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        s_userId = s_account;
        Answer(callback, new FBResult(s_userId == null ? "{\"is_logged_in\":false,\"cancelled\":true}" : "{\"is_logged_in\":true}"));
    }

    public static void Logout()
    {
        s_userId = null;
    }

    /// <summary>Every Graph API call fails: there is no Graph service here.</summary>
    public static void API(string query, HttpMethod method, FacebookDelegate callback = null)
    {
        Answer(callback, NotLoggedIn());
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback, WWWForm formData)
    {
        Answer(callback, NotLoggedIn());
    }

    /// <summary>The request dialog is cancelled: the result has no "to" array.</summary>
    public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, string data, string title, FacebookDelegate callback)
    {
        Answer(callback, new FBResult("{\"cancelled\":true}"));
    }

    private static FBResult NotLoggedIn()
    {
        return new FBResult("{\"error\":{\"message\":\"User is not logged in\"}}", "User is not logged in");
    }

    private static void Answer(FacebookDelegate callback, FBResult result)
    {
        // The SDK answers from its own dialog or request, never inside the call: here, in the next frame.
        if (callback != null)
        {
            EngineLoop.Post(() => callback(result));
        }
    }
}
