/*
 * Enables the attached UIButton once the player exists, has unlocked at least one collection part
 * and AllowEnable is true. It polls for the player at start, then re-checks each frame while the
 * button stays disabled.
 */
using UnityEngine;
using System.Collections;
public class CollectionButtonEnabler : MonoBehaviour {
	UIButton m_button;
	public bool AllowEnable = true;

	private void Start() {
		StartCoroutine(StartRoutine());
	}
	
	IEnumerator StartRoutine() {
		while (GameTools.Player == null){
			yield return new WaitForSeconds(0.1f);
		}
		if (GameTools.Player.Collection != null) {
			GetComponent<UIButton>().enabled = (GameTools.Player.Collection.UnlockedPartCount() > 0 && AllowEnable);
		} else {
			GetComponent<UIButton>().enabled = false;
		}

		yield break;
	}
	
	public void CheckEnable() {
		if (GameTools.Player == null || GameTools.Player.Collection == null) {
			return;
		}
		FindButton();

		m_button.enabled = (GameTools.Player.Collection.UnlockedPartCount() > 0 && AllowEnable);
	}


	void FindButton() {
		if (m_button == null) {
			m_button = GetComponent<UIButton>();
		}
	}


	public void Update() {

		FindButton();
		// Once the button is enabled it is not re-checked, so setting AllowEnable false later has
		// no effect here.
		if (m_button.enabled == true) {
			return;
		}
		CheckEnable();
	}
}
