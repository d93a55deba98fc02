/*
 * Sets up a demo attack on the first Update. It sets the player color from palette index 3, makes
 * a fake player from a Resources replay and builds a fake opponent from a second replay. Then it
 * starts loading LevelAttack in the background with activation held back. Later Updates activate
 * the scene when the screen input reports a press.
 */
using UnityEngine;

public class SceneIntro_Convention : MonoBehaviour {
    private AsyncOperation AsyncLoad;
    
    private void Update() {
        // AsyncLoad is set during the first Update, so the setup branch runs only once.
        if (AsyncLoad != null)
        {
            if (InputsManager.Instance.InputScreen0.OnDown)
            {
                AsyncLoad.allowSceneActivation = true;
            }
        }
        else
        {
            Color color = ColorTool.GetColorFromIndex(3);
            PlayerPrefsX.SetColor("PlayerColor", color);

            TextAsset textasset = Resources.Load("FakePlayer/FakePlayerReceived") as TextAsset;
            string replay = textasset.text;
            GameTools.Player = new NetworkPlayer("Sergent-Orange", replay);
            PlayerPrefsX.SetColor("PlayerColor", GameTools.PlayerColor);

            TextAsset textasset2 = Resources.Load("FakePlayer/FakePlayerReceivedDef") as TextAsset;
            string replay2 = textasset2.text;
            NetworkPlayer player = new NetworkPlayer("Captain-Pink", replay2);
            ExecuteAttack(player);
        }
    }

    private void ExecuteAttack(NetworkPlayer player)
    {
        GameTools.EnemyColor = player.Color;
        // If color from first player is not far from him we can't receive
        // a player too near from the first
        Color firstColor = PlayerPrefsX.GetColor("PlayerColor");
        bool isColorDistanceValid = ColorDistanceComparer.IsColorDistanceValid(firstColor, GameTools.EnemyColor);
        if (!isColorDistanceValid)
        {
            // When the colors are too close, the enemy gets the inverted player color: (0.2, 0.8,
            // 0.4) becomes (0.8, 0.2, 0.6), with full alpha.
            GameTools.EnemyColor = new Color(1-firstColor.r,1-firstColor.g,1-firstColor.b,1.0f);        
        }

        LevelAttack.PlayerToAttack = player;
        LevelAttack.StartNewAttack();
        PreloadNextLevel();
    }

    private void PreloadNextLevel()
    {
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        AsyncLoad = Application.LoadLevelAsync("LevelAttack");
        AsyncLoad.priority = 0;
        // Holds the loaded scene back until the press in Update sets allowSceneActivation.
        AsyncLoad.allowSceneActivation = false;
    }

}
