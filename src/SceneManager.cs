using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manage the scenes as GameObject (usually root object).
/// The procedure for loading a scene will be :
///  - Load the scene in additive mode
///  - Wait until scene hierarchy is loaded
///  - Post callback
/// </summary>
public class SceneManager : MonoBehaviour, ISceneManager {
    /// <summary>Scene loaded</summary>
    public const string EVT_SCENE_LOADED = "com.pelnerix.unity.framework.scene.SceneManager.EVT_SCENE_LOADED";

    /// <summary>Loading end action.</summary>
    public delegate void LoadingEndAction();

	/// <summary>
	/// When true, roots keep their own child state and the manager activates its own children on
	/// start.
	/// </summary>
	public static bool ForcedAwake = true;

    /// <summary>Gets called when the scene has been loaded</summary>
    private LoadingEndAction LoadingCallback;

	public void Start() {
		if(ForcedAwake) {
			Activate(this.transform, 1);
		}
	}

    /// <summary>Loaded scenes</summary>
    private readonly Dictionary<string, GameObject> m_loadedScenes = new Dictionary<string, GameObject>();

    /// <summary>Loading scenes dictionnary</summary>
    private readonly Dictionary<string, AsyncOperation> m_loadingScenesDico = new Dictionary<string, AsyncOperation>();

    /// <summary>Scene loading</summary>
    private readonly HashSet<string> m_loadingScenes = new HashSet<string>();

    /// <summary>Load a scene</summary>
    /// <param name="sceneName">Scene name.</param>
    public void LoadScene(string sceneName) {
        LoadScene(sceneName, null);
    }

    /// <summary>Load a scene</summary>
    /// <param name="sceneName">Scene name.</param>
    /// <param name="callback">Callback to trigger when hierarchy is loaded</param>
    public void LoadScene(string sceneName, LoadingEndAction callback) {
        // A name stays in the loading set from coroutine start until the root is found or the load
        // throws, so a second request in that window throws.
        if (m_loadingScenes.Contains(sceneName)) {
            throw new ArgumentException("Unable to load scene " + sceneName + ": already loading");
        }

        // Set before the coroutine starts; the coroutine keeps its own copy, so overlapping loads
        // each run their own callback.
        LoadingCallback = callback;

        StartCoroutine(LoadSceneCoroutine(sceneName));
    }

    public void ActiveLoadedScene(string sceneName) {
        Activate(GameObject.Find(sceneName + "Root").transform, 1);
    }

    public void PreloadScene(string sceneName) {
        PreLoadSceneinternal(sceneName);
    }

    public void FinishLoadingScene(string sceneName, LoadingEndAction callback) {
        StartCoroutine(FinishLoadSceneCoroutine(sceneName));

        LoadingCallback = callback;
    }

    /// <summary>Unload a scene</summary>
    /// <param name="sceneName">Scene name</param>
    public void UnloadScene(string sceneName) {
        GameObject sceneObject = GameObject.Find(sceneName + "Root");
        UnityEngine.Object.Destroy(sceneObject);
    }

    /// <summary>Class SceneLoadException</summary>
    public class SceneLoadException : Exception {
        /// <summary>Scene name</summary>
        private readonly string m_sceneName;

        /// <summary>Constructor</summary>
        /// <param name="message">Message</param>
        /// <param name="sceneName">Scene name</param>
        public SceneLoadException(string message, string sceneName) :
            base(message) {
            m_sceneName = sceneName;
        }

        /// <summary>Scene name</summary>
        public string SceneName {
            get {
                return m_sceneName;
            }
        }
    }

    /// <summary>Load a scene</summary>
    /// <param name="sceneName">Scene name</param>
    private IEnumerator LoadSceneCoroutine(string sceneName) {
        LoadingEndAction callback = LoadingCallback;
        m_loadingScenes.Add(sceneName);

        Application.backgroundLoadingPriority = ThreadPriority.Low;
        AsyncOperation loading = Application.LoadLevelAdditiveAsync(sceneName);
        loading.priority = 0;
        loading.allowSceneActivation = false;
        // Activation is turned straight back on, so this path lets the scene activate as soon as
        // it is ready.
        loading.allowSceneActivation = true;
        yield return loading;

        // Each loaded scene must hold a root object named after the scene plus "Root"; otherwise
        // the load throws.
        GameObject scene = GameObject.Find(sceneName + "Root");
        if (scene == null) {
            m_loadingScenes.Remove(sceneName);
            throw new SceneLoadException("Scene root not found", sceneName);
        } else {
            m_loadingScenes.Remove(sceneName);
            if (callback != null) {
                callback();
            }
        }
    }

    private void PreLoadSceneinternal(string sceneName) {
        // The name stays in the loading set until the matching finish call, so loading it again
        // before then throws.
        m_loadingScenes.Add(sceneName);

        Application.backgroundLoadingPriority = ThreadPriority.Low;
        AsyncOperation loading = Application.LoadLevelAdditiveAsync(sceneName);
        loading.priority = 0;
        loading.allowSceneActivation = false;

        // Adding the same name twice throws; the entry is removed by the finish call, so a name can
        // be preloaded again once finished.
        m_loadingScenesDico.Add(sceneName, loading);
    }

    private IEnumerator FinishLoadSceneCoroutine(string sceneName) {

        // Throws if the scene was not first passed to the preload call.
        AsyncOperation loading = m_loadingScenesDico[sceneName];
        m_loadingScenesDico.Remove(sceneName);
        loading.allowSceneActivation = true;
        yield return loading;

        GameObject scene = GameObject.Find(sceneName + "Root");
        if (scene == null) {
            m_loadingScenes.Remove(sceneName);
            throw new SceneLoadException("Scene root not found", sceneName);
        } else {
            m_loadingScenes.Remove(sceneName);
            Activate(scene.transform, 1);

            if (LoadingCallback != null) {
                LoadingCallback();
            }
        }
    }

    /// <summary>
    /// Activates the object and its children down to the given depth; depth 1 covers the object and
    /// its direct children.
    /// </summary>
    private void Activate(Transform transform, int DeepActivation) {
        if (DeepActivation > 0) {
            foreach (Transform child in transform) {
                Activate(child, DeepActivation - 1);
            }
        }
        transform.gameObject.SetActive(true);
    }
}
