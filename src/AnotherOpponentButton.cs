/*
 * Fetches a new opponent when the button is clicked. The click plays a sound and fades the camera.
 * In replay mode it reloads LevelAttack at once; otherwise it asks NetworkWrapper for a player. A
 * successful reply becomes a NetworkPlayer, and a coroutine stores it in LevelAttack's static
 * state with a distinct enemy color before loading LevelAttack.
 */
using UnityEngine;
using System.Collections;

public class AnotherOpponentButton : MonoBehaviour
{
    public void OnClickNotified()
    {
        AudioController.Play("Gui_Click_Gen");

        CameraFade.ShowFade(CameraFade.AnimationType.Fade);
        if (LevelAttack.ReplayMode)
        {
            SceneManager.ForcedAwake = true;
            Application.LoadLevel("LevelAttack");
            return;
        }
        
        NetworkWrapper.Instance.GetPlayer("Magic-Number", ReceivePlayer);
    }

    private IEnumerator ExecuteAttack(NetworkPlayer player)
    {
        yield return new WaitForSeconds(1.0f);

        GameTools.EnemyColor = player.Color;
        // If color from first player is not far from him we can't receive
        // a player too near from the first
        Color firstColor = PlayerPrefsX.GetColor("PlayerColor");
        bool isColorDistanceValid = ColorDistanceComparer.IsColorDistanceValid(firstColor, GameTools.EnemyColor);
        // When the colors are too close, the enemy takes the palette index after the player's,
        // wrapping over six entries: index 5 gives index 0.
        if (!isColorDistanceValid)
        {
            GameTools.EnemyColor = ColorTool.GetColorFromIndex((ColorTool.GetColorIndex(firstColor) + 1) % 6);
        }

        LevelAttack.PlayerToAttack = player;
        LevelAttack.StartNewAttack();
        
        SceneManager.ForcedAwake = true;
        Application.LoadLevel("LevelAttack");
    }

    private void ReceivePlayer(HttpServiceJSONCall.ConnectionState state, SimpleJSON.JSONNode node)
    {
        // On an error reply nothing else runs: no opponent is built and no scene loads.
        if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
            return;

        NetworkPlayer player = new NetworkPlayer(node);
        StartCoroutine(ExecuteAttack(player));
    }


    private void ReceiveHash(HttpServiceJSONCall.ConnectionState state, SimpleJSON.JSONNode node)
    {
        NetworkWrapper.Instance.GetPlayer("minitest8", ReceivePlayer);
    }
}
