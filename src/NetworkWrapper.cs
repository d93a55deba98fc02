using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using HttpServiceJSONCall;

using SimpleJSON;

public class NetworkWrapper : MonoBehaviour
{
	private static NetworkWrapper s_instance = null;

	public const int SecondsBeforeDisconnection = 270;
	public static bool InstanceExists { get { return s_instance != null; } }

	//current server session

	private float m_timeLastInput;
	public int SessionID;
	public bool Connected;

	public bool ConnectionTroublesPopupEnabled = true;

	#region network calls

	public const string Shop_Key = "TACTILEWARS_INGAME";
	public const string IOS_PaymentMode = "Z4";
	public const string Android_PaymentMode = "Z1";
    
	private string m_apiKey = string.Empty;

	#endregion

	#region singleton getter

	public static NetworkWrapper Instance
	{
		get
		{

			if (s_instance == null)
			{
				GameObject go = new GameObject( "NetworkWrapper" );
				if(OfflineVersion.IsOffline){
					s_instance = go.AddComponent<NetworkWrapperOffline>();
				}else{
					s_instance = go.AddComponent<NetworkWrapper>();
				}
				s_instance.m_timeLastInput = Time.realtimeSinceStartup;
				DontDestroyOnLoad(go);
			}

			return s_instance;
		}
	}
	#endregion 

	#region testing

	public bool TestDataBases { get { return false; } }

	public const string ServerAddress           = "https://game-api.example/json/TactileWars/v1/";

	public const string ServerAddressShop           	= "https://game-api.example/json/Store/v2/";
	public const string ServerMaintenanceCheckAddress 	= "http://status.example/status/tactilewars.json";
	public const string CurrentServerVersion			= "";
	#endregion

	#region players

	#region player creation and info

	public virtual void PreCreatePlayer()
	{
		Service.Call("Player/Create", PlayerPreCreated, new KeyValuePair<string, object>("lang", GameTools.GetLangExtensionShop().ToLower()));
	}

	private void PlayerPreCreated(HttpServiceJSONCall.ConnectionState state, SimpleJSON.JSONNode node)
	{
		if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Success)
		{
			GameTools.SetPlayerID(node["id"].AsInt);
			PlayerPrefs.SetString("Hash", node["security_hash"]);
			ConnectPlayer(string.Empty, GameTools.GetPlayerHash());

			SimpleJSON.JSONArray colorArray = node["color_to_rise"] as SimpleJSON.JSONArray;
			GameTools.SetBoostForColors(colorArray);
		}
	}

	public virtual void FinalizeAccount(string username, int colorID, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		if (colorID < 0)
		{
			colorID = 0;
		}

		string os;
		string device;
		
		GetDeviceInformations(out os, out device);
		
		GameTools.Player = null;

		Service.DisableSessionDevice = true;
		Service.Call("Player/FinalizeAccount", handler, new KeyValuePair<string, object>("id", GameTools.GetPlayerID()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("final_name", username), new KeyValuePair<string, object>("final_color", colorID));
		Service.DisableSessionDevice = false;
		
		PlayerPrefs.SetString("ratePopupLevel","6");
		
		com.adjust.sdk.AdjustEvent adjustEvt = new com.adjust.sdk.AdjustEvent("YOUR_ADJUST_EVENT_TOKEN"); // create the event object, and identify which event has just occured

		com.adjust.sdk.Adjust.trackEvent(adjustEvt); // send the event
		
	}

	internal virtual void OldCreateAccount(string username, int colorID, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		if (colorID < 0)
		{
			colorID = 0;
		}

		string os;
		string device;
		
		GetDeviceInformations(out os, out device);
		
		GameTools.Player = null;

		Service.DisableSessionDevice = true;
		Service.Call("Player/Create", handler, new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("name", username), new KeyValuePair<string, object>("lang", GameTools.GetLangExtensionShop().ToLower()), new KeyValuePair<string, object>("color", colorID));
		Service.DisableSessionDevice = false;
	}

	private string GetSystemID()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	public virtual void ConnectPlayer(string playerName, string hash)
	{
		string pushToken = GetPushToken();

		string os;
		string device;

		GetDeviceInformations(out os, out device);

		Service.DisableSessionDevice = true;

		if (string.IsNullOrEmpty(playerName))
		{
			Service.Call("Player/Connect", ConnectReceived, new KeyValuePair<string, object>("name", playerName), new KeyValuePair<string, object>("id", GameTools.GetPlayerID()), new KeyValuePair<string, object>("hash", hash), new KeyValuePair<string, object>("device", device), new KeyValuePair<string, object>("os", os), new KeyValuePair<string, object>("push_token", pushToken), new KeyValuePair<string, object>("device_uid", SystemInfo.deviceUniqueIdentifier));
		}
		else
		{
			Service.Call("Player/Connect", ConnectReceived, new KeyValuePair<string, object>("name", playerName), new KeyValuePair<string, object>("hash", hash), new KeyValuePair<string, object>("device", device), new KeyValuePair<string, object>("os", os), new KeyValuePair<string, object>("push_token", pushToken), new KeyValuePair<string, object>("device_uid", SystemInfo.deviceUniqueIdentifier));
		}

		Service.DisableSessionDevice = false;
	}

	public virtual void SendPushToken(string pushToken)
	{
		string playerName = GameTools.GetPlayerPseudo();
		string hash = GameTools.GetPlayerHash();

		if (String.IsNullOrEmpty(this.name) || String.IsNullOrEmpty(hash))
			return;

		string os, device;

		GetDeviceInformations(out os, out device);

		Service.DisableSessionDevice = true;

		Service.Call("Player/SetPushToken", ConnectReceived, new KeyValuePair<string, object>("name", playerName), new KeyValuePair<string, object>("hash", hash), new KeyValuePair<string, object>("device", device), new KeyValuePair<string, object>("os", os), new KeyValuePair<string, object>("push_token", pushToken), new KeyValuePair<string, object>("device_uid", SystemInfo.deviceUniqueIdentifier));

		Service.DisableSessionDevice = false;
	}

	private void ConnectReceived(HttpServiceJSONCall.ConnectionState connectionState, SimpleJSON.JSONNode jsonNode)
	{

		if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Success)
		{
			ImageCache.ServerVersion = jsonNode["shop_version"].AsInt;
			NetworkWrapper.Instance.SessionID = jsonNode["session_id"].AsInt;

			SimpleJSON.JSONNode newsNode = jsonNode["last_news"];
			
			if(newsNode != null)
			{
				foreach (SimpleJSON.JSONNode titleNode in newsNode.Childs){
					Newsinformations informations = new Newsinformations();
				
					informations.Content =  titleNode["content"];
					informations.Title = titleNode["title"];
					NewsPopup.SetNews(informations);
				}
			}

			SimpleJSON.JSONNode currentOrder = jsonNode["last_order"];
			if (currentOrder != null)
			{
				GameTools.HasPaid = true;
			}

			Connected = true;
		}

		return;
	}

	public virtual void Ping(Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
	}

	private string GetPushToken()
	{
		string pushToken = String.Empty;

		if (String.IsNullOrEmpty(PushCommonFile.PushToken))
		{
			pushToken = PlayerPrefs.GetString("push_token");
		}
		else {
			pushToken = PushCommonFile.PushToken;
		}

		return pushToken;
	}

	/// <summary>
	/// Get the OS and the device type (MOBILE or TABLET, from the screen height in inches)
	/// </summary>
	private void GetDeviceInformations(out string os, out string device)
	{
		float screenSizeInInch = (float)Screen.height / (float)Screen.dpi;

		if (screenSizeInInch < 3.1f)
		{
			device = "MOBILE";
		}
		else
		{
			device = "TABLET";
		}

		os = "ANDROID";
#if UNITY_ANDROID && !UNITY_EDITOR
        os = "ANDROID";
#endif
	}

	public virtual void UpdateDailyQuest(string id, int variableCount, int state, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		Service.Call("Player/UpdateDailyQuest", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("id", id), new KeyValuePair<string, object>("variable_count", variableCount), new KeyValuePair<string, object>("state", state));
	}


	public virtual void GetFacebookLinkedAccount(string accessToken, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		Service.Call("Player/GetFacebookLinkedAccount", handler, new KeyValuePair<string, object>("access_token", accessToken));
	}

	public virtual void GetGPGLinkedAccount(string idToken, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		Service.Call("Player/GetGPGLinkedAccount", handler, new KeyValuePair<string, object>("id_token", idToken));
	}

	public virtual void PullPlayer(string playerName, string hash, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		Service.Call("Player/Pull", handler, new KeyValuePair<string, object>("name", playerName), new KeyValuePair<string, object>("hash", hash));
	}

	public virtual void TryToWinKey(string playerName, string hash, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		Service.Call("Player/TryToWinKey", handler, new KeyValuePair<string, object>("name", playerName), new KeyValuePair<string, object>("hash", hash));
	}
	
	public virtual void GetGiftCode(Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler, string playerName, string hash)
	{
		Service.Call("Player/GetGiftCode", handler, new KeyValuePair<string, object>("name", playerName), new KeyValuePair<string, object>("hash", hash));
	}

	public virtual void GetPlayer(string playerName, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		Service.DisableSessionDevice = true;
		Service.Call("Player/Get", handler, new KeyValuePair<string, object>("name", string.Empty), new KeyValuePair<string, object>("player_to_get", playerName));
		Service.DisableSessionDevice = false;
	}

	public virtual void GetHash(string playerName, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		Service.DisableSessionDevice = true;
		Service.Call("Debug/GetHash", handler, new KeyValuePair<string, object>("name", playerName));
		Service.DisableSessionDevice = false;
	}

	public virtual void UpdatePlayerMap(string extensions, SimpleJSON.JSONNode levelDescription, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler = null)
	{
		UpdatePlayer(handler, new KeyValuePair<string, object>("map_unlocked", extensions), new KeyValuePair<string, object>("map_informations", levelDescription));
	}

	public virtual void UpdatePlayerMapUnlocked(string extensions, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler = null)
	{
		UpdatePlayer(handler, new KeyValuePair<string, object>("map_unlocked", extensions));
	}

	public virtual void UpdatePlayerXP(int level, int xp, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		UpdatePlayer(handler, new KeyValuePair<string, object>("level", level), new KeyValuePair<string, object>("xp", xp));
	}

	public virtual void GetMyPieces(int territoryID, int circleIndex)
	{
		Service.Call("Player/GetPieces", null, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("territory_id", territoryID), new KeyValuePair<string, object>("circle_index", circleIndex));
	}

	public virtual void PillagePieces(int defenderID, int territoryID, int circleIndex)
	{
		Service.Call("Player/PillagePieces", null, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("defender", defenderID), new KeyValuePair<string, object>("territory_id", territoryID), new KeyValuePair<string, object>("circle_index", circleIndex));
	}

	virtual internal void GetCard(int tileIndex)
	{
		Service.Call("Player/GetCard", null, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("slot", tileIndex));
	}

	virtual internal void GetColorWarState(System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		Service.Call("Game/GetColorWarState", handler, new KeyValuePair<string, object>("player_id", GameTools.GetPlayerID()), new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()));
	}

	virtual internal void GetColorWarAward(System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		Service.Call("Game/TakeAward", handler, new KeyValuePair<string, object>("player_id", GameTools.GetPlayerID()), new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()));
	}

	public void UnlockItem(string str, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler, string upgrade = "0")
	{
		if (upgrade == "0")
		{
			Service.Call("Player/UnlockItem", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("item_id", str));
		}
		else
		{
			Service.Call("Player/UnlockItem", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("item_id", str), new KeyValuePair<string, object>("upgrade", upgrade));
		}

	}

	virtual internal void GetCardBoss(int index)
	{
		Service.Call("Player/GetCardBoss", null, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("slot", index));
	}

	public virtual void ActivateBoss()
	{
		Service.Call("Player/ActivateBoss", null, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()));
	}

	public virtual void TryBoss()
	{
		Service.Call("Player/TryBossOfTheDay", null, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()));
	}

	public virtual void BossVictory(Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		Service.Call("Player/TryBossOfTheDay", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("victory", 1));
	}

	public virtual void BossFightVictory(Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler, int defenderId)
	{
		Service.Call("Player/BeatBoss", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("defender", defenderId));
	}

	virtual internal void CollectCard(string itemId, int cardId)
	{
		Service.Call("Player/CollectCard", null, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("item_id", itemId), new KeyValuePair<string, object>("card_id", cardId));
	}

	public virtual void UpdatePlayerMoney(int money, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler = null)
	{
		UpdatePlayer(handler, new KeyValuePair<string, object>("money", money));
	}

	public virtual void UpdateBoss(SimpleJSON.JSONNode bossdefinition, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler = null)
	{
		Service.Call("Player/UpdateBoss", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("definition", bossdefinition));
	}

	public virtual void UpdatePlayerColor(string playerName, int colorId, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		if (colorId < 0)
		{
			colorId = 0;
		}

		UpdatePlayer(handler, new KeyValuePair<string, object>("color", colorId));
	}

	public virtual void UpdatePlayerInventory(SimpleJSON.JSONNode inventory, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler = null)
	{
		UpdatePlayer(handler, new KeyValuePair<string, object>("items", inventory));
	}

	public virtual void SendEvent(List<KeyValuePair<string, object>> parameters )
	{
		parameters.Add( new KeyValuePair<string, object>("id", GameTools.GetPlayerID() ));
		parameters.Add( new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash() ));
		Service.Call("Player/SendEvent",null, parameters.ToArray());
	}
	
	public virtual void SendEvents(List<KeyValuePair<string, object>> parameters )
	{
		parameters.Add( new KeyValuePair<string, object>("id", GameTools.GetPlayerID() ));
		parameters.Add( new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash() ));
		Service.Call("Player/SendEvents",null, parameters.ToArray());
	}

	public virtual void UpdatePlayerTechtree(SimpleJSON.JSONNode techtree, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler = null)
	{
		UpdatePlayer(handler, new KeyValuePair<string, object>("techtree", techtree));
	}

	public virtual void ModifySuccess(SimpleJSON.JSONArray succesArray, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler = null)
	{
		Service.Call("Player/ModifyAchievement", handler, new KeyValuePair<string, object>("success", succesArray), new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()));
	}

	public virtual void SetUnlockedTerritories(string territories)
	{
		UpdatePlayer(null, new KeyValuePair<string, object>("map_unlocked", territories));
	}

	public virtual void SetPlayerData(string playerName, string hash, string key, object datas, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler = null)
	{
		Service.Call("Player/SetData", handler, new KeyValuePair<string, object>("name", playerName), new KeyValuePair<string, object>("hash", hash), new KeyValuePair<string, object>("key", key), new KeyValuePair<string, object>("value", datas));
	}

	public virtual void UseKey(string playerName, string hash, int score, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler = null)
	{
		Service.Call("Player/UseKey", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("score", score));
	}

	public void SetSkin(int skinID)
	{
		Service.Call("Player/SetSkin", null, new KeyValuePair<string, object>("name", GameTools.Player.Name), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("skin_id", skinID));
	}

	public virtual void UpdatePlayerCollection(SimpleJSON.JSONNode collection)
	{
		UpdatePlayer(null, new KeyValuePair<string, object>("collection", collection));
	}

	public virtual void UpdatePlayerHiddenCollection(SimpleJSON.JSONNode hiddenCollection)
	{
		UpdatePlayer(null, new KeyValuePair<string, object>("hidden_collection", hiddenCollection));
	}

	public virtual void UpdatePlayer(Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler, params KeyValuePair<string, object>[] keyValues)
	{
		Service.Call("Player/Update", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("fields", keyValues));
	}

	public virtual void SetTutorialStep(string playerName, string hash, int key)
	{
		UpdatePlayer(null, new KeyValuePair<string, object>("tutorial_step", key));
	}

	public virtual void GetRandomPlayers(Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler, int colorId)
	{
		Service.Call("Player/GetRandoms", handler, new KeyValuePair<string, object>("color", colorId), new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()));
	}

	public virtual void GetStats(Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		Service.Call("Game/GetStats", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()));
	}

	public virtual void GetTopsByLeague(Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler, int leagueID, int limit)
	{
		Service.Call("Ladder/GetTopsByLeague", handler, new KeyValuePair<string, object>("league", leagueID), new KeyValuePair<string, object>("limit", limit));
	}

	public virtual void GetRanks(Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler, int league, int pointCount = 10)
	{
		Service.Call("Ladder/GetRanks", handler, new KeyValuePair<string, object>("league", league), new KeyValuePair<string, object>("division", pointCount));
	}

	public virtual void GetFriendsRanking(Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler, List<SocialFriend> friendList)
	{
		if (friendList == null)
			return;

		SimpleJSON.JSONArray array = new SimpleJSON.JSONArray();
		array.Name = "external_ids";
		for (int i = 0; i < friendList.Count; i++)
		{
			SimpleJSON.JSONClass externalIDNode = new SimpleJSON.JSONClass();
			externalIDNode.Add("type", friendList[i].ExternalType);
			externalIDNode.Add("id", friendList[i].ExternalID);
			array.Add(externalIDNode);
		}

		Service.Call("Ladder/GetFriendsRanking", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("external_ids", array));
	}

	/// <summary>
	/// Invite 'count' random friends to join the game
	/// </summary>
	/// <param name="count"> number of friends ot invite</param>
	public void InviteFriends(int count, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		Service.Call("Player/InviteFriends", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("count", count));
	}

	public virtual void SetFacebookID(string facebookID)
	{
		SetExternalID("FACEBOOK", facebookID);
	}

	public virtual void SetGameCenterID(string gameCenterID)
	{
		SetExternalID("GAMECENTER", gameCenterID);
	}

	public virtual void SetGooglePlayGamesID(string gpgID)
	{
		SetExternalID("GOOGLEPLAY", gpgID);
	}

	private void SetExternalID(string type, string ID)
	{
		if (String.IsNullOrEmpty(GameTools.GetPlayerPseudo()) || String.IsNullOrEmpty(ID))
			return;

		Service.Call("Player/RegisterExternal", null, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("external_type", type), new KeyValuePair<string, object>("external_id", ID));
	}

	public virtual void DeletePlayer(string playerName, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		Service.Call("Debug/Delete", handler, new KeyValuePair<string, object>("name", playerName));
	}

	public virtual void GetNewsGift(int newsID)
	{
	}

	public virtual void StartAttack(int defender, int eloLostIfLeave, int areaID, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		Service.Call("Player/StartAttack", handler, new KeyValuePair<string, object>("defender", defender), new KeyValuePair<string, object>("elo_lost_if_leave", eloLostIfLeave), new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("mercenary", MercenariesManager.MercenarySelected), new KeyValuePair<string, object>("area_id", areaID));
	}

	public virtual void StoreGame(GameStoreDatas gameDatas, Action<ConnectionState, JSONNode> handler = null)
	{
		StoreGame(gameDatas.Win, gameDatas.AttackerID, gameDatas.DefenderID, gameDatas.Infos, gameDatas.Datas, gameDatas.Destructions, gameDatas.OffsetEloAttaquer, gameDatas.OffsetEloDefender, handler);
	}

	public virtual void StoreGame(bool win, int attackerID, int defenderID, SimpleJSON.JSONNode infos, SimpleJSON.JSONNode stats, string destructions, int offsetEloAttaquer, int offsetEloDefender, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler = null)
	{
		Service.Call("Game/Store",
			handler,
			new KeyValuePair<string, object>("attacker", attackerID),
			new KeyValuePair<string, object>("defender", defenderID),
			new KeyValuePair<string, object>("informations", infos),
			new KeyValuePair<string, object>("stats", stats),
			new KeyValuePair<string, object>("destructions", destructions),
			new KeyValuePair<string, object>("victory_attacker", (win == true ? 1 : 0)),
			new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()),
			new KeyValuePair<string, object>("elo_offset_attacker", offsetEloAttaquer),
			new KeyValuePair<string, object>("elo_offset_defender", offsetEloDefender),
			new KeyValuePair<string, object>("money_won", 0),
			new KeyValuePair<string, object>("xp_won", 0)
		);
	}

	virtual internal void ActivateBoost(string boostID, Action<ConnectionState, JSONNode> handler = null)
	{
		Service.Call("Player/Activateboost", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("sItemId", boostID));
	}

	#endregion

	#endregion

	#region shop

	public virtual void GetShopApiKey(Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		Service.DisableSessionDevice = true;
		string paymentMode = "-none-";

		paymentMode = Android_PaymentMode;
		
		Service.Call("Player/CreateApiKey", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("shop_key", Shop_Key), new KeyValuePair<string, object>("lang", GameTools.GetLangExtensionShop().ToLower()),
		 new KeyValuePair<string, object>("currency", UniBillManager.GetCurrency()), new KeyValuePair<string, object>("payment_mode", paymentMode),
		 new KeyValuePair<string, object>("country", GameTools.GetCountry().ToUpper()), new KeyValuePair<string, object>("partner_id", "YOUR_PARTNER_ID"));

		Service.DisableSessionDevice = false;
	}

	public virtual void GetShopCategoriesList(Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		CallGetMethod("Shop/CategoriesList", handler);
	}

	public virtual void GetBoosterInCategory(int categoryName, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		string methodeName = "Shop/ArticlesListByCategory?" + GetApiKeyField() + "&category_id=" + categoryName + "&page=" + 1 + "&size=" + 150;
		CallGetMethod(methodeName, handler);
	}

    public virtual void GetArticleID(List<int> iList, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
    {
        string id = string.Empty;
        foreach (int i in iList)
            id += "&ids=" + i;
        string methodeName = "Shop/ArticlesListByIds?" + GetApiKeyField() + id;
        CallGetMethod(methodeName, handler);
    }

	public virtual void GetBoosterInCategoryKey(string categoryName, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		string methodeName = "Shop/ArticlesListByCategoryKey?" + GetApiKeyField() + "&key=" + categoryName + "&page=" + 1 + "&size=" + 350;
		CallGetMethod(methodeName, handler);
	}

	private void CallGetMethod(string methodeName, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		Service.CallShop(methodeName, handler);
	}

	public virtual void MobileValidateOrder(string receipt, int orderID, string currency, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		bool shouldRetry = currency != UniBillManager.GetCurrency();
		if (shouldRetry)
		{
			m_lastReceipt = receipt;
			m_mobileBuyHandler = handler;
			UniBillManager.ForceCurrency(currency);
			InternalBuy(m_nodeLastBuy, currency, OrderRetryHandler);
		}
		else
		{
			InternalMobileValidateOrder(receipt, orderID, currency, handler);
		}
	}

	private void InternalMobileValidateOrder(string receipt, int orderID, string currency, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		Service.CallShopAdress("Shop/MobileValidateOrder", false, false, handler, new KeyValuePair<string, object>("receipt", receipt), new KeyValuePair<string, object>("order_id", orderID), new KeyValuePair<string, object>("currency", currency));
	}

	private void OrderRetryHandler(HttpServiceJSONCall.ConnectionState connectionState, SimpleJSON.JSONNode jsonNode)
	{
		if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error) { return; }

		int orderId = jsonNode["order_id"].AsInt;
		InternalMobileValidateOrder(m_lastReceipt, orderId, UniBillManager.GetCurrency(), m_mobileBuyHandler);
	}

	public virtual void CreateOrder(JSONArray datas, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		m_nodeLastBuy = datas;
		string currency = string.Empty;

		if (UniBillManager.HasCurrency())
		{
			currency = UniBillManager.GetCurrency();
		}

		InternalBuy(datas, currency, handler);
	}

	private void InternalBuy(JSONArray datas, string currency, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		string methodeName = "Shop/Buy?data=" + datas.ToString();

		if (!string.IsNullOrEmpty(currency))
		{
			methodeName += "&currency=" + currency;
		}

		CallGetMethod(methodeName, handler);
	}

	public virtual void Buy(List<int> items, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		JSONArray itemsPurchasable = new JSONArray();
		foreach ( int id in items)
		{
			JSONClass itm = new JSONClass();
			itm.Add("id", new JSONData(id));
			itm.Add("quantity", new JSONData(1));
			itemsPurchasable.Add("item", itm);
		}

		CreateOrder(itemsPurchasable, handler);
	}

	public virtual void GetOrderRewards(int orderID, Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler)
	{
		Service.Call("Player/GetOrderRewards", handler, new KeyValuePair<string, object>("name", GameTools.GetPlayerPseudo()), new KeyValuePair<string, object>("hash", GameTools.GetPlayerHash()), new KeyValuePair<string, object>("order_id", orderID));
	}

	private SimpleJSON.JSONArray m_nodeLastBuy;
	private string m_lastReceipt;
	private System.Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> m_mobileBuyHandler;
	private string GetApiKeyField()
	{
		return "APIKEY=" + ApiKey;
	}

	public string ApiKey {
		get {
			return m_apiKey;
		}
		set {
			m_apiKey = value;
		}
	}
    
    #endregion

    #region unity callbacks

    void LateUpdate()
    {
        if(m_service == null){
            return;
        }
        if (InputsManager.Instance != null && InputsManager.Instance.GetRealTouchCount() > 0)
        {
            m_timeLastInput = Time.realtimeSinceStartup;
        }
        if (GameTools.Player != null && Time.realtimeSinceStartup - m_timeLastInput > SecondsBeforeDisconnection && !UICamera.DisableTouch)
        {
            ShowInactivity();
        }
    }

    void OnApplicationPause( bool pause )
    {
        if (pause == false && GameTools.Player != null && Time.realtimeSinceStartup - m_timeLastInput > SecondsBeforeDisconnection && !UICamera.DisableTouch)
        {
            ShowInactivity();
        }
    }

    void ShowInactivity()
    {
        if (OfflineVersion.IsOffline)
        {
            return;
        }
        if( DisconnectionInactivity.Instance == null && ConnectionTroubles.Instance == null)
        {
            AudioController.Play("Gui_Warning_Opening");
            GameObject inactivity = GameObjectExtension.Instantiate("DisconnectionInactivity", new Vector3(-5000,5000,0), Quaternion.identity);
            inactivity.GetComponent<DisconnectionInactivity>().TimeBeforeSplash -= (int)(Time.realtimeSinceStartup - m_timeLastInput - SecondsBeforeDisconnection);
        }
    }
    #endregion

    #region status

    private HttpServiceJSONCall.JSONService Service
    {
        get
        {
            if (m_service == null)
            {
                m_service = new HttpServiceJSONCall.JSONService();
            }

            return m_service;
        }
    }
    private HttpServiceJSONCall.JSONService m_service;

    #endregion
    public void CheckServerStatus( Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler )
    {
        StartCoroutine( CheckServerStatusCoroutine( handler ) );
    }
    public IEnumerator CheckServerStatusCoroutine( Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode> handler )
    {
        
        WWW www = new WWW( ServerMaintenanceCheckAddress );
        yield return www;
        
        HttpServiceJSONCall.ConnectionState cs= new HttpServiceJSONCall.ConnectionState(""
		                                                                                , ""
		                                                                                , HttpServiceJSONCall.ConnectionStateStatus.Success
		                                                                                , HttpServiceJSONCall.ConnectionStateErrorType.None);
        SimpleJSON.JSONNode jsonMaintenanceStatus = null;
        // An unreachable status file (no text) reads as an empty status: the handler gets an error.
        jsonMaintenanceStatus = JSON.Parse(www.text) ?? new JSONClass();
        var resultNode = jsonMaintenanceStatus["status"];
        if(resultNode == null)
        {
            cs.Status = HttpServiceJSONCall.ConnectionStateStatus.Error;
            cs.ErrorType = HttpServiceJSONCall.ConnectionStateErrorType.OperationFailed;
        }

        if(resultNode["offline"].AsBool)
        {
            cs.Status = HttpServiceJSONCall.ConnectionStateStatus.Error;
            cs.ErrorType = HttpServiceJSONCall.ConnectionStateErrorType.ServerOffline;
        }
		
		if(!resultNode["client_version"].Value.Contains(CurrentServerVersion))
        {
            cs.Status = HttpServiceJSONCall.ConnectionStateStatus.Error;
            cs.ErrorType = HttpServiceJSONCall.ConnectionStateErrorType.WrongClientVersion;
        }
        
        handler(cs,jsonMaintenanceStatus);
    }

	public static bool GetEncryption()
	{
		bool enc = true;

		enc = true;

		return enc;
	}

#region PackConverter

    public static string GetstringFromNumber(int number)
    {
        if (number < 10)
            return "0" + number;
        return number.ToString();
    }
    public static int GetNumberFromChar(char c)
    {
        int num = 0;
        if (!Int32.TryParse(c.ToString(), out num))
        {
            num = (c - 97) + 10;
        }
        return num;
    }

    public static void AddNumberToString(ref string str, int number)
    {
        if(number >= 10)
            Logger.LogError("error can't store number > 9");
        str += number;
        str += " ";//for a better split
    }

#endregion
}
