/*
 * Runs the shop screen as a stack of pages. Each ShopPages entry is shown or hidden by comparing
 * its PageDepth with CurrentPageIndex, and OnNextPagePressed, OnPreviousPressed, SetSpecificPage
 * and OnShopClose move that index. Opening the shop refreshes the currency labels and gates the
 * category grids on the player's tutorial step. It also starts a pop-in tween for each grid, and
 * that tween briefly blocks the grid's collider. Every page change ends in RecenterPanel, and
 * going back or closing unloads unused assets after a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopRootUI : MonoBehaviour
{
	public List<ShopPageUI> ShopPages;
	/// <summary>
	/// Compared against each ShopPageUI.PageDepth; 0 is the top level, which OnShopClose resets to
	/// and where OnPreviousPressed hides PreviousItem.
	/// </summary>
	public int CurrentPageIndex;
	public GameObject PreviousItem;
	public GameObject QuitButton;
	public UIDraggablePanel DragPanel;
	public GameObject DefenseGrid;
	public GameObject CustomGrid;
	public GameObject SkinGrid;
	public GameObject BoosterGrid;
	public GameObject TresorGrid;
	public GameObject RepaintGrid;
	public UILabel SoftCurrencyLabel;
	public UILabel HardCurrencyLabel;
	public UILabel TitleLabel;
	public ShopValidationWindow ValidationWindow;
	public ShopValidationWindow ItemValidationWindow;
	public GameObject NavRibbon;
	public GameObject NavRibbonShort;
	public GameObject Grey;
	public UIButton CloseButton;
	public GameObject ShopVisualRoot;
	private string m_apiKey;
	/// <summary>
	/// Title text captured in Start, restored by OnPreviousPressed after SetSpecificPage has
	/// replaced it with a category name.
	/// </summary>
	private string m_baseTitle;

	/// <summary>
	/// The general page: the first of ShopPages.
	/// </summary>
	public ShopPageUI MainPage
	{
		// Throws ArgumentOutOfRangeException when ShopPages is empty.
		get { return ShopPages[0]; }
	}

	private void Start()
	{
		m_baseTitle = TitleLabel.text;
	}

	public void OnOpenShop()
	{
		OnOpenShop(true);
	}

	/// <summary>
	/// clearlist is false when called from OnPreviousPressed, so the new-item list survives moving
	/// back a page.
	/// </summary>
	public void OnOpenShop(bool clearlist)
	{
		if (LevelCreation.Instance != null)
		{
			LevelCreation.Instance.SkipPlayerRewardCollection();
		}
		NavRibbon.SetActive(true);
		NavRibbonShort.SetActive(false);
		AudioController.Play("Gui_Shop_Opening");
		if (GameTools.Player != null)
		{
			// A tutorial step above 10 unlocks the quit button and every grid but DefenseGrid; at
			// 10 or below only DefenseGrid stays clickable.
			QuitButton.SetActive(GameTools.Player.TutorialStep > 10);
			CustomGrid.collider.enabled = GameTools.Player.TutorialStep > 10;
			SkinGrid.collider.enabled = GameTools.Player.TutorialStep > 10;
			BoosterGrid.collider.enabled = GameTools.Player.TutorialStep > 10;
			TresorGrid.collider.enabled = GameTools.Player.TutorialStep > 10;
			RepaintGrid.collider.enabled = GameTools.Player.TutorialStep > 10;
			SoftCurrencyLabel.text = GameTools.Player.Money.ToString();
			HardCurrencyLabel.text = GameTools.Player.HardCurrency.ToString();
		}
		if (clearlist)
		{
			GetComponent<MenuDisableOtherTask>().ClearNewItemList();
		}
		// Each tween coroutine saves the collider state set just above before its first yield, so
		// these calls must come after the collider assignments.
		PlayOpenTween(DefenseGrid, true);
		PlayOpenTween(CustomGrid, GameTools.Player.TutorialStep > 10);
		PlayOpenTween(SkinGrid, GameTools.Player.TutorialStep > 10);
		PlayOpenTween(BoosterGrid, GameTools.Player.TutorialStep > 10);
		PlayOpenTween(TresorGrid, GameTools.Player.TutorialStep > 10);
		PlayOpenTween(RepaintGrid, GameTools.Player.TutorialStep > 10);
	}

	private void Update()
	{
		// The platform back input acts like pressing the close button.
		if (BackButtonHelper.IsBackDown(false))
		{
			CloseButton.OnPress(true);
		}
	}

	private void PlayOpenTween(GameObject obj, bool allowEnable)
	{
		StartCoroutine(PlayOpenTweenEnumerator(obj, allowEnable));
	}

	private IEnumerator PlayOpenTweenEnumerator(GameObject obj, bool allowEnable)
	{
		// Scale stays at zero until the tween, after its 0.2 s delay, runs from 0.5 to 1 over 0.2
		// s; the extra curve keys overshoot to 1.05 and dip to 0.98 before settling.
		obj.transform.localScale = Vector3.zero;
		Destroy(base.GetComponent<TweenScale>());
		TweenScale tween = TweenScale.Begin(obj, 0.2f, Vector3.one);
		tween.delay = 0.2f;
		tween.from = Vector3.one * 0.5f;
		tween.animationCurve.AddKey(0.56f, 1.05f);
		tween.animationCurve.AddKey(0.94f, 0.98f);
		// Uses real time so the tween still plays when timeScale is zero.
		tween.ignoreTimeScale = true;
		ShopCategoryButton button = obj.GetComponentInChildren<ShopCategoryButton>();
		if (button == null)
		{
			yield break;
		}
		ShopCategory category = button.Category;
		// true lets the category through; it turns false only for Promotion while the tutorial
		// step is below 15.
		bool tutoForbidCat = true;
		if (category == ShopCategory.Promotion && GameTools.Player.TutorialStep < 15)
		{
			tutoForbidCat = false;
		}
		// The category button is enabled only when the caller allows it, the category holds at
		// least one booster and the tutorial check passed.
		button.EnableCategory(allowEnable && ShopInfo.Instance.GetBoosterInCategory(category).Count > 0 && tutoForbidCat);
		bool nextEnable = false;
		if (obj.collider != null)
		{
			// The saved state is the collider's previous enabled flag.
			nextEnable = obj.collider.enabled;
		}
		if (obj.collider != null)
		{
			obj.collider.enabled = false;
		}
		// Clicks are blocked for 0.4 s of real time, the 0.2 s delay plus the 0.2 s tween, and
		// then the saved collider state comes back.
		float unlockTime = Time.realtimeSinceStartup + 0.4f;
		while (Time.realtimeSinceStartup < unlockTime)
		{
			yield return null;
		}
		if (obj.collider != null)
		{
			obj.collider.enabled = nextEnable;
		}
	}

	public void OnPreviousPressed()
	{
		AudioController.Play("Gui_Shop_GoBack");
		// Moves up one depth and leaves active only the pages at the new depth.
		CurrentPageIndex--;
		foreach (ShopPageUI pageUI in ShopPages)
		{
			pageUI.Item.SetActive(pageUI.PageDepth == CurrentPageIndex);
		}
		PreviousItem.SetActive(CurrentPageIndex != 0);
		RecenterPanel();
		TitleLabel.text = m_baseTitle;
		// Refreshes the currency labels and replays the grid tweens without clearing the new-item
		// list.
		OnOpenShop(false);
		StartCoroutine(UnloadAssets());
	}

	private IEnumerator UnloadAssets()
	{
		// The 0.6 s wait puts the unload after the page switch rather than during it.
		yield return new WaitForSeconds(0.6f);
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Activates the page whose GameObject name matches pageName and hides all others; if none
	/// match, every page is hidden and CurrentPageIndex keeps its value.
	/// </summary>
	public void SetSpecificPage(string pageName, bool setPreviousActive)
	{
		foreach (ShopPageUI pageUI in ShopPages)
		{
			if (pageUI.Item.name == pageName)
			{
				pageUI.Item.SetActive(true);
				ShopGridManager component = pageUI.Item.GetComponent<ShopGridManager>();
				if (component != null)
				{
					TitleLabel.text = component.CategoryName;
					// The panel is made fully transparent before PlayAnimation starts.
					pageUI.Item.GetComponentInParent<UIPanel>().alpha = 0f;
					component.PlayAnimation();
					// The grid's x offset follows the booster count of its category: 2 gives -300,
					// 1 gives -81.5, and any other count, 0 included, gives -100.
					if (ShopInfo.Instance.GetBoosterInCategory(pageUI.Item.GetComponentInChildren<ShopGridManager>().Category).Count == 2)
					{
						component.transform.localPosition = new Vector3(-300f, component.transform.localPosition.y, 0f);
					}
					else if (ShopInfo.Instance.GetBoosterInCategory(pageUI.Item.GetComponentInChildren<ShopGridManager>().Category).Count == 1)
					{
						component.transform.localPosition = new Vector3(-81.5f, component.transform.localPosition.y, 0f);
					}
					else
					{
						component.transform.localPosition = new Vector3(-100f, component.transform.localPosition.y, 0f);
					}
				}
				CurrentPageIndex = pageUI.PageDepth;
			}
			else
			{
				pageUI.Item.SetActive(false);
			}
		}
		PreviousItem.SetActive(setPreviousActive);
		RecenterPanel();
	}

	/// <summary>
	/// Hides the pages at the current depth and raises the index; no page is activated here.
	/// </summary>
	public void OnNextPagePressed()
	{
		AudioController.Play("Gui_Shop_ItemSelection");
		foreach (ShopPageUI pageUI in ShopPages)
		{
			if (pageUI.PageDepth == CurrentPageIndex)
			{
				pageUI.Item.SetActive(false);
			}
		}
		CurrentPageIndex++;
		// The previous button appears only after tutorial step 10.
		if (GameTools.Player != null && GameTools.Player.TutorialStep > 10)
		{
			PreviousItem.SetActive(true);
		}
		RecenterPanel();
	}

	private void RecenterPanel()
	{
		// Stops any drag motion first, then zeroes the clip range x so the clipped view and the
		// panel position both sit at x = 0.
		DragPanel.StopPanel();
		Vector4 clipRange = DragPanel.GetComponent<UIPanel>().clipRange;
		clipRange.x = 0f;
		DragPanel.GetComponent<UIPanel>().clipRange = clipRange;
		Vector3 position = DragPanel.transform.localPosition;
		// Reads and writes localPosition; only x is forced to zero.
		position.x = 0f;
		DragPanel.transform.localPosition = position;
	}

	public void OnShopClose()
	{
		if (GetComponent<ShopCurrencyPageListener>() != null)
		{
			GetComponent<ShopCurrencyPageListener>().OnClose();
		}
		AudioController.Play("Gui_Menu_Closing_Gen");
		// Returns to depth 0 and leaves only the top-level pages active.
		CurrentPageIndex = 0;
		foreach (ShopPageUI pageUI in ShopPages)
		{
			pageUI.Item.SetActive(pageUI.PageDepth == CurrentPageIndex);
		}
		PreviousItem.SetActive(false);
		RecenterPanel();
		StartCoroutine(UnloadAssets());
	}

	public void RestorePurchases()
	{
		ShopPruchaseController.Instance.RestorePurchases();
	}

	public void ForceQuit()
	{
		QuitButton.SetActive(true);
		GetComponent<MenuDisableOtherTask>().OnDesactivateShop();
	}

	/// <summary>
	/// Adds 1 to the AP035 variable, closes the shop, then starts painting with newColor.
	/// </summary>
	public void Repaint(int newColor)
	{
		SuccesManager.Instance.AddVarData("AP035", 1);
		ForceQuit();
		LevelCreation.Instance.ShowPainting(newColor);
	}

	public void CallForConfirmation(ShopBranchUI shopBranchUI)
	{
		// The window is activated before it is filled and bumped, because Bump tweens the window
		// and plays the popup sound.
		ItemValidationWindow.gameObject.SetActive(true);
		ItemValidationWindow.PreparFromBranch(shopBranchUI);
		ItemValidationWindow.Bump();
	}

	/// <summary>
	/// Toggles both the colliders and the UIButton components; PreviousItem's UIButton is optional
	/// and skipped when absent.
	/// </summary>
	public void EnableNavButton(bool enable)
	{
		CloseButton.collider.enabled = enable;
		CloseButton.enabled = enable;
		PreviousItem.collider.enabled = enable;
		UIButton component = PreviousItem.GetComponent<UIButton>();
		if (component)
		{
			component.enabled = enable;
		}
	}
}

/// <summary>
/// Serializable so the ShopPages entries can be set in the inspector; PageDepth is the level
/// compared against CurrentPageIndex.
/// </summary>
[System.Serializable]
public class ShopPageUI
{
	public enum ShopPage
	{
		None,
		Booster
	}

	public GameObject Item;
	public int PageDepth;
	public ShopPage PageType;
}
