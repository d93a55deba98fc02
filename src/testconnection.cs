/*
 * Builds sample requests for a web API. ModifyAchievment creates five Success entries at step 0
 * and nests each one, keyed by its ID, in a bracketless object inside a JSONArray named "success".
 * KeyHandler stores the API key returned by the server in makey, which ArticleListByCateg places
 * in a query string.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class testconnection : MonoBehaviour
{

	public string makey;

  public  void GetApiKey()
	{
	}


    public  void GetRank()
    {
    }

    public  void GetTopByLeague()
    {
    }

    public void ModifyAchievment()
	{

		List<Success> list = new List<Success>();

		Success a = new Success();
		a.ID = "AA099";
		a.CurrentStep =0;
		list.Add(a);

		
		Success b = new Success();
		b.ID = "AD099";
		b.CurrentStep = 0;
		list.Add(b);
		
		Success c = new Success();
		c.ID = "AP099";
		c.CurrentStep = 0;
		list.Add(c);
		
		Success d = new Success();
		d.ID =  "AA001";
		d.CurrentStep = 0;
		list.Add(d);

		
		Success e = new Success();
		e.ID = "AD012";
		e.CurrentStep = 0;
		list.Add(e);

		JSONArray arry  =  new JSONArray();
		arry.Name =  "success";
		arry.AddBracket =true;
		arry.UniqueItem = true;
		
		foreach(Success success in list)
		{
			JSONClass sccesNode = SuccesToNode(success);

			JSONClass child = new JSONClass();
			child.RemoveBracket =true;
			child.Add(success.ID, sccesNode);
			arry.Add(success.ID,child);
			

		}
	}

	JSONClass SuccesToNode(Success s)
	{
		int tmpValue = 0;

		// Maps the achievement state to an id: Unlocked gives 1, Completed gives 2 and anything
		// else gives 0. local_variable is always sent as 0.
		int tmpStateId = 0;
		if (s.State ==  SuccesState.Unlocked)
			tmpStateId = 1;
		if (s.State ==  SuccesState.Completed)
			tmpStateId = 2;

		JSONClass node = new JSONClass();
		node.Add("current_step",new JSONData(s.CurrentStep));
		node.Add("state_id",new JSONData(tmpStateId));
		node.Add("local_variable",new JSONData(tmpValue));
	
		return node;
	}
	

	public  void SendEvent()
	{
		Analytics.Instance.FirstClickOnShop();
	}

	/// <summary>
	/// Builds the request for the shop articles list by category.
	/// </summary>
	/// <param name="id">Identifier.</param>
	public  void ArticleListByCateg(int id)
	{
        // Example: id 4 gives category_id=4 with page 1 and size 60.
        string s = "Shop/ArticlesListByCategory?APIKEY=" + makey + "&category_id=" + id + "&page=1&size=60{}";
    }

    public  void SendImage()
	{
    }

    public  void BasicHandler(HttpServiceJSONCall.ConnectionState state ,JSONNode node)
	{
		//put break point here to see all node
	}

	public  void KeyHandler(HttpServiceJSONCall.ConnectionState state ,JSONNode node)
	{
		// Any status other than Error is treated as success, and the key field is read.
		if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
		{
			Logger.LogError("can't create API KEY", LogLevel.Assert, "NONE");
		}
		else
		{
			makey = (string)node["key"];
		}
	}



}
