/*
 * Drives one macro map tile. A locked tile shows a fading-in lock in its area's lock container. In
 * the ChooseExtension state a press on that lock enlarges it, stops the other locks pulsing and
 * spawns validate and cancel buttons, and a static flag blocks further presses until Validate or
 * Cancel runs. Validate fires the TileMacro_Clicked event for this tile, and Cancel restores the
 * other locks' pulse and this lock's depth. The tile finds its area two parent levels up and
 * answers queries about its TileItem children.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileMacro : MonoBehaviour, System.IComparable<TileMacro>
{
    public static readonly Color DefaultColor = Color.white;

    public int Index;
    public bool Locked;
    public PillagingPieceMacro PillagingPiece;

    TweenScale m_oldTweener;
    GameObject m_lockGo;
    int m_lastDepth;
    /// <summary>
    /// Shared by all tiles, so only one lock confirmation can be open at a time; only Validate or
    /// Cancel clears it.
    /// </summary>
    static bool s_waitingValidation = false;

    void Start()
    {
        // Only locked tiles get a lock object; unlocked tiles keep m_lockGo null, which makes
        // OnPress ignore them. The tile's own sprite stays hidden until Unlock.
        if (Locked)
        {
            AreaBehavior area = GetArea();
            GameObject parent = area.LocksParent;
            m_lockGo = GameObjectExtension.Instantiate("Macro3/Lock", transform.position, Quaternion.identity);
            GenericTool.SetParentNGUI(m_lockGo, parent);
            m_lockGo.GetComponent<UISprite>().alpha = 0;
            TweenAlpha.Begin(m_lockGo.gameObject, 1f, 1f);
            GetComponent<UISprite>().enabled = false;
        }
    }

    void OnPress(bool isPressed)
    {
        // Presses act only when a LevelCreation instance exists and is in the ChooseExtension
        // state.
        if (LevelCreation.Instance == null || LevelCreation.Instance.State == LevelCreation.LevelCreationState.Animation || LevelCreation.Instance.State != LevelCreation.LevelCreationState.ChooseExtension)
            return;
        if (m_lockGo == null)
            return;

        if(s_waitingValidation)
        {
            return;   
        }

        if (isPressed)
        {
            // The lock's existing TweenScale is disabled and kept so Cancel can re-enable it after
            // the 2x scale tween.
            m_oldTweener = m_lockGo.GetComponent<TweenScale>();
            m_oldTweener.enabled = false;
            TweenScale.BeginCreate(m_lockGo, 0.25f, new Vector3(2f, 2f, 2f));

            // Depth 100 draws the lock above the others; the old depth is kept so Validate and
            // Cancel can tween back to it.
            m_lastDepth = m_lockGo.GetComponent<UISprite>().depth;
            m_lockGo.GetComponent<UISprite>().depth = 100;

            // Every other lock in every area stops pulsing, which needs a Lock component on each
            // child of LocksParent.
            foreach (var area in MacroLevelCommon.Instance.Areas)
            {
                for (int i = 0; i < area.LocksParent.transform.childCount; ++i)
                {
                    GameObject go = area.LocksParent.transform.GetChild(i).gameObject;
                    if (go == m_lockGo)
                        continue;

                    go.GetComponent<Lock>().StopPulse();
                }
            }

            // Both buttons go under the lock's grandparent, 110 units up and to the left or right,
            // starting at zero scale; each button gets a reference to the other.
            GameObject buttonValidate = GameObjectExtension.Instantiate("Macro3/ButtonValidate",m_lockGo.transform.position,Quaternion.identity);
            GenericTool.SetParentNGUI(buttonValidate,m_lockGo.transform.parent.parent.gameObject);
            buttonValidate.transform.localPosition+= new Vector3(-110,110,0);
            buttonValidate.transform.localScale = Vector3.zero;
            buttonValidate.GetComponent<ButtonValidate>().Validate = this.Validate;

            GameObject cancelButton = GameObjectExtension.Instantiate("Macro3/ButtonCancel",m_lockGo.transform.position,Quaternion.identity);
            GenericTool.SetParentNGUI(cancelButton,m_lockGo.transform.parent.parent.gameObject);
            cancelButton.transform.localScale = Vector3.zero;
            cancelButton.transform.localPosition+= new Vector3(110,110,0);
            cancelButton.GetComponent<ButtonCancel>().Action = this.Cancel;

            buttonValidate.GetComponent<ButtonValidate>().CancelButton = cancelButton;
            cancelButton.GetComponent<ButtonCancel>().ValidateButton = buttonValidate;

            s_waitingValidation = true;
        }
    }

    /// <summary>
    /// Leaves the lock in place at 1.2 scale and restores its depth; unlocking happens only in
    /// Unlock. The other locks keep their stopped pulse.
    /// </summary>
    void Validate()
    {
        TweenScale.Begin(m_lockGo, 0.5f, new Vector3(1.2f, 1.2f, 1f));
        TweenDepth.Begin(m_lockGo, 0.5f, m_lastDepth);
        EventsManager.Instance.PlayEvent("TileMacro_Clicked", this);
        AudioController.Play("Gui_Slot_Unlock");

        s_waitingValidation = false;
    }

    void Cancel()
    {
        m_oldTweener.enabled = true;
        TweenDepth.Begin(m_lockGo, 0.5f, m_lastDepth);

        foreach (var area in MacroLevelCommon.Instance.Areas)
        {
            for (int i = 0; i < area.LocksParent.transform.childCount; ++i)
            {
                GameObject go = area.LocksParent.transform.GetChild(i).gameObject;
                if (go == m_lockGo)
                    continue;

                go.GetComponent<Lock>().StartPulse();
            }
        }

        s_waitingValidation = false;
    }

    /// <summary>
    /// Expects the hierarchy area, then tile list, then tile; otherwise logs an error and returns
    /// null.
    /// </summary>
    public AreaBehavior GetArea()
    {
        Transform tileParent = transform.parent; // tileList
        Transform areaParent = tileParent.parent; // top
        AreaBehavior area = areaParent.GetComponent<AreaBehavior>();
        if (area == null)
        {
            Debug.LogError("!! can't find area : " + areaParent.name);
        }
        return area;
    }


    /// <summary>
    /// Removes the lock, records Index in the area's unlocked tiles and shows the tile sprite.
    /// </summary>
    public void Unlock()
    {
        Locked = false;
        Destroy(m_lockGo);

        GetArea().UnlockedTiles.Add(Index);
        GetComponent<UISprite>().enabled = true;
    }

    /// <summary>
    /// An empty tile accepts any item. Otherwise another child item with itemA's type blocks it,
    /// but itemA itself does not, so an item already on this tile can be placed back.
    /// </summary>
    public bool CanAddItem(TileItem itemA)
    {
        GameObject go = GetTileItem();
        if (go == null)
            return true;

        for (int i = 0; i < transform.childCount; ++i)
        {
            TileItem tileItem = transform.GetChild(i).GetComponent<TileItem>();
            if(tileItem != null && tileItem.ItemInfos.Type == itemA.ItemInfos.Type && tileItem.gameObject != itemA.gameObject)
            {
                return false;
            }
        }
        return true;
    }

    public List<TileItem> GetItems()
    {
        List<TileItem> list = new List<TileItem>();;
        for (int i = 0; i < transform.childCount; ++i)
        {
            TileItem tileItem = transform.GetChild(i).GetComponent<TileItem>();
            if (tileItem != null)
            {
                list.Add(tileItem);
            }
        }
        return list;
    }

    /// <summary>
    /// Returns the first child with a TileItem in child order; GetItem returns the same child's
    /// component.
    /// </summary>
    public GameObject GetTileItem()
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            if (transform.GetChild(i).GetComponent<TileItem>() != null)
            {
                return transform.GetChild(i).gameObject;
            }
        }
        return null;
    }
    public TileItem GetItem()
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            TileItem item = transform.GetChild(i).GetComponent<TileItem>();
            if (item != null)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Matches by texture name, so the given item itself matches when it is a child of this tile.
    /// </summary>
    public GameObject GetSameItem(TileItem item)
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            TileItem currentItem = transform.GetChild(i).GetComponent<TileItem>();
            if (currentItem != null && currentItem.ItemInfos.TextureName == item.ItemInfos.TextureName)
            {
                return currentItem.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Orders tiles by Index, ascending.
    /// </summary>
    public int CompareTo(TileMacro other)
    {
        return Index.CompareTo(other.Index);
    }

}
