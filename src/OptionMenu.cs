/*
 * Option panel handlers for sound, music, replay video and cheats, with offline builds showing the
 * offline container instead of the Facebook one. Toggle handlers flip the button visual first,
 * then read its state back and store 1 or 0 in PlayerPrefs before asking MusicsManager to apply
 * the volume. The device back button closes the menu by pressing CloseButton, and Close forwards
 * to the OnClose callback, which must be assigned.
 */
using UnityEngine;
using System.Collections;

public class OptionMenu : MonoBehaviour
{
	public GameObject SoundFXObject;
	public GameObject MusicObject;
	public GameObject ReplayObject;
	public GameObject CreditsObject;
	public GameObject FacebookContainer;
	public GameObject OfflineContainer;
	public UIButton CloseButton;
	public UILabel CrossCodeLabel;
	public UILabel VersionLabel;
	
	public System.Action OnClose;

    public CheatButton cbut;

	void Awake()
	{
		if (OfflineVersion.IsOffline)
		{
			FacebookContainer.SetActive(false);
			OfflineContainer.SetActive(true);
		}
	}
	
	void Update()
	{
		if (BackButtonHelper.IsBackDown())
		{
			CloseButton.OnPress(true);
			return;	
		}
	}
	
	public void Close()
	{
		OnClose();
	}
	
    public void OnSoundFXValueChanged()
    {
		SoundFXObject.GetComponentInChildren<ToogleButtonVisual>().Toogle();
		StartCoroutine(CheckSoundFXVolume());
    }

	IEnumerator CheckSoundFXVolume()
	{
		// When the toggle is now off, the 0.2 second wait delays writing and applying the zero
		// volume; turning it on is stored at once.
		if(!SoundFXObject.GetComponentInChildren<ToogleButtonVisual>().IsOn())
			yield return new WaitForSeconds(0.2f);
		float value = SoundFXObject.GetComponentInChildren<ToogleButtonVisual>().IsOn()? 1f:0f;
		PlayerPrefs.SetFloat("FXVolume", value);
		
		MusicsManager.Instance.SetFXVolume();
	}
	
	public void OnMusicValueChanged()
	{
		MusicObject.GetComponentInChildren<ToogleButtonVisual>().Toogle();
		
		float value = MusicObject.GetComponentInChildren<ToogleButtonVisual>().IsOn()? 1f:0f;
		PlayerPrefs.SetFloat("MusicVolume", value);
		
		MusicsManager.Instance.SetMusicVolume();
	}
	
	public void OnClickReplay()
	{
		StartCoroutine(PlayVideo());
	}

	IEnumerator PlayVideo()
	{
		Handheld.PlayFullScreenMovie(VideoManager.VideoPath, Color.black, 
			FullScreenMovieControlMode.CancelOnInput, 
			FullScreenMovieScalingMode.AspectFit);

		yield return new WaitForSeconds(0.25f);

		yield return new WaitForEndOfFrame();
	}
	
	public void OnClickCredits()
	{
	}
    public void CheatPanell()
    {
        GetComponentInChildren<CheatPanel>().onPressed();
    }
}
