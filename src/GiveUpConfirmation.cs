/*
 * Confirms giving up from the warning window: it resumes the play state, fades the grey overlay
 * out, restores the pause button, hides the pause menu and the warning, then calls GiveUp at once.
 */
using UnityEngine;

public class GiveUpConfirmation : MonoBehaviour {
	//Depuis les inspector
	public GameObject PauseButton;
	public GameObject GridResumeGiveUp;
	public GameObject GiveUpWindow;
	
	public void OnGiveUpConfirmed() {
		AudioController.Play("Gui_Pause_Warning_No");
		ClassicGameplay.Instance.GameplayPaused = false;
		ClassicGameplay.Instance.State = ClassicGameplay.GameState.Playing;
		TweenAlpha.Begin(GameObject.Find("Grey").gameObject, 0.3f, 0);
		PauseButton.SetActive(true);
		GridResumeGiveUp.SetActive(false);
		GiveUpWindow.SetActive(false);
		ClassicGameplay.Instance.GiveUp();
	}
}
