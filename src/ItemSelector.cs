/*
 * Drives one inventory slot for a single item type: it shows the remaining count from the shared
 * Inventory, badges newly added stock, fades the slot in and out, and spawns a draggable copy of
 * the item on a vertical scroll. UpdateInventoryItem brings the slot's badges, visibility and
 * alpha cap in line with the inventory. InPanelAction, UpdateAlpha, InBorder and OutOfPanelAction
 * only change the stored alpha values. NeedUpdate then writes those values to the child widgets.
 * CreateItem spawns the drag object, increments the item's CurrentCount and calls
 * UpdateInventoryItem with an empty dictionary to refresh the slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemSelector : MonoBehaviour, ICustomDraggable
{
    public GameObject DraggableItem;

    public ItemInfos ItemInfos;
    public UILabel LabelCount;
    public UILabel NewItemCount;
    public GameObject TweenScaleObj;
    public Inventory MyInventory;

    public UISprite Sprite;

    public GameObject PlusSprite;
    public GameObject CountSprite;

    /// <summary>
    /// Null when no fade is running; InPanelAction starts a new fade the next time it sees null.
    /// </summary>
    float? m_lastTime = null;

    bool m_isNew = true;

    public bool HasNewItem
    {
        get
        {
            return m_isNew;
        }
        set
        {
            m_isNew = value;
            // The UIPlayTween is enabled only while the slot is flagged as new.
            GetComponent<UIPlayTween>().enabled = m_isNew;
        }
    }

    public void disableTweenPlayer()
    {
        HasNewItem = false;
    }

    float m_maxAplha = 1;

    public void OnSingleClick()
    {
        // Clicks do nothing when no item is assigned or while the level editor is in its Tutorial
        // state.
        if (this.ItemInfos == null || ((LevelCreation.Instance != null) && (LevelCreation.Instance.State == LevelCreation.LevelCreationState.Tutorial)))
			return;

        if (HasNewItem)
        {
            AudioController.Play("Gui_Click_Gen");
            // Clearing the stored add count stops later UpdateInventoryItem calls with null
            // newItems from subtracting it again.
            m_itemAddCount = 0;
            (TweenScaleObj.gameObject.transform.FindChild("CountSprite")
            .FindChild("inventoryCount").GetComponent<UILabel>()).text
                = MyInventory.GetRemainingItem(ItemInfos).ToString();
            ((TweenPosition)transform.FindChild("SpriteAdd").GetComponent<TweenPosition>()).enabled = false;
            // HasNewItem stays true until this coroutine ends, so the shop branch below is skipped
            // on the click that acknowledges new stock.
            StartCoroutine(OnSingleClickFinished());
        }

        if (m_isInBox)
        {
            m_isInBox = false;
            AudioController.Play("Gui_Macro_Inventory_OpenBox");
        }
        else if(!HasNewItem && !m_isInBox &&GameTools.Player.TutorialStep > 12)
        {
            this.GetComponent<OpenShopButton>().OnOpenShop();
            NetworkWrapper.Instance.StartCoroutine(this.GetComponent<OpenShopButton>().PreBuyItem(ItemInfos.MicroItem, ItemInfos.UpgradeIndex, 0.5f));
        }
    }

    IEnumerator OnSingleClickFinished()
    {
        yield return new WaitForSeconds(1.0f);
        HasNewItem = false;
    }


    /// <summary>
    /// m_itemAddCount holds the amount added to this item by the last newItems dictionary, and
    /// m_isInBox marks stock that arrived while the player held none.
    /// </summary>
    int m_itemAddCount = 0;
    bool m_isInBox = false;

    public Inventory UpdateInventoryItem(Dictionary<ItemInfos, int> newItems, bool useNewItem = true)
    {
        GameObject go = gameObject;
        int remainingCount = 0;

        // GetItemTotalCount and GetRemainingItem read the dictionaries by key, so both entries are
        // created first.
        if (!MyInventory.inventoryTotalCount.ContainsKey(ItemInfos))
        {
            MyInventory.inventoryTotalCount.Add(ItemInfos, 0);
        }

        if (!MyInventory.usedItem.ContainsKey(ItemInfos))
        {
            MyInventory.usedItem.Add(ItemInfos, 0);
        }

        int totalCount = MyInventory.GetItemTotalCount(ItemInfos);

        if (newItems != null)
        {
            if (useNewItem)
            {
                m_itemAddCount = 0;

                // TryGetValue writes 0 when the item is absent from newItems.
                newItems.TryGetValue(ItemInfos, out m_itemAddCount);


                if (m_itemAddCount > 0 || m_isInBox)
                {
                    // Previously held stock gets the "+N" badge: total 5 with 2 added gives 3 > 0.
                    // Total 2 with 2 added gives 0, so the box is shown. Once the box is shown,
                    // later calls stay in the box branch until a click opens it.
                    if (totalCount - m_itemAddCount > 0 && !m_isInBox)
                    {
                        go.transform.Find("SpriteNew").gameObject.SetActive(false);
                        go.transform.Find("SpriteAdd").localScale = Vector3.one * 1.5f;
                        go.transform.Find("SpriteAdd").gameObject.SetActive(true);
                        (go.transform.FindChild("SpriteAdd").GetComponent<TweenPosition>()).enabled = true;

                        (TweenScaleObj.transform.Find("CountSprite")
                            .GetComponent<TweenScale>()).Reset();

                        NewItemCount.text = "+" + m_itemAddCount;

                        DisableScaleAnimation();

                        HasNewItem = true;
                    }
                    else
                    {
                        TweenScaleObj.gameObject.transform.localScale = Vector3.zero;
                        go.transform.Find("SpriteAdd").gameObject.SetActive(false);
                        // This tween group is 0, and DisableScaleAnimation sets group 1, so the
                        // UIPlayTween runs a different group for the box.
                        GetComponent<UIPlayTween>().tweenGroup = 0;
                        HasNewItem = true;
                        m_isInBox = true;
                        Transform box = go.transform.Find("SpriteNew");
                        box.gameObject.SetActive(true);
                        box.localScale = Vector3.one;
                        box.GetComponent<UISprite>().color = Color.white;
                    }
                }
                else
                {
                    go.transform.Find("SpriteNew").gameObject.SetActive(false);
                    go.transform.Find("SpriteAdd").gameObject.SetActive(false);
                    DisableScaleAnimation();
                }
            }
        }

        // The label leaves out the amount just added: 5 remaining with 2 added shows 3.
        // OnSingleClick later writes the full remaining count.
        remainingCount = MyInventory.GetRemainingItem(ItemInfos) - m_itemAddCount;

        // A slot is hidden when none of the item is owned and it is not tech-tree activated.
        go.SetActive(totalCount > 0 || ItemInfos.TechTreeActivated);
        if (totalCount > 0 || ItemInfos.TechTreeActivated)
        {
            // The alpha cap is 0.4 when dropping is disabled and the count is 0 or the item is
            // inactive, and 1 when dropping is allowed. Otherwise it keeps its previous value.
            if (!IsDropItemEnable())
            {
                if (remainingCount == 0 ||
                    !ItemInfos.TechTreeActivated)
                    m_maxAplha = 0.4f;
            }
            else
            {
                m_maxAplha = 1;
            }
        }

        (TweenScaleObj.gameObject.transform.FindChild("CountSprite")
            .FindChild("inventoryCount").GetComponent<UILabel>()).text
                = remainingCount.ToString();


        return MyInventory;
    }

    /// <summary>
    /// Dropping needs the editor to be out of its Animation state and the item to have stock
    /// remaining and in total, and to be tech-tree activated.
    /// </summary>
    bool IsDropItemEnable()
    {
        bool result = true;
        if ((LevelCreation.Instance != null) && (LevelCreation.Instance.State == LevelCreation.LevelCreationState.Animation))
            return false;

        if (ItemInfos == null)
            Logger.LogError("???");

        if (MyInventory == null)
            Logger.LogError("????");

        return MyInventory.GetRemainingItem(ItemInfos) > 0 
                && MyInventory.GetItemTotalCount(ItemInfos) > 0
                && ItemInfos.TechTreeActivated == result;
    }

    void DisableScaleAnimation()
    {
        TweenScaleObj.gameObject.transform.localScale = Vector3.one;
        GetComponent<UIPlayTween>().tweenGroup = 1;
        HasNewItem = false;
    }

    public void OutOfPanelAction()
    {
        m_curentAlpha = 0;
    }

    public bool IsHided()
    {
        return m_curentAlpha == 0;
    }

    /// <summary>
    /// Called repeatedly. The first call records the start alpha and time, and each later call
    /// moves the alpha by the real time elapsed since the previous call.
    /// </summary>
    public void InPanelAction()
    {
        if (m_lastTime == null)
        {
            m_lastTime = UnityEngine.Time.realtimeSinceStartup;
            startAlpha = m_curentAlpha;
            timeEllapsed = 0;
        }

        float deltaTime = UnityEngine.Time.realtimeSinceStartup - m_lastTime.Value;
        m_lastTime = UnityEngine.Time.realtimeSinceStartup;
        
        const float shownTime = 2f;
        UpdateAlpha(m_maxAplha, deltaTime, shownTime);
    }

    float startAlpha = 0;
    float timeEllapsed = 0.0f;

    float m_curentAlpha = 0.0f;
    float m_curentAlphaUnlimited = 0.0f;

    void UpdateAlpha(float targetValue, float deltaTime, float totalTime)
    {
        // Linear ramp from startAlpha toward the target over totalTime: start 0, target 1, delta
        // 0.5 s, total 2 s adds 0.25. The unlimited value always aims at 1, ignoring m_maxAplha.
        m_curentAlpha += (targetValue - startAlpha) * deltaTime / totalTime;
        m_curentAlphaUnlimited += (1 - startAlpha) * deltaTime / totalTime;
        timeEllapsed += deltaTime;
        // After totalTime has passed, the next InPanelAction call restarts the ramp from the
        // current alpha.
        if (timeEllapsed > totalTime)
            m_lastTime = null;
    }

    public void OnHorizontalScroll()
    {
    }

    public void OnVerticalScroll()
    {
        if (this.ItemInfos == null)
            return;
        AudioController.Play("Gui_Macro_Undrop");
        CreateItem();
    }

    public void InBorder(float borderRatio)
    {
        // Dragging near the panel border sets the alpha straight from the ratio, capped at
        // m_maxAplha for the slot and at 1 for the plus sprite.
        m_curentAlpha = Mathf.Clamp(borderRatio, 0, m_maxAplha);
        m_curentAlphaUnlimited = Mathf.Clamp(borderRatio, 0, 1);
    }

    public void NewFadeFinished()
    {
        transform.FindChild("SpriteNew").transform.localScale = Vector3.zero;
        transform.FindChild("SpriteNew").GetComponent<TweenScale>().enabled = false;
    }

    public void NeedUpdate()
    {
        if (this.ItemInfos == null || MyInventory == null)
            return;

        int remainingCount = MyInventory.GetRemainingItem(ItemInfos);

        // The plus sprite replaces the count badge when none remain.
        PlusSprite.SetActive(remainingCount == 0);
        CountSprite.gameObject.SetActive(remainingCount > 0);

        m_curentAlpha = Mathf.Clamp01(m_curentAlpha);

        // Every child widget gets the slot alpha first. PlusSprite is then overwritten, so it can
        // stay brighter than a slot dimmed to 0.4.
        foreach(var sprite in GetComponentsInChildren<UIWidget>())
        {
            sprite.alpha = m_curentAlpha;
        }

        PlusSprite.GetComponent<UIWidget>().alpha = m_curentAlphaUnlimited;
    }

    void CreateItem()
    {
        if (!IsDropItemEnable())
            return;

        // No item is spawned while InputScreen1 reports it is down.
        if (InputsManager.Instance.InputScreen1.IsDown)
            return;

        GameObject go = Instantiate(Resources.Load("Macro3/UIDropableItem"), Vector3.zero, Quaternion.identity) as GameObject;

        UISprite tex = go.GetComponentInChildren<UISprite>();
        tex.spriteName = ItemInfos.TextureName;
        tex.width = (int)tex.GetAtlasSprite().inner.width;
        tex.height = (int)tex.GetAtlasSprite().inner.height;
        go.GetComponent<UIDropableItem>().ItemInfos = ItemInfos;
        go.GetComponent<UIDropableItem>().StartDragging();

        tex.transform.localPosition = new Vector3(0, 0, -100);

        go.transform.localScale = Vector3.one * ItemInfos.Scale;
        // The larger of the item scale and 1.2 × OnMapScale / camera size is used: with Scale 1,
        // OnMapScale 5 and size 5, the result is 1.2.
        float scale = Mathf.Max(ItemInfos.Scale, 1.2f * ItemInfos.OnMapScale / Camera.main.orthographicSize);
        go.transform.localScale = Vector3.one * scale; 


        ItemInfos.CurrentCount++;
        LevelCreation.Instance.StartDragging(go);

        // An empty dictionary resets the add count to 0 and hides the new and add badges, unless
        // the slot is showing the box.
        UpdateInventoryItem(new Dictionary<ItemInfos, int>(), true);
    }
}
