/*
 * Sends JSON-shaped calls to game web services through BestHTTP and hands each result to a
 * caller-supplied callback of (ConnectionState, JSONNode). The public entry points pick a base
 * address. They then either AES-encrypt a JSON body and send it as one "q=" form value, or send
 * the raw parameters as form fields with an API key header. Each request is wrapped in a nested
 * request type that carries the callback, target and payload, so the shared completion handler can
 * resend it with a higher try count after timeouts or non-2xx replies. The same handler raises
 * update-needed, login-already-used and connection-trouble popups, and keeps an error count that
 * is shared across requests.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using BestHTTP;
using HttpServiceJSONCall;
using SimpleJSON;
using UnityEngine;
using Object = UnityEngine.Object;

namespace HttpServiceJSONCall
{
public class JSONService
{
    /// <summary>
    /// Put before the escaped ciphertext so the encrypted body reads as a single form field; it is
    /// used only on the encrypted paths.
    /// </summary>
    public const string QueryString = "q=";
    /// <summary>
    /// HTTP Upgrade Required; CallCallback and Dispatch (through the JSON "status" field) both
    /// answer it by opening the update popup, with no callback and no retry.
    /// </summary>
    const int UPDATE_NEEDED = 426;
    const int WRONG_TOKEN = 409;
    /// <summary>
    /// On this HTTP status CallCallback shows the login-already-used popup and stops without
    /// calling back or retrying.
    /// </summary>
    const int WRONG_SESSION_DEVICE = 410;
    /// <summary>
    /// For this status the failed reply body is still parsed and passed to the callback, so the
    /// caller can read what the server returned.
    /// </summary>
    const int CANT_BUY = 602;
    /// <summary>
    /// Value of the JSON "status" field that Dispatch treats as success; any other present value is
    /// reported as Error.
    /// </summary>
    const int STATUS_OK = 0;
    const string Key = "YOUR_AES_KEY";
    const string KEYIV = "YOUR_AES_IV";

    /// <summary>
    /// Reset to 0 by ExecuteRequest on each execution.
    /// </summary>
    public float CurrentRequestTimer;
    public List<JSONResponse> Responses;
    public List<JSONRequest> Request = new List<JSONRequest>();
    /// <summary>
    /// ExecuteRequest sets this to false and Dispatch sets it back to true.
    /// </summary>
    public bool RequestAvailable = true;
    public int Token;
    /// <summary>
    /// Dispatch removes a finished request from this map when it had no exception.
    /// </summary>
    readonly Dictionary<HTTPRequest, JSONRequest> m_requests = new Dictionary<HTTPRequest, JSONRequest>();
    private HTTPRequestContainer m_currentRequest;
    private JSONRequest m_requestError;
    /// <summary>
    /// Escapes the AES output so the ciphertext can be carried as a form value.
    /// </summary>
    private FastEscaper m_escaper = new FastEscaper();
    /// <summary>
    /// When true, CallInternal leaves out the session_device parameter; it is exposed through
    /// DisableSessionDevice.
    /// </summary>
    private bool m_disableSessionDevice = false;

    /// <summary>
    /// Adds game_version and, unless disabled, session_device, then serialises everything to a JSON
    /// object string. The target is plain concatenation, e.g. base "A/" plus "Player/Get" gives
    /// "A/Player/Get". Encrypted calls send "q=" plus the escaped ciphertext as the raw body.
    /// Unencrypted calls send the caller's original parameters, without the two added ones, as form
    /// fields with the API key header.
    /// </summary>
    private void CallInternal(string serverAdresse, bool encrypt, bool forceGetMethod, string methodUrl, Action<ConnectionState, JSONNode> action, params KeyValuePair<string, object>[] parameters)
    {
        // Copied into a new list so that appending the extra keys leaves the caller's array
        // untouched.
        List<KeyValuePair<string, object>> listparam = new List<KeyValuePair<string, object>>(parameters);
        listparam.Add(new KeyValuePair<string, object>("game_version", CurrentBundleVersion.Version));
        if (!m_disableSessionDevice)
            listparam.Add(new KeyValuePair<string, object>("session_device", SystemInfo.deviceUniqueIdentifier));

        string url = serverAdresse + methodUrl;
        string valuePost = JsonFromParameters(listparam.ToArray()).ToString();
        string cryptedValue = encrypt ? EncryptionTool.AES_encrypt(valuePost): valuePost;
        string escapedValue = m_escaper.Escape(cryptedValue);
        string valueToSend = encrypt ? QueryString + escapedValue : escapedValue;

        // The raw-body overload marks the request Crypted through its default argument, and that
        // flag later decides whether a successful reply is AES-decrypted.
        if (encrypt)
            HTTPSendRequest(action, url, valueToSend, CallCallback, false, forceGetMethod);
        else
            HTTPSendRequest(action, url, CallCallback, true, forceGetMethod, parameters);
    }

    /// <summary>
    /// Completion handler for every request sent from this class. It checks three cases in order:
    /// transport failure (timeout or error state), then a missing or non-2xx response, then
    /// success. On failure the callback first receives an Error state, and it can set CancelRetry
    /// on that state to stop the automatic resend.
    /// </summary>
    private void CallCallback(HTTPRequest originalRequest, HTTPResponse response)
    {
        // Completions that arrive after the network wrapper is gone are dropped, because the steps
        // below use its instance to start coroutines and, on resend, to read settings.
        if (!NetworkWrapper.InstanceExists)
            return;
        // Both send helpers create HTTPRequestContainer with this handler, so the cast recovers
        // the stored callback and payload.
        HTTPRequestContainer request = originalRequest as HTTPRequestContainer;
        string methodUrl = request.MethodUrl;
        Action<ConnectionState, JSONNode> action = request.Action;
        string parameters = request.Parameters;

        //Gestion des Timeout
        if ((originalRequest.State == HTTPRequestStates.ConnectionTimedOut ||
            originalRequest.State == HTTPRequestStates.TimedOut || originalRequest.State == HTTPRequestStates.Error))
        {
            //Abort et on renvoi la requete
            originalRequest.Abort();
            if (originalRequest.Exception != null)
            {
                // Only timeouts that carry an exception raise the shared error count.
                m_errorsCount++;
                UnityEngine.Logger.LogError("TIMEOUT :" + originalRequest.Exception + originalRequest.State + " " + action + " " + request.TryIndex + " " + methodUrl, LogLevel.Warning, "Network");
            }
            else
            {
                UnityEngine.Logger.LogError("TIMEOUT :" + originalRequest.State + " " + action + " " + request.TryIndex + " " + methodUrl, LogLevel.Warning, "Network");
            }
            if (action != null)
            {
                ConnectionState timeoutState = new ConnectionState() { Status = ConnectionStateStatus.Error };
                // The callback sees Error with null data before any retry; if it sets CancelRetry,
                // the method returns here and the error count stays as it is.
                action.Invoke(timeoutState, null);
                if (timeoutState.CancelRetry)
                    return;
            }


            // A resend needs fewer than 10 prior tries and fewer than 3 exception-backed timeouts
            // summed across requests. E.g. TryIndex 4 with m_errorsCount 2 is resent as try 5.
            // Once m_errorsCount reaches 3, the request is dropped and the count goes back to 0.
            if (request.TryIndex < 10 && m_errorsCount < 3)
                ResendRequest(request);
            else
            {
                m_errorsCount = 0;
                // The connection-trouble popup is spawned only when none exists yet and no
                // ClassicGameplay instance is present.
                if (ConnectionTroubles.Instance == null && ClassicGameplay.Instance == null)
                {
                    AudioController.Play("Gui_Warning_Opening");
                    // Spawned at (-5000, 5000), then named and kept across scene loads with
                    // DontDestroyOnLoad.
                    GameObject connection = (GameObject)GameObjectExtension.Instantiate("ConnectionTroubles", new Vector3(-5000, 5000, 0), Quaternion.identity);
                    ConnectionTroubles.Instance.PictureConnection.gameObject.SetActive(true);

                    connection.name = "ConnectionTroubles";
                    Object.DontDestroyOnLoad(connection);
                    NetworkWrapper.Instance.StartCoroutine(StopBlackScreen());
                }
                UnityEngine.Logger.LogError("GIVE UP send request " + methodUrl, LogLevel.Warning, "Network");
            }
            return;
        }


        // A missing reply, or any status outside 200..204, counts as failure; e.g. 302 or 500
        // lands here, while 200, 201 and 204 do not.
        if (response == null || response.StatusCode > 204 || response.StatusCode < 200)
        {
            if (response != null)
            {
                if (response.StatusCode == WRONG_SESSION_DEVICE)
                {
                    UnityEngine.Logger.LogError("WRONG_SESSION_DEVICE" + methodUrl, LogLevel.Warning, "Network");
                    ShowLoginAlreadyUsed();
                    return;
                }
                if (response.StatusCode == UPDATE_NEEDED)
                {
                    ShowUpdateNeeded();
                    return;
                }
                string str = response.DataAsText;
                // On this error path the body is decrypted only to be logged; IsCrypted skips
                // decryption for Shop/Buy URLs.
                if (IsCrypted(request))
                {
                    str = EncryptionTool.AES_decrypt(str);
                    UnityEngine.Logger.LogError((originalRequest as HTTPRequestContainer).MethodUrl + " " + (originalRequest as HTTPRequestContainer).Parameters +
                        str + " "  + response.StatusCode, LogLevel.Warning, "NONE");
                }
            }
            else
            {
                UnityEngine.Logger.LogError((originalRequest as HTTPRequestContainer).MethodUrl + " " + (originalRequest as HTTPRequestContainer).Parameters +
                    "OMG NOOOOOOO NO RESPONSE", LogLevel.Warning, "NONE");
            }
            UnityEngine.Logger.LogError("TIMEOUT" + originalRequest.State + " " + methodUrl, LogLevel.Warning, "NONE");
            // A 404 ends handling without a callback or a retry.
            if (response != null && response.StatusCode == 404)
            {
                return;
            }
            if (action != null)
            {
                if (response != null)
                    UnityEngine.Logger.LogError((originalRequest as HTTPRequestContainer).MethodUrl + " " + (originalRequest as HTTPRequestContainer).Parameters + 
                        "REQUEST FAILED " + response.StatusCode + response.Message + " " + response.DataAsText, LogLevel.Warning, "NONE");
                else
                    UnityEngine.Logger.LogError((originalRequest as HTTPRequestContainer).MethodUrl + " " + (originalRequest as HTTPRequestContainer).Parameters +
                        "REQUEST FAILED ", LogLevel.Warning, "NONE");
                ConnectionState state = new ConnectionState { Status = ConnectionStateStatus.Error };
                if (response != null)
                    state.StatusCode = response.StatusCode;
                if (response != null && response.StatusCode == CANT_BUY)
                    action.Invoke(state, JSON.Parse(response.DataAsText));
                else
                    action.Invoke(state, null);
                if (state.CancelRetry)
                {
                    // Cancelling also removes a connection-trouble popup that is flagged
                    // AutoDestroy.
                    if (ConnectionTroubles.Instance != null && ConnectionTroubles.Instance.AutoDestroy)
                    {
                        Object.Destroy(ConnectionTroubles.Instance.gameObject);
                    }
                    return;
                }
            }

            // Only the try count limits this branch, and TryIndex also counts resends from the
            // timeout branch. Tries 0 through 10 give at most 11 sends before it gives up.
            if (request.TryIndex < 10)
                ResendRequest(request);
            else
                UnityEngine.Logger.LogError("GIVE UP send request " + methodUrl, LogLevel.Warning, "NONE");
            return;
        }

        if (originalRequest.Exception == null && originalRequest.Response != null)
        {
            // A successful reply clears any auto-destroying connection-trouble popup.
            if (ConnectionTroubles.Instance != null && ConnectionTroubles.Instance.AutoDestroy)
            {
                Object.Destroy(ConnectionTroubles.Instance.gameObject);
            }
            string str = originalRequest.Response.DataAsText;
            // Uses the Crypted flag directly here, unlike the error path, which goes through
            // IsCrypted.
            if (request.Crypted)
            {
                str = EncryptionTool.AES_decrypt(str);
            }
            JSONNode ret = null;
            // Parsing happens when there is body text, or when the status is exactly 200 even with
            // an empty body; a 204 with an empty body calls nothing back.
            if (!string.IsNullOrEmpty(str) || response.StatusCode == 200)
            {
                ret = JSON.Parse(str);
                if (action != null)
                {
                    action.Invoke(new ConnectionState { Status = ConnectionStateStatus.OK }, ret);
                }
            }
            else if (response != null && response.StatusCode == 204)
            {

            }
            else
            {
                // Reached only with an empty body and a status of 201, 202 or 203; the callback
                // gets Error with null.
                UnityEngine.Logger.LogError("str is null ! ERROR", LogLevel.Error, "Network");
                if (action != null)
                {
                    action.Invoke(new ConnectionState { Status = ConnectionStateStatus.Error }, null);
                }
            }
        }
        else
        {

            String log = string.Empty;
            if (originalRequest.Exception != null)
                log = originalRequest.Exception.ToString();
            UnityEngine.Logger.LogError("WWWJSONRequest Error: " + log + " " +
                methodUrl + " " + parameters, LogLevel.Warning, "NONE");
            if (action != null)
            {
                // The exception text reaches the JSONNode parameter through SimpleJSON's implicit
                // string conversion.
                action.Invoke(new ConnectionState { Status = ConnectionStateStatus.Error }, log);
            }
        }
    }

    /// <summary>
    /// Builds a JSONRequest with Crypted false, so ExecuteRequest takes its plain branch: a GET
    /// with the API key header and the caller's parameters as form fields. The added game_version
    /// and session_device values only go into the JSONRequest's Parameters array, because the
    /// original parameters are what get passed on.
    /// </summary>
    public void CallShop(string methodUrl, Action<ConnectionState, JSONNode> action, params KeyValuePair<string, object>[] parameters)
    {
        List<KeyValuePair<string, object>> listparam = new List<KeyValuePair<string, object>>(parameters);
        listparam.Add(new KeyValuePair<string, object>("game_version", CurrentBundleVersion.Version));
        listparam.Add(new KeyValuePair<string, object>("session_device", SystemInfo.deviceUniqueIdentifier));
        string url = "https://api.tactilewars.example/json/Pelnerix/v2/" + methodUrl;
        var jsonRequest = new JSONRequest
        {
            MethodUrl = url,
            Action = action,
            Parameters = listparam.ToArray(),
            Crypted = false
        };
        ExecuteRequest(jsonRequest, url, action, parameters);
    }

     public void Call(string methodUrl, Action<ConnectionState, JSONNode> action, params KeyValuePair<string, object>[] parameters)
     {
         // Whether to encrypt is read from NetworkWrapper on every call, and POST is never forced
         // to GET here.
         bool encrypt = NetworkWrapper.GetEncryption();
         CallInternal("https://api.tactilewars.example/json/TactileWars/v1/", encrypt, false, methodUrl, action, parameters);
     }
    
     /// <summary>
     /// Same path as Call, but against the shop base address, with the caller choosing encryption
     /// and whether to force GET.
     /// </summary>
     public void CallShopAdress(string methodUrl, bool encrypt, bool forceGet, Action<ConnectionState, JSONNode> action, params KeyValuePair<string, object>[] parameters)
     {
         CallInternal("https://api.tactilewars.example/json/Pelnerix/v2/", encrypt, forceGet, methodUrl, action, parameters);
     }

    /// <summary>
    /// Counts the attempt on the JSONRequest, marks the service busy until Dispatch frees it, and
    /// resets the timer. Crypted requests go as POST with "q=" plus escaped ciphertext and no API
    /// key. Plain ones return early through the form overload as GET with the API key.
    /// </summary>
    public void ExecuteRequest(JSONRequest jsonRequest, string methodUrl, Action<ConnectionState, JSONNode> action, params KeyValuePair<string, object>[] parameters)
    {
        jsonRequest.RequestCount++;
        RequestAvailable = false;
        CurrentRequestTimer = 0;
        var postvar = JsonFromParameters(parameters).ToString();
        var log = methodUrl + " " + postvar;
        string valuePost = string.Empty;
        bool addAPIKey = false;
        bool forceGetMethode = false;
        if (jsonRequest.Crypted)
        {
            string postData = EncryptionTool.AES_encrypt(postvar);
            //escaping
            string escaped = m_escaper.Escape(postData);
            valuePost = QueryString + escaped;

            log += "\n" + valuePost;

        }
        else
        {
            addAPIKey = true;
            forceGetMethode = true;
            HTTPSendRequest(action, methodUrl, CallCallback, addAPIKey, forceGetMethode, parameters);
            return;
        }

        HTTPSendRequest(action, methodUrl, valuePost, CallCallback, addAPIKey, forceGetMethode, jsonRequest.Crypted);
    }

    /// <summary>
    /// Handles a finished JSONResponse. It frees RequestAvailable first, decrypts when Crypted,
    /// then checks the JSON "status" field. A status of 426 opens the update popup with no
    /// callback, another non-zero status gives Error with the parsed JSON, and 0 or no status gives
    /// OK. An empty body gives Error with null, and a transport exception gives Error with its
    /// text.
    /// </summary>
    public void Dispatch(JSONResponse response)
    {
        RequestAvailable = true;
        {
            var www = response.WWW;
            if (www != null)
            {
                string str = www.DataAsText;
                string jsonstr = str;
                if (response.Crypted)
                {
                    jsonstr = EncryptionTool.AES_decrypt(str);
                }
                if (www.baseRequest.Exception == null)
                {
                    m_requests.Remove(www.baseRequest);

                    if (ConnectionTroubles.Instance != null && ConnectionTroubles.Instance.AutoDestroy)
                    {
                        Object.Destroy(ConnectionTroubles.Instance.gameObject);
                    }

                    JSONNode json = null;
                    if (!string.IsNullOrEmpty(jsonstr))
                    {
                        json = JSON.Parse(jsonstr);
                        // int.Parse throws FormatException if "status" is not an integer string.
                        if (json != null && json["status"] != null && int.Parse(json["status"]) == UPDATE_NEEDED)
                        {
                            ShowUpdateNeeded();
                            www.Dispose();
                            return;
                        }
                        else if (json != null && json["status"] != null && int.Parse(json["status"]) != STATUS_OK)
                        {

                            int status = int.Parse(json["status"]);
                            UnityEngine.Logger.LogError(www.baseRequest.Uri + " status : " + status, LogLevel.Warning, "NONE");
                            if (response.Action != null)
                                response.Action.Invoke(new ConnectionState { Status = ConnectionStateStatus.Error }, json);
                            www.Dispose();
                            return;
                        }
                        else
                        {
                            if (response.Action != null)
                                response.Action.Invoke(new ConnectionState { Status = ConnectionStateStatus.OK }, json);
                        }
                    }
                    else
                    {
                        if (response.Action != null)
                            response.Action.Invoke(new ConnectionState { Status = ConnectionStateStatus.Error }, null);
                    }
                }
                else
                {
                    UnityEngine.Logger.LogError("WWWJSONRequest Error: " + www.baseRequest.Exception, LogLevel.Warning, "NONE");
                    if (response.Action != null)
                        response.Action.Invoke(new ConnectionState { Status = ConnectionStateStatus.Error }, www.baseRequest.Exception.ToString());
                }
                // The response is disposed on the paths that don't return early; those paths
                // dispose it themselves first.
                www.Dispose();
            }
        }
    }

    /// <summary>
    /// Sends valuePost as UTF-8 bytes in the body. It stores on the container everything
    /// ResendRequest needs (callback, URL, body, API key flag, method, Crypted, try index), so a
    /// retry repeats the same request with the next try number. GET is used only when forced,
    /// otherwise POST.
    /// </summary>
    private HTTPRequestContainer HTTPSendRequest(Action<ConnectionState, JSONNode> action, string completeMethodUrl, string valuePost, OnRequestFinishedDelegate callback, bool addAPIKey, bool forceGetMethode, bool crypted = true, int tryIndex = 0)
    {
        HTTPMethods httpMethode = HTTPMethods.Post;
        if (forceGetMethode)
        {
            httpMethode = HTTPMethods.Get;
        }
        HTTPRequestContainer request = new HTTPRequestContainer(new Uri(completeMethodUrl), httpMethode, callback);
        request.TryIndex = tryIndex;
        request.TimeRequestStart = Time.realtimeSinceStartup;
        request.CustomCertificationValidator += CustomCertificationValidator;
        request.Action = action;
        request.MethodUrl = completeMethodUrl;
        request.ValuePost = valuePost;
        request.AddAPIKey = addAPIKey;
        request.ForceGetMethod = forceGetMethode;
        request.Crypted = crypted;

        request.SetHeader("Content-Type", "application/x-www-form-urlencoded");
        // Tell the server wa are ok with gzip, it is transparent on the response
        request.SetHeader("Accept-Encoding", "gzip");

        //Test only 
        if ( NetworkWrapper.Instance.TestDataBases)
            request.SetHeader("X-Test", "True");
        
        
        if (addAPIKey)
        {
            request.SetHeader("APIKEY", NetworkWrapper.Instance.ApiKey);
        }

        request.UseAlternateSSL = true;
        // TimeSpan(days, hours, minutes, seconds) here means 20 seconds for both the connect and
        // the overall timeout.
        request.ConnectTimeout = new TimeSpan(0, 0, 0, 20);
        request.Timeout = new TimeSpan(0, 0, 0, 20);
        request.DisableCache = true;
        request.DisableRetry = false;
        request.RawData = System.Text.Encoding.UTF8.GetBytes(valuePost);
        request.Send();
        return request;
    }
    
    /// <summary>
    /// Sends the parameters as form fields instead of a raw body. FormParameters stays on the
    /// container, so ResendRequest chooses this overload again. TryIndex is not set here; a retry
    /// assigns it on the returned object.
    /// </summary>
    private HTTPRequestContainer HTTPSendRequest(Action<ConnectionState, JSONNode> action, string completeMethodUrl, OnRequestFinishedDelegate callback, bool addAPIKey, bool forceGetMethode, params KeyValuePair<string, object>[] parameters)
    {
        HTTPMethods httpMethode = HTTPMethods.Post;
        if (forceGetMethode)
        {
            httpMethode = HTTPMethods.Get;
        }
        HTTPRequestContainer request = new HTTPRequestContainer(new Uri(completeMethodUrl), httpMethode, callback);
        request.TimeRequestStart = Time.realtimeSinceStartup;
        request.CustomCertificationValidator += CustomCertificationValidator;
        request.Action = action;
        request.MethodUrl = completeMethodUrl;
        request.AddAPIKey = addAPIKey;
        request.ForceGetMethod = forceGetMethode;
        request.FormParameters = parameters;

        request.SetHeader("Content-Type", "application/x-www-form-urlencoded");
        // Tell the server wa are ok with gzip, it is transparent on the response
        request.SetHeader("Accept-Encoding", "gzip");

        //Test only 
        if (NetworkWrapper.Instance.TestDataBases)
            request.SetHeader("X-Test", "True");


        if (addAPIKey)
        {
            request.SetHeader("APIKEY", NetworkWrapper.Instance.ApiKey);
        }


        // A null value becomes the text "NULL". A nested KeyValuePair array becomes one field
        // holding JSON object text, with ints kept numeric and JSONNode values added under their
        // own Name. Any other value uses ToString.
        foreach (KeyValuePair<string, object> parameter in parameters)
        {
            if (parameter.Value == null)
                request.AddField( parameter.Key.ToString(), "NULL" );
            else if (parameter.Value.GetType() == typeof(KeyValuePair<string, object>[]))
            {
                JSONClass JSONRoot = new JSONClass();
                KeyValuePair<string, object>[] data = (KeyValuePair<string, object>[])parameter.Value;
                JSONClass tmp = new JSONClass();
                foreach (var d in data)
                {
                    if (d.Value == null)
                        tmp[d.Key] = "NULL";
                    else if (d.Value.GetType() == typeof (int))
                        tmp[d.Key].AsInt = (int) d.Value;
                    else if (d.Value is JSONNode)
                    {
                        var json = d.Value as JSONNode;
                        tmp.Add(json.Name, json);
                    }
                    else
                        tmp[d.Key] = d.Value.ToString();
                }
                // The object's JSON text is stored in a wrapper node and read back through the
                // implicit string conversion to get the field value.
                JSONRoot[parameter.Key] = tmp.ToString();
                JSONRoot[parameter.Key].DontEscape = true;
                string value = JSONRoot[parameter.Key];
                if (value != null)
                    request.AddField( parameter.Key.ToString(), value );
            }
            else
            {
                var value = parameter.Value.ToString();
                if (value != null)
                    request.AddField( parameter.Key.ToString(), value );
            }
        }


        // Form requests are marked plain, so their successful replies are never decrypted.
        request.Crypted = false;
        request.UseAlternateSSL = true;
        request.ConnectTimeout = new TimeSpan(0, 0, 0, 20);
        request.Timeout = new TimeSpan(0, 0, 0, 20);
        request.DisableCache = true;
        request.DisableRetry = false;
        request.Send();
        return request;
    }
    

    /// <summary>
    /// A null certificate is rejected. Otherwise the certificate is checked by building a new chain
    /// with default policy, and the chain BestHTTP passes in is ignored; it must also be issued for
    /// the request's host.
    /// </summary>
    private bool CustomCertificationValidator(HTTPRequest request, X509Certificate certificate, X509Chain chain)
    {
        if (certificate == null)
            return false;
        X509Chain verifier = new X509Chain();
        X509Certificate2 serverCertificate = new X509Certificate2(certificate);
        return verifier.Build(serverCertificate) && serverCertificate.MatchesHostname(request.Uri.Host);
    }

    /// <summary>
    /// Turns key/value pairs into one JSON object. A null value becomes the string "NULL", an int
    /// stays numeric, and a JSONNode is added under its own Name, not the pair's key. A nested pair
    /// array becomes JSON text stored as a string with DontEscape set, and anything else uses
    /// ToString. E.g. ("id", 5) and ("name", null) give id as the number 5 and name as "NULL".
    /// </summary>
    public static JSONClass JsonFromParameters(KeyValuePair<string, object>[] parameters)
    {
        var param = new JSONClass();
        foreach (var p in parameters)
        {
            if (p.Value == null)
                param[p.Key] = "NULL";
            else if (p.Value.GetType() == typeof(int))
                param[p.Key].AsInt = (int)p.Value;
            else if (p.Value.GetType() == typeof(List<string>))
            {
                List<string> json = (List<string>)p.Value;
                JSONArray vals = new JSONArray();
                foreach (string val in json)
                {
                    if (p.Value == null)
                        param[p.Key] = "NULL";
                    else
                        vals["id"] = val;
                }
                param[p.Key] = vals.ToString();
                param[p.Key].DontEscape = true;
            }
            else if (p.Value is JSONNode)
            {
                var json = p.Value as JSONNode;
                param.Add(json.Name, json);
            }
            else if (p.Value.GetType() == typeof(KeyValuePair<string, object>[]))
            {
                KeyValuePair<string, object>[] data = (KeyValuePair<string, object>[])p.Value;
                JSONClass tmp = new JSONClass();
                foreach (var d in data)
                {
                    if (d.Value == null)
                        tmp[d.Key] = "NULL";
                    else if (d.Value.GetType() == typeof (int))
                        tmp[d.Key].AsInt = (int) d.Value;
                    else if (d.Value is JSONNode)
                    {
                        var json = d.Value as JSONNode;
                        tmp.Add(json.Name, json);
                    }
                    else
                        tmp[d.Key] = d.Value.ToString();
                }
                param[p.Key] = tmp.ToString();
                param[p.Key].DontEscape = true;
            }
            else
                param[p.Key] = p.Value.ToString();
        }
        return param;
    }


    /// <summary>
    /// Spawns the popup only when GameObject.Find (which sees active objects only) finds none with
    /// this name, so repeated replies of the same kind show a single popup; the name is set to
    /// match that lookup.
    /// </summary>
    private void ShowLoginAlreadyUsed()
    {
        GameObject loginObj = GameObject.Find("PopupLoginAlreadyUsed");

        if (loginObj == null)
        {
            UnityEngine.Logger.LogError("Login already used", LogLevel.Warning, "Network");
            AudioController.Play("Gui_Warning_Opening");
            GameObject loginUsedObj =(GameObject)GameObjectExtension.Instantiate("PopupLoginAlreadyUsed", new Vector3(-5000, 5000, 0), Quaternion.identity);
            loginUsedObj.name = "PopupLoginAlreadyUsed";

            NetworkWrapper.Instance.StartCoroutine(StopBlackScreen());
        }
    }

    /// <summary>
    /// Same guard as ShowLoginAlreadyUsed: a new UpdateNeeded popup is created only when none named
    /// that way is active.
    /// </summary>
    void ShowUpdateNeeded()
    {
        GameObject updateObj = GameObject.Find("UpdateNeeded");
        if (updateObj == null)
        {
            AudioController.Play("Gui_Warning_Opening");
            GameObject updateNeededObj = (GameObject)GameObjectExtension.Instantiate(
                "UpdateNeeded", new Vector3(-5000, 5000, 0), Quaternion.identity);
            updateNeededObj.name = "UpdateNeeded";

            NetworkWrapper.Instance.StartCoroutine(StopBlackScreen());
        }
    }
    
    /// <summary>
    /// Disables the CameraFade component after a 0.1-second wait; it runs on NetworkWrapper's
    /// instance because this class cannot start coroutines itself.
    /// </summary>
    private System.Collections.IEnumerator StopBlackScreen()
    {
        yield return new WaitForSeconds(0.1f);
        CameraFade.Instance.enabled = false;
    }

    /// <summary>
    /// Chooses the overload by FormParameters. Form requests resend their fields and get TryIndex
    /// set on the returned object, while raw-body requests resend the stored ValuePost with the
    /// same Crypted flag. Either way the try count grows by one, e.g. from 3 to 4.
    /// </summary>
    private void ResendRequest(HTTPRequestContainer request)
    {
        if (request.FormParameters != null)
            HTTPSendRequest(request.Action, request.MethodUrl, CallCallback, request.AddAPIKey, request.ForceGetMethod, request.FormParameters).TryIndex = request.TryIndex + 1;
        else
            HTTPSendRequest(request.Action, request.MethodUrl, request.ValuePost, CallCallback, request.AddAPIKey, request.ForceGetMethod, request.Crypted, request.TryIndex + 1);
    }

    /// <summary>
    /// Used only on the error path to decide whether to decrypt the body before logging it; URLs
    /// containing "Shop/Buy" are not decrypted there.
    /// </summary>
    private bool IsCrypted(HTTPRequestContainer request)
    {
        return request.Crypted && !request.MethodUrl.Contains("Shop/Buy");
    }

    /// <summary>
    /// BestHTTP request subtype that carries what CallCallback and ResendRequest need; both send
    /// helpers set Crypted explicitly, overriding the true default.
    /// </summary>
    class HTTPRequestContainer : HTTPRequest
    {
        public Action<ConnectionState, JSONNode> Action;
        public string MethodUrl;
        public string Parameters;
        public float TimeRequestStart;
        public string ValuePost;
        public bool AddAPIKey;
        public bool ForceGetMethod;
        public int TryIndex;
        public bool Crypted = true;
        public KeyValuePair<string, object>[] FormParameters;

        public HTTPRequestContainer(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
            : base(uri, methodType, callback)
        {
        }
    }

    /// <summary>
    /// Input to Dispatch: the raw response, the callback to call and whether to decrypt the body
    /// first.
    /// </summary>
    public class JSONResponse
    {
        public Action<ConnectionState, JSONNode> Action;
        public HTTPResponse WWW;
        public string Method;
        public bool Crypted = true;
    }

    /// <summary>
    /// Passed to ExecuteRequest; RequestCount rises by one on each execution, and Crypted selects
    /// the encrypted POST or the plain GET path.
    /// </summary>
    public class JSONRequest
    {
        public string MethodUrl;
        public Action<ConnectionState, JSONNode> Action;
        public KeyValuePair<string, object>[] Parameters;
        public int RequestCount;
        public string RequestStr;
        public bool Crypted = true;
    }


    public bool DisableSessionDevice
    {
        get { return m_disableSessionDevice; }
        set { m_disableSessionDevice = value; }
    }

    /// <summary>
    /// Shared by every request: timeouts that carry an exception increase it, and it goes back to 0
    /// only when the timeout branch gives up on a request.
    /// </summary>
    private int m_errorsCount = 0;
    private void Log(string log)
    {
    }
}
}
