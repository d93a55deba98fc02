/*
 * Plays the intro movie on Start unless the tutorial skip is enabled. After playback it reports
 * analytics, fades in from black and spawns the RootLoading prefab. One second later it loads
 * scene_tuto_micro asynchronously.
 */
using UnityEngine;
using System.Collections;

public class VideoManager : MonoBehaviour 
{


	public static string VideoPath = "intro.mp4";

	public void Awake()
	{
	}

	void Start()
	{
		if(!TutoSkip.SkipEnabled)
		{
			PlayIntro();
		}
	}

	public void PlayIntro()
	{
		StartCoroutine(PlayVideo());
	}

	IEnumerator PlayVideo()
	{
		Handheld.PlayFullScreenMovie(VideoPath, new Color(0f, 0f, 0f), FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFit);
		Analytics.Instance.TrailerStart();
		
		// These short waits come before the trailer-end analytics call and the fade.
		yield return new WaitForSeconds(0.25f);
		
		yield return new WaitForEndOfFrame();
		
		Analytics.Instance.TrailerEnd();
		
		CameraFade.SetBlackScreen();
		CameraFade.StartAlphaFade(Color.black, true, 1f, 0f, null);
		GameObject obj = Instantiate(Resources.Load("RootLoading")) as GameObject;
		RootLoading loading = obj.GetComponent<RootLoading>();
		
		// This wait lets the one-second fade finish before the scene load begins.
		yield return new WaitForSeconds(1f);
		// load asynchrously a scene.
		AsyncOperation async = Application.LoadLevelAsync("scene_tuto_micro");
		yield return async;
	}
}
