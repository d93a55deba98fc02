/*
 * Reacts each frame to a change in ClassicGameplay's TutoPause. It tweens a popup in or out
 * according to GameplayPaused, plays the matching animation and sound, changes the music volume
 * and fades the "BlackBG" object. EnableButton and DisableButton toggle the collider of the
 * "TutoValidButton" object.
 */
using UnityEngine;

public class PauseListener : MonoBehaviour 
{
	/// <summary>
	/// Last stored popup state; a mismatch with TutoPause starts a transition.
	/// </summary>
	bool m_currentTutoState = false;

    bool m_initialised = false;

    void Update() 
	{
		if (ClassicGameplay.Instance == null) 
		{
			return;
		}
		if (m_currentTutoState != ClassicGameplay.Instance.TutoPause) 
		{
			m_currentTutoState = ClassicGameplay.Instance.GameplayPaused;
			// The boolean picks the tween direction: true plays forward, false plays in reverse.
			GetComponent<UIPlayTween>().Play(m_currentTutoState);
			if(m_currentTutoState)
            {
                GetComponent<SpriteAnimable>().PlayAnimation("Show");
                AudioController.Play("Gui_Tuto_Popup_In");
				// Music drops to 0.4 while the popup is open and returns to 0.8 when it closes.
				AudioController.SetCategoryVolume("musics", 0.4f, 0.1f, true);
				GameObject IdleBG = GameObject.Find("BlackBG");
                //hack pour forcer le reset des validators
                if (!m_initialised)
                {
                    IdleBG.SetActive(false);
                    IdleBG.SetActive(true);
                    m_initialised = true;
                }
                if (GameTools.Player == null || GameTools.Player.TutorialStep != 8) {
                    TweenAlpha.Begin(IdleBG, 0.2f, 1);
                }
            }
			else
            {
                GetComponent<SpriteAnimable>().PlayAnimation("Hide");
                AudioController.Play("Gui_Tuto_Popup_Out");
				AudioController.SetCategoryVolume("musics", 0.8f, 1f, true);
				GameObject IdleBG = GameObject.Find("BlackBG");
				if (GameTools.Player == null || GameTools.Player.TutorialStep != 9) {
                    TweenAlpha.Begin(IdleBG, 0.2f, 0);
                }
            }
		}
	}

	public void EnableButton()
	{
		GameObject button = GameObject.Find("TutoValidButton");
		button.collider.enabled = true;
	}

	public void DisableButton()
	{
		GameObject button = GameObject.Find("TutoValidButton");
		button.collider.enabled = false;
	}

}
