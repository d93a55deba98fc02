/*
 * Opens the tech tree from the level-creation screen and can initialize its branches ahead of
 * time. OnOpenTree checks the shared LevelCreationSubMenus.MenuActivated flag, then a coroutine
 * greys the background, waits half a second, finds the object named by GameObjectName and passes
 * its TechTreeSceneRoot to that object's MenuDisableOtherTask.OnActivateTree, whose close path
 * later clears the flag.
 */
using UnityEngine;
using System.Collections;

public class OpenTechTreeButton : MonoBehaviour {

	public string GameObjectName;
	public Camera RenderTexCam;

	public void Precache() {
		// This function preloads every tech tree branches
		GameObject go = GameObject.Find(this.GameObjectName);
		if (go != null) {
			this.CallTechTreeBranch(go.transform);
		}
	}

	/// <summary>
	/// Depth-first walk: a child holding a TechTreeBranch is initialized and its own children are
	/// not searched, while any other child is searched recursively.
	/// </summary>
	void CallTechTreeBranch(Transform parent) {
		for (int i = 0; i < parent.childCount; i++) {
            Transform childTransform = parent.GetChild(i);
            TechTreeBranch ttb = childTransform.GetComponent<TechTreeBranch>();
            if (ttb != null) {
                ttb.Initialize();
            }
            else {
                CallTechTreeBranch(childTransform);
            }
		}
	}

    public void OnOpenTree() {

        if (LevelCreationSubMenus.MenuActivated)
            return;

        // The tree opens only in the Normal state. MenuActivated is set at once so repeated
        // clicks during the delay are ignored.
        if (LevelCreation.Instance.State == LevelCreation.LevelCreationState.Normal) {
            LevelCreation.Instance.SkipPlayerRewardCollection();
            LevelCreationSubMenus.MenuActivated = true;
            TutoMacroManager.WaitPlayerInput = false;
            Analytics.Instance.NavigationStart(Analytics.NavigationType.Techtree);
            this.StartCoroutine(OnOpenTreeEnumerator());
        }
    }

	IEnumerator OnOpenTreeEnumerator() {
        
		if (LevelCreation.Instance != null) {
			LevelCreation.Instance.SetGreyBackGround(0.1f);
		}

		yield return new WaitForSeconds(0.5f);

        
        GameObject go = GameObject.Find(this.GameObjectName);
        TechTreeSceneRoot treeRoot = go.GetComponent<TechTreeSceneRoot>();
        go.GetComponent<MenuDisableOtherTask>().OnActivateTree(treeRoot);


        AudioController.PlayFutur("Gui_TechTree_Opening");
    }

	Texture2D CaptureScreen()
	{
		// Copies the full screen from the active render target into a new RGB24 texture with no
		// mipmaps, then uploads it.
		Texture2D screenTex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false, true);
		screenTex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		screenTex.Apply();
		
		return screenTex;
	}
}
