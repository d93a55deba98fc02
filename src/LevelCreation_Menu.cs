/*
 * Builds and refreshes the level editor's item picker: one selector per known item, laid out in a
 * grid between two blank placeholder cells. Start finds the LevelCreation component and calls
 * ResetLevel. ResetLevel rebuilds the grid and then asks LevelCreation to recompute its costs and
 * inventory, and Initialized turns true only after that. m_selectors holds the item selectors, and
 * every later pass reads or updates those objects: costs, inventory counts, tech tree flags and
 * drag refresh. The static Instance lets other scripts reach the menu while it exists.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;
using SimpleJSON;
using Logger = UnityEngine.Logger;

public class LevelCreation_Menu : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before Awake runs and after the menu is
    /// destroyed.
    /// </summary>
    public static LevelCreation_Menu Instance;
   
    public GameObject CardSelector; //card selector prefab
    public GameObject ChooseCardGrid; //selection card button grid
    
    public GameObject ChooseItemGrid; //selection item button grid
    public GameObject ItemSelector; //item selector prefab
    public List<UIButton> ButtonToColorList;

    public GameObject UIRoot;
    
    private List<AreaBehavior> m_availableAreas; 
    private List<AreaBehavior> m_previewAreas; 
    /// <summary>
    /// Item selectors created by InitializeUI, in grid order. It leaves out the two placeholders
    /// and any selector whose sprite child had no UISprite.
    /// </summary>
    private List<GameObject> m_selectors;
    
    private List<GameObject> m_cardsSelectors;

    public UILabel ProfilLabel;
    public UISprite PlayerColorSprite;
    private LevelCreation m_codeUpdater;

    public bool Initialized = false;

    private TileItem m_currentItem;
    /// <summary>
    /// While true, OnTextChanged ignores input; Start sets it to false.
    /// </summary>
    private bool m_disableEvents = false;
    private string m_playerLogin;
    
    /// <summary>
    /// Clears the prefab and grid references held through the static Instance, then the static
    /// itself.
    /// </summary>
    private void OnDestroy()
    {
        Instance.CardSelector = null;
        Instance.ChooseCardGrid = null;
        Instance.ChooseItemGrid = null;
        Instance.ItemSelector = null;
        Instance = null;
    }

    void Awake()
    { 
        Instance = this;
        Initialized = false;
        m_selectors = new List<GameObject>();
        m_cardsSelectors = new List<GameObject>();

        TweenPositionUnit[] units = this.UIRoot.GetComponentsInChildren<TweenPositionUnit>();
        foreach (TweenPositionUnit t in units)
        {
            // Each tween gets the screen aspect divided by 16:9. For example, 1920x1080 gives 1.0
            // and 2048x1536 gives 0.75.
            float ratio = (float) Screen.width/(float) Screen.height/1.7777778f;
            t.setScreenRatio(ratio);

        }

        Color noColor = Color.white;
        // The listed buttons show white on hover and on press, whatever colors the prefab sets.
        foreach (UIButton button in ButtonToColorList)
        {
            button.hover = noColor;
            button.pressed = noColor;
        }

        // Below tutorial step 13, an object named "DragItemPanel" must exist, because it is found
        // by name and its UIDraggablePanel is switched.
        if (GameTools.Player.TutorialStep < 13)
        {
            UIDraggablePanel panel = GameObject.Find("DragItemPanel").GetComponent<UIDraggablePanel>();
            if (GameTools.Player.TutorialStep > 12)
                panel.enabled = true;
            else
                panel.enabled = false;
        }
    }

    void Start()
    {
        m_codeUpdater = GameObject.Find("CreationMapRoot/Code").GetComponent<LevelCreation>();
        GameObject dayNight = GameObject.Find("Players");

        m_playerLogin = GameTools.GetPlayerPseudo();
        m_disableEvents = false;
        // The grid is built before Initialized is set, so a caller that sees Initialized true also
        // finds a filled grid.
        ResetLevel();

        Initialized = true;
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount stays the same through the loop
    /// and every index stays valid. The old children remain in the hierarchy until then.
    /// </summary>
    private void ClearGrid()
    {
        m_selectors.Clear();

        for (int i = 0; i < ChooseItemGrid.transform.childCount; ++i)
        {
            Transform tileTransform = ChooseItemGrid.transform.GetChild(i); 
            Destroy(tileTransform.gameObject);
        }
    }

    private void InitializeUI()
    {
        ClearGrid();

        // Works on a copy, so sorting leaves MacroItemInfos' own list order as it was. The order
        // that counts is the one from ItemInfosComparer, applied after the default sort.
        List<ItemInfos> items = new List<ItemInfos>(MacroItemInfos.Instance.Items);
        items.Sort();
        int currentItem = 0;

        // A blank cell, with its labels emptied and sprites hidden, goes first and another goes
        // last. They are not added to m_selectors, so cost and inventory updates never touch them.
        AddEmptyItemToGrid();

        items.Sort(new ItemInfosComparer());
        foreach (ItemInfos i in items)
        {
            GameObject itemSelectorObject = Instantiate(ItemSelector) as GameObject;
            itemSelectorObject.name = i.MicroItem.ToString() + i.UpgradeIndex;
            ItemSelector itemSelector = itemSelectorObject.GetComponent<ItemSelector>();

            // The sprite holder must be a child named ItemSelector under TweenScaleObj; it is
            // placed at the item's own offset plus 50 units up.
            Transform itemSprite = itemSelector.TweenScaleObj.transform.FindChild("ItemSelector");

            itemSelectorObject.transform.parent = ChooseItemGrid.transform;
            itemSelectorObject.transform.localScale = Vector3.one;
            itemSprite.localPosition = i.ItemSelectionOffset + new Vector3(0, 50, 0);
            itemSelectorObject.transform.localPosition = Vector3.zero;

            UISprite sprite = itemSprite.GetComponentInChildren<UISprite>();

            // A selector whose holder has no UISprite stays parented in the grid, but it gets no
            // ItemInfos and is left out of m_selectors.
            if (sprite == null)
            {
                continue;
            }

            sprite.spriteName = i.TextureName;
            itemSprite.localScale = new Vector3(i.Scale, i.Scale, i.Scale);
            UIAtlas.Sprite atlasSprite = sprite.atlas.GetSprite(i.TextureName);
            if (atlasSprite == null)
            {
                UnityEngine.Logger.LogError("can't find *" + i.TextureName + "*");
            }
            else
            {
                // Size comes from the atlas sprite's inner rectangle. If the atlas has no sprite
                // of that name, an error is logged and the prefab's size is kept.
                sprite.width = (int) atlasSprite.inner.width;
                sprite.height = (int) atlasSprite.inner.height;
            }

            itemSelectorObject.GetComponentInChildren<ItemSelector>().ItemInfos = i;
            m_selectors.Add(itemSelectorObject);
            ++currentItem;
        }

        AddEmptyItemToGrid();
        
        // Costs are written only after every selector exists; LevelCreation then recomputes its
        // own cost and inventory state.
        UpdateCost();
        LevelCreation.Instance.ForceUpdateCost();
        LevelCreation.Instance.UpdateInventoryCount(null);

        StartCoroutine(FinishInitialiseUI());
    }

    /// <summary>
    /// Reapplies each item's texture name to its selector's sprite. Placeholders and other
    /// selectors without ItemInfos are skipped.
    /// </summary>
    public void UpdateItemSelectorTextures()
    {
        for (int i = 0; i < ChooseItemGrid.transform.childCount; ++i)
        {
            GameObject itemSelectorObject = ChooseItemGrid.transform.GetChild(i).gameObject;
            ItemSelector itemSelector = itemSelectorObject.GetComponent<ItemSelector>();
            if (itemSelector.ItemInfos == null)
                continue;
            itemSelector.Sprite.spriteName = itemSelector.ItemInfos.TextureName;
            UIAtlas.Sprite atlasSprite = itemSelector.Sprite.atlas.GetSprite(itemSelector.ItemInfos.TextureName);
        }
    }

    /// <summary>
    /// Waits 0.1 s before asking UIGrid to reposition, by which time the children destroyed in
    /// ClearGrid have left the grid.
    /// </summary>
    IEnumerator FinishInitialiseUI()
    {
        yield return new WaitForSeconds(0.1f);
        ChooseItemGrid.GetComponent<UIGrid>().repositionNow = true; 
    }

    private void AddEmptyItemToGrid()
    {
        GameObject itemSelectorObject = Instantiate(ItemSelector) as GameObject;
        itemSelectorObject.transform.parent = ChooseItemGrid.transform;

        foreach (UILabel l in itemSelectorObject.GetComponentsInChildren<UILabel>())
        {
            l.text = string.Empty;
        }

        foreach (UISprite s in itemSelectorObject.GetComponentsInChildren<UISprite>())
        {
            s.enabled = false;
        }

        itemSelectorObject.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Reactivates every selector, then hands each one the inventory and the optional newItems. The
    /// grid is laid out again because visibility may have changed.
    /// </summary>
    public void UpdateInventoryCount(Inventory inventory, Dictionary<ItemInfos, int> newItems = null)
    {
        int currentItem = 0;

        foreach (GameObject go in m_selectors)
        {
            go.SetActive(true);
        }

        foreach (GameObject go in m_selectors)
        {
            ItemSelector selector = go.GetComponentInChildren<ItemSelector>();
            UpdateInventoryItem(inventory, newItems, go, selector);
            ++currentItem;
        }

        ChooseItemGrid.GetComponent<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// Flags each draggable selector for refresh. The loop ends at the first selector without a
    /// CustomDraggableItem, so the ones after it are not flagged.
    /// </summary>
    public void OnEndDragItem()
    {
       foreach (GameObject go in m_selectors)
        {
            CustomDraggableItem itemSelector = go.GetComponentInChildren<CustomDraggableItem>();
            if (itemSelector == null)
                return;

            itemSelector.Refresh = true;
        }
    }

    /// <summary>
    /// A null selector is ignored, and the item object is not used.
    /// </summary>
    public void UpdateInventoryItem(Inventory inventory, Dictionary<ItemInfos, int> newItems, GameObject item, ItemSelector selector)
    {
        if (selector == null)
            return;

        selector.MyInventory = inventory;
        selector.UpdateInventoryItem(newItems);
    }

    public void ResetLevel()
    {
        InitializeUI();
    }

    /// <summary>
    /// Rewrites the costs first. Then every item is checked against every selector, and a selector
    /// whose MicroItem and UpgradeIndex match copies that item's TechTreeActivated and refreshes
    /// itself.
    /// </summary>
    public void TreeModification()
    {
        UpdateCost();

        List<ItemInfos> items = new List<ItemInfos>(MacroItemInfos.Instance.Items);

        foreach (ItemInfos item in items)
        {
            foreach (GameObject go in m_selectors)
            {
                ItemSelector itemSelector = go.GetComponentInChildren<ItemSelector>();
                if (itemSelector == null)
                    continue;

                if (itemSelector.ItemInfos.MicroItem == item.MicroItem && itemSelector.ItemInfos.UpgradeIndex == item.UpgradeIndex)
                {
                    itemSelector.ItemInfos.TechTreeActivated = item.TechTreeActivated;
                    itemSelector.UpdateInventoryItem(null, true);
                }
            }
        }
    }

    /// <summary>
    /// Stores the text as the login, saves it under the PlayerPrefs key "Login" and fetches that
    /// player, whose color ReceivePlayer applies.
    /// </summary>
    public void OnTextChanged(string txt)
    {
        if (m_disableEvents)
            return;

        string lowTXT = txt;
        m_playerLogin = lowTXT;

        PlayerPrefs.SetString("Login", txt);
        NetworkWrapper.Instance.GetPlayer(txt, this.ReceivePlayer);
    }

    /// <summary>
    /// Only a successful reply changes anything: its "color" field is an index, converted into the
    /// player's Color.
    /// </summary>
    private void ReceivePlayer(HttpServiceJSONCall.ConnectionState state, JSONNode result)
    {
        if (state.Status == HttpServiceJSONCall.Status.Success)
        {
            Color c = ColorTool.GetColorFromIndex(result["color"].AsInt);
            GameTools.Player.Color = c;
        }
    }

    /// <summary>
    /// On success the returned value is saved under the PlayerPrefs key "Hash" before the
    /// CreationMap scene loads.
    /// </summary>
    private void ReceiveHash(HttpServiceJSONCall.ConnectionState state, JSONNode result)
    {
        if (state.Status == HttpServiceJSONCall.Status.Success)
        {
            PlayerPrefs.SetString("Hash", (string)result["value"]);
            Application.LoadLevel("CreationMap");
        }
    }

    private void ChangeProfil(bool error, List<NetworkPlayer> players)
    {
        if (!error)
        {
           
        }
    }

    public void OnShowFrontMenu()
    {
        m_codeUpdater.OnShowFrontMenu();
    }

    /// <summary>
    /// Does nothing while a revenge or a replay holds the lock, so the front menu stays up during
    /// that scene change.
    /// </summary>
    public void OnHideFrontMenu()
    {
        if (ButtonRevenge.LockRevengeStarted)
            return;

        m_codeUpdater.OnHideFrontMenu();
    }

    /// <summary>
    /// Falls back to the ItemSelector on the root object when no child has one. The cost label must
    /// sit under TweenScaleObj/CostSprite/CostLabel.
    /// </summary>
    public void UpdateCost()
    {
        foreach (GameObject go in m_selectors)
        {
            ItemSelector itemSelector = go.GetComponentInChildren<ItemSelector>();

            if (itemSelector == null)
                itemSelector = go.GetComponent<ItemSelector>();

            int cost = itemSelector.ItemInfos.GetCost();

            UILabel costText = itemSelector.TweenScaleObj.gameObject.transform.FindChild("CostSprite").FindChild("CostLabel").GetComponentInChildren<UILabel>();
            if (costText != null)
                costText.text = cost.ToString();
        }
    }
}
