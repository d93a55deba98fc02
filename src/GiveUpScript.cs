/*
 * Handles the give-up button. When a player exists whose ID differs from
 * LevelAttack.PlayerToAttack's, each press toggles a warning window. Otherwise play resumes and
 * GiveUp runs half a second later.
 */
using System.Collections;
using UnityEngine;

public class GiveUpScript : MonoBehaviour 
{
	// Utilisé par l'editeur
	public GameObject WarningWindow;
	public GameObject GridResumeGiveUp;

    public void OnGiveUp() 
	{
        if (!WarningWindow.gameObject.activeSelf) 
		{
            AudioController.Play("Gui_Pause_BackHome");

            bool isPowerTower = GameTools.Player != null && GameTools.Player.ID != LevelAttack.PlayerToAttack.ID;

            if (!isPowerTower) 
			{

                ClassicGameplay.Instance.GameplayPaused = false;
                ClassicGameplay.Instance.State = ClassicGameplay.GameState.Playing;
                TweenAlpha.Begin(GameObject.Find("Grey").gameObject, 0.3f, 0);
                GridResumeGiveUp.SetActive(false);

                // Started on NetworkWrapper's object, so the 0.5 s delay is tied to that object's
                // lifetime rather than this UI's.
                NetworkWrapper.Instance.StartCoroutine(GiveUp());
                return;
            }
            
            AudioController.Play("Gui_Warning_Opening");
        }
        else 
		{
            AudioController.Play("Gui_Pause_Warning_Yes");
        }

        // Both windows flip together: opening the warning hides the pause grid, and closing it
        // shows the grid again.
        WarningWindow.gameObject.SetActive(!WarningWindow.gameObject.activeSelf);
        GridResumeGiveUp.gameObject.SetActive(!GridResumeGiveUp.gameObject.activeSelf);
    }

    IEnumerator GiveUp() {
        yield return new WaitForSeconds(0.5f);
        ClassicGameplay.Instance.GiveUp();
	}
}
