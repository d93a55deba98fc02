/*
 * Static helpers for the local player's identity and colours, version and date parsing,
 * screen-ratio classes, zlib-plus-Base64 strings, bit lists, language codes, per-colour gold
 * boosts and layer setting. When Player is set it supplies colour and ID; otherwise the static
 * fallbacks here are used. GetBoostForColor gives 0 until SetBoostForColors has filled the table.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;

public static class GameTools
{
	public static NetworkPlayer Player = null;
	private static int s_playerID = 0;
	
	public static bool HasPaid = false;
	
	static private Color s_playerColor = Color.red;
	/// <summary>
	/// Reads and writes go to Player.Color while a player exists; the setter also updates
	/// s_playerColor, which is returned when Player is null.
	/// </summary>
	static public Color PlayerColor
	{
		set
		{
			if (Player != null)
			{
				Player.Color = value;
			}
			
			s_playerColor = value;
		}
		
		get
		{
			if (Player != null)
			{
				return Player.Color;
			}
			
			return s_playerColor;
		}
	}
	
	static private Color s_enemyColor = Color.blue;
	static public Color EnemyColor
	{
		set
		{	
			// Also stored in PlayerPrefsX under "EnemyColor"; the getter reads only the in-memory
			// field.
			PlayerPrefsX.SetColor("EnemyColor", value);
			
			s_enemyColor = value;
		}
		
		get
		{	
			return s_enemyColor;
		}
	}
	
	static public string GetPlayerPseudo()
	{
		if (OfflineVersion.IsOffline)
			return OfflineVersion.GetLogin();
		
		string name = PlayerPrefs.GetString("Login");
		return name.Trim();
	}
	
	static public string GetPlayerHash()
	{
		string name = PlayerPrefs.GetString("Hash");
		return name.Trim();
	}
	
	static public void SetPlayerID(int id)
	{
		s_playerID = id;
	}
	
	static public int GetPlayerID()
	{
		if (Player == null)
		{
			return s_playerID;
		}
		
		return Player.ID;
	}
	
	/// <summary>
	/// Splits on '-', 'T', ':', '+' and quotes, skips non-numeric pieces until a year parses, then
	/// reads month, day, hour and minute, with seconds set to 0. Null or empty input gives today at
	/// midnight.
	/// </summary>
	static public DateTime ParseDate(string str)
	{
		if (string.IsNullOrEmpty(str))
			return DateTime.Today;
		
		string[] res = str.Split(new char[] { '-', 'T', ':', '+', '"' } );
		int year, month, day, hour, minute;
            
			int firstYear = 0;
			while (!int.TryParse(res[firstYear], out year))
			{
				firstYear ++;
				if (firstYear > 6)
					break;
			}
			
            int.TryParse(res[firstYear + 1], out month );
            int.TryParse(res[firstYear + 2], out day);
            int.TryParse(res[firstYear + 3], out hour);
            int.TryParse(res[firstYear + 4], out minute);
			
        	return new DateTime(year, month, day, hour, minute, 0);
	}
	
	/// <summary>
	/// Returns true only when version is strictly higher than the bundle version, comparing major,
	/// minor and patch as numbers; a minor part of 10 beats 9 even though it sorts lower as text.
	/// Each string needs three dot-separated integers, or int.Parse throws.
	/// </summary>
	static public bool IsSuperiorVersion(string version)
	{
		if (string.IsNullOrEmpty(version) || version.Equals("null"))
		{
			return false;
		}
		
		if (version == CurrentBundleVersion.Version)
		{
			return false;
		}
		
		string currPatchBundle = CurrentBundleVersion.Version;
		string[] currVersionTab = currPatchBundle.Split('.');
		
		int currMajor = int.Parse(currVersionTab[0]);
		int currMinor = int.Parse(currVersionTab[1]);
		int currPatch = int.Parse(currVersionTab[2]);
		
		string[] newVersionTab = version.Split('.');
		
		int otherMajor = int.Parse(newVersionTab[0]);
		int otherMinor = int.Parse(newVersionTab[1]);
		int otherPatch = int.Parse(newVersionTab[2]);
		
		// Vérification version majeur
		if (otherMajor > currMajor)
			return true;
		if (otherMajor < currMajor)
			return false;
		
			// Vérification version mineur
			if (otherMinor > currMinor)
				return true;
			if (otherMinor < currMinor)
				return false;
			
				// Vérification version patch
				if (otherPatch > currPatch)
					return true;
				if (otherPatch < currPatch)
					return false;
		
		return false;
	}
	
	/// <summary>
	/// True when there is no player, no attack target, or the target is this player; IsExactlyVSMe
	/// also requires that a target exists.
	/// </summary>
	static public bool IsVSMe()
	{
		if (Player == null)
			return true;
		
		return LevelAttack.PlayerToAttack == null || LevelAttack.PlayerToAttack.ID == Player.ID;
	}

	static public bool IsExactlyVSMe()
	{
		if (Player == null)
			return true;

		return LevelAttack.PlayerToAttack != null && LevelAttack.PlayerToAttack.ID == Player.ID;
	}
	
	public static SCREEN_RATIO GetScreenRation()
	{
		float screenRation = (float)Screen.width / (float)Screen.height;
		
		SCREEN_RATIO screenEnum = SCREEN_RATIO.RATIO_UNDEFINED;

		// Each test only checks that the ratio is not above its threshold, so the first match
		// wins: 1024x768 gives 4:3, 1280x800 gives 16:10, 1920x1080 gives 16:9, and wider screens
		// also get 16:9.
		if (screenRation - 1.3333334f <= float.Epsilon) // 4/3
			screenEnum = SCREEN_RATIO.RATIO_4_3;
		else if (screenRation - 1.6f <= float.Epsilon)	// 16 / 10
			screenEnum = SCREEN_RATIO.RATIO_16_10;
		else if (screenRation - 1.7777778f <= float.Epsilon)	// 16 / 9
			screenEnum = SCREEN_RATIO.RATIO_16_9;
		else
			screenEnum = SCREEN_RATIO.RATIO_16_9;
		
		return screenEnum;
	}
	
	/// <summary>
	/// Copies in chunks of 4096 bytes until Read returns 0; neither stream is closed or rewound.
	/// </summary>
	public static void CopyTo(Stream src, Stream dest) {
        byte[] bytes = new byte[4096];

        int cnt;

        while ((cnt = src.Read(bytes, 0, bytes.Length)) != 0) {
            dest.Write(bytes, 0, cnt);
        }
    }
	
	/// <summary>
	/// Zlib-compresses and then Base64-encodes the text, and any exception returns null; Decompress
	/// reverses this.
	/// </summary>
	public static string Compress(string text)
	{
		try 
		{
			byte[] compress = Ionic.Zlib.ZlibStream.CompressString(text);
			string strCompressed = System.Convert.ToBase64String(compress);
			return strCompressed;
		} catch (Exception) 
		{
			return null;
		}
	}
	
	public static string Decompress(string compressedText)
	{
		// Null input, bad Base64 and bad zlib data all give null.
		if (compressedText == null)
		{
			return null;
		}
		
		try 
		{
			byte[] compressedBytes = System.Convert.FromBase64String(compressedText);
		    string newTxt = Ionic.Zlib.ZlibStream.UncompressString(compressedBytes);
			return newTxt;
		}	
		catch (Exception)
		{
			return null;
		}
	}
	
	/// <summary>
	/// Expands tipsID into bits, least significant first, with max(bit length, minCount) + 1
	/// entries. For example, 5 gives true, false, true, false, and 0 with minCount 2 gives three
	/// falses.
	/// </summary>
	public static List<bool> GetListFromConcatID(int tipsID, int minCount = 2)
	{
		List<bool> res = new List<bool>();
		
		int i = 0;
		while (Mathf.Pow(2, i) <= tipsID)
			i++;
		
		for (int j = Math.Max(i, minCount); j > -1; j--)
		{
			int tmp = (int)Mathf.Pow(2, j);
			if (tipsID >= tmp)
			{
				res.Insert(0, true);
				tipsID -= tmp;
			}
			else
			{
				res.Insert(0, false);
			}
		}
		
		return res;
	}
	
	public static string GetCountry()
	{
		if (Application.systemLanguage == SystemLanguage.French)
		{
			return "fr";
		}
		return "en";
	}
	
	/// <summary>
	/// Seven languages map to two-letter codes; every other language falls back to "en".
	/// </summary>
	public static string GetLangExtensionShop()
	{
		if (Application.systemLanguage == SystemLanguage.French)
		{
			return "fr";
		}
		if (Application.systemLanguage == SystemLanguage.Italian)
		{
			return "it";
		}
		if (Application.systemLanguage == SystemLanguage.Spanish)
		{
			return "es";
		}
		if (Application.systemLanguage == SystemLanguage.German)
		{
			return "de";
		}
		
		if (Application.systemLanguage == SystemLanguage.Turkish)
		{
			return "tr";
		}
		if (Application.systemLanguage == SystemLanguage.Russian)
		{
			return "ru";
		}
		if (Application.systemLanguage == SystemLanguage.Portuguese)
		{
			return "pt";
		}
				
		return "en";
	}
	
	static public float iOSVersion
	{
		get {			
			float currVersion = -1;
			
			// Removes the "iPhone OS " prefix and parses the part before the first dot, so only
			// the major number is returned; a failed parse gives 0 because TryParse overwrites the
			// -1.
			string version = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
			
			int dotIndex = version.IndexOf('.');
			float.TryParse(dotIndex > 0 ? version.Substring(0, dotIndex) : version, out currVersion);						
						
			return currVersion;
		}	
	}
	
	static public Dictionary<int, int> m_colorBoostDictionnary;
	static public int GetBoostForColor(int colorID)
	{
		// Colours with no entry, and calls made before SetBoostForColors, give 0.
		int val = 0;
		if (m_colorBoostDictionnary != null)
		{
			m_colorBoostDictionnary.TryGetValue(colorID, out val);
		}
		
		return val;
	}
	
	static public void SetBoostForColors(JSONArray array) 
	{
		// Rebuilds the table on each call, mapping "color" to "gold"; a repeated colour makes Add
		// throw, and a null array leaves the table empty.
		m_colorBoostDictionnary = new Dictionary<int, int>();
		
		if (array != null)
		{
			foreach (JSONNode entry in array.Childs)
			{
				m_colorBoostDictionnary.Add(entry["color"].AsInt, entry["gold"].AsInt);
			}
		}
	}
	
	/// <summary>
	/// Sets the layer on every descendant, depth-first; Root keeps its own layer.
	/// </summary>
	public static void SetLayerMask(Transform Root, string layerName) 
    {
        int count = Root.childCount;
        for(int i = 0; i < count; i ++) 
        {
            Transform child = Root.GetChild(i);
            child.gameObject.layer = LayerMask.NameToLayer(layerName);
            SetLayerMask(child, layerName); // do the same for the child, and its child and so on
        }
    }

}
