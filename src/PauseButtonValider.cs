using System.Collections.Generic;
using UnityEngine;

public class PauseButtonValider : MonoBehaviour {

	public float PauseTimeStart = 0;
	public UILabel LabelToWrite;

	/// <summary>
	/// Seconds a pause must stay up before a click may close it, guarding against a tap that
	/// carried over.
	/// </summary>
	public float FreezeTimeAfterPause = 1f;

	public delegate void PauseCallMethod(); 
	public PauseCallMethod PauseMethod;
	public List<string> TutoTextPages = new List<string>();

	void Awake() {
		PauseMethod = DefaultPauseDisableMethod;
	}

	public void OnClick() {
		DisablePause();
	}

	public void DisablePause() {
		bool enableClick = true;

		// On controle si le tuto n'est pas déclenché du in-game (tuto de compétence suite à deblocage de compèt)
		if(ClassicGameplay.Instance != null){
			// Measured in real time because game time may be stopped while paused.
			enableClick = Time.realtimeSinceStartup - ClassicGameplay.Instance.TimeWhenPauseStarts > FreezeTimeAfterPause;
		}
		else{
			enableClick = Time.realtimeSinceStartup - PauseTimeStart > FreezeTimeAfterPause;
		}
		if (enableClick){
			PauseMethod();
		}

		// there so that androids/touchscreen claviers doesn't bother us
		if (UI.Instance != null){
			// Runs even when the click is still frozen.
			UI.Instance.ResetLine();
		}
		
	}

	private void DefaultPauseDisableMethod(){

		// On controle si le tuto n'est pas déclenché du in-game (tuto de compétence suite à deblocage de compèt)
		if(ClassicGameplay.Instance != null){
			ClassicGameplay.Instance.TutoPause = false;
		}
		InputsManager.Instance.InputScreen0.Reset();
	}

	/// <summary>
	/// Each click shows the next queued page and restarts the freeze timer; only when the queue is
	/// empty does the pause end.
	/// </summary>
	public void TutoMicroDisableMethod() {
		if (TutoTextPages.Count > 0) {
			AudioController.Play("Gui_Click_Gen");
			LabelToWrite.OriginalText = TutoTextPages[0];
			PauseTimeStart = Time.realtimeSinceStartup;
			if (ClassicGameplay.Instance != null) { 
				ClassicGameplay.Instance.TimeWhenPauseStarts = Time.realtimeSinceStartup;
			}
			TutoTextPages.RemoveAt(0);
			return;
		}
		// Needs ClassicGameplay.Instance, unlike the page branch.
		ClassicGameplay.Instance.TutoPause = false;
		InputsManager.Instance.InputScreen0.Reset();
	}
}
