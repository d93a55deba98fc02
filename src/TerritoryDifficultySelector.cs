/*
 * Clicking a difficulty button highlights it, resets its sibling buttons, and then swaps the shown
 * territory for the map of the chosen difficulty. Maps built for each difficulty are kept in the
 * static CurrentEditedArea and shown again on later clicks instead of being built again. The map
 * viewer is lifted out of the old area during the swap and then put under the new one, before the
 * old area is hidden.
 */
using Logger = UnityEngine.Logger;
using UnityEngine;
using System.Collections.Generic;

public class TerritoryDifficultySelector:MonoBehaviour
{
    public int Difficulty;
    public UISprite DifficultyViewer;
    public GameObject[] Others;

    public ShowDifficultySelector DifficultySelector;

    public static Dictionary<int,AreaBehavior> CurrentEditedArea = new Dictionary<int,AreaBehavior>();
	/// <summary>
	/// Static, so it turns off clicks on every selector at once.
	/// </summary>
	public static bool DisableClick = false;

    public void OnClick()
    {
		if (DisableClick)
			return;

        AudioController.Play("Gui_TechTree_Slot_Focus");
        UISprite[] sprites = this.gameObject.GetComponents<UISprite>();

        foreach(UISprite sprite in sprites)
        {
            GenericTool.TweenScaleBump(sprite.gameObject, 1.15f * Vector3.one, 0.2f, 1.5f, 0.9f);

            sprite.spriteName = "Switch_Map_0010";
        }
        foreach (GameObject other in Others)
        {
            sprites = other.GetComponents<UISprite>();

            foreach (UISprite sprite in sprites)
            {
                TweenScale.Begin(sprite.gameObject, 0.2f, 1.0f * Vector3.one);

                sprite.spriteName = "Switch_Map_0002";
            }

        }

        // Assumes the button sits under the map viewer, whose parent carries the AreaBehavior.
        GameObject mapViewer = transform.parent.gameObject;
        GameObject map = mapViewer.transform.parent.gameObject;
        AreaBehavior currentArea = map.GetComponent<AreaBehavior>();

        // The highlight still updates when the chosen difficulty is already shown; only the swap
        // is skipped.
        if (currentArea.SubId == Difficulty)
            return;

        AudioController.Play("Gui_Macro_DiffiultyMap_Animation");

        // Lifts the viewer out of the current area so it is not tied to it while the new area is
        // set up. It is put under the new area before the old one is deactivated, which keeps it
        // active.
        mapViewer.transform.parent = mapViewer.transform.parent.parent;

        AreaBehavior editedArea = null;
        TerritoryInfos selectedTerritory = TerritoriesManager.Instance.GetTerritoryInfos(currentArea.AreaId, Difficulty);

        // The cache key is the difficulty alone, so a stored area is reused for that difficulty
        // whatever its AreaId.
        if ( CurrentEditedArea.ContainsKey(Difficulty) )
        {
            editedArea = CurrentEditedArea[Difficulty];
            editedArea.gameObject.SetActive(true);
        }
        else
        {
            GameObject territoryGO = GameObjectExtension.Instantiate("Territories/" + selectedTerritory.MapName, currentArea.transform.position, Quaternion.identity);
            // If the territory prefab is not found, it falls back to the easy map and logs the
            // missing name.
            if (territoryGO == null)
            {
                territoryGO = GameObjectExtension.Instantiate("Territories/Level_Easy_0", currentArea.transform.position, Quaternion.identity);
                Logger.LogError("Can't find  " + selectedTerritory.MapName);
            }

            GenericTool.SetParentNGUI(territoryGO, currentArea.transform.parent.gameObject);

            editedArea = territoryGO.GetComponent<AreaBehavior>();
            editedArea.AreaId = currentArea.AreaId;
            editedArea.SubId = Difficulty;

            CurrentEditedArea.Add(Difficulty, editedArea);

            editedArea.transform.position = currentArea.transform.position;
            editedArea.name = "Level" + currentArea.AreaId;
            editedArea.transform.parent = currentArea.transform.parent;
        }
        DifficultySelector.OnChangeSelection(currentArea, editedArea, selectedTerritory, true);

        mapViewer.transform.parent = editedArea.transform;
        currentArea.gameObject.SetActive(false);
    }
}
