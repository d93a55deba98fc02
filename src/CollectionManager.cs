/*
 * Tracks collection cards, where each item's parts are keyed as "itemID_partID" strings such as
 * "13_2". Initialise parses saved JSON into a per-instance unlocked-state dictionary, a static
 * list of just-unlocked keys and static upgrade lists. BuildCollection and AddItem fill the static
 * item list that most queries iterate, so items must be built before those queries run. Update,
 * when called, shows or hides the new-card pastille based on the just-unlocked list. CollectPart
 * removes a key from that list and reports the card through NetworkWrapper.
 */
using System;
using System.Collections.Generic;
using Ionic.Zip;
using SimpleJSON;
using UnityEngine;

public class CollectionInitializerDebug : MonoBehaviour {
	public CollectionManagerUI manager;

	public void Awake() {
		manager.Initialise(null);
	}
}


public class CollectionItem {
	public List<CollectionPart>	Parts;

	public string				Name;
	public string				ID;
	public int					index;
	public string				Title;
	public string				Description;
	public CollectionCategory	Category;
	public CollectionType		CollecType;
	public string				IlluName;

	public bool IsAvailable() {
		return IsAvailable(true);
	}

	/// <summary>
	/// True only if every part is unlocked and, when fullUnlock is true, none is still flagged
	/// JustUnlocked. An item with no parts counts as available, and the parameterless overload uses
	/// fullUnlock true.
	/// </summary>
	public bool IsAvailable(bool fullUnlock) {
		foreach(CollectionPart part in Parts) {
			if (!part.Unlocked) return false;
			if (fullUnlock && part.JustUnlocked) return false;
		}
		return true;
	}

	/// <summary>
	/// Each code is tested separately, so an unrecognised string leaves Category unchanged.
	/// </summary>
	public void SetCategoryFromString(string str) {
		if (str == "A")    Category = CollectionCategory.Attack;
		if (str == "BOSS") Category = CollectionCategory.Boss;
		if (str == "GDC")  Category = CollectionCategory.GDC;
		if (str == "F")    Category = CollectionCategory.Fame;
		if (str == "SKIN") Category = CollectionCategory.Skin;
	}

	/// <summary>
	/// Five codes map to Boss, and any unmatched string, including null, falls through to Title.
	/// </summary>
	public void SetTypeFromString(string str) {
		if (str == "MER") { CollecType = CollectionType.Mercenary; return; }
		if (str == "POT") { CollecType = CollectionType.Potion; return; }
		if (str == "MED") { CollecType = CollectionType.GradeMedal; return; }
		if (str == "DEP" || str=="MEDIUM" || str=="LONG"  || str=="DECO_F"  || str=="DECO_B") { CollecType = CollectionType.Boss ; return; }
		if (str == "SKIN") { CollecType = CollectionType.Skin; return; }
		if (str == "SKINP") { CollecType = CollectionType.Skin_Premium; return; }
        CollecType = CollectionType.Title;
	}
}

public class CollectionPart {
	public CollectionRarity		Rarity;
	public CollectionItem		Parent;
	public int					ID;
	public bool					Unlocked = false;
	public bool					JustUnlocked;
}

public class CollectionManager
{
	/// <summary>
	/// Parts queued by UnlockSpecificCard; the list is created on first use and may hold
	/// duplicates.
	/// </summary>
	public List<CollectionPart> NeedCardPart;

	/// <summary>
	/// Set whenever a part is just unlocked, and cleared only when Update creates the pastille
	/// object.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	public static bool NeedPastille;
		
	/// <summary>
	/// Unlock state per "itemID_partID" key, held per instance, unlike the static item,
	/// just-unlocked and upgrade collections that all instances share.
	/// </summary>
	private Dictionary<string, bool>		m_collectedParts;
	
	/// <summary>
	/// Keys of parts that are unlocked but not yet collected; each key appears at most once.
	/// </summary>
	private static List<string>				s_justUnlockedPart;
	
	private static List<CollectionItem>		s_collectionItems;
	/// <summary>
	/// Upgrade numbers per item ID string, without duplicates; GetUpgradeIndex turns them into a
	/// bit mask.
	/// </summary>
	private static Dictionary<string, List<int>> s_upgrades;

	private LoadingState					m_state; 

	private GameObject						m_collectionPastille;
	private bool							m_needSave;
	/// <summary>
	/// Returned by UnlockedPartCount.
	/// </summary>
	private int								m_unlockedCount;
	
	/// <summary>
	/// Replaces the state dictionary before parsing, so earlier states are dropped; the unlocked
	/// count and the static lists are not reset.
	/// </summary>
	public void Initialise(string data)
	{
		m_collectedParts = new Dictionary<string, bool>();

        ReadRawData(data);	
	}


    private void ReadRawData(string data)
    {
        if (ReadRawDataNew(data))
        {
            return;
        }
    }


    private bool ReadRawDataNew(string data)
    {

        // Empty input, null or the literal "null" loads nothing and still reports success.
        if (string.IsNullOrEmpty(data) || data == "null")
        {
            return true;
        }

        JSONNode rawData = JSON.Parse(data);


        // Unparseable input returns false before anything is recorded.
        if (rawData == null)
        {
            return false;
        }

        JSONNode collectionData;
        string id;

        // Each top-level key is an item ID: an unlocked entry with id "2" under key "13" records
        // "13_2" as unlocked, without saving.
        foreach (KeyValuePair<string, JSONNode> kvp in rawData.ChildrenDict)
        {
            id = kvp.Key;
            collectionData = kvp.Value;

            foreach (JSONNode unlockedData in collectionData["unlocked"].AsArray)
            {
                string idd = unlockedData["id"];
                SetPartState(id + "_" + idd, true, false);
            }

            JSONArray notCollectedData = collectionData["not_collected"].AsArray;
            if (notCollectedData != null)
            {
                foreach (JSONNode unlockedData in notCollectedData)
                {
                    string idd = unlockedData["id"];
                    // Not-collected parts go to the just-unlocked list with updateSucces false, so
                    // no achievement counter changes while loading.
                    JustUnlockedPart(id + "_" + idd, CollectionRarity.Silver, false);

                }
            }
            else
            {
                Logger.LogError("wrong format collection");
            }

            // Upgrade numbers are stored as ints under the item's key string, and AddUpgrade
            // ignores repeats.
            JSONArray upgradeData = collectionData["upgrade"].AsArray;
            if (upgradeData != null)
            {
                foreach (var upgrade in upgradeData)
                {
                    int upgradeIndex = upgrade.AsInt;

                    AddUpgrade(id, upgradeIndex);
                }
            }
        }


        return true;
    }

	/// <summary>
	/// Counts the parts of the item with ID "13" that are unlocked or just unlocked, and returns 0
	/// when there is no such item. BuildCollection must have created the item list first.
	/// </summary>
	public int GetGatlingCardCount()
	{
		foreach (CollectionItem item in s_collectionItems)
		{
			if (item.ID == "13")
			{
				int count = 0;
				foreach(CollectionPart part in item.Parts)
				{
					if (part.JustUnlocked || part.Unlocked)
					{
						count++;
					}	
				}
				return count;
			}
			
		}

		return 0;
	}

	public void Update()
	{
		// Does nothing during the first second after a level load.
		if (Time.timeSinceLevelLoad < 1.0f){
			return;
		}
		if( NeedPastille || (s_justUnlockedPart != null && s_justUnlockedPart.Count > 0)) {
			// A pastille found by name is reused before a new one is created, so one object serves
			// across calls.
			if(m_collectionPastille == null) m_collectionPastille = GameObject.Find("newCollectionPastille");
			if (m_collectionPastille == null) {
				GameObject pastilleRoot = GameObject.Find("CollecPastilleRoot");
				// If the root object is absent, NeedPastille stays set and creation is retried on
				// the next call.
				if (pastilleRoot != null) {
					m_collectionPastille = UnityEngine.Object.Instantiate(Resources.Load("Feedbacks/newItemPastille")) as GameObject;
					m_collectionPastille.name = "newCollectionPastille";
					m_collectionPastille.transform.parent = pastilleRoot.transform;
					m_collectionPastille.transform.localPosition = Vector3.zero;
					m_collectionPastille.transform.localScale = Vector3.one;
					m_collectionPastille.transform.localRotation = Quaternion.Euler(Vector3.zero);

                    m_collectionPastille.GetComponent<NewPastilleBehavior>().SetIconRotation(Quaternion.Euler(Vector3.zero));
					m_collectionPastille.GetComponent<NewPastilleBehavior>().setNewIcon();

					UISprite[] sprites = m_collectionPastille.GetComponentsInChildren<UISprite>();
					// Fades each sprite in from 0 to full alpha over 0.25 s.
					foreach (UISprite sprite in sprites) {
						sprite.alpha = 0f;
						TweenAlpha.Begin(sprite.gameObject, 0.25f, 1f);
					}
					NeedPastille = false;
				}
			}
		}
		if (m_collectionPastille != null) {
            // Visibility follows the just-unlocked list, so the pastille hides once every key has
            // been collected.
            m_collectionPastille.SetActive(s_justUnlockedPart != null && s_justUnlockedPart.Count > 0);
		}

		if (m_needSave) {
			m_needSave = false;
			Save();
		}
	}

	public void NeedAddCardToPart(CollectionPart part)
	{
		if (NeedCardPart == null)
		{
			NeedCardPart = new List<CollectionPart>();
		}
		NeedCardPart.Add(part);
	}


	/// <summary>
	/// Inserts or overwrites the state stored for partID.
	/// </summary>
	public void SetPartState(string partID, bool unlocked, bool needSave = true) {
		bool test = false;

		if (m_collectedParts.TryGetValue(partID, out test)) {
			m_collectedParts[partID] = unlocked;
		} else {
			m_collectedParts.Add(partID, unlocked);
		}

		// The counter rises on each call with unlocked true, so a repeated key counts again, and
		// setting false never lowers it.
		if (unlocked)
		{
			this.m_unlockedCount ++;
		}

		if (needSave){
			Save();
		}
	}
	
	public void BuildCollection() {
		// Keeps any just-unlocked keys already loaded but replaces the item list with an empty
		// one, so AddItem must re-add the items afterwards.
		if (s_justUnlockedPart == null) s_justUnlockedPart = new List<string>();
		s_collectionItems = new List<CollectionItem>();
		
	}
	
	/// <summary>
	/// Matches whole list entries, which are "itemID_partID" keys.
	/// </summary>
	public bool IsItemJustUnlocked(string itemID) {
		return s_justUnlockedPart.Contains(itemID);
	}

	/// <summary>
	/// Builds a bit mask where upgrade n sets bit n-1, so upgrades {1, 3} give 1 + 4 = 5. An
	/// upgrade of 0 gives 2^-1 = 0.5, which truncates to 0. The key is the plain decimal form of
	/// itemId, such as "7".
	/// </summary>
	public static int GetUpgradeIndex(int itemId) {
		if (s_upgrades == null || !s_upgrades.ContainsKey(itemId.ToString())) return 0;

		int boardIndex = 0;
		foreach (var i in s_upgrades[itemId.ToString()]) {
			boardIndex += (int)(Math.Pow(2.0f, (float)i-1.0f));
		}

		return boardIndex;
	}

	/// <summary>
	/// Like AddUpgrade, but keyed by itemId as plain decimal text; a repeated upgrade number is
	/// ignored.
	/// </summary>
	public static void SetUpgradeIndex(int itemId, int upgradeIndex){

		if (s_upgrades == null) s_upgrades = new Dictionary<string, List<int>>();
		if(!s_upgrades.ContainsKey(itemId.ToString())) s_upgrades.Add(itemId.ToString(), new List<int>());

		if (!s_upgrades[itemId.ToString()].Contains(upgradeIndex)) s_upgrades[itemId.ToString()].Add(upgradeIndex);

	}

    public void AddItem(CollectionItem item)
    {
        s_collectionItems.Add(item);
    }


    private void Save() { }
	
	public int GetLockedCardCount(CollectionItem item) {
		int count = 0;
		foreach( CollectionPart part in item.Parts){
			if (part.Unlocked){
				count ++;
			}
		}
		return count;
	}
	
	/// <summary>
	/// Parts that were locked are also flagged JustUnlocked; neither the state dictionary nor the
	/// just-unlocked key list changes.
	/// </summary>
	public void UnlockFullItem(CollectionItem item) {
		foreach( CollectionPart part in item.Parts){
			if (!part.Unlocked){
				part.JustUnlocked = true;
			}
			part.Unlocked = true;
		}
	}


    /// <summary>
    /// Matches items by parsing their ID as an integer, so "05" matches 5. Only the first match is
    /// used, and no match does nothing.
    /// </summary>
    public void UnlockSpecificCard(int itemID, int partID, bool createNewPart = true)
    {
        foreach(CollectionItem item in s_collectionItems)
        {
            int currentItemID = -1;
            if(int.TryParse(item.ID, out currentItemID) == true && itemID == currentItemID)
            { 
                // partID is used both in the key and as an index into Parts, so it must be a valid
                // index.
                JustUnlockedPart(item.ID + "_" + partID.ToString(), CollectionRarity.Silver, false);
                SetPartState(item.ID + "_" + partID.ToString(), true, false);
                item.Parts[partID].Unlocked = true;
                // createNewPart decides whether the part still shows as new.
                item.Parts[partID].JustUnlocked = createNewPart;
                NeedAddCardToPart(item.Parts[partID]);
                return;
            }
        }
    }

	

	/// <summary>
	/// With updateSucces true, one achievement counter is bumped for the rarity; otherwise only the
	/// pastille flag and the list change.
	/// </summary>
	public static void JustUnlockedPart(string PartID, CollectionRarity rarity, bool updateSucces) {

		if (updateSucces == true)
		{
			if (rarity == CollectionRarity.Silver)
			{
				SuccesManager.Instance.AddVarData("AP018", 1);	
			}
			if (rarity == CollectionRarity.Gold )
			{
				SuccesManager.Instance.AddVarData("AP019", 1);	
			}
			if (rarity == CollectionRarity.Platinium )
			{
				SuccesManager.Instance.AddVarData("AP020", 1);	
			}
		}

		NeedPastille = true;
		if (s_justUnlockedPart == null) s_justUnlockedPart = new List<string>();
		// A key is added, and reported to Analytics, only the first time it is seen.
		if (!s_justUnlockedPart.Contains(PartID)) {
			s_justUnlockedPart.Add(PartID);
            Analytics.Instance.ReceiveCard(PartID);		
		}

	}

	private static void AddUpgrade(string id, int upgradeIndex) {
		if (s_upgrades == null) s_upgrades = new Dictionary<string, List<int>>();
		if (s_upgrades.ContainsKey (id)) {
			if (!s_upgrades[id].Contains(upgradeIndex))
			{
				s_upgrades[id].Add(upgradeIndex);
			}
		} else {
			s_upgrades.Add(id, new List<int>{ upgradeIndex });
		}
	}

	/// <summary>
	/// Bumps the rarity's achievement counter and requests the pastille without recording any key.
	/// </summary>
	public static void JustUnlockedPart(CollectionRarity rarity) {
		if (rarity == CollectionRarity.Silver)
		{
			SuccesManager.Instance.AddVarData("AP018", 1);	
		}
		if (rarity == CollectionRarity.Gold )
		{
			SuccesManager.Instance.AddVarData("AP019", 1);	
		}
		if (rarity == CollectionRarity.Platinium )
		{
			SuccesManager.Instance.AddVarData("AP020", 1);	
		}
		NeedPastille = true;
	}

	/// <summary>
	/// Maps each key's numeric item prefix to a category: "15_1" counts for Attack, "512_3" for
	/// GDC, "702_1" for GDC rather than Skin, and "810_0" for Boss. Keys whose prefix does not
	/// parse are ignored, and the list must already exist.
	/// </summary>
	public static bool HasJustUnlockedCard(CollectionCategory category) {
		foreach(string part in s_justUnlockedPart) {

			string id = part.Split("_"[0])[0];

			int idd = 0;
			if(int.TryParse(id , out idd)){
				bool isGDC = idd >= 500 && idd < 699 || idd==702 || idd == 705;


				if (idd < 199   && category == CollectionCategory.Attack) return true;
				if (idd >= 200 && idd < 399 && category == CollectionCategory.Fame) return true;
				if (isGDC                   && category == CollectionCategory.GDC) return true;
				if (idd >= 700 && idd < 799 && !isGDC && category == CollectionCategory.Skin) return true;
				if (idd >= 800 && idd < 899 && !isGDC && category == CollectionCategory.Boss) return true;
			}
		} 
		return false;
	}


    /// <summary>
    /// Divides unlocked parts by all parts across the items of the category, so items of 4 and 6
    /// parts with 3 unlocked give 3/10 = 0.3. With no parts, the float division 0/0 gives NaN.
    /// </summary>
    public static float GetFillingRatio(CollectionCategory category)
    {
        int maxCount = 0;
        int currentCount = 0;
        foreach (CollectionItem col in s_collectionItems)
        {
            if ((col.Category != category))
                continue;

            maxCount += col.Parts.Count;
            foreach (CollectionPart part in col.Parts)
            {
                if (part.Unlocked == true)
                    currentCount++;
            }
        }

        return ((float)currentCount) / ((float)maxCount);
    }
	
	public void CollectPart(string itemId, int cardId) {
		if (s_justUnlockedPart == null) s_justUnlockedPart = new List<string>();

		// Removing the key lets the pastille hide on the next Update.
		s_justUnlockedPart.Remove(itemId + "_" + cardId);
		CollectionPart part = GetPart(itemId + "_" + cardId);
		if (part != null) {
			part.JustUnlocked = false;
		}

        NetworkWrapper.Instance.CollectCard(itemId, cardId);
	}

    /// <summary>
    /// Mirrors the format that ReadRawDataNew reads: for each item, every unlocked part ID goes
    /// under "unlocked", and those still in the just-unlocked list also go under "not_collected".
    /// </summary>
    private JSONNode GetCollection()
    {
        JSONArray collectionObject = new JSONArray();
        collectionObject.Name = "collection";
        collectionObject.AddBracket = true;
        collectionObject.UniqueItem = true;
        foreach (CollectionItem item in s_collectionItems)
        {
            JSONClass itemObject = new JSONClass();

            JSONArray unlockedArray = new JSONArray();
            itemObject.Add("unlocked", unlockedArray);
            JSONArray notCollectedArray = new JSONArray();
            itemObject.Add("not_collected", notCollectedArray);

            JSONClass collectionItemObject = new JSONClass();
            collectionItemObject.RemoveBracket = true;
            collectionItemObject.Add(item.ID, itemObject);
            collectionObject.Add(item.ID, collectionItemObject);

            foreach (CollectionPart part in item.Parts)
            {
                if (part.Unlocked)
                {
                    JSONClass unlockedObject = new JSONClass();
                    unlockedObject.Add("id", new JSONData(part.ID));

                    unlockedArray.Add(unlockedObject);

                    if (s_justUnlockedPart.Contains(item.ID + "_" + part.ID))
                    {
                        JSONClass notCollectedObject = new JSONClass();
                        notCollectedObject.Add("id", new JSONData(part.ID));

                        notCollectedArray.Add(notCollectedObject);
                    }

                }
            }
        }

        return collectionObject;
            
    }

	
	/// <summary>
	/// The key must contain "_": the text before it is compared with item IDs, and the text after
	/// it is parsed as the part number. Logs an error and returns null when nothing matches.
	/// </summary>
	public CollectionPart GetPart(string partID) {
		string[] array = partID.Split("_"[0]);
		foreach(CollectionItem item in s_collectionItems){
			if (item.ID == (array[0])) {
				foreach(CollectionPart part in item.Parts){
					int temp = 0;
					if (int.TryParse(array[1], out temp)) {
						if (part.ID == temp) return part;
					}
				}
			}
		}
		UnityEngine.Logger.LogError("part is null ?");
		return null;
	}

	/// <summary>
	/// Reading an unknown key also stores it as false.
	/// </summary>
	public bool GetPartState(string partID) {
		bool test = false;
		if (m_collectedParts.TryGetValue(partID, out test)) {
			return test;
		}
		m_collectedParts.Add(partID, false);
		return false;
	}
	
	/// <summary>
	/// Returns the field's dictionary itself, so a caller's changes affect this manager.
	/// </summary>
	public Dictionary<string, bool> GetAllCollectionParts() {
		return m_collectedParts;
	}

	/// <summary>
	/// Collects the still-locked parts of the given rarity across all items.
	/// </summary>
	public List<CollectionPart> GetLockedPart(CollectionRarity rarity) {
		List<CollectionPart> parts = new List<CollectionPart>();
		foreach (CollectionItem item in s_collectionItems){
			foreach(CollectionPart part in item.Parts){
				if (!part.Unlocked && part.Rarity == rarity) {
					parts.Add(part);
				}
			}
		}
		return parts;
	}
	
	/// <summary>
	/// Combines the still-locked parts of every item with that ID.
	/// </summary>
	public List<CollectionPart> GetLockedPart(string itemID) {

		List<CollectionPart> parts = new List<CollectionPart>();
		foreach (CollectionItem item in s_collectionItems){
			if (item.ID == (itemID)){
				foreach(CollectionPart part in item.Parts){
					if (!part.Unlocked) {
						parts.Add(part);
					}
				}
			}
		}
		return parts;
	}
	
	/// <summary>
	/// Returns the part count of the first item with that ID, or 0 if there is none.
	/// </summary>
	public int GetCardCountForItem(string itemID) {
		foreach (CollectionItem item in s_collectionItems){
			if (item.ID == (itemID)){
				return item.Parts.Count;
			}
		}
		return 0;
	}
	
	public int UnlockedPartCount() {
        return m_unlockedCount;
	}

	/// <summary>
	/// m_state starts at its default, IDLE (0), so this stays true unless the state changes.
	/// </summary>
	public bool IsReady() {
		return m_state == LoadingState.IDLE;
	}

	private enum LoadingState
	{
		IDLE = 0,
		UNLOADING = 1,
		LOADING = 2
	}

	/// <summary>
	/// Formats the ID with at least two digits, so 5 becomes "05" and 123 stays "123".
	/// </summary>
	public static bool HasItem(int id, bool fullUnlock = true) {
		return HasItem(string.Format("{0:00}", id),fullUnlock);
		
	}
	
	/// <summary>
	/// Returns false before items are built; an item counts only if IsAvailable(fullUnlock) holds.
	/// </summary>
	public static bool HasItem(string id, bool fullUnlock = true) {
		if (s_collectionItems == null) return false;
		foreach (CollectionItem item in s_collectionItems) {
			if (item.IsAvailable(fullUnlock)) {
				if (item.ID == id) return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Counts Mercenary items that are fully available, with no part still just unlocked.
	/// </summary>
	public static int MercenaryUnlockedCount() {
		int res = 0;
		foreach (CollectionItem item in s_collectionItems) {
			if (item.IsAvailable()) {
				if (item.CollecType == CollectionType.Mercenary) res++;
			}
		}
		return res;
	}


	/// <summary>
	/// Uses the same two-digit formatting as HasItem, and returns null when no item matches.
	/// </summary>
	public static CollectionItem GetCollectionItem(int item) {
        foreach (CollectionItem i in s_collectionItems)
        {
            if (i.ID == string.Format("{0:00}", item))
                return i;
        }
        return null;
	}

    /// <summary>
    /// Sums CollectionBoard.GetPartPrice over parts whose state in the player's collection is
    /// false, which includes unknown keys that GetPartState then stores as false. An unknown item
    /// costs 0.
    /// </summary>
    public static int GetItemPrice(int itemID)
    {
        int price = 0;
        CollectionItem item = GetCollectionItem(itemID);
        if(item != null)
        {
            for(int i = 0; i < item.Parts.Count; ++i)
            {
                if(GameTools.Player.Collection.GetPartState(item.ID + "_" + item.Parts[i].ID) == false)
                    price += CollectionBoard.GetPartPrice(item.Parts[i]);
            }
        }

        return price;
    }
}
