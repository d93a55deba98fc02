using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuDisableOtherTask : MonoBehaviour {

	public GameObject TechGrid;
	public GameObject Root;
	public bool PlayTween;

	// Game objects to reactivate when the menu is closed.
	private List<GameObject> ReactivateAfterTreeClose;
	
	public static int PrismDrop = 0;
	public static int PieceDrop = 0;

	[HideInInspector]
	public OpenShopButton ShopButton;

    // A dictionary that contain every new item for a given player, that way we limite the visual diplay after exiting the tree menu
    Dictionary<ItemInfos, int> newItemList = new Dictionary<ItemInfos, int>();

	public void Start() {
		ReactivateAfterTreeClose = new List<GameObject>();
		ReactivateAfterTreeClose.Add(GameObject.Find("CreationMapRoot/Code"));
		ReactivateAfterTreeClose.Add(GameObject.Find("CreationMapRoot/Root_Gameplay"));
		ReactivateAfterTreeClose.Add(GameObject.Find("CreationMapRoot/Root_Front"));

		// Store tree shop button in order to be sure to open it when closing the tree :)
		if (GameObject.Find("ButtonShop") != null) {
			this.ShopButton = GameObject.Find("ButtonShop").GetComponent<OpenShopButton>();
		}
	}

	public void OnActivateTree(TechTreeSceneRoot treeRoot) {
		StartCoroutine(ActivationCoroutine(treeRoot));
	}

	IEnumerator ActivationCoroutine(TechTreeSceneRoot treeRoot) {

		yield return StartCoroutine(GenericTool.FadeAndFakeScreenIn());
		yield return new WaitForEndOfFrame();
		GameObject go = treeRoot.gameObject;

		// Activate all the children in case the user skiped a Popin
		if (go != null) {
			for (int i = 0; i < go.transform.childCount; i++) {
                Transform child = go.transform.GetChild(i);
				child.gameObject.SetActive(true);
			}	

			if(treeRoot != null) {
				treeRoot.UpdatePlayerInfo();

				// Make the close button slide from up to down
                GameObject closeButton = treeRoot.CloseButton.transform.parent.gameObject;
				// Shift the close button 200 units up so the tween started later slides it back
				// down to its resting place.
				closeButton.transform.localPosition = closeButton.transform.localPosition + new Vector3(0,200,0);
                TweenPosition tween = closeButton.GetComponent<TweenPosition>();

                if (tween != null) {
                    // Remove any TweenPosition left on the close button so an old tween cannot
                    // move it while it sits offset.
                    GameObject.DestroyImmediate(tween);
                }
			}
		}
		// Centering stays off while the grid slides in and is turned back on after the slide has
		// ended.
		TechGrid.GetComponentInParent<UIDraggablePanel>().forceItemOnCenter = false;
        yield return new WaitForSeconds(.3f);

		// Work the same for new Items
		newItemList.Clear();

		if (PlayTween) {
			GameObject closeButton = treeRoot.CloseButton.transform.parent.gameObject;
			Vector3 pos2 = closeButton.transform.localPosition;

			TweenPosition.Begin(closeButton, .5f, pos2 - new Vector3(0, 200, 0));

			TweenPosition tp = TechGrid.GetComponent<TweenPosition>();
			tp.duration = .5f;
			// The start point is 1000 to the right in the parent's space, so the grid enters from
			// off screen wherever its parent sits.
			tp.from = new Vector3(1000,0,0) - TechGrid.transform.parent.localPosition;
			tp.to = new Vector3(-700,0,0);

			// The resting x depends on the screen ratio: -870 for 16:9, -800 for 16:10 and -700
			// otherwise.
			if (GameTools.GetScreenRation() == SCREEN_RATIO.RATIO_16_9) {
				tp.to = new Vector3(-870, 0, 0);
			}
			
			if (GameTools.GetScreenRation() == SCREEN_RATIO.RATIO_16_10) {
				tp.to = new Vector3(-800, 0, 0);
			}

			// Reset rewinds the tween so it plays from the new from value instead of going on from
			// where it stopped.
			tp.Reset();
			tp.enabled = true;
			
			// This wasn't activated on the 16/10 also, and it break the relative slide on logo in this tech tree. Totatly useless for other because they are filled ;)
			UIPanel panel = TechGrid.GetComponentsInParent<UIPanel>()[0];
			panel.transform.localPosition = Vector3.zero;
		}

		yield return new WaitForSeconds(.5f);
		TechGrid.GetComponentInParent<UIDraggablePanel>().forceItemOnCenter = true;
	}

	public void DesactivateTree(bool userAction) {
		// To make the tutorial state keeping on its work...
		TutoMacroManager.WaitPlayerInput = false;

		if (userAction) {
			AudioController.Play("Gui_TechTree_Closing");
			Analytics.Instance.NavigationEnd();
		}

		if (PlayTween) {
			TechGrid.GetComponentInParent<UIDraggablePanel>().StopPanel();

			TweenPosition target = TechGrid.GetComponent<TweenPosition>();

			// The grid slides out from where it is now, and the end point is the same off-screen
			// spot the open slide starts from.
			target.from = TechGrid.transform.localPosition;
			target.to = new Vector3(1000, 0, 0) - TechGrid.transform.parent.localPosition;
			target.Reset();
			target.enabled = true;
			target.duration = 1f;
		}

        TechTreeSpace.TechTree tree = GameObject.Find("TechTree").GetComponent<TechTreeSpace.TechTree>();
        tree.HidePastille();

        tree.CheckOneUpgradeOnEachBranch();
        int count = tree.GetUpgradeCount();
		
        // The upgrade count is stored under "AP001" before the tree is hidden. OnDesactivateTree
        // pushes the achievement data before this call.
        SuccesManager.Instance.SetVarData("AP001", count);

        StartCoroutine(DisableTree());
    }

    public void OnDesactivateTree()
    {
        SuccesManager.Instance.PushToDataBase(false);
        DesactivateTree(true);
    }

    public void ClearNewItemList()
    {
        this.newItemList.Clear();
    }

	public void OnDesactivateShop() {
        SuccesManager.Instance.PushToDataBase(false);
		// For now it's just about closing the shop without any slide in/out

		if (PlayTween) {
			TweenPosition target = TweenPosition.Begin(this.TechGrid, .5f, new Vector3(1000, 0, 0) - this.TechGrid.transform.parent.localPosition);
			target.ignoreTimeScale = true;
		}

		foreach (GameObject o in ReactivateAfterTreeClose) {
			if(o != null){
				o.SetActive(true);
			}
		}

        // Inventory is updated only when there are new items, so an empty shop visit changes
        // nothing.
        if (LevelCreation.Instance != null && newItemList != null && newItemList.Count > 0) {
            LevelCreation.Instance.UpdateInventoryCount(newItemList);
        }

		StartCoroutine(DisableShop());
	}


	IEnumerator DisableShop() {
		yield return new WaitForSeconds(0.1f);
		// The displayed totals are first shown minus what was dropped, so the add coroutines below
		// can count them back up to the real amounts.
		if(MenuDisableOtherTask.PieceDrop > 0 && LevelCreation.Instance != null) {
			LevelCreation.Instance.FakeSetMoney((int) GameTools.Player.Money -  MenuDisableOtherTask.PieceDrop);
		}

		if(MenuDisableOtherTask.PrismDrop > 0 && LevelCreation.Instance != null) {
			LevelCreation.Instance.FakeSetHard(GameTools.Player.HardCurrency -  MenuDisableOtherTask.PrismDrop);
		}

		AudioController.Stop("Gui_Shop_Account_Increment_Lp");
		AudioController.Stop("Gui_Shop_Account_Prisms_Lp");

		Analytics.Instance.NavigationEnd();

		this.GetComponent<ShopRootUI>().OnShopClose();

		if (LevelCreation.Instance != null) {
			LevelCreation.Instance.RealCreationMapHidden = false;
		}

		// Only the first add animation waits one second. When coins are added, the premium
		// currency animation starts with no delay.
		float wait = 1f;
		if(PieceDrop > 0 && LevelCreation.Instance != null) {
			LevelCreation.Instance.StartCoroutine(LevelCreation.Instance.AddPlayerMoney(MenuDisableOtherTask.PieceDrop, MenuDisableOtherTask.PieceDrop, wait, true));
			wait = 0f;
		}

		// The static drop counters are cleared once their animation has started, so the next shop
		// visit starts from zero.
		PieceDrop = 0;

		if(PrismDrop > 0 && LevelCreation.Instance != null) {
			LevelCreation.Instance.StartCoroutine(LevelCreation.Instance.AddPlayerPrism(MenuDisableOtherTask.PrismDrop, MenuDisableOtherTask.PrismDrop, wait));
		}

		PrismDrop = 0;

		if (ScoringLevel.XPToAdd > 0 && LevelCreation.Instance != null) {
			LevelCreation.Instance.StartCoroutine(LevelCreation.Instance.PlayFeedbacks());
		}	

		Root.SetActive(false);

		yield return new WaitForSeconds(0.1f);

		// MenuActivated is cleared last, after a short wait, so no other menu opens while this one
		// is still closing.
		LevelCreationSubMenus.MenuActivated = false;
	}



	/// <summary>
	/// Amounts for an item that is already listed are added up, so an item gained twice appears
	/// once with its total.
	/// </summary>
	public void AddNewItemToList(Dictionary<ItemInfos, int> itemToAdd)
    {
        foreach (KeyValuePair<ItemInfos, int> item in itemToAdd)
        {
            if (this.newItemList.ContainsKey(item.Key)) {
                this.newItemList[item.Key] += item.Value;
            }
            else {
                this.newItemList.Add(item.Key, item.Value);
            }
        }
    }

	IEnumerator DisableTree() {
		GameObject closeButton = this.GetComponent<TechTreeSceneRoot>().CloseButton.transform.parent.gameObject;
		
		// World position is saved before the slide so the close button can be put back after the
		// tree is hidden.
		Vector3 pos = closeButton.transform.position;

		TweenPosition.Begin(closeButton, .5f, closeButton.transform.position + new Vector3(0, 200, 0));
		yield return new WaitForSeconds(0.4f);

		GenericTool.FadeAndFakeScreenOut();

		// BEWARE : in order to allow the player to click on creation menu for instance, even after watching an AD. but this cause a problem while in tutorial,
		// since he can't complete the macro "close tree popin"
		bool previouEnableTouch = UICamera.DisableTouch;
		// Touch is blocked during the fade-out, and the previous state is put back at the end of
		// the coroutine.
		UICamera.DisableTouch = true;

		if (LevelCreation.Instance != null) {
			LevelCreation.Instance.UpdateInventoryCount(this.newItemList);
		}

		// To check if a Back Gorund need to show up behind the creation menu
		LevelCreation_Menu.Instance.TreeModification();

		// Desactivate graphical elements first.
		Root.SetActive(false);
		
		// Reset the Close button position.
		closeButton.transform.position = pos;

		Vector4 clipRange = TechGrid.transform.parent.GetComponent<UIPanel>().clipRange;
		
		// The clip x is reset to 0 so the grid does not reopen scrolled to where it was left.
		clipRange.x = 0;
		TechGrid.transform.parent.GetComponent<UIPanel>().clipRange = clipRange;

		yield return new WaitForSeconds(0.3f);
		UICamera.DisableTouch = previouEnableTouch;
		LevelCreationSubMenus.MenuActivated = false;
	}

}
