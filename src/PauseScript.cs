/*
 * Pause button: opens the resume/give-up menu and fades in the grey overlay, also when the back
 * button is pressed.
 */
using UnityEngine;

public class PauseScript : MonoBehaviour {
	//Depuis l inspector
	public GameObject GridResumeGiveUp;

	void OnClick() {
		if (ClassicGameplay.Instance.State != ClassicGameplay.GameState.Playing || ClassicGameplay.Instance.GameplayPaused) {
			return;
		}
		AudioController.Play("Gui_Pause_ButtonPause");
		// Requests the pause through PlayerAskedPause instead of setting GameplayPaused directly.
		ClassicGameplay.Instance.PlayerAskedPause = true;
		TweenAlpha.Begin(GameObject.Find("Grey").gameObject, 0.3f, 1);
		gameObject.SetActive(false);		
		GridResumeGiveUp.SetActive(true);
	}

	void Update(){
		if(BackButtonHelper.IsBackDown(false)){
			OnClick();
		}
	}
}
