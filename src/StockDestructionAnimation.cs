/*
 * Turns destruction strings into per-tile records, takes the destroyed items out of the inventory,
 * and then runs one coroutine per record on LevelCreation. Each of those coroutines flies the item
 * off its tile and, when its record still has Replace set, flies a replacement in from the stock
 * markers. PlayAnimation must run first, because it fills DestructionInfos, resets
 * AreaToResetPillagingPieces and sets m_waitForEnd. Each feedback coroutine lowers m_waitForEnd by
 * one when it ends, and WaitForRespawnFinished polls it until it reaches zero before saving the
 * level, pushing the inventory and unblocking map edits. The static flags UnitsDestroyed and
 * PlayingAlertMusic are shared with other code and across instances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class StockDestructionAnimation
{

    public List<AreaBehavior> AreaToResetPillagingPieces;
    public List<DestructionInfo> DestructionInfos;

    /// <summary>
    /// Static, so once one instance has swapped in the alert music, later calls to
    /// PlayReplaceSounds leave the music as it is and only start the alarm loop.
    /// </summary>
    public static bool PlayingAlertMusic = false;
    public static bool UnitsDestroyed = false;
    public StockDestructionAnimation()
    {
        
    }
    /// <summary>
    /// Slot counter for ReplaceItem: each call offsets the replacement's target by 215 units on x
    /// per slot, and DestroyedFeedback sets it back to 0.
    /// </summary>
    private int m_currentReplaceIndex;
    /// <summary>
    /// Number of feedback coroutines still running, polled by WaitForRespawnFinished.
    /// </summary>
    private int m_waitForEnd;
    /// <summary>
    /// Parses and applies all destructions, then only starts the coroutines and returns at once
    /// without waiting for them. UnitsDestroyed is set to true right away when there is nothing to
    /// destroy.
    /// </summary>
    public IEnumerator PlayAnimation(List<string> strDestructions)
    {
        AreaToResetPillagingPieces = new List<AreaBehavior>();

        UnitsDestroyed = false;
        if (strDestructions == null || strDestructions.Count == 0)
        {
            UnitsDestroyed = true;
            yield break;
        }

        // Map edits stay blocked from here until WaitForRespawnFinished ends.
        LevelCreation.Instance.BlockMapModification = true;
        DestructionInfos = new List<DestructionInfo>();
        foreach (string str in strDestructions)
        {
            if (str == "No_Destruction" || str == null)
                continue;
            
            m_currentReplaceIndex = 0;
            // Each string has the form "area count tile tile ...". For example, "3 2 10 10" gives
            // area 3 with two hits on tile 10: the first hit creates a record with Count 1, and
            // the second finds that record and raises Count to 2.
            string[] numbers = str.Split(' ');
            int index = 0;
            if (string.IsNullOrEmpty(numbers[index]) || numbers[index]=="null")
                continue;
            int areaIndex = int.Parse(numbers[index++]);
            int destructionCount = int.Parse(numbers[index++]);
            for (int i = 0; i < destructionCount; i++)
            {
                int tileIndex = int.Parse(numbers[index++]);
                // Records are merged by area and tile, so several hits on one tile become one
                // record with a higher Count.
                DestructionInfo info = DestructionHelper.GetDestructionInfo(DestructionInfos, areaIndex, tileIndex);
                if (info == null)
                {
                    // This unit was not destroyed already
                    info = new DestructionInfo();
                    info.AreaIndex = areaIndex;
                    info.Count = 1;
                    info.TileIndex = tileIndex;

                    TileMacro tile = MacroLevelCommon.Instance.Areas[areaIndex].GetTileMacro(tileIndex);
                    GameObject item = tile.GetTileItem();
                    if (item == null)
                    {
                        m_waitForEnd--;
                        continue;
                    }
                    int itemIndex = item.GetComponent<MacroDropableItem>().ItemInfos.Index;
                    ItemInfos itemInfos = LevelCreation.Instance.Inventory.GetItemInfos(itemIndex);

                    // One unit is taken off only when a record is created. Info.Count is still 1
                    // at this point, and later hits on the same tile only raise Count.
                    LevelCreation.Instance.Inventory.inventoryTotalCount[itemInfos] -= info.Count;
                    if (LevelCreation.Instance.Inventory.inventoryTotalCount[itemInfos] < 0)
                        LevelCreation.Instance.Inventory.inventoryTotalCount[itemInfos] = 0;
                     LevelCreation_Menu.Instance.UpdateInventoryCount(LevelCreation.Instance.Inventory);

                    // A negative result means more of this item is placed than is owned. One
                    // placed use is dropped, clamped at zero, and Replace is turned off so no
                    // replacement flies back in.
                    if (LevelCreation.Instance.Inventory.inventoryTotalCount[itemInfos] - LevelCreation.Instance.Inventory.usedItem[itemInfos] < 0)
                    {
                        LevelCreation.Instance.Inventory.usedItem[itemInfos] -= 1;
                        itemInfos.CurrentCount -= 1;
                        if (LevelCreation.Instance.Inventory.usedItem[itemInfos] < 0)
                        {
                            LevelCreation.Instance.Inventory.usedItem[itemInfos] = 0;
                        }
                        info.Replace = false;
                    }


                    DestructionInfos.Add(info);
                }
                else
                {
                    // The unit was being destroyed, but some other unit is on the same tile and was hit too... We need to increment the count
                    info.Count++;
                }
            }
        }
        if (DestructionInfos.Count == 0)
        {
            UnitsDestroyed = true;
            yield break;
        }

        // Starts the alarm audio, which waits for the fade to start before it plays.
        LevelCreation.Instance.StartCoroutine(PlayReplaceSounds());

        // Start animation
        m_waitForEnd = DestructionInfos.Count;
        foreach (DestructionInfo destruction in DestructionInfos)
        {
            LevelCreation.Instance.StartCoroutine(DestroyedFeedback(destruction));
        }

        yield break;
    }

    /// <summary>
    /// Polls every 0.1 s until ShowFadeStarted. It swaps the current music for the alert loop only
    /// once while PlayingAlertMusic is set, and then starts the alarm loop, which DestroyedFeedback
    /// stops.
    /// </summary>
    private IEnumerator PlayReplaceSounds()
    {
        while (!LevelCreation.Instance.ShowFadeStarted)
        {
            yield return new WaitForSeconds(0.1f);
        }
        if (!PlayingAlertMusic)
        {
            MusicsManager.Instance.PauseCurrentMusic();
            AudioController.PlayMusic("Mus_ReplaceUnities_Lp");
            PlayingAlertMusic = true;
        }
        AudioController.Play("Gui_Macro_ReplaceUnities_Alarm_Lp");
    }

	/// <summary>
	/// Polls every 0.1 s until every feedback coroutine has ended, then saves the level, sends the
	/// inventory to the network and allows map edits again.
	/// </summary>
	public IEnumerator WaitForRespawnFinished()
	{
        while (m_waitForEnd > 0)
        {
            yield return new WaitForSeconds(0.1f);
        }
        MacroLevelCommon.Instance.SaveLevel();
        NetworkWrapper.Instance.UpdatePlayerInventory(LevelCreation.Instance.Inventory.ToNode());

		LevelCreation.Instance.BlockMapModification = false;

		yield break;
	}

    /// <summary>
    /// The item is still on its tile here, because PlayAnimation only reads it. The steps are:
    /// smoke and fade the pillaging piece, wait for level init (polled every 2 s), lift the item
    /// 100 units and remove it, wait for the pillaging animation, and then bring back Count
    /// replacements if Replace is set.
    /// </summary>
    public IEnumerator DestroyedFeedback(DestructionInfo destruction)
    {
        TileMacro tile = MacroLevelCommon.Instance.Areas[destruction.AreaIndex].GetTileMacro(destruction.TileIndex);
        GameObject itemToDestroy = tile.GetTileItem();
        MacroDropableItem tileItemInfo = itemToDestroy.GetComponent<MacroDropableItem>();
        Analytics.Instance.DefenseItemsLost(tileItemInfo.GetName(), 1);

        tileItemInfo.SetSmoke(true);
        if (tile.PillagingPiece != null)
        {
            tile.PillagingPiece.TweenAlphaInChildren(0.5f, 0f, false);
        }

        int itemIndex = tileItemInfo.ItemInfos.Index;

        while (!LevelCreation.Instance.InitLevelFinished)
        {
            yield return new WaitForSeconds(2f);
        }
        GameObject replaceItem = null;        
        Camera cameraUI = GameObject.Find("CameraUI").GetComponent<Camera>();

        TweenPosition.Begin(itemToDestroy, 0.5f, itemToDestroy.transform.localPosition + new Vector3(0f, 100f, 0f));

        tileItemInfo.HideDestroyedItem();

        AudioController.Stop("Gui_Macro_ReplaceUnities_Alarm_Lp");
        AudioController.Play("Gui_Macro_ReplaceUnities_UnitiesFlew");

        // Each area is recorded only once, even when several tiles in it are hit.
        if (AreaToResetPillagingPieces.IndexOf(tile.GetArea()) == -1)
            AreaToResetPillagingPieces.Add(tile.GetArea());
        yield return new WaitForSeconds(0.5f);

        UnityEngine.Object.Destroy(itemToDestroy);
        
        // Set after the first item is removed, so waiting code can go on while the other
        // coroutines are still running.
        UnitsDestroyed = true;

        while (!LevelCreation.Instance.PillagingAnimationFinished)
        {
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(0.5f);

        if (destruction.Replace)
        {
            // replace the destroyed block
            replaceItem = ReplaceItem(replaceItem, tile, itemIndex, cameraUI);           
        }
        else
        {

            m_waitForEnd--;
            yield break;
        }
        AudioController.Play("Gui_Macro_ReplaceUnities_RemplacementIntro");

        // One landing animation runs per hit on this tile. For Count 3, iteration 0 uses the item
        // made above, and iterations 1 and 2 each create a new item and wait 1.5 s first.
        for (int i = 0; i < destruction.Count; i++ )
        {
            if (i > 0)
            {
                replaceItem = ReplaceItem(replaceItem, tile, itemIndex, cameraUI);
                yield return new WaitForSeconds(1.5f);
            }
                       
            // Move back to the start position and transition into normal textures
            AudioController.Play("Gui_Macro_ReplaceUnities_Remplacement");

            Vector3 offset = replaceItem.GetComponent<MacroDropableItem>().ItemInfos.PositionOffset;
            // Drops the item to 50 units above its resting offset, and then settles it onto the
            // offset below.
            TweenPosition.Begin(replaceItem, 0.5f, Vector3.zero + offset + new Vector3(0,50,0));
            yield return new WaitForSeconds(0.7f);
            TweenScale tweenScale = TweenScale.Begin(replaceItem, 0.3f, Vector3.one);

            TweenPosition.Begin(replaceItem, 0.3f, Vector3.zero + offset);
            
            yield return new WaitForSeconds(0.25f);


            // The scale is squashed and the tween is started, and then the scale is set back to
            // one and the curve is rewritten. The landing therefore bounces through 1, 1.2, 0.85
            // and 1.05 over the keyed times.
            replaceItem.transform.localScale = new Vector3(1, 0, 1);
            tweenScale = TweenScale.Begin(replaceItem, 0.2f, Vector3.one);
            replaceItem.transform.localScale = Vector3.one;         
            tweenScale.animationCurve.RemoveKey(0);
            tweenScale.animationCurve.AddKey(0f, 1f);
            tweenScale.animationCurve.AddKey(0.2f, 1.2f);
            tweenScale.animationCurve.AddKey(0.4f, 0.85f);
            tweenScale.animationCurve.AddKey(0.6f, 1.05f);
            
            tweenScale.ignoreTimeScale = true;
            yield return new WaitForSeconds(0.2f);

            replaceItem.GetComponent<MacroDropableItem>().SetDepth();

            if (tile.PillagingPiece != null)
                TweenAlpha.Begin( replaceItem, 2f, 0);

            // Only the first replacement stays on the tile. Extra ones are destroyed after they
            // land, so they only show the extra hits.
            if (i> 0)
                UnityEngine.Object.Destroy(replaceItem);
            m_currentReplaceIndex = 0;
            LevelCreation.Instance.ForceUpdateCost();
        }

        // Removing here is safe, because PlayAnimation's loop over DestructionInfos has already
        // ended.
        DestructionInfos.Remove(destruction);

        m_waitForEnd--;
    }

    /// <summary>
    /// The incoming replaceItem is overwritten at once, so only the return value matters. The item
    /// is added to the tile and then placed at StockStart. StockStart and StockEnd are mapped from
    /// UI camera viewport space into main camera world space, so the item starts where the UI shows
    /// the stock. It is then tweened to StockEnd plus 215 x units per slot (slot 0 lands on
    /// StockEnd, slot 1 at +215).
    /// </summary>
    private GameObject ReplaceItem(GameObject replaceItem, TileMacro tile, int itemIndex,Camera cameraUI)
    {
        replaceItem = MacroLevelCommon.Instance.AddItemToTile(tile.GetArea(), itemIndex, tile.Index);
        GameObject startReplace = GameObject.Find("StockStart");
        GameObject endReplace = GameObject.Find("StockEnd");
        Vector3 start = cameraUI.WorldToViewportPoint(startReplace.transform.position);
        start.z = 0f;
        Vector3 end = cameraUI.WorldToViewportPoint(endReplace.transform.position);
        end.z = 0f;
        replaceItem.transform.position = Camera.main.ViewportToWorldPoint(start);

        Vector3 endPosition = Camera.main.ViewportToWorldPoint(end);
        // tweenposition
        TweenPosition.Begin(replaceItem, 0.5f, replaceItem.transform.parent.InverseTransformPoint(endPosition) + (m_currentReplaceIndex++) * new Vector3(215f, 0f, 0f));
        // Shown at double size while flying; the landing tweens scale it back to one.
        replaceItem.transform.localScale = Vector3.one * 2.0f;

        // A high sprite depth keeps the flying item drawn above the map.
        replaceItem.GetComponentInChildren<UISprite>().depth = 4999;
        return replaceItem;
    }
}
