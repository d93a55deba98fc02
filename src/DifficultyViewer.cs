/*
 * Shows a difficulty level by setting the sprite name once in Start, mapping Difficulty values 1
 * through 4 to fixed sprite names.
 */
using UnityEngine;

public class DifficultyViewer : MonoBehaviour {

    public int Difficulty;
    public UISprite Viewer;

    private void Start()
    {
        Viewer.spriteName = GetSpriteNameFromDifficulty(Difficulty);
    }

    string GetSpriteNameFromDifficulty( int difficulty)
    {
        if (difficulty == 1)
            return "Switch_Map_0005";
        else if (difficulty == 2)
            return "Switch_Map_0006";
        else if (difficulty == 3)
            return "Switch_Map_0007";
		else if (difficulty == 4)
			return "Switch_Map_0008";
        else
        {
            // Values outside 1 to 4, such as 0 or 5, log an error and use a fallback sprite.
            Debug.LogError("difficulty error " + difficulty);
            return "Level_info_1";
        }

    }

}
