/*
 * Confirms a territory difficulty choice. The click blocks further clicks and starts an animation
 * that restores the editor's normal state and camera, then either keeps the current area or
 * replaces it with the chosen preview. Both coroutines run on NetworkWrapper.Instance, so they
 * keep going if this button's object is destroyed or deactivated. A replacement also updates item
 * counts, analytics, the saved level and the AP014 value, and a delayed pass shows the front UI
 * again and refreshes costs and inventory.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class ValidateDifficulty : MonoBehaviour
{
	public ShowDifficultySelector DifficultySelector;
	private void OnClick()
	{
		PillagingPieceMacro.LockCollecting = false;

		AudioController.Play("Gui_Warning_Yes");
		AudioController.Play("Gui_Macro_DiffiultyMap_Closing");
		
        collider.enabled = false;
		TerritoryDifficultySelector.DisableClick = true;
        NetworkWrapper.Instance.StartCoroutine(Animate());
	}

    private IEnumerator Animate()
    {
        GenericTool.TweenBumpBounce(gameObject, 0.15f, 1, 0.9f);

        float maxTime = 0.2f;
        yield return new WaitForSeconds(maxTime);

        TweenAlpha.Begin(ShowDifficultySelector.LabelTitle, 0.1f, 0);
        Destroy(ShowDifficultySelector.LabelTitle, 0.2f);

        // The button's grandparent must carry the AreaBehavior of the chosen preview.
        GameObject mapArea = transform.parent.parent.gameObject; 
        AreaBehavior areaBehaviorComponent = mapArea.GetComponent<AreaBehavior>();

        LevelCreation.Instance.State = LevelCreation.LevelCreationState.Normal; 
        
        DifficultySelector.Reset();

        GameObject[] currentDifficultyStars = DifficultySelector.CurrentDifficultyStars;
        for (int i = 0;i < currentDifficultyStars.Length;i++)
        {
            GameObject star = currentDifficultyStars[i];
            TweenAlpha.Begin(star, 0.2f, 1);
        }

        CreationCameraUpdater.Instance.SetZoomDestination(1.4f);
        CreationCameraUpdater.DisableCamera = false;

        transform.parent.GetComponentInChildren<ShowDifficultySelector>().collider.enabled = true;

        areaBehaviorComponent.CreateTraining();
        areaBehaviorComponent.CreateCostSprite();

        ShowDifficultySelector.ShowAllCosts();
        NetworkWrapper.Instance.StartCoroutine(this.Animation());

        AreaBehavior currentArea = ShowDifficultySelector.CurrentArea;
        // An active current area is kept, and every other edited preview is destroyed.
        if (currentArea.gameObject.activeSelf)
        {
            foreach (AreaBehavior b in TerritoryDifficultySelector.CurrentEditedArea.Values)
            {
                if (b != currentArea)
                    Destroy(b.gameObject);
            }
        }
        else
        {
            // Before the replacement, each item placed on the current area's tiles lowers its
            // ItemInfos.CurrentCount by one.
            foreach (TileMacro tile in currentArea.Tiles)
            {
                if (tile.GetTileItem() != null)
                {
                    tile.GetTileItem().GetComponent<MacroDropableItem>().ItemInfos.CurrentCount -= 1;
                }
            }

            // Analytics receives the area id along with the old and the new SubId.
            Analytics.Instance.TerritoryLevelUp(currentArea.AreaId, currentArea.SubId,areaBehaviorComponent.SubId);
            
            MacroLevelCommon.Instance.ReplaceArea(currentArea, areaBehaviorComponent);

            // The GameObject of every other preview is destroyed, so the replaced previews
            // leave the scene.
            foreach (AreaBehavior b in TerritoryDifficultySelector.CurrentEditedArea.Values)
            {
                if (b != areaBehaviorComponent)
                    Destroy(b.gameObject);
            }

            MacroLevelCommon.Instance.SaveLevel();
            // AP014 is set to the player's minimum territory difficulty after the level is saved.
            SuccesManager.Instance.SetVarData("AP014", GetTeritoryDifficultyValue());
        }
    }

    /// <summary>
    /// Returns 0 if GetMinTerritoryDifficulty leaves the ref value unchanged.
    /// </summary>
    private int GetTeritoryDifficultyValue()
    {
        int difficulty = 0;
        GameTools.Player.GetMinTerritoryDifficulty(ref difficulty);
        return difficulty;
    }

    /// <summary>
    /// Runs 0.5 s after the choice and reactivates every FrontUI child. It refreshes
    /// LevelCreation's costs and inventory before the menu's counts, which read
    /// LevelCreation.Inventory.
    /// </summary>
    private IEnumerator Animation()
    {
        yield return new WaitForSeconds(0.5f);
        GameObject frontUI = GameObject.Find("FrontUI");
        for (int i = 0;i < frontUI.transform.childCount;i++)
        {
            frontUI.transform.GetChild(i).gameObject.SetActive(true);
        }

        DisabledManager.Instance.EnabledObject("ButtonAttack");

        LevelCreation.Instance.ForceUpdateCost();
        LevelCreation.Instance.UpdateInventoryCount(null);
        LevelCreation_Menu.Instance.UpdateInventoryCount(LevelCreation.Instance.Inventory, null);
    }
}
