/*
 * Loads the shop catalogue from the server into Booster objects and answers lookups over them.
 * Awake keeps one persistent instance, starts the image cache and the payment layer, and runs
 * CreateShopApiKey, which waits for the payment layer (or a timeout) and for player credentials
 * before it asks for an API key. ApiKeyHandler then fetches the category list and the card list,
 * or replays nodes kept in static fields from an earlier load. Category ids are queued in
 * m_categorieToLoad and loaded one request at a time, and CreateNewBooster reads the current
 * category from the head of that queue. When the queue is empty, OnAllCategoryLoaded asks for
 * retry and token prices, and ArticleHandler stores them and sets IsReady.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// A single persistent MonoBehaviour reached through Instance. A second copy destroys itself in
/// Awake.
/// </summary>
public class ShopInfo : MonoBehaviour
{

    /// <summary>
    /// Passed to ImageCache in Awake, together with the base URL below.
    /// </summary>
    private const string ImagesVersionUrl = "http://cdn.example/tactile_wars/Shops/TactileWars_Shop_Images_Version.csv";
    private const string ImagesBaseUrl = "http://cdn.example/tactile_wars/Shops/Items";
    private const string ShopPacksContentUrl = "http://cdn.example/tactile_wars/Shops/TactileWars_Shop_Packs_Content.csv";

    /// <summary>
    /// Set in Awake and cleared in OnDestroy. While it is non-null, any new ShopInfo destroys
    /// itself.
    /// </summary>
    public static ShopInfo Instance;

    /// <summary>
    /// Seconds CreateShopApiKey waits for UniBillManager.IsReady before it forces that flag to
    /// true.
    /// </summary>
    private const float LookForUnibillTimer = 10.0f;

    /// <summary>
    /// Each value is an article id. OnAllCategoryLoaded requests prices for all six, and
    /// ArticleHandler writes the price of any returned id that is a key of m_tokenItems into that
    /// dictionary.
    /// </summary>
    public enum ShopTokenItem
    {
        Reroll = 7530,
        RentAMerc = 7865,
        AreaDifficulty1 = 7862,
        AreaDifficulty2 = 7863,
        BossRetry = 8102,
        BossActivation = 8103,
    }

    /// <summary>
    /// Set to a new empty list in CreateShopApiKey and again in CatListHandler, then filled by
    /// CategoryLoaded and ReloadHandler. Every lookup method scans it linearly.
    /// </summary>
    [SerializeField]
    public List<Booster> Boosters;
    [System.NonSerialized]
    public List<Booster> BoostersCSV;
    [System.NonSerialized]
    public string[][] Cells;
    [System.NonSerialized]
    public bool CSVReadingFinished;
    private ImageCache m_imageCache;
    /// <summary>
    /// False from the start of CreateShopApiKey until ArticleHandler runs, and it becomes true
    /// there even when the price request fails. ReloadHandler clears it while it rebuilds a
    /// category.
    /// </summary>
    [System.NonSerialized]
    [HideInInspector]
    public bool IsReady;

    /// <summary>
    /// Counts RetryShop attempts. ApiKeyHandler stops scheduling new ones once it reaches 10, which
    /// leaves IsReady false.
    /// </summary>
    private int m_retryCount;

    /// <summary>
    /// Article ids whose prices go into m_retryPrices. OnAllCategoryLoaded copies this list as the
    /// start of its price request, and the index-based getters read it by position.
    /// </summary>
    public List<int> RetryList = new List<int>() { 7697, 6903, 7412, 7413, 7414 };
    /// <summary>
    /// Maps article id to price for every returned article that is not a token item. It is null
    /// until ArticleHandler first runs, and each call replaces it with a new dictionary.
    /// </summary>
    private Dictionary<int, int> m_retryPrices;
    /// <summary>
    /// Static, so the raw category list outlives a destroyed instance. ApiKeyHandler replays it
    /// instead of making a new request.
    /// </summary>
    private static JSONNode m_jsonListHandler;
    /// <summary>
    /// Static raw card list, replayed the same way by ApiKeyHandler.
    /// </summary>
    private static JSONNode m_cardListHandler;

    /// <summary>
    /// Card key to article id, rebuilt by CardListHandler. Add throws if the server repeats a key.
    /// </summary>
    public Dictionary<string, int> DictionaryCards = new Dictionary<string, int>(100);
    /// <summary>
    /// Card key to price, filled together with DictionaryCards.
    /// </summary>
    public Dictionary<string, int> DictionaryCardPrice = new Dictionary<string, int>();
    /// <summary>
    /// FIFO queue of category ids. The head is the category whose response is being handled:
    /// CategoryLoaded, CreateNewBooster and ReloadHandler all read index 0, so it must be non-empty
    /// while a request is in flight.
    /// </summary>
    private List<int> m_categorieToLoad = new List<int>();
    /// <summary>
    /// Token item to price. OnAllCategoryLoaded resets it to six zero entries and ArticleHandler
    /// overwrites them.
    /// </summary>
    private Dictionary<ShopTokenItem, int> m_tokenItems = new Dictionary<ShopTokenItem, int>(5);


    /// <summary>
    /// Category id to ShopCategory, built by CatListHandler. GetCateagoryKey and GetCateagoryID
    /// read it, so it is null until a category list has been handled.
    /// </summary>
    private Dictionary<int, ShopCategory> ShopCategoryKey;
    private int m_unibillInitializeFailCount;

    // ACTIONS
    private void Awake()
    {
        // Keeps a single live instance. The duplicate is destroyed immediately and skips all
        // setup.
        if (Instance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }
        // The shop object survives scene loads, so the catalogue is loaded once per instance.
        DontDestroyOnLoad(gameObject);
        CSVReadingFinished = false;
        Instance = this;
		// Hands over this object's StartCoroutine, so the cache's coroutines run on this
		// MonoBehaviour.
		m_imageCache = new ImageCache(this.StartCoroutine, ImagesVersionUrl, ImagesBaseUrl);
        m_imageCache.Load();
        // The payment layer starts before the coroutine below, which polls UniBillManager.IsReady.
        UniBillManager.Initialize();
        StartCoroutine(CreateShopApiKey());
    }

    /// <summary>
    /// Runs the startup chain up to the API key request. Its result arrives later through
    /// ApiKeyHandler.
    /// </summary>
    public IEnumerator CreateShopApiKey()
    {
        IsReady = false;
        float start = Time.realtimeSinceStartup;
        // Waits until the payment layer is ready or the timeout has elapsed, checking once per
        // frame, before the check below.
        while (!(UniBillManager.IsReady) && Time.realtimeSinceStartup < start + LookForUnibillTimer)
        {
            yield return new WaitForEndOfFrame();
        }
        // After the timeout the flag is forced to true, so shop loading goes on even without a
        // ready payment layer.
        if (!UniBillManager.IsReady)
        {
            UniBillManager.IsReady = true;
        }

        // Waits frame by frame until both the player pseudo and the hash are non-empty, because
        // the key request runs only after this.
        while (string.IsNullOrEmpty(GameTools.GetPlayerPseudo()) || string.IsNullOrEmpty(GameTools.GetPlayerHash()))
        {
            yield return new WaitForEndOfFrame();
        }
        // Drops any boosters kept from the inspector or an earlier load before the catalogue is
        // rebuilt.
        Boosters = new List<Booster>();
       
        while (!UniBillManager.IsReady)
        {
            yield return new WaitForSeconds(0.1f);
        }
        // ApiKeyHandler receives the response and drives the rest of the loading.
        NetworkWrapper.Instance.GetShopApiKey(this.ApiKeyHandler);
    }

    /// <summary>
    /// On success it stores the key and starts both the category and the card loading. On error it
    /// schedules a delayed retry through RetryShop.
    /// </summary>
    private void ApiKeyHandler(HttpServiceJSONCall.ConnectionState state, JSONNode node)
    {
        // CancelRetry is set on error and RetryShop does the retrying instead: one second apart,
        // at most 10 times.
        if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
        {
            UnityEngine.Logger.LogError("can't create API KEY");
            state.CancelRetry = true;
            if (m_retryCount < 10)
                StartCoroutine(RetryShop());
        }
        else
        {
            NetworkWrapper.Instance.ApiKey = (string)node["key"];
            // An empty key is requested again at once, with no delay and without touching
            // m_retryCount.
            if (string.IsNullOrEmpty(NetworkWrapper.Instance.ApiKey))
            {
                NetworkWrapper.Instance.GetShopApiKey(this.ApiKeyHandler);
                return;
            }
            // A cached list is replayed through the same handler with a new ConnectionState, so no
            // network call is made.
            if (m_jsonListHandler == null)
                NetworkWrapper.Instance.GetShopCategoriesList(this.CatListHandler);
            else
                CatListHandler(new HttpServiceJSONCall.ConnectionState(), m_jsonListHandler);

            // The card list is requested by a fixed category key and cached in the same way as the
            // category list.
            if (m_cardListHandler == null)
                NetworkWrapper.Instance.GetBoosterInCategoryKey("TACTILEWARS_ITEMCARDS", this.CardListHandler);
            else
                CardListHandler(new HttpServiceJSONCall.ConnectionState(), m_cardListHandler);
        }
    }

    /// <summary>
    /// Waits one second, counts the attempt, then asks for the key again with ApiKeyHandler as the
    /// callback.
    /// </summary>
    private IEnumerator RetryShop()
    {
        yield return new WaitForSeconds(1);
        m_retryCount++;
        NetworkWrapper.Instance.GetShopApiKey(this.ApiKeyHandler);
    }

    /// <summary>
    /// Saves the image cache and clears Instance so a later ShopInfo can take over. The static JSON
    /// caches are kept.
    /// </summary>
    private void OnDestroy()
    {
        if (m_imageCache != null)
        {
            m_imageCache.Save();
        }
        Instance = null;
    }

    /// <summary>
    /// On success it rebuilds the id-to-category map and queues every listed id. Either way it then
    /// starts on the queue head, or goes straight to OnAllCategoryLoaded when the queue is empty.
    /// </summary>
    private void CatListHandler(HttpServiceJSONCall.ConnectionState state, JSONNode node)
    {
        if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
        {
            UnityEngine.Logger.LogError("error list shop");
        }
        else
        {
            // Kept in a static field so a later instance can skip the request.
            m_jsonListHandler = node;
            Boosters = new List<Booster>();
            ShopCategoryKey = new Dictionary<int, ShopCategory>();
            var nJSONArray = (node as JSONArray);
            if (nJSONArray != null)
            {
                for (int i = 0; i < nJSONArray.Count; i++)
                {
                    JSONNode n = nJSONArray[i];
                    string categoryName = (string)n["name"];
                    int categoryID = n["id"].AsInt;

                    // Add throws on a repeated id. An unrecognised name still gets an entry,
                    // mapped to ShopCategory.None.
                    ShopCategoryKey.Add(categoryID, CategoryFromString(categoryName));
                    // Every id is queued, including those mapped to None. CategoryLoaded skips
                    // None ids only when it advances past a finished category.
                    m_categorieToLoad.Add(categoryID);

                }
            }
            else
            {
                UnityEngine.Logger.LogError("shop error");
            }
        }


        // An empty queue, for example after an error response, still goes to OnAllCategoryLoaded,
        // so prices are requested anyway.
        if (m_categorieToLoad.Count > 0)
            PreloadCategorie(m_categorieToLoad[0]);
        else
            OnAllCategoryLoaded();
    }

    /// <summary>
    /// Returns -1 before OnAllCategoryLoaded has filled the dictionary, and 0 after that until
    /// ArticleHandler writes the real price.
    /// </summary>
    public int GetTokenPrice(ShopTokenItem item)
    {
        if (!m_tokenItems.ContainsKey(item))
            return -1;
        return m_tokenItems[item];
    }

    /// <summary>
    /// Always replaces m_retryPrices with an empty dictionary and sets IsReady, so a failed request
    /// leaves IsReady true with no retry prices.
    /// </summary>
    public void ArticleHandler(HttpServiceJSONCall.ConnectionState state, JSONNode result)
    {
        m_retryPrices = new Dictionary<int, int>();
        IsReady = true;
        if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Success)
        {
            var Items = result.AsArray;
            foreach (JSONNode item in Items)
            {
                var articleID = item["id"].AsInt;

                // Casting an int to the enum does not validate it, so ContainsKey decides: 7530
                // updates Reroll, while 7697 is stored in m_retryPrices.
                if (m_tokenItems.ContainsKey((ShopTokenItem)articleID))
                    m_tokenItems[(ShopTokenItem)articleID] = item["price"].AsInt;
                else
                    m_retryPrices.Add(articleID, item["price"].AsInt);
            }
            // Territory costs depend on these prices, so they are recomputed once the prices are
            // in.
            if (TerritoriesManager.Instance != null)
                TerritoriesManager.Instance.InitTerritoryStrongCost();
        }
        else
        {
            UnityEngine.Logger.LogError("can't get article retry");
        }
    }

    /// <summary>
    /// Uses the node kept in the static cache when this category was loaded before, and otherwise
    /// requests it. Both paths go to CategoryLoaded.
    /// </summary>
    private void PreloadCategorie(int categoryID)
    {
        if (m_nodeCategoryLoaded.ContainsKey(categoryID))
            CategoryLoaded(new HttpServiceJSONCall.ConnectionState(), m_nodeCategoryLoaded[categoryID]);
        else
            NetworkWrapper.Instance.GetBoosterInCategory(categoryID, this.CategoryLoaded);
    }

    /// <summary>
    /// An error response is ignored and the previous card dictionaries stay as they were.
    /// </summary>
    private void CardListHandler(HttpServiceJSONCall.ConnectionState connectionState, JSONNode jsonNode)
    {
        if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
            return;

        m_cardListHandler = jsonNode;

        DictionaryCards.Clear();
        DictionaryCardPrice.Clear();

        // Both dictionaries are cleared first, so they hold only this response. A key repeated
        // within the response throws on Add.
        foreach (JSONNode item in (jsonNode.AsArray).Childs)
        {

            int id = item["id"].AsInt;
            string key = (string)item["key"];
            DictionaryCards.Add(key, id);
            DictionaryCardPrice.Add(key, item["price"].AsInt);
        }
    }

    /// <summary>
    /// Uses the dictionary indexer directly, so it throws for an id that has no price and also
    /// before ArticleHandler has run.
    /// </summary>
    public int GetRetryArticlePrice(int ArticleID)
    {
        return m_retryPrices[ArticleID];
    }

    /// <summary>
    /// Returns -1 while there are no prices or when the RetryList entry at that index was not
    /// priced. For example, index 0 looks up the price of article 7697.
    /// </summary>
    public int GetRetryArticlePriceByIndex(int index)
    {
        if (m_retryPrices == null || m_retryPrices.Count == 0 || m_retryPrices.Count < index)
            return -1;
        if (!m_retryPrices.ContainsKey(RetryList[index]))
            return -1;
        return m_retryPrices[RetryList[index]];
    }

    /// <summary>
    /// No range check, so index must lie within RetryList.
    /// </summary>
    public int GetRetryArticleByIndex(int index)
    {
        return RetryList[index];
    }

    /// <summary>
    /// Static cache of category id to raw response node, written by CategoryLoaded and read by
    /// PreloadCategorie across instances.
    /// </summary>
    private static Dictionary<int, JSONNode> m_nodeCategoryLoaded = new Dictionary<int, JSONNode>();

    /// <summary>
    /// Handles the response for the queue head. It builds boosters on success, dequeues the head in
    /// both branches, then loads the next usable id or finishes.
    /// </summary>
    private void CategoryLoaded(HttpServiceJSONCall.ConnectionState state, JSONNode node)
    {
        if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Success)
        {

            // Only one category request is in flight at a time, so the head of the queue is the id
            // this response belongs to.
            int catID = m_categorieToLoad[0];
            m_nodeCategoryLoaded[catID] = node;
            var list = node as JSONArray;
            // Walking backwards and inserting at 0 keeps this category in server order at the
            // front of the list. Loading A [a1,a2] and then B [b1,b2] gives [b1,b2,a1,a2].
            for (int i = list.Count - 1; i > -1; i--)
            {
                var booster = CreateNewBooster(list[i]);
                // CreateNewBooster returns null for a booster with a reference of unknown type,
                // and that booster is left out.
                if (booster != null)
                {
                    Boosters.Insert(0, booster);
                }
            }

            // The head is dequeued only after CreateNewBooster has read the category from it.
            m_categorieToLoad.RemoveAt(0);

            if (m_categorieToLoad.Count > 0)
            {
                var newCat = GetCateagoryKey(m_categorieToLoad[0]);
                // Dequeues ids mapped to None until a known category is at the head or the queue
                // runs out.
                while (newCat == ShopCategory.None)
                {
                    m_categorieToLoad.RemoveAt(0);
                    if (m_categorieToLoad.Count > 0)
                    {
                        newCat = GetCateagoryKey(m_categorieToLoad[0]);
                    }
                    else
                    {
                        break;
                    }
                }

                if (m_categorieToLoad.Count > 0)
                    PreloadCategorie(m_categorieToLoad[0]);
                else
                    OnAllCategoryLoaded();
            }
            else
            {
                OnAllCategoryLoaded();
            }
        }
        else
        {
            // On failure the id is dequeued and loading carries on with the next category, so
            // OnAllCategoryLoaded still runs once the queue is empty.
            int catID = m_categorieToLoad[0];
            UnityEngine.Logger.LogError("categorie can't be loaded " + catID + " : " + GetCateagoryKey(catID));
            m_categorieToLoad.RemoveAt(0);
            if (m_categorieToLoad.Count > 0)
                PreloadCategorie(m_categorieToLoad[0]);
            else
                OnAllCategoryLoaded();
        }
    }

    /// <summary>
    /// Builds one price request from a copy of RetryList plus the six token ids, and resets the
    /// token prices to zero so that ArticleHandler can fill them.
    /// </summary>
    private void OnAllCategoryLoaded()
    {
        AddEmptyItemToDefense();
        List<int> articleList = new List<int>(RetryList);
        articleList.Add(7862);
        articleList.Add(7863);
        articleList.Add(7865);
        articleList.Add(7530);
        articleList.Add(8102);
        articleList.Add(8103);
        m_tokenItems.Clear();
        m_tokenItems.Add(ShopTokenItem.AreaDifficulty1, 0);
        m_tokenItems.Add(ShopTokenItem.AreaDifficulty2, 0);
        m_tokenItems.Add(ShopTokenItem.RentAMerc, 0);
        m_tokenItems.Add(ShopTokenItem.Reroll, 0);
        m_tokenItems.Add(ShopTokenItem.BossRetry, 0);
        m_tokenItems.Add(ShopTokenItem.BossActivation, 0);

        // ArticleHandler stores the prices and sets IsReady.
        NetworkWrapper.Instance.GetArticleID(new List<int>(articleList), this.ArticleHandler);
    }

    /// <summary>
    /// Pushes the category id so that ReloadHandler can read it back from the queue head.
    /// GetCateagoryID gives -1 for a category that has no id.
    /// </summary>
    public void ReloadCategorieAfterBuying(ShopCategory category)
    {
        m_categorieToLoad.Add(GetCateagoryID(category));
        NetworkWrapper.Instance.GetBoosterInCategory(GetCateagoryID(category), this.ReloadHandler);
    }

    /// <summary>
    /// Rebuilds the category only when the server now returns a different number of boosters, then
    /// dequeues the id whether the call succeeded or not.
    /// </summary>
    private void ReloadHandler(HttpServiceJSONCall.ConnectionState state, JSONNode node)
    {
        if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Success)
        {
            var categoryNode = node as JSONArray;
            var boosters = GetBoosterInCategory(GetCateagoryKey(m_categorieToLoad[0]));
            // Only the counts are compared, so a change that keeps the number of boosters the same
            // does not trigger a rebuild.
            if (categoryNode.Count != boosters.Count)
            {
                UnityEngine.Debug.Log("RELOAD HANDLER need reload");
                IsReady = false;
                // The old boosters of this category are removed, and the new ones are inserted at
                // the front in server order, as in CategoryLoaded.
                foreach (var item in boosters)
                {
                    Boosters.Remove(item);

                }
                for (int i = categoryNode.Count - 1; i > -1; i--)
                {
                    var booster = CreateNewBooster(categoryNode[i]);
                    if (booster != null)
                    {
                        Boosters.Insert(0, booster);
                    }
                }
                // Looks up the object named ShopRoot and steps its UI back one screen after the
                // rebuild.
                GameObject.Find("ShopRoot").GetComponent<ShopRootUI>().OnPreviousPressed();
                IsReady = true;
            }
        }
        m_categorieToLoad.RemoveAt(0);
    }

    /// <summary>
    /// Returns a new list on each call, so callers can change it without touching Boosters.
    /// </summary>
    public List<Booster> GetBoosterInCategory(ShopCategory category)
    {
        var listBooster = new List<Booster>();
        foreach (var item in Boosters)
        {
            if (item.ShopCategory == category)
            {
                listBooster.Add(item);
            }
        }
        return listBooster;
    }

    /// <summary>
    /// Returns the first booster with that ArticleID, or null.
    /// </summary>
    public Booster GetBoosterByArticleID(int shopItemID)
    {
        foreach (var item in Boosters)
        {
            if (item.ArticleID == shopItemID)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first booster whose every UBItem entry is microItem at that upgrade. flag
    /// records any match and flag2 any mismatch. UBItem [Tank,Tank] with upgrades [2,2] matches
    /// (Tank,2); [Tank,Bomb] does not; an empty UBItem never matches.
    /// </summary>
    public Booster GetBoosterByMicroItem(CommonLoader.SpecialItem microItem, int upgrade)
    {
        foreach (Booster current in Boosters)
        {
            bool flag = false;
            bool flag2 = false;
            for (int i = 0; i < current.UBItem.Count; i++)
            {
                CommonLoader.SpecialItem specialItem = current.UBItem[i];
                if (specialItem == microItem && upgrade == current.UBItem_upgrade[i])
                {
                    flag = true;
                }
                if (specialItem != microItem || upgrade != current.UBItem_upgrade[i])
                {
                    flag2 = true;
                }
            }
            if (flag && !flag2)
            {
                return current;
            }
        }
        return null;
    }


    private void AddEmptyItemToDefense()
    {
        var toAdd = new Booster();
        toAdd.ShopCategory = ShopCategory.Defence;
    }

    /// <summary>
    /// Turns one catalogue node into a Booster. It reads the metas, turns each reference into a
    /// ShopItemDescription, folds those into the booster's counts and flags, then copies prices,
    /// dates and media. Because the category comes from m_categorieToLoad[0], it must run while
    /// that category is at the head of the queue.
    /// </summary>
    private Booster CreateNewBooster(JSONNode node)
    {
        var toAdd = new Booster();
        var items = new List<ShopItemDescription>();
        var imageJSON = node["image"] as JSONArray;
        var metasJSON = node["metas"] as JSONArray;
        // Metas are built only when the array is present and non-empty. Otherwise toAdd.metas
        // keeps whatever Booster starts with.
        if (metasJSON != null && metasJSON.Count > 0)
        {
            toAdd.metas = new Dictionary<int, BoosterMeta>();
            // Each entry gets its own BoosterMeta instance, keyed by its id.
            for (int i = 0; i < metasJSON.Count; i++)
            {
                BoosterMeta meta = new BoosterMeta();
                var currentMeta = metasJSON[i];
                var Items = currentMeta["metas"] as JSONArray;
                for (int j = 0; j < Items.Count; j++)
                {
                    var item = Items[j];
                    // Each meta's name field is read as an integer.
                    meta.metadata.Add(item["name"].AsInt);
                }
                meta.ID = currentMeta["id"].AsInt;
                // Keyed by the meta id, and Add throws on a repeated id.
                toAdd.metas.Add(currentMeta["id"].AsInt, meta);
            }
        }
        var references = node["references"].AsArray;
        for (int i = 0; i < references.Count; i++)
        {
            var current = references[i];
            var item = new ShopItemDescription();
            var typeNode = current["type"];

            bool hasEverythingNeeded = true;
            // The reference type string picks the ShopType. A type not listed in this chain is
            // logged by the final else.
            if (typeNode.Value == "PRISM")
            {
                item.ShopType = ShopDescriptionType.HardCurrency;
            }
            else if (typeNode.Value == "TACTILWARSCARD")
            {
                item.ShopType = ShopDescriptionType.Card;
                var cardReference = current["reference_tactilewars"];
                int cardRarity = cardReference["rarity"].AsInt;
                // Rarity 1, 2 and 3 map to Silver, Gold and Platinium. Any other value leaves
                // CardRarity as it was.
                if (cardRarity == 1)
                {
                    item.ShopType = ShopDescriptionType.Card;
                    item.CardRarity = CollectionRarity.Silver;
                }
                if (cardRarity == 2)
                {
                    item.ShopType = ShopDescriptionType.Card;
                    item.CardRarity = CollectionRarity.Gold;
                }
                if (cardRarity == 3)
                {
                    item.ShopType = ShopDescriptionType.Card;
                    item.CardRarity = CollectionRarity.Platinium;
                }                
            }

            else if (typeNode.Value == "NOTHING")
            {
                var referenceNode = current["reference_nothing"];
                var nothingData = referenceNode["data"];
                // For NOTHING references, the key inside data picks the item, and a numbered
                // suffix gives the upgrade level: "Cannon 2" becomes Canon at upgrade 2.
                string KEY = (string)nothingData["key"];
                if (KEY == "Mines")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Bomb;
                    item.ItemUpgrade = 1;
                }
                if (KEY == "Geyser")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Geyser;
                    item.ItemUpgrade = 1;
                }
                if (KEY == "DalleTrap")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.DalleTrap;
                    item.ItemUpgrade = 1;
                }
                if (KEY == "Tesla")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Tesla;
                    item.ItemUpgrade = 1;
                }
                if (KEY == "Turret 1")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Turret;
                    item.ItemUpgrade = 1;
                }
                if (KEY == "Turret 2")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Turret;
                    item.ItemUpgrade = 2;
                }
                if (KEY == "Turret 3")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Turret;
                    item.ItemUpgrade = 3;
                }
                if (KEY == "Tank 1")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Tank;
                    item.ItemUpgrade = 1;
                }
                if (KEY == "Tank 2")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Tank;
                    item.ItemUpgrade = 2;
                }
                if (KEY == "Tank 3")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Tank;
                    item.ItemUpgrade = 3;
                }
                if (KEY == "Cannon 1")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Canon;
                    item.ItemUpgrade = 1;
                }
                if (KEY == "Cannon 2")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Canon;
                    item.ItemUpgrade = 2;
                }
                if (KEY == "Cannon 3")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Canon;
                    item.ItemUpgrade = 3;
                }
                if (KEY == "Boss")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Tank;
                    item.ItemUpgrade = 1;
                }
                if (KEY == "Trackers 1")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Soldiers;
                    item.ItemUpgrade = 1;
                }
                if (KEY == "Trackers 2")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Soldiers;
                    item.ItemUpgrade = 2;
                }
                if (KEY == "Trackers 3")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Soldiers;
                    item.ItemUpgrade = 3;
                }
                if (KEY == "Snipers 1")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Sniper;
                    item.ItemUpgrade = 1;
                }
                if (KEY == "Snipers 2")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Sniper;
                    item.ItemUpgrade = 2;
                }
                if (KEY == "Snipers 3")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Sniper;
                    item.ItemUpgrade = 3;
                }
                if (KEY == "Bunker 1")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Bunker;
                    item.ItemUpgrade = 1;
                }
                if (KEY == "Bunker 2")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Bunker;
                    item.ItemUpgrade = 2;
                }
                if (KEY == "Bunker 3")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Bunker;
                    item.ItemUpgrade = 3;
                }
                if (KEY == "Ruche 1")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Ruche;
                    item.ItemUpgrade = 1;
                }
                if (KEY == "Ruche 2")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Ruche;
                    item.ItemUpgrade = 2;
                }
                if (KEY == "Ruche 3")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Ruche;
                    item.ItemUpgrade = 3;
                }
                if (KEY == "Turtle 1")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Turtle;
                    item.ItemUpgrade = 1;
                }
                if (KEY == "Turtle 2")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Turtle;
                    item.ItemUpgrade = 2;
                }
                if (KEY == "Turtle 3")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Turtle;
                    item.ItemUpgrade = 3;
                }
                if (KEY == "Rototank 1")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.RotoTank;
                    item.ItemUpgrade = 1;
                }
                if (KEY == "Rototank 2")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.RotoTank;
                    item.ItemUpgrade = 2;
                }
                if (KEY == "Rototank 3")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.RotoTank;
                    item.ItemUpgrade = 3;
                }
                if (KEY == "Van 1")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Van;
                    item.ItemUpgrade = 1;
                }
                if (KEY == "Van 2")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Van;
                    item.ItemUpgrade = 2;
                }
                if (KEY == "Van 3")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Van;
                    item.ItemUpgrade = 3;
                }
                if (KEY == "Dalle")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.DalleTrap;
                    item.ItemUpgrade = 1;
                }
                if (KEY == "Tesla")
                {
                    item.ShopType = ShopDescriptionType.MacroItem;
                    item.item = CommonLoader.SpecialItem.Tesla;
                    item.ItemUpgrade = 1;
                }
                if (KEY == "Carte_argent")
                {
                    item.ShopType = ShopDescriptionType.Card;
                    item.CardRarity = CollectionRarity.Silver;
                }
                if (KEY == "Carte_or")
                {
                    item.ShopType = ShopDescriptionType.Card;
                    item.CardRarity = CollectionRarity.Gold;
                }
                if (KEY == "Carte_platine")
                {
                    item.ShopType = ShopDescriptionType.Card;
                    item.CardRarity = CollectionRarity.Platinium;
                }
                if (KEY == "Prisms")
                {
                    item.ShopType = ShopDescriptionType.HardCurrency;
                }
                if (KEY == "Or")
                {
                    item.ShopType = ShopDescriptionType.SoftCurrency;
                }
                if (KEY == "Nom_or")
                {
                    item.ShopType = ShopDescriptionType.Special;
                    item.PurchaseName = "Gold_Name";
                }
                if (KEY == "Unique")
                {
                    item.ShopType = ShopDescriptionType.Unique;
                }
                if (KEY == "Random")
                {
                    item.ShopType = ShopDescriptionType.Random_Pack;
                }
                if (KEY == "Soft currency")
                {
                    item.ShopType = ShopDescriptionType.SoftCurrency;
                }

                // This only logs. The booster is rejected later, in the loop over items.
                if (item.ShopType == ShopDescriptionType.Unknown)
                {
                    UnityEngine.Logger.LogError("Unkown reference Type in create booster" + KEY);
                }
            }
            else if (typeNode.Value == "TACTILWARSCOLORCHANGE")
            {
                // Colour names map to indices 0 to 5 in ItemUpgrade, which later becomes NewColor.
                // Any other name keeps the default ItemUpgrade but is still a Color reference.
                string referenceName = (string)current["name"];
                if (referenceName == "Bleu")
                    item.ItemUpgrade = 0;
                else if (referenceName == "Vert")
                    item.ItemUpgrade = 1;
                else if (referenceName == "Jaune")
                    item.ItemUpgrade = 2;
                else  if (referenceName == "Rose")
                    item.ItemUpgrade = 3;
                else if (referenceName == "Rouge")
                    item.ItemUpgrade = 4;
                else  if (referenceName == "Violet")
                    item.ItemUpgrade = 5;
                item.ShopType = ShopDescriptionType.Color;

            }
            else if (typeNode.Value == "KARD")
            {
                item.ShopType = ShopDescriptionType.Card;
            }
            else if (typeNode.Value == "TACTILWARSBOSS")
            {
                item.ShopType = ShopDescriptionType.Unique;
            }
            else if (typeNode.Value == "TACTILWARSKEY")
            {
                item.ShopType = ShopDescriptionType.Key;
            }
            else if (typeNode.Value == "TACTILWARSXP")
            {
                item.ShopType = ShopDescriptionType.XP;
            }
            else
            {
                UnityEngine.Logger.LogError("Unkown reference Type in create booster " + typeNode.Value);
            }
            // Quantity drives how the description is expanded or copied into the booster in the
            // loop below.
            item.Quantity = current["quantity"].AsInt;
            if (!hasEverythingNeeded)
                return null;
            items.Add(item);
        }
        // The first description still of type Unknown rejects the whole booster and returns null.
        foreach (var item in items)
        {
            if (item.ShopType == ShopDescriptionType.Unknown)
            {
                UnityEngine.Logger.LogError("Unkown reference Type in create booster");
                return null;
            }
            toAdd.ShopCategory = GetCateagoryKey(m_categorieToLoad[0]);

            toAdd.Visible = true;
            if (item.ShopType == ShopDescriptionType.MacroItem)
            {
                // A macro item of quantity n adds n matching entries to the parallel UBItem and
                // UBItem_upgrade lists and raises UBCount by n. Quantity 3 of Tank 2 gives three
                // (Tank,2) entries.
                for (int currenQtt = 0; currenQtt < item.Quantity; currenQtt++)
                {
                    toAdd.UBCount += 1;
                    toAdd.UBItem.Add(item.item);
                    toAdd.UBItem_upgrade.Add(item.ItemUpgrade);
                }
            }
            if (item.ShopType == ShopDescriptionType.Card)
            {
                // Each card of the given rarity adds one entry, so quantity 2 of Gold adds Gold
                // twice.
                for (int currenQtt = 0; currenQtt < item.Quantity; currenQtt++)
                {
                    toAdd.CardsRarity.Add(item.CardRarity);
                }
            }

            if (item.ShopType == ShopDescriptionType.SoftCurrency)
            {
                // Currency, key and XP amounts are assigned, not added, so when several references
                // of one type appear, the last one wins.
                toAdd.SoftPurse = item.Quantity;
            }
            if (item.ShopType == ShopDescriptionType.Key)
            {
                toAdd.KeyQuantity = item.Quantity;
            }
            if (item.ShopType == ShopDescriptionType.XP)
            {
                // Each unit of quantity is worth 200 XP, so quantity 3 gives 600.
                toAdd.XPQuantity = item.Quantity * 200;
            }
            if (item.ShopType == ShopDescriptionType.Special)
            {
                toAdd.PurchasedNames.Add(item.PurchaseName);
            }
            if (item.ShopType == ShopDescriptionType.HardCurrency)
            {
                toAdd.HardPurse = item.Quantity;
            }
            if (item.ShopType == ShopDescriptionType.Random_Pack)
            {
                toAdd.RandomCount = item.Quantity;
                toAdd.isRandom = true;
            }
            if (item.ShopType == ShopDescriptionType.Unique)
            {
                toAdd.isUnique = true;
            }
            if (item.ShopType == ShopDescriptionType.Color)
            {
                toAdd.NewColor = item.ItemUpgrade;
            }
        }


        // These fields are read the same way whatever the reference types are.
        string key = (string)node["key"];
        toAdd.ID = (string)node["subtitle"];
        toAdd.Description = (string)node["description"];
        toAdd.ArticleID = node["id"].AsInt;
        toAdd.Promo = new Promotion(node["promo"].AsArray);
        // Missing dates, or dates given as the text "null", become DateTime.MinValue through
        // ParseDate.
        toAdd.StartDate = ParseDate((string)node["startdate"]);
        toAdd.EndDate = ParseDate((string)node["enddate"]);
        toAdd.Key = key;

        JSONArray imagesArray = node["media"].AsArray;
        if (imagesArray != null)
        {
            toAdd.PicturesURL = new List<string>();
            toAdd.PictureUrlDico = new Dictionary<string, string>();
            int indexArray = 0;
            // ToString keeps the JSON quotes around the url, so they are stripped and a 50_50
            // segment is changed to 200_200 for PicturesURL. PictureUrlDico stores the raw url
            // under the media key.
            foreach (JSONNode item in imagesArray.Childs)
            {

                // hack for all in one pictures
                string picture = item["url"].ToString().Replace("50_50", "200_200").Replace("\"", string.Empty);
                toAdd.PicturesURL.Add(picture);
                if (item["key"] != null)
                {
                    // Add throws when two media entries share a key.
                    toAdd.PictureUrlDico.Add((string)item["key"], (string)item["url"]);
                }
                indexArray++;
            }
        }


        // SFT sets CostWeak, PRI sets CostStrong and FAK sets CostRealID from the node name. Any
        // other code leaves all three unset, and IsRealCurency is true only for FAK.
        string RealCurrency = (string)node["currency"];
        if (RealCurrency == "SFT") // SoftCurrency
        {
            toAdd.CostWeak = node["price"].AsInt;
        }
        if (RealCurrency == "PRI") // HardCurrency
        {
            toAdd.CostStrong = node["price"].AsInt;
        }
        if (RealCurrency == "FAK") // RealMoney
        {
            toAdd.CostRealID = (string)node["name"];
        }
        toAdd.IsRealCurency = RealCurrency == "FAK";

        return toAdd;
    }

    /// <summary>
    /// Splits on '-', 'T', ':' and '+' and uses the first five parts as year, month, day, hour and
    /// minute. Seconds and any offset are dropped, and a part that fails to parse becomes 0.
    /// </summary>
    private DateTime ParseDate(string entry)
    {

        // An empty, null or "null" entry gives DateTime.MinValue instead of being parsed.
        if (string.IsNullOrEmpty(entry) || entry == "null")
            return DateTime.MinValue;

        string[] DT = entry.Split(new char[] { '-', 'T', ':', '+' });

        int year, month, day, h, m;
        Int32.TryParse(DT[0], out year);
        Int32.TryParse(DT[1], out month);
        Int32.TryParse(DT[2], out day);
        Int32.TryParse(DT[3], out h);
        Int32.TryParse(DT[4], out m);
        DateTime dateTime = new DateTime(year, month, day, h, m, 0);
        return dateTime;
    }

    /// <summary>
    /// Gives other code the same cache that Awake created and OnDestroy saves.
    /// </summary>
    public ImageCache GetIlluLoader()
    {
        return m_imageCache;
    }

    /// <summary>
    /// Unknown ids give ShopCategory.None, which CategoryLoaded uses to skip ids.
    /// </summary>
    public ShopCategory GetCateagoryKey(int id)
    {
        if (ShopCategoryKey.ContainsKey(id))
        {
            return ShopCategoryKey[id];
        }
        return ShopCategory.None;
    }

    /// <summary>
    /// Searches the map linearly and returns the first id mapped to this category, or -1 when there
    /// is none.
    /// </summary>
    public int GetCateagoryID(ShopCategory category)
    {
        foreach (var item in ShopCategoryKey)
        {
            if (item.Value == category)
                return item.Key;
        }
        return -1;
    }

    /// <summary>
    /// Matches exact, case-sensitive names from the category list. Anything else becomes None.
    /// </summary>
    private ShopCategory CategoryFromString(string categoryName)
    {
        switch (categoryName)
        {
            case "Defenses":
                return ShopCategory.Defence;
            case "Tresor":
                return ShopCategory.Tresor;
            case "Promotions":
                return ShopCategory.Promotion;
            case "Skins":
                return ShopCategory.Skin;
            case "Repaint":
                return ShopCategory.Repaint;
            case "Boosters":
                return ShopCategory.Booster;
            default:
                return ShopCategory.None;
        }
    }
}
