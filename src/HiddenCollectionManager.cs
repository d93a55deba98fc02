/*
 * Keeps the player's hidden collection entries as a list of id and unlocked pairs, built from a
 * JSON string. Whenever an entry changes, the whole list is sent to the server through
 * NetworkWrapper. HasItem only reads the list, while UnlockItem edits it and then saves.
 */
using System.Collections.Generic;
using SimpleJSON;

public class HiddenCollectionManager
{
	private List<CollectionHiddenObject> m_hiddenObjects;

	public HiddenCollectionManager(string data)
	{
		this.m_hiddenObjects = new List<CollectionHiddenObject>();
		// Both a null reference and the text "null" leave the list empty.
		if (data == "null" || data == null)
		{
			return;
		}
		JSONNode jsonnode = JSON.Parse(data);
		foreach (KeyValuePair<string, JSONNode> keyValuePair in jsonnode.ChildrenDict)
		{
			JSONNode value = keyValuePair.Value;
			string key = keyValuePair.Key;
			// Each child key is taken as an id, and the entry counts as unlocked only when its
			// "unlocked" field equals 1.
			bool flag = value["unlocked"].AsInt == 1;
			this.m_hiddenObjects.Add(new CollectionHiddenObject(key, flag));
		}
	}

	public void UnlockItem(string itemID, bool unlock)
	{
		CollectionHiddenObject item = this.GetItem(itemID);
		if (item != null)
		{
			item.Unlocked = unlock;
		}
		else
		{
			// An unknown id is appended, so this path never adds a second entry for an id already
			// listed.
			this.m_hiddenObjects.Add(new CollectionHiddenObject(itemID, unlock));
		}
		this.Save();
	}

	private JSONNode GetCollection()
	{
		JSONArray jsonarray = new JSONArray();
		jsonarray.Name = "hidden_collection";
		jsonarray.AddBracket = true;
		jsonarray.UniqueItem = true;
		foreach (CollectionHiddenObject collectionHiddenObject in this.m_hiddenObjects)
		{
			JSONClass jsonclass = new JSONClass();
			// Each entry is written as an object keyed by its id that holds unlocked as 1 or 0.
			jsonclass.Add("unlocked", new JSONData((!collectionHiddenObject.Unlocked) ? 0 : 1));
			JSONClass value = new JSONClass();
			value.RemoveBracket = true;
			value.Add(collectionHiddenObject.ID, jsonclass);
			jsonarray.Add(collectionHiddenObject.ID, value);
		}
		return jsonarray;
	}

	public bool HasItem(string itemID)
	{
		CollectionHiddenObject item = this.GetItem(itemID);
		// True only when the id is present and marked unlocked.
		return item != null && item.Unlocked;
	}

	private void Save()
	{
		NetworkWrapper.Instance.UpdatePlayerHiddenCollection(this.GetCollection());
	}

	private CollectionHiddenObject GetItem(string ID)
	{
		foreach (CollectionHiddenObject collectionHiddenObject in this.m_hiddenObjects)
		{
			if (collectionHiddenObject.ID == ID)
			{
				return collectionHiddenObject;
			}
		}
		return null;
	}
}
