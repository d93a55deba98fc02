/*
 * Stands in for the server-backed NetworkWrapper when the game runs offline. Most requests are
 * accepted and dropped without calling their handlers. A few answer at once, synchronously, with
 * JSON built from fixed text and parsed with SimpleJSON. The only state shared between calls is
 * the color index chosen in OldCreateAccount: PullPlayer echoes it back and GetRandomPlayers uses
 * it to leave out one opponent, so account creation has to run first for those calls to reflect
 * the player's choice. Local best scores live in scores.txt under Application.persistentDataPath.
 * StoreGame reads that file through LoadListRanking, adds or raises the player's record for the
 * current difficulty and rewrites the whole file, and GetTopsByLeague reads it again to build a
 * league table.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using BestHTTP.Extensions;
using UnityEngine;
using BestHTTP;
using SimpleJSON;


/// <summary>
/// Overrides that answer call their handler before returning, with a newly constructed
/// ConnectionState and a parsed JSONNode whose status is 0. Overrides with empty bodies never call
/// their handler, so a caller that waits on a callback from one of them gets none.
/// </summary>
public class NetworkWrapperOffline : NetworkWrapper
{
	/// <summary>
	/// Color index of the local player. It is 0 until OldCreateAccount stores the value passed to
	/// it, and no other method in this class writes it. GetRandomPlayers compares it against the
	/// fixed color of each canned opponent, and PullPlayer reports it as the player's color. It
	/// lives only as long as this instance.
	/// </summary>
	private int m_colorID = 0;

	/// <summary>
	/// Adds no setup of its own. Because m_colorID starts at 0, the player counts as color 0 until
	/// OldCreateAccount runs.
	/// </summary>
	public NetworkWrapperOffline() : base()
	{


	}

	/// <summary>
	/// No boost is activated offline and the handler is not called, so a caller waiting on the
	/// callback receives nothing.
	/// </summary>
	internal override void ActivateBoost(string boostID, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
	{

	}

	#region implemented abstract members of NetworkWrapper
	/// <summary>
	/// No purchase is made and the handler is not invoked; the item list is not read or kept.
	/// </summary>
	public override void Buy(List<int> items, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
	{

		
	}
	/// <summary>
	/// The order data is dropped and the handler is not called, so no order id ever reaches the
	/// caller from this class.
	/// </summary>
	public override void CreateOrder(JSONArray datas, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
	{

	}
	/// <summary>
	/// The token is discarded; nothing is stored locally or sent anywhere.
	/// </summary>
	public override void SendPushToken(string pushToken)
	{

	}
	/// <summary>
	/// No card data is produced and no state changes, whatever index is given.
	/// </summary>
	internal override void GetCardBoss(int index)
	{

	}

	/// <summary>
	/// The identifier is not recorded anywhere in this class.
	/// </summary>
	public override void SetGameCenterID(string gameCenterID)
	{

	}

	/// <summary>
	/// Quest progress is not recorded offline, and the handler receives no callback for any id,
	/// count or state.
	/// </summary>
	public override void UpdateDailyQuest(string id, int variableCount, int state, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
	{

	}


	/// <summary>
	/// Collecting a card has no effect here; neither the item nor the card id is stored.
	/// </summary>
	internal override void CollectCard(string itemId, int cardId)
	{

	}
	/// <summary>
	/// No session is opened. PullPlayer answers without this having run first, so the order of
	/// these two calls does not matter offline.
	/// </summary>
	public override void ConnectPlayer(string playerName, string hash)
	{

	}
	/// <summary>
	/// Nothing is deleted, including the records in scores.txt, and the handler is not called.
	/// </summary>
	public override void DeletePlayer(string playerName, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
	{

	}
	/// <summary>
	/// Leaves m_colorID as it is. Only OldCreateAccount changes the color that PullPlayer and
	/// GetRandomPlayers use.
	/// </summary>
	public override void FinalizeAccount(string username, int colorID, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
	{

	}
	/// <summary>
	/// No lookup is done for the given list and the handler is not called.
	/// </summary>
	public override void GetArticleID(List<int> iList, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
	{

	}
	/// <summary>
	/// No state is produced offline and the handler is not called.
	/// </summary>
	internal override void GetColorWarState(Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
	{

	}

	/// <summary>
	/// Returns no booster data for the numeric category and does not call the handler.
	/// </summary>
	public override void GetBoosterInCategory(int categoryName, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
	{

	}

	/// <summary>
	/// Same as the numeric variant above: no data, and no callback for the string key.
	/// </summary>
	public override void GetBoosterInCategoryKey(string categoryName, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
	{

	}

	/// <summary>
	/// No card is fetched for the tile index and no state changes.
	/// </summary>
	internal override void GetCard(int tileIndex)
	{

	}
	/// <summary>
	/// The access token is not used, no linked account is looked up, and the handler is not called.
	/// </summary>
	public override void GetFacebookLinkedAccount(string accessToken, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
	{

	}
	/// <summary>
	/// No ranking is built from the friend list; neither the list nor the handler is touched.
	/// </summary>
	public override void GetFriendsRanking(Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler, List<SocialFriend> friendList)
	{

	}
	/// <summary>
	/// No hash is returned here. The only hash this class hands out is the fixed one in
	/// OldCreateAccount.
	/// </summary>
	public override void GetHash(string playerName, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
	{

	}
	/// <summary>
	/// No pieces are fetched for the territory or circle index.
	/// </summary>
	public override void GetMyPieces(int territoryID, int circleIndex)
	{

	}
	/// <summary>
	/// No rewards are looked up for the order id and the handler is not called.
	/// </summary>
	public override void GetOrderRewards(int orderID, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
	{

	}
	/// <summary>
	/// Unlike PullPlayer, this lookup gives no answer offline; the handler is not called for any
	/// name.
	/// </summary>
	public override void GetPlayer(string playerName, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
	{

	}
	/// <summary>
	/// Answers with up to six canned opponent profiles, one for each color index from 0 to 5. It
	/// skips the profile whose color field equals m_colorID. For example, with m_colorID = 3 the
	/// list holds Purple, Orange, Yellow, Green and Blue, five entries. With the default 0 the Blue
	/// profile is the one left out. A stored index outside 0 to 5 matches no block, so all six
	/// profiles are kept.
	/// </summary>
	public override void GetRandomPlayers(Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler, int colorId)
	{
        // Opens the response with status 0 and the list array. Each block below appends one whole
        // object, and the closing brackets are added after the last block.
        string json = @"{""status"":0,""list"":[";

        // The Purple profile carries color 5, so it is dropped only when the player's stored color
        // is 5.
        if (m_colorID != 5)
        {
            json += @"{""name"":""Purple"",""id"":""949"",""level"":""10"",""xp"":""3000"",""money"":""830"",""logo"":null,""elo"":""500"",""map_informations"":""{""9"":{""difficulty"":1,""items"":[{""id"":0},{""id"":0},{""id"":0},{""id"":6},{""id"":0},{""id"":0},{""id"":9},{""id"":0},{""id"":0},{""id"":6},{""id"":0},{""id"":0}]},""1"":{""difficulty"":1,""items"":[{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":1},{""id"":9},{""id"":9},{""id"":0},{""id"":0},{""id"":0}]}}"",""map_id"":null,""map_unlocked"":""0 0 0 0 0 0 0 0 0 "",""success"":""{""AA099"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD099"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP099"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP000"":{""current_step"":0,""state_id"":1,""local_variable"":10},""AP001"":{""current_step"":0,""state_id"":1,""local_variable"":7},""AP025"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP024"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP023"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP022"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP021"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP020"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP019"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP018"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP017"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP016"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP015"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP014"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP013"":{""current_step"":0,""state_id"":0,""local_variable"":2},""AP011"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP010"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP009"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP008"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP007"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP006"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP005"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP004"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP003"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP002"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD018"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD017"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD016"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD015"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD014"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD012"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD011"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD010"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD009"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD008"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD007"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD006"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD005"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD004"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD003"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD002"":{""current_step"":0,""state_id"":1,""local_variable"":0},""AD001"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD000"":{""current_step"":0,""state_id"":1,""local_variable"":0},""AA023"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA022"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA021"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA020"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA019"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA018"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA017"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA016"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA014"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA013"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA012"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA011"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA010"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA009"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA008"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA007"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA006"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA005"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA004"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA003"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA002"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA001"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA000"":{""current_step"":0,""state_id"":0,""local_variable"":0}}"",""tutorial_step"":""20"",""color"":""5"",""items"":""{""id0"":{""count"":3},""id1"":{""count"":0},""id2"":{""count"":0},""id3"":{""count"":0},""id4"":{""count"":0},""id5"":{""count"":3},""id6"":{""count"":0},""id7"":{""count"":0},""id8"":{""count"":3},""id9"":{""count"":0},""id10"":{""count"":0},""id11"":{""count"":0},""id12"":{""count"":0},""id13"":{""count"":0},""id14"":{""count"":0},""id15"":{""count"":0},""id16"":{""count"":0},""id17"":{""count"":0},""id18"":{""count"":0},""id19"":{""count"":0}}"",""data"":{""ToolTipsId"":23},""clothing"":null,""techtree"":""{""id0"":{""count"":""2""},""id1"":{""count"":""0""},""id2"":{""count"":""1""},""id3"":{""count"":""1""},""id4"":{""count"":""0""},""id5"":{""count"":""0""},""id6"":{""count"":""0""},""id7"":{""count"":""0""},""id8"":{""count"":""0""},""id9"":{""count"":""0""},""id10"":{""count"":""0""},""id11"":{""count"":""0""},""id12"":{""count"":""2""},""id13"":{""count"":""3""},""id14"":{""count"":""1""},""id15"":{""count"":""1""},""id16"":{""count"":""0""}}"",""mercenaries"":null,""current_mercenary"":null,""hard_currency"":0,""collection"":null,""hidden_collection"":null,""pillaging_pieces"":""7 1 1433331064 5 5 2 1433331064 5 5 3 1433331064 5 5 4 1433331064 5 5 6 1433331064 5 5 7 1433331064 5 5 9 1433331064 5 5"",""rank"":{""league"":""35"",""global"":""51""},""unviewed"":[],""external_id"":null,""external_type"":null,""current_title"":null,""current_grade_medals"":null,""current_boost"":[]},";
        }
        // The Pink profile carries color 3 and is dropped only for a player of color 3.
        if (m_colorID != 3)
        {

            json += @"{""name"":""Pink"",""id"":""948"",""level"":""6"",""xp"":""1000"",""money"":""346"",""logo"":null,""elo"":""500"",""map_informations"":""{""1"":{""difficulty"":1,""items"":[{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":1},{""id"":1},{""id"":1},{""id"":2},{""id"":2},{""id"":2}]}}"",""map_id"":null,""map_unlocked"":""0 1 0 0 0 0 0 0 0 "",""success"":""{""AA099"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD099"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP099"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP000"":{""current_step"":0,""state_id"":0,""local_variable"":6},""AP001"":{""current_step"":0,""state_id"":0,""local_variable"":3},""AP025"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP024"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP023"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP022"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP021"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP020"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP019"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP018"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP017"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP016"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP015"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP014"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP013"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP011"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP010"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP009"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP008"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP007"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP006"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP005"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP004"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP003"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP002"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD018"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD017"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD016"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD015"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD014"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD012"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD011"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD010"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD009"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD008"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD007"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD006"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD005"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD004"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD003"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD002"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD001"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD000"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA023"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA022"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA021"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA020"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA019"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA018"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA017"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA016"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA014"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA013"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA012"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA011"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA010"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA009"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA008"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA007"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA006"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA005"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA004"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA003"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA002"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA001"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA000"":{""current_step"":0,""state_id"":0,""local_variable"":0}}"",""tutorial_step"":""20"",""color"":""3"",""items"":""{""id0"":{""count"":3},""id1"":{""count"":5},""id2"":{""count"":0},""id3"":{""count"":0},""id4"":{""count"":0},""id5"":{""count"":0},""id6"":{""count"":0},""id7"":{""count"":0},""id8"":{""count"":0},""id9"":{""count"":0},""id10"":{""count"":0},""id11"":{""count"":0},""id12"":{""count"":0},""id13"":{""count"":0},""id14"":{""count"":0},""id15"":{""count"":0},""id16"":{""count"":0},""id17"":{""count"":0},""id18"":{""count"":0},""id19"":{""count"":0}}"",""data"":{""ToolTipsId"":27},""clothing"":null,""techtree"":""{""id0"":{""count"":""1""},""id1"":{""count"":""0""},""id2"":{""count"":""0""},""id3"":{""count"":""0""},""id4"":{""count"":""0""},""id5"":{""count"":""0""},""id6"":{""count"":""0""},""id7"":{""count"":""0""},""id8"":{""count"":""0""},""id9"":{""count"":""1""},""id10"":{""count"":""0""},""id11"":{""count"":""0""},""id12"":{""count"":""1""},""id13"":{""count"":""1""},""id14"":{""count"":""0""},""id15"":{""count"":""0""},""id16"":{""count"":""0""}}"",""mercenaries"":null,""current_mercenary"":null,""hard_currency"":0,""collection"":null,""hidden_collection"":null,""pillaging_pieces"":""7 1 1433334403 5 5 2 1433334403 5 5 3 1433334403 5 5 4 1433334403 5 5 6 1433334403 5 5 7 1433334403 5 5 9 1433334403 5 5"",""rank"":{""league"":""35"",""global"":""51""},""unviewed"":[],""external_id"":null,""external_type"":null,""current_title"":null,""current_grade_medals"":null,""current_boost"":[]},";
        }
        // The Orange profile carries color 4. Unlike the other profiles, its text also holds its
        // own status and time_server fields.
        if (m_colorID != 4)
        {
            json += @"{""name"":""Orange"",""status"":0,""time_server"":{},""id"":""947"",""level"":""16"",""xp"":""9874"",""money"":""335"",""logo"":null,""elo"":""500"",""map_informations"":""{""2"":{""difficulty"":1,""items"":[{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":1},{""id"":1},{""id"":1},{""id"":1},{""id"":0},{""id"":0}]},""3"":{""difficulty"":2,""items"":[{""id"":0},{""id"":0},{""id"":0},{""id"":9},{""id"":0},{""id"":0},{""id"":12},{""id"":0},{""id"":0},{""id"":3},{""id"":0},{""id"":0}]},""9"":{""difficulty"":3,""items"":[{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":7},{""id"":0},{""id"":0}]}}"",""map_id"":null,""map_unlocked"":""0 0 2 0 0 0 0 0 6 "",""success"":""{""AA099"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD099"":{""current_step"":0,""state_id"":0,""local_variable"":5},""AP099"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP000"":{""current_step"":1,""state_id"":0,""local_variable"":16},""AP001"":{""current_step"":2,""state_id"":0,""local_variable"":17},""AP025"":{""current_step"":0,""state_id"":1,""local_variable"":30},""AP024"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP023"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP022"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP021"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP020"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP019"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP018"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP017"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP016"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP015"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP014"":{""current_step"":1,""state_id"":0,""local_variable"":2},""AP013"":{""current_step"":0,""state_id"":0,""local_variable"":3},""AP011"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP010"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP009"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP008"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP007"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP006"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP005"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP004"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP003"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP002"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD018"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD017"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD016"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD015"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD014"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD012"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD011"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD010"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD009"":{""current_step"":1,""state_id"":2,""local_variable"":0},""AD008"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD007"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD006"":{""current_step"":1,""state_id"":2,""local_variable"":0},""AD005"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD004"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD003"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD002"":{""current_step"":1,""state_id"":2,""local_variable"":0},""AD001"":{""current_step"":1,""state_id"":2,""local_variable"":0},""AD000"":{""current_step"":1,""state_id"":2,""local_variable"":0},""AA023"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA022"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA021"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA020"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA019"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA018"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA017"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA016"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA014"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA013"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA012"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA011"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA010"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA009"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA008"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA007"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA006"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA005"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA004"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA003"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA002"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA001"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA000"":{""current_step"":0,""state_id"":0,""local_variable"":0}}"",""tutorial_step"":""20"",""color"":""4"",""items"":""{""id0"":{""count"":10},""id1"":{""count"":5},""id2"":{""count"":3},""id3"":{""count"":0},""id4"":{""count"":0},""id5"":{""count"":3},""id6"":{""count"":3},""id7"":{""count"":0},""id8"":{""count"":3},""id9"":{""count"":0},""id10"":{""count"":0},""id11"":{""count"":12},""id12"":{""count"":0},""id13"":{""count"":0},""id14"":{""count"":0},""id15"":{""count"":5},""id16"":{""count"":0},""id17"":{""count"":0},""id18"":{""count"":0},""id19"":{""count"":0}}"",""data"":{""ToolTipsId"":21},""clothing"":null,""techtree"":""{""id0"":{""count"":""4""},""id1"":{""count"":""3""},""id2"":{""count"":""2""},""id3"":{""count"":""1""},""id4"":{""count"":""1""},""id5"":{""count"":""0""},""id6"":{""count"":""0""},""id7"":{""count"":""0""},""id8"":{""count"":""0""},""id9"":{""count"":""2""},""id10"":{""count"":""0""},""id11"":{""count"":""0""},""id12"":{""count"":""3""},""id13"":{""count"":""4""},""id14"":{""count"":""1""},""id15"":{""count"":""1""},""id16"":{""count"":""0""}}"",""mercenaries"":null,""current_mercenary"":null,""hard_currency"":5,""collection"":null,""hidden_collection"":null,""pillaging_pieces"":""7 1 1433416796 5 5 2 1433416869 2 2 3 1433416962 2 2 4 1433416796 5 5 6 1433416796 5 5 7 1433416796 5 5 9 1433416863 2 2"",""rank"":{""league"":""35"",""global"":""51""},""unviewed"":[],""external_id"":null,""external_type"":null,""current_title"":null,""current_grade_medals"":null,""current_boost"":[]},";

		}
        // The Yellow profile carries color 2 and is dropped only for a player of color 2.
        if (m_colorID != 2)
        {

            json += @"{""name"":""Yellow"",""id"":""946"",""level"":""7"",""xp"":""1600"",""money"":""943"",""logo"":null,""elo"":""500"",""map_informations"":""{""3"":{""difficulty"":1,""items"":[{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":1},{""id"":0},{""id"":0},{""id"":1},{""id"":0},{""id"":0}]}}"",""map_id"":null,""map_unlocked"":""0 0 0 0 0 0 0 0 0 "",""success"":""{""AP001"":{""current_step"":0,""state_id"":0,""local_variable"":2},""AP099"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP025"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP024"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP023"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP022"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP021"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP020"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP019"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP018"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP017"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP016"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP015"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP014"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP013"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP011"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP010"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP009"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP008"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP007"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP006"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP005"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP004"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP003"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP002"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP000"":{""current_step"":0,""state_id"":0,""local_variable"":7},""AD099"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD018"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD017"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD016"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD015"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD014"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD012"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD011"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD010"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD009"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD008"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD007"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD006"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD005"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD004"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD003"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD002"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD001"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD000"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA099"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA023"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA022"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA021"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA020"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA019"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA018"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA017"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA016"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA014"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA013"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA012"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA011"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA010"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA009"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA008"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA007"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA006"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA005"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA004"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA003"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA002"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA001"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA000"":{""current_step"":0,""state_id"":0,""local_variable"":0}}"",""tutorial_step"":""20"",""color"":""2"",""items"":""{""id0"":{""count"":8},""id1"":{""count"":0},""id2"":{""count"":0},""id3"":{""count"":0},""id4"":{""count"":0},""id5"":{""count"":0},""id6"":{""count"":0},""id7"":{""count"":0},""id8"":{""count"":0},""id9"":{""count"":0},""id10"":{""count"":0},""id11"":{""count"":0},""id12"":{""count"":0},""id13"":{""count"":0},""id14"":{""count"":0},""id15"":{""count"":0},""id16"":{""count"":0},""id17"":{""count"":0},""id18"":{""count"":0},""id19"":{""count"":0}}"",""data"":{""ToolTipsId"":31},""clothing"":null,""techtree"":""{""id0"":{""count"":""2""},""id1"":{""count"":""0""},""id2"":{""count"":""0""},""id3"":{""count"":""0""},""id4"":{""count"":""0""},""id5"":{""count"":""0""},""id6"":{""count"":""0""},""id7"":{""count"":""0""},""id8"":{""count"":""0""},""id9"":{""count"":""0""},""id10"":{""count"":""0""},""id11"":{""count"":""0""},""id12"":{""count"":""1""},""id13"":{""count"":""0""},""id14"":{""count"":""0""},""id15"":{""count"":""0""},""id16"":{""count"":""0""}}"",""mercenaries"":null,""current_mercenary"":null,""hard_currency"":0,""collection"":null,""hidden_collection"":null,""pillaging_pieces"":""7 1 1433333773 5 5 2 1433333773 5 5 3 1433333773 5 5 4 1433333773 5 5 6 1433333773 5 5 7 1433333773 5 5 9 1433333773 5 5"",""rank"":{""league"":""35"",""global"":""51""},""unviewed"":[],""external_id"":null,""external_type"":null,""current_title"":null,""current_grade_medals"":null,""current_boost"":[]},";
        }
        // The Green profile carries color 1 and is dropped only for a player of color 1.
        if (m_colorID != 1)
        {

            json += @"{""name"":""Green"",""id"":""945"",""level"":""13"",""xp"":""5200"",""money"":""1763"",""logo"":null,""elo"":""500"",""map_informations"":""{""2"":{""difficulty"":2,""items"":[{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":12},{""id"":12},{""id"":12},{""id"":6},{""id"":0},{""id"":0}]},""1"":{""difficulty"":1,""items"":[{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":9},{""id"":12},{""id"":12},{""id"":0},{""id"":12},{""id"":12}]}}"",""map_id"":null,""map_unlocked"":""0 2 0 0 0 0 0 0 0 "",""success"":""{""AA099"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD099"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP099"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP000"":{""current_step"":0,""state_id"":1,""local_variable"":13},""AP001"":{""current_step"":0,""state_id"":1,""local_variable"":8},""AP025"":{""current_step"":0,""state_id"":1,""local_variable"":20},""AP024"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP023"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP022"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP021"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP020"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP019"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP018"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP017"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP016"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP015"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP014"":{""current_step"":0,""state_id"":1,""local_variable"":1},""AP013"":{""current_step"":0,""state_id"":0,""local_variable"":2},""AP011"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP010"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP009"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP008"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP007"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP006"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP005"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP004"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP003"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP002"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD018"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD017"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD016"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD015"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD014"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD012"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD011"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD010"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD009"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD008"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD007"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD006"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD005"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD004"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD003"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD002"":{""current_step"":0,""state_id"":1,""local_variable"":0},""AD001"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD000"":{""current_step"":0,""state_id"":1,""local_variable"":0},""AA023"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA022"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA021"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA020"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA019"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA018"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA017"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA016"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA014"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA013"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA012"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA011"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA010"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA009"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA008"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA007"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA006"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA005"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA004"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA003"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA002"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA001"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA000"":{""current_step"":0,""state_id"":0,""local_variable"":0}}"",""tutorial_step"":""17"",""color"":""1"",""items"":""{""id0"":{""count"":0},""id1"":{""count"":0},""id2"":{""count"":0},""id3"":{""count"":0},""id4"":{""count"":0},""id5"":{""count"":3},""id6"":{""count"":0},""id7"":{""count"":0},""id8"":{""count"":3},""id9"":{""count"":0},""id10"":{""count"":0},""id11"":{""count"":10},""id12"":{""count"":0},""id13"":{""count"":0},""id14"":{""count"":0},""id15"":{""count"":0},""id16"":{""count"":0},""id17"":{""count"":0},""id18"":{""count"":0},""id19"":{""count"":0}}"",""data"":{""ToolTipsId"":20},""clothing"":null,""techtree"":""{""id0"":{""count"":""0""},""id1"":{""count"":""2""},""id2"":{""count"":""1""},""id3"":{""count"":""1""},""id4"":{""count"":""0""},""id5"":{""count"":""0""},""id6"":{""count"":""0""},""id7"":{""count"":""0""},""id8"":{""count"":""0""},""id9"":{""count"":""0""},""id10"":{""count"":""0""},""id11"":{""count"":""0""},""id12"":{""count"":""2""},""id13"":{""count"":""4""},""id14"":{""count"":""1""},""id15"":{""count"":""1""},""id16"":{""count"":""0""}}"",""mercenaries"":null,""current_mercenary"":null,""hard_currency"":0,""collection"":null,""hidden_collection"":null,""pillaging_pieces"":""7 1 1433333664 3 3 2 1433333644 3 3 3 1433333172 5 5 4 1433333172 5 5 6 1433333172 5 5 7 1433333172 5 5 9 1433333172 5 5"",""rank"":{""league"":""35"",""global"":""51""},""unviewed"":[],""external_id"":null,""external_type"":null,""current_title"":null,""current_grade_medals"":null,""current_boost"":[]},";

		}
        // The Blue profile carries color 0, the starting value of m_colorID. Before
        // OldCreateAccount has run on this instance, this is the profile that gets left out.
        if (m_colorID != 0)
        {

            json += @"{""name"":""Blue"",""id"":""944"",""level"":""9"",""xp"":""2600"",""money"":""275"",""logo"":null,""elo"":""500"",""map_informations"":""{""2"":{""difficulty"":1,""items"":[{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":0},{""id"":1},{""id"":1},{""id"":1},{""id"":6},{""id"":0},{""id"":0}]}}"",""map_id"":null,""map_unlocked"":""0 0 0 0 0 0 0 0 0 "",""success"":""{""AA099"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD099"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP099"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP000"":{""current_step"":0,""state_id"":0,""local_variable"":9},""AP001"":{""current_step"":0,""state_id"":1,""local_variable"":5},""AP025"":{""current_step"":0,""state_id"":1,""local_variable"":10},""AP024"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP023"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP022"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP021"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP020"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP019"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP018"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP017"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP016"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP015"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP014"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP013"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP011"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP010"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP009"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP008"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP007"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP006"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP005"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP004"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP003"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AP002"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD018"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD017"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD016"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD015"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD014"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD012"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD011"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD010"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD009"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD008"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD007"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD006"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD005"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD004"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD003"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD002"":{""current_step"":0,""state_id"":1,""local_variable"":0},""AD001"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AD000"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA023"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA022"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA021"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA020"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA019"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA018"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA017"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA016"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA014"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA013"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA012"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA011"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA010"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA009"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA008"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA007"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA006"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA005"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA004"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA003"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA002"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA001"":{""current_step"":0,""state_id"":0,""local_variable"":0},""AA000"":{""current_step"":0,""state_id"":0,""local_variable"":0}}"",""tutorial_step"":""17"",""color"":""0"",""items"":""{""id0"":{""count"":3},""id1"":{""count"":0},""id2"":{""count"":0},""id3"":{""count"":0},""id4"":{""count"":0},""id5"":{""count"":3},""id6"":{""count"":0},""id7"":{""count"":0},""id8"":{""count"":0},""id9"":{""count"":0},""id10"":{""count"":0},""id11"":{""count"":0},""id12"":{""count"":0},""id13"":{""count"":0},""id14"":{""count"":0},""id15"":{""count"":0},""id16"":{""count"":0},""id17"":{""count"":0},""id18"":{""count"":0},""id19"":{""count"":0}}"",""data"":{""ToolTipsId"":31},""clothing"":null,""techtree"":""{""id0"":{""count"":""2""},""id1"":{""count"":""0""},""id2"":{""count"":""1""},""id3"":{""count"":""0""},""id4"":{""count"":""0""},""id5"":{""count"":""0""},""id6"":{""count"":""0""},""id7"":{""count"":""0""},""id8"":{""count"":""0""},""id9"":{""count"":""0""},""id10"":{""count"":""0""},""id11"":{""count"":""0""},""id12"":{""count"":""1""},""id13"":{""count"":""2""},""id14"":{""count"":""1""},""id15"":{""count"":""1""},""id16"":{""count"":""0""}}"",""mercenaries"":null,""current_mercenary"":null,""hard_currency"":0,""collection"":null,""hidden_collection"":null,""pillaging_pieces"":""7 1 1433332453 5 5 2 1433333108 3 3 3 1433332453 5 5 4 1433332453 5 5 6 1433332453 5 5 7 1433332453 5 5 9 1433332453 5 5"",""rank"":{""league"":""35"",""global"":""51""},""unviewed"":[],""external_id"":null,""external_type"":null,""current_title"":null,""current_grade_medals"":null,""current_boost"":[]}";
		}

		// Closes the list array and the outer object opened at the start of the method.
		json += @"]}";

		// The handler runs with the parsed node before GetRandomPlayers returns, so the caller's
		// code after this call already sees its effects.
		handler(new HttpServiceJSONCall.ConnectionState(), JSON.Parse(json));
	}

	/// <summary>
	/// Answers with a fixed table of ten ranked entries, whatever league is asked for. The entries
	/// run from rank 1 to 10 and from global rank 7 to 16.
	/// </summary>
	public override void GetRanks(Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler, int league, int pointCount = 10)
	{
		// Entries are written in rank order, and their elo falls from 1148 at rank 1 to 825 at
		// rank 10. The handler is invoked with the parsed node before the method returns.
		handler(new HttpServiceJSONCall.ConnectionState(), JSON.Parse(@"{""status"":0,""ranks"":[{""player_id"":""363"",""player_name"":""Night-Owl"",""player_level"":""10"",""player_xp"":""3050"",""player_elo"":""1148"",""player_color"":""5"",""player_league"":""1"",""player_rank"":""1"",""player_global_rank"":""7""},{""player_id"":""855"",""player_name"":""ferfr"",""player_level"":""39"",""player_xp"":""140"",""player_elo"":""1009"",""player_color"":""0"",""player_league"":""1"",""player_rank"":""2"",""player_global_rank"":""8""},{""player_id"":""618"",""player_name"":""ghostchaser"",""player_level"":""34"",""player_xp"":""152976"",""player_elo"":""993"",""player_color"":""2"",""player_league"":""1"",""player_rank"":""3"",""player_global_rank"":""9""},{""player_id"":""448"",""player_name"":""Bramble"",""player_level"":""14"",""player_xp"":""7060"",""player_elo"":""890"",""player_color"":""0"",""player_league"":""1"",""player_rank"":""4"",""player_global_rank"":""10""},{""player_id"":""841"",""player_name"":""csdcdfccf"",""player_level"":""30"",""player_xp"":""1"",""player_elo"":""885"",""player_color"":""0"",""player_league"":""1"",""player_rank"":""5"",""player_global_rank"":""11""},{""player_id"":""767"",""player_name"":""Quillmore"",""player_level"":""0"",""player_xp"":""0"",""player_elo"":""883"",""player_color"":""1"",""player_league"":""1"",""player_rank"":""6"",""player_global_rank"":""12""},{""player_id"":""847"",""player_name"":""AttackMe"",""player_level"":""12"",""player_xp"":""4800"",""player_elo"":""882"",""player_color"":""5"",""player_league"":""1"",""player_rank"":""7"",""player_global_rank"":""13""},{""player_id"":""781"",""player_name"":""TestDrop--"",""player_level"":""8"",""player_xp"":""2395"",""player_elo"":""869"",""player_color"":""1"",""player_league"":""1"",""player_rank"":""8"",""player_global_rank"":""14""},{""player_id"":""866"",""player_name"":""Tutomoon2"",""player_level"":""10"",""player_xp"":""3056"",""player_elo"":""838"",""player_color"":""1"",""player_league"":""1"",""player_rank"":""9"",""player_global_rank"":""15""},{""player_id"":""869"",""player_name"":""TestPillage"",""player_level"":""9"",""player_xp"":""2690"",""player_elo"":""825"",""player_color"":""1"",""player_league"":""" + league + @""",""player_rank"":""10"",""player_global_rank"":""16""}]}"));

	}
	/// <summary>
	/// No key is returned offline and the handler is not called.
	/// </summary>
	public override void GetShopApiKey(Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
	{

	}
	/// <summary>
	/// No category list is returned and the handler is not called.
	/// </summary>
	public override void GetShopCategoriesList(Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
	{

	}
	/// <summary>
	/// Builds a league table from the local score file instead of a server. Each stored record
	/// whose Difficulty minus 1 equals leagueID becomes one entry. Entries follow the order of the
	/// records in scores.txt and are not sorted by score. For example, leagueID 0 selects records
	/// stored with difficulty 1, and leagueID 2 selects those with difficulty 3.
	/// </summary>
	public override void GetTopsByLeague(Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler, int leagueID, int limit)
	{

        // Reads scores.txt afresh on every call. When the file does not exist the list is empty,
        // and the response carries an empty list with status 0.
        List<OfflineRankingInfo> results = LoadListRanking();
        String json = @"{""status"":0,""list"":[";
        // Counts only matching records, and the count serves as both rank and global rank. The
        // first match gets 0 and the next gets 1, so ranks here start at 0 rather than 1.
        int index = 0;

        foreach (OfflineRankingInfo info in results)
        {
            // StoreGame saves CommonLoader's DifficultyIndex as Difficulty, and leagues are
            // compared one lower. A record with difficulty 1 therefore shows in league 0, and one
            // with difficulty 0 matches leagueID -1.
            if ((info.Difficulty - 1) == leagueID)
            {
                // Per entry, only the name, the elo field and the two rank fields vary; elo
                // carries the stored best score. The player id, level, xp and color are the same
                // fixed text for every entry.
                json += @"{""player_id"":""363"",""player_name"":""" + info.Name + @""",""player_level"":""10"",""player_xp"":""3050"",""player_elo"":""" + info.Score + @""",""player_color"":""5"",""player_league"":""" + leagueID + @""",""player_rank"":""" + index + @""",""player_global_rank"":""" + index + @"""}";
                ++index;
            }
        }
        json += "]}";
        // Parsed with JSONNode.Parse and handed to the handler synchronously, before
        // GetTopsByLeague returns.
        handler(new HttpServiceJSONCall.ConnectionState(), JSONNode.Parse(json));


	}
	/// <summary>
	/// No receipt validation happens offline and the handler is not called, so the order is never
	/// confirmed through this class.
	/// </summary>
	public override void MobileValidateOrder(string receipt, int orderID, string currency, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
	{

	}
	/// <summary>
	/// Changes to the success array are not recorded; later PullPlayer answers still report success
	/// as null.
	/// </summary>
	public override void ModifySuccess(JSONArray succesArray, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler = null)
	{

	}
	/// <summary>
	/// Creates the offline account entirely on the client. It records the name and a fixed hash in
	/// OfflineVersion and keeps the color index in m_colorID for PullPlayer and GetRandomPlayers.
	/// It also saves the matching Color to player prefs, then answers through the handler with
	/// status 0, id 938 and the same hash.
	/// </summary>
	internal override void OldCreateAccount(string username, int colorID, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
	{


        // The name and hash are assigned before the handler runs, so code reached from the handler
        // already sees them.
        OfflineVersion.UserName = username;
        // This literal is the same one sent back as security_hash in the response below. Changing
        // one without the other makes the stored hash and the reported hash disagree.
        OfflineVersion.Hash = "c5f067aca51271fdbecf049a605fe518";
		// Stored without a range check. It drives which canned opponent GetRandomPlayers leaves
		// out, and it is the color PullPlayer reports from then on.
		m_colorID = colorID;
		// Persists the color under the key PlayerColor, converted through ColorTool from the
		// index. This copy survives apart from m_colorID, which is lost when the instance goes
		// away.
		PlayerPrefsX.SetColor("PlayerColor", ColorTool.GetColorFromIndex(m_colorID));
		// The handler runs synchronously with the parsed account reply, after the name, hash and
		// color are already in place.
		handler(new HttpServiceJSONCall.ConnectionState(), JSON.Parse("{\"status\":0,\"id\":938,\"security_hash\":\"c5f067aca51271fdbecf049a605fe518\"}"));

	}
	/// <summary>
	/// No pieces are taken and no state changes for the defender, territory or circle given.
	/// </summary>
	public override void PillagePieces(int defenderID, int territoryID, int circleIndex)
	{

	}
	/// <summary>
	/// No ping is sent and the handler is not called, so a caller that relies on the reply receives
	/// nothing.
	/// </summary>
	public override void Ping(Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
	{

	}
	/// <summary>
	/// Does nothing; OldCreateAccount works without this having run.
	/// </summary>
	public override void PreCreatePlayer()
	{

	}
	/// <summary>
	/// Returns a fresh profile whatever playerName and hash are passed: level 1, 0 xp, 0 money, elo
	/// 500 and tutorial_step 50. The only live value is the color, read from m_colorID, so it
	/// reports 0 unless OldCreateAccount has run on this instance.
	/// </summary>
	public override void PullPlayer(string playerName, string hash, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
	{
		// m_colorID is placed inside quotes, so for color 3 the field reads "color":"3". That is
		// the same quoted form the canned opponents in GetRandomPlayers use.
		handler(new HttpServiceJSONCall.ConnectionState(), JSON.Parse("{\"status\":0,\"time_server\":{},\"id\":\"939\",\"level\":\"1\",\"xp\":\"0\",\"money\":\"0\",\"logo\":null,\"elo\":\"500\",\"map_informations\":null,\"map_id\":null,\"map_unlocked\":null,\"success\":null,\"tutorial_step\":50,\"color\":\"" + m_colorID + "\",\"items\":null,\"data\":[],\"clothing\":null,\"techtree\":null,\"mercenaries\":null,\"current_mercenary\":null,\"hard_currency\":0,\"collection\":null,\"hidden_collection\":null,\"pillaging_pieces\":\"7 1 1433168232 5 5 2 1433168232 5 5 3 1433168232 5 5 4 1433168232 5 5 6 1433168232 5 5 7 1433168232 5 5 9 1433168232 5 5\",\"rank\":null,\"unviewed\":[],\"external_id\":null,\"external_type\":null,\"current_title\":null,\"current_grade_medals\":null,\"current_boost\":[]}"));

	}
	/// <summary>
	/// The parameters are dropped; nothing is logged or sent.
	/// </summary>
	public override void SendEvent(List<KeyValuePair<string, object>> parameters)
	{

	}
	/// <summary>
	/// The identifier is not stored anywhere in this class.
	/// </summary>
	public override void SetFacebookID(string facebookID)
	{

	}
	/// <summary>
	/// Player data changes are not kept, so a later PullPlayer still returns the same fixed
	/// profile.
	/// </summary>
	public override void SetPlayerData(string playerName, string hash, string key, object datas, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler = null)
	{

	}
	/// <summary>
	/// The step is not stored, and PullPlayer keeps reporting tutorial_step 50.
	/// </summary>
	public override void SetTutorialStep(string playerName, string hash, int key)
	{

	}
	/// <summary>
	/// The territory string is not stored, and PullPlayer keeps reporting map_unlocked as null.
	/// </summary>
	public override void SetUnlockedTerritories(string territories)
	{

	}
	/// <summary>
	/// Any attack starts at once. Whatever arguments are passed, the handler receives a fixed
	/// response with status 0 and a single current_drop entry.
	/// </summary>
	public override void StartAttack(int defender, int eloLostIfLeave, int areaID, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
	{

		// The one drop sits under key 3 and carries rarity 2, item_id 02 and card_id 2, the same
		// on every call.
		handler(new HttpServiceJSONCall.ConnectionState(), JSON.Parse(@"{""current_drop"":{""3"":{""rarity"":2,""item_id"":""02"",""card_id"":2}},""status"":0}"));
	}
	/// <summary>
	/// Keeps one best score per player name and difficulty in scores.txt. Losses are ignored, a
	/// first win adds a record, and later wins replace the record only when TotalPoints beats it.
	/// The handler is not called on any path.
	/// </summary>
	public override void StoreGame(GameStoreDatas gameDatas, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler = null)
	{
        // The Debug.Log lines through this method trace how far a save gets; they do not affect
        // the outcome.
        Debug.Log("try to store " + gameDatas.Win);
		// Only wins are recorded. A loss returns before the file is read, so scores.txt is
		// untouched.
		if (!gameDatas.Win)
			return;
        // The whole file is loaded so it can be rewritten in full below, with the changed record
        // kept among all the others.
        List<OfflineRankingInfo> list = LoadListRanking();
        OfflineRankingInfo info = null;

        // The loop has no break, so if several records share the same name and difficulty, the
        // last one in file order is the one updated.
        foreach(OfflineRankingInfo infoFromList in list)
        {
            // LoadListRanking has already cut the stored names at the first @. The match compares
            // that cut name with the pseudo returned by GetPlayerPseudo, together with the current
            // DifficultyIndex.
            if (infoFromList.Name == GameTools.GetPlayerPseudo() && CommonLoader.Instance.DifficultyIndex == infoFromList.Difficulty)
                info = infoFromList;
        }

        // No record exists yet for this player and difficulty, so a new one is appended with the
        // current total points. A first win therefore always leads to a file write.
        if (info == null)
        {
            info = new OfflineRankingInfo();
            info.Name = GameTools.GetPlayerPseudo();
            info.Difficulty = CommonLoader.Instance.DifficultyIndex;
            info.Score = ScoringLevel.MapScoringData.TotalPoints;
            list.Add(info);
        }
        else
        {
            // Keeps the best score. With 1200 stored, a win worth 1500 raises it to 1500 and
            // rewrites the file. A win worth 900, or exactly 1200, clears info and nothing is
            // written.
            if (ScoringLevel.MapScoringData.TotalPoints > info.Score)
                info.Score = ScoringLevel.MapScoringData.TotalPoints;
            else
                info = null;
        }


        Debug.Log("try to store 1 ");

        // info is non-null only when a record was added or raised, so a win that does not beat the
        // stored score costs no file access.
        if (info != null)
        {

            Debug.Log("try to store 2 ");


            // This is the same path that LoadListRanking reads from.
            string writePath = Path.Combine(Application.persistentDataPath, "scores.txt");

            Debug.Log("writr " + writePath + " " + list.Count);


            // An existing file is first copied to scores.txtold, overwriting any earlier copy. It
            // is then deleted, because File.OpenWrite does not truncate: without the delete, bytes
            // from a longer earlier file would remain after the new lines.
            if (File.Exists(writePath))
            {

                File.Copy(writePath, writePath + "old", true);
                File.Delete(writePath);
            }

            // Every record in the list is written back, including other names and difficulties.
            // Each goes on its own line as Name/-/Difficulty/-/Score, the form LoadListRanking
            // splits on.
            using (FileStream fs = File.OpenWrite(writePath))
            {
                foreach (OfflineRankingInfo orginfo in list)
                {
                    // Names are written as they were loaded, so a name that was cut at @ stays cut
                    // in the file.
                    BestHTTP.Extensions.Extensions.WriteLine(fs, orginfo.Name + "/-/" + orginfo.Difficulty + "/-/" + orginfo.Score);
                }
            }
        }
	}
	/// <summary>
	/// This overload records nothing offline and does not call its handler. Only the GameStoreDatas
	/// overload above writes scores.
	/// </summary>
	public override void StoreGame(bool win, int attackerID, int defenderID, JSONNode infos, JSONNode stats, string destructions, int offsetEloAttaquer, int offsetEloDefender, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler = null)
	{
	}
	/// <summary>
	/// No fields are updated from the key/value pairs and the handler is not called.
	/// </summary>
	public override void UpdatePlayer(Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler, params KeyValuePair<string, object>[] keyValues)
	{

	}
	/// <summary>
	/// The collection is not stored, and PullPlayer keeps reporting collection as null.
	/// </summary>
	public override void UpdatePlayerCollection(JSONNode collection)
	{

	}

	/// <summary>
	/// Does not change m_colorID, so a color change made here is not reflected in PullPlayer or
	/// GetRandomPlayers.
	/// </summary>
	public override void UpdatePlayerColor(string playerName, int colorId, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
	{

	}
	/// <summary>
	/// The hidden collection is not stored, and PullPlayer keeps reporting it as null.
	/// </summary>
	public override void UpdatePlayerHiddenCollection(JSONNode hiddenCollection)
	{

	}
	/// <summary>
	/// The inventory is not stored and the handler is not called.
	/// </summary>
	public override void UpdatePlayerInventory(JSONNode inventory, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler = null)
	{

	}
	/// <summary>
	/// The map description is not stored, and PullPlayer keeps reporting map_informations as null.
	/// </summary>
	public override void UpdatePlayerMap(string extensions, JSONNode levelDescription, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler = null)
	{

	}
	/// <summary>
	/// Unlocked maps are not stored and the handler is not called.
	/// </summary>
	public override void UpdatePlayerMapUnlocked(string extensions, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler = null)
	{

	}
	/// <summary>
	/// The money value is not stored, and PullPlayer keeps reporting 0.
	/// </summary>
	public override void UpdatePlayerMoney(int money, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler = null)
	{

	}
	/// <summary>
	/// The tech tree is not stored, and PullPlayer keeps reporting techtree as null.
	/// </summary>
	public override void UpdatePlayerTechtree(JSONNode techtree, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler = null)
	{

	}
	/// <summary>
	/// Level and xp are not stored and the handler is not called, so PullPlayer keeps reporting
	/// level 1 with 0 xp.
	/// </summary>
	public override void UpdatePlayerXP(int level, int xp, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
	{
	}




	#endregion
    /// <summary>
    /// One record of scores.txt: a player name, the difficulty index it was scored at, and the best
    /// score for that pair.
    /// </summary>
    class OfflineRankingInfo
    {
        /// <summary>
        /// When read from the file, any text from the first @ onward has been removed.
        /// </summary>
        public String Name;
        /// <summary>
        /// The value StoreGame takes from CommonLoader's DifficultyIndex. GetTopsByLeague shows the
        /// record in league Difficulty minus 1.
        /// </summary>
        public int Difficulty;
        /// <summary>
        /// The best TotalPoints seen for this name and difficulty. GetTopsByLeague reports it as
        /// player_elo.
        /// </summary>
        public int Score;
    }

    /// <summary>
    /// Parses scores.txt into records, one per line, in file order. A missing file gives an empty
    /// list rather than an error. Each line must hold three parts joined by /-/, with whole numbers
    /// in the last two; otherwise the indexing or int.Parse throws and no list is returned.
    /// </summary>
    private List<OfflineRankingInfo> LoadListRanking()
    {
        List<OfflineRankingInfo> _results = new List<OfflineRankingInfo>();
        // This is the same location StoreGame writes to, so a save is visible to the next read.
        String path = Path.Combine(Application.persistentDataPath, "scores.txt");

        if (File.Exists(path))
        {
            // ReadAllLines splits the file on line breaks, so each record written on its own line
            // comes back as one string.
            String[] _allLines = File.ReadAllLines(path);
            

            foreach(String line in _allLines)
            {
                // A new record is made for every line, so duplicate lines become duplicate records
                // rather than being merged.
                OfflineRankingInfo info = new OfflineRankingInfo();
                // The separator /-/ contains no characters special to regular expressions, so this
                // splits on the literal text. For example, "Hero/-/2/-/1500" yields Hero, 2 and
                // 1500.
                String[] _splu = Regex.Split(line, "/-/");
                String _name = _splu[0];
                // A name holding @ keeps only the part before the first @. StoreGame compares
                // against this cut form and writes it back unchanged.
                if(_name.Contains("@"))
                {
                    _name = _name.Split('@')[0];
                }
                info.Name = _name;
                // Throws on any non-numeric difficulty or score text, which stops the whole load.
                info.Difficulty = int.Parse(_splu[1]);
                info.Score = int.Parse(_splu[2]);

                _results.Add(info);

            }

        }

        // Records are returned in file order and are not sorted by score or difficulty.
        return _results;

    }



}
