/*
 * Drives a two-step scene change: the static LoadLevel stores the target and additively loads the
 * Loading scene, and a LoadingScreen starting there runs LoadAsync using those stored values. The
 * target scene is loaded in the background with activation held back, faded, then activated. For
 * CreationMap the screen survives the switch and is torn down later by EndLoading; for other
 * targets it destroys itself and Root once loading completes.
 */
using UnityEngine;
using System.Collections;

public class LoadingScreen : MonoBehaviour
{
	public static LoadingScreen Instance;
    static string s_levelToLoad;
    static bool s_dontDestroy;

    public GameObject Root;

    AsyncOperation m_async;

    public static void LoadLevel(string levelName)
    {
        s_levelToLoad = levelName;
        s_dontDestroy = false;

        if(levelName == "CreationMap")
            s_dontDestroy = true;

        Application.LoadLevelAdditive("Loading");
    }

	void OnDestroy()
	{
		Instance = null;
	}

    void Start()
    {
		Instance = this;
        DontDestroyOnLoad(this);
        StartCoroutine(LoadAsync());
    }

    IEnumerator LoadAsync()
    {
        CameraFade.ShowFade(CameraFade.AnimationType.UnFade);

        yield return new WaitForSeconds(1f);
        m_async = Application.LoadLevelAsync(s_levelToLoad);
        m_async.allowSceneActivation = false;

        // With activation disabled, Unity stops reporting progress at 0.9, so this waits for the
        // load to be ready rather than done.
        while (m_async.progress < 0.9f)
        {
            yield return null;
        }

        if(!s_dontDestroy)
            CameraFade.ShowFade(CameraFade.AnimationType.Fade);
        yield return new WaitForSeconds(0.5f);
        m_async.allowSceneActivation = true;

        yield return new WaitForEndOfFrame();
        yield return null;

        while (!m_async.isDone)
        {
            yield return m_async;
        }

		yield return new WaitForEndOfFrame();
		if(s_dontDestroy)
			yield return new WaitForEndOfFrame();
		else
		{
	        Destroy(gameObject);

	        Destroy(Root);
			Instance = null;
		}
    }

    public IEnumerator EndLoading()
    {
        CameraFade.ShowFade(CameraFade.AnimationType.Fade);
        yield return new WaitForSeconds(0.5f);
        Destroy(gameObject);

        Destroy(Root);
        CameraFade.ShowFade(CameraFade.AnimationType.UnFade);
        yield return new WaitForSeconds(0.5f);

		Instance = null;
    }
}
