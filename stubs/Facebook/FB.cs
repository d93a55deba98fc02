// Stand-in for the Facebook SDK for Unity (sign-in service): FB, its loader base and callback delegates. Init calls back; the user is never logged in; Login answers cancelled and API calls answer with an error.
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

    public static bool IsInitialized { get; private set; }

    /// <summary>Always false: nobody is ever signed in here.</summary>
    public static bool IsLoggedIn
    {
        get { return false; }
    }

    public static string UserId
    {
        get { return string.Empty; }
    }

    public static string AccessToken
    {
        get { return string.Empty; }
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

    /// <summary>The login dialog is cancelled: the callback gets a result with "cancelled" and the user stays logged out.</summary>
    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        Answer(callback, new FBResult("{\"is_logged_in\":false,\"cancelled\":true}"));
    }

    public static void Logout()
    {
    }

    /// <summary>Every Graph API call fails: nobody is logged in.</summary>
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
