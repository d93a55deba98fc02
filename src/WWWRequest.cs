/*
 * Sends an AES-encrypted JSON request to the game server's HTTPS API and hands the decrypted JSON
 * reply to a callback. ExecuteRequest builds the parameter JSON, encrypts and URL-escapes it
 * behind the q= prefix, posts it through Unity's WWW, and starts WaitForRequest as a coroutine on
 * NetworkWrapper. The request and callback live in fields, so one instance carries one request at
 * a time. The callback's first argument is true on failure and false on success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class WWWRequest {
	public const string ServerSuffix = "";// for real server usage ex "2" would select server number 2,
	                                             // for main server or tests server server leave empty = "".

    public const string QueryString = "q="; 

    private const string Key = "KEY_PLACEHOLDER";
    private const string KEYIV = "KEYIV_PLACEHOLDER";

    private string m_result = string.Empty; 
    public string ResultRequest { get { return m_result; } }

	private WWW m_www;
    private Action<bool, SimpleJSON.JSONNode> m_action; 
    

    public void ExecuteRequest(string methodUrl, Action<bool, SimpleJSON.JSONNode> action, params KeyValuePair<string, object>[] parameters )
    {
        m_action = action; 
        string txtParameters = JsonFromParameters(parameters).ToString();
		Log(txtParameters);
        string finalParameters = QueryString + WWW.EscapeURL(EncryptionTool.AES_encrypt(txtParameters));
         Log(finalParameters);
        // ServerSuffix goes into the host name, so an empty suffix selects the default host.
        m_www = new WWW("https://tw01"+ServerSuffix+"-haapi.game-server.example/json/TactileWars/v1/" + methodUrl, Encoding.UTF8.GetBytes(finalParameters));
        NetworkWrapper.Instance.StartCoroutine(WaitForRequest());
    }

	public IEnumerator WaitForRequest () {
		yield return m_www;
		
		// check for errors
		string responseHeader = string.Empty;
		// Header values are joined without separators and are used only for the log line.
		foreach (var kv in m_www.responseHeaders)
		{
			responseHeader += kv.Value;
		}
		Log("Response headers : "+responseHeader);
		if (m_www.error == null) {
			m_result = m_www.text;
			string decryptedResult = EncryptionTool.AES_decrypt(m_result);
			Log("*****************Network answer: " + decryptedResult);

			SimpleJSON.JSONNode jsonAnswer = null;
			// An empty decrypted reply counts as failure even when the HTTP request succeeded.
			if (!string.IsNullOrEmpty (decryptedResult)) {
				jsonAnswer = SimpleJSON.JSON.Parse(decryptedResult);
				if(m_action != null)
					m_action(false, jsonAnswer);
			}
			else
			{//failed
				if(m_action != null)
					m_action(true, null);
			}
		} else {
			UnityEngine.Logger.LogError("WWWJSONRequest Error: "+m_www.error, UnityEngine.LogLevel.Error, "NONE");

			// On a transport error, the error text is passed in place of a parsed JSON node.
			if(m_action != null)
				m_action(true, m_www.error);
		}
	}
	
	/// <summary>
	/// Builds one JSON object from the parameters: null becomes the string NULL, a boxed int
	/// becomes a number, a nested pair array becomes a sub-object, and anything else becomes its
	/// ToString text.
	/// </summary>
	private static SimpleJSON.JSONClass JsonFromParameters(KeyValuePair<string,object>[] parameters)
    {
        SimpleJSON.JSONClass json = new SimpleJSON.JSONClass();
        foreach (var parameter in parameters)
        {
            if (parameter.Value == null)
                json[parameter.Key] = "NULL";
            else if (parameter.Value.GetType() == typeof(int))
            {
                // Only an exact int matches, so long, short or enum values are sent as ToString
                // text.
                json[parameter.Key].AsInt = (int)parameter.Value;
            }
            else if (parameter.Value.GetType() == typeof(KeyValuePair<string, object>[]))
            {

                // Only one level of nesting is handled; pair arrays deeper inside are sent as
                // ToString text.
                KeyValuePair<string, object>[] values = (KeyValuePair<string, object>[])parameter.Value;
                SimpleJSON.JSONClass jsonSub = new SimpleJSON.JSONClass();
                foreach (var subParameter in values)
                {
                    if (subParameter.Value == null)
                        jsonSub[subParameter.Key] = "NULL";
                    else if (subParameter.Value.GetType() == typeof(int))
                    {
                        jsonSub[subParameter.Key].AsInt = (int)subParameter.Value;
                    }
                    else
                    {
                        jsonSub[subParameter.Key] = subParameter.Value.ToString();
                    }

                }
                json[parameter.Key] = jsonSub.ToString();
                // The sub-object is stored as serialized text and flagged DontEscape.
                json[parameter.Key].DontEscape = true;
            }
            else
            {
                json[parameter.Key] = parameter.Value.ToString();
            }
        }
        return json;
    }

    private void Log(string text)
    {
    }
}
