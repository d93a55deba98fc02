/*
 * The resume button or the back button closes the pause menu (this object's parent), unpauses
 * gameplay, fades the grey overlay out and shows the pause button again.
 */
using UnityEngine;

public class ResumeScript : MonoBehaviour {
	//Depuis l inspector
	public GameObject PauseButton;

	public void OnResume() {
		AudioController.Play("Gui_Pause_Resume");
		ClassicGameplay.Instance.GameplayPaused = false;
		TweenAlpha.Begin(GameObject.Find("Grey").gameObject, 0.3f, 0);
		transform.parent.gameObject.SetActive(false);
		PauseButton.SetActive(true);
	}
	
	void Update(){
		if(BackButtonHelper.IsBackDown(false)){
			OnResume();
		}
	}
}
