/*
 * Responds to a button press by reading UI labels and starting a level load, either directly
 * through ScenesManager or through a versus screen. With UseVSScreen set, the level number typed
 * in the VSLevel label is parsed on press and, one second later, handed to VersusScene together
 * with LevelToLoad before the VersusScene scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadMicroLevel : MonoBehaviour
{
    public string LevelToLoad = "LevelSelection";
    public bool UseVSScreen = true;
    public bool SetTerrains = true;
    private int VsLevelID = 0;

    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            if (SetTerrains)
            {
                CommonLoader.SpecialItem[] lLastItemUsed = new CommonLoader.SpecialItem[12];
                CommonLoader.SpecialItem itemUsed = CommonLoader.SpecialItem.None;
                // Label text must match a case exactly; any other text, including an empty label,
                // leaves itemUsed at None, which then fills all 12 slots.
                switch (UnityEngine.GameObject.Find("ItemTerrains").GetComponent<UILabel>().text)
                {
                    case "Bomb":
                        itemUsed = CommonLoader.SpecialItem.Bomb;
                        break;
                    case "Geyser":
                        itemUsed = CommonLoader.SpecialItem.Geyser;
                        break;
                    case "DalleTrap":
                        itemUsed = CommonLoader.SpecialItem.DalleTrap;
                        break;
                    case "Tesla":
                        itemUsed = CommonLoader.SpecialItem.Tesla;
                        break;
                    default:
                        break;
                }

                for (int i = 0; i < 12; ++i)
                {
                    lLastItemUsed[i] = itemUsed;
                }
            }
            if(UseVSScreen)
            {
                UILabel label = UnityEngine.GameObject.Find("VSLevel").GetComponent<UILabel>();
                VsLevelID = 0;
                // TryParse writes 0 on failure, so "3" gives level 3 while "abc" or an empty label
                // gives 0.
                int.TryParse(label.text, out VsLevelID);
                StartCoroutine(LoadLevel());
            }
            else
            {
                ScenesManager.LoadMicroLevel(LevelToLoad);
            }
        }
    }

    private IEnumerator LoadLevel()
    {
        yield return new WaitForSeconds(1f);
        VersusScene.VersusToLoad = VsLevelID;
        VersusScene.SceneToLoad = LevelToLoad;
        Application.LoadLevel("VersusScene");
    }
}
