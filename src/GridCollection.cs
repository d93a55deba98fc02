/*
 * Shows the collection items of one category in a scrolling grid and rebuilds them when the
 * category changes. Callers choose a category with ShowCategory or force a redraw with NeedUpdate.
 * Both only set a flag, and the next Update starts the ChangeCategory coroutine, so several
 * requests in one frame lead to one rebuild. The coroutine updates the category buttons and
 * switches which boards are active. It then has the manager reload their textures, repositions the
 * grid and fades the scroll bar back in. Disabling the component clears the manager's textures.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class GridCollection : MonoBehaviour
{
	public CollectionManagerUI Manager;

	public List<CollectionBoard> Containers;

	public List<CollectionCategoryButton> buttons;

	/// <summary>
	/// Set by ShowCategory and NeedUpdate, and consumed by Update.
	/// </summary>
	private bool m_NeedChangeCategory;

	private CollectionCategory m_currentCategory;

	/// <summary>
	/// When true, ChangeCategory hides the vertical scroll bar during the rebuild and fades it in
	/// afterwards.
	/// </summary>
	private bool m_needHideScrollBar;

	public void OnEnable()
	{
		this.m_needHideScrollBar = true;
	}

	public void OnDisable()
	{
		this.Manager.ClearTextures();
	}

	/// <summary>
	/// Only replaces an unset category with Attack. It does not raise the change flag, so nothing
	/// is rebuilt until NeedUpdate or another change request.
	/// </summary>
	public void ShowCategory()
	{
		if (this.m_currentCategory == CollectionCategory.Unknown)
		{
			this.m_currentCategory = CollectionCategory.Attack;
		}
	}

	public void ShowCategory(CollectionCategory category)
	{
		// Asking for the category already shown does nothing; NeedUpdate is the way to redraw it.
		if (this.m_currentCategory != category)
		{
			this.m_NeedChangeCategory = true;
			this.m_currentCategory = category;
		}
	}

	public void NeedUpdate()
	{
		this.m_NeedChangeCategory = true;
	}

	public void Update()
	{
		if (this.m_NeedChangeCategory)
		{
			this.m_NeedChangeCategory = false;
			// The flag is cleared before the coroutine starts, so a request made while the
			// coroutine runs schedules another pass instead of being lost.
			base.StartCoroutine(this.ChangeCategory(this.m_currentCategory));
		}
	}

	[DebuggerHidden]
	private IEnumerator ChangeCategory(CollectionCategory category)
	{
		UIDraggablePanel draggablePanel = base.GetComponentInParent<UIDraggablePanel>();
		if (this.m_needHideScrollBar)
		{
			draggablePanel.verticalScrollBar.alpha = 0f;
			draggablePanel.verticalScrollBar.gameObject.SetActive(false);
		}

		// A button is highlighted only when its category matches. For a matching category other
		// than Attack or Boss, the pinned states of the current category's boards are also
		// refreshed.
		for (int i = 0; i < this.buttons.Count; i++)
		{
			this.buttons[i].VerifyUnlockedCollection();
			this.buttons[i].SetActive(category == this.buttons[i].Category);

			if (category == this.buttons[i].Category && this.buttons[i].Category != CollectionCategory.Attack && this.buttons[i].Category != CollectionCategory.Boss)
			{
				this.ChangePinnedList();
			}
		}

		// All boards are hidden first, and after a short wait only those of the new category are
		// shown again.
		for (int i = 0; i < this.Containers.Count; i++)
		{
			this.Containers[i].gameObject.SetActive(false);
		}

		yield return new WaitForSeconds(0.1f);
		this.Manager.PrepareForReload();
		// Every board releases its texture, including boards that stay hidden. The next loop
		// requests textures only for the visible ones.
		for (int i = 0; i < this.Containers.Count; i++)
		{
			bool active;
			active = (this.Containers[i].Item.Category == category);
			active &= !this.NotVisibleInCollection(this.Containers[i].Item);
			this.Containers[i].ReleaseTexture();
			this.Containers[i].gameObject.SetActive(active);
		}

		for (int i = 0; i < this.Containers.Count; i++)
		{
			bool active2;
			active2 = (this.Containers[i].Item.Category == category);
			active2 &= !this.NotVisibleInCollection(this.Containers[i].Item);
			if (active2)
			{
				this.Containers[i].CheckNewCardUpdate();
				this.Containers[i].gameObject.SetActive(active2);
				this.Containers[i].AskForTexture();
			}
		}

		// The grid is repositioned after the boards are toggled. The panel position is reset one
		// frame later, once the grid has laid itself out.
		base.StartCoroutine(this.Manager.SwitchTextures());
		base.GetComponent<UIGrid>().repositionNow = true;
		yield return new WaitForEndOfFrame();

		base.gameObject.GetComponentInParent<UIDraggablePanel>().ResetPosition();
		yield return new WaitForSeconds(0.3f);
		// Unused assets are unloaded only after the boards released and swapped their textures.
		Resources.UnloadUnusedAssets();
		yield return new WaitForSeconds(0.1f);
		if (this.m_needHideScrollBar)
		{
			draggablePanel.verticalScrollBar.gameObject.SetActive(true);
			draggablePanel.verticalScrollBar.alpha = 0f;
			// The bar starts at alpha 0 and tweens to fully opaque over 0.8 seconds.
			TweenAlpha.Begin(draggablePanel.verticalScrollBar.gameObject, 0.8f, 1f);
		}
		this.m_needHideScrollBar = true;
	}

	public void UpdateProgress()
	{
		for (int i = 0; i < this.buttons.Count; i++)
		{
			this.buttons[i].UpdateProgress();
		}
	}

	/// <summary>
	/// Returns true only for the item with index 711 while any of its parts is still locked; every
	/// other item gives false.
	/// </summary>
	private bool NotVisibleInCollection(CollectionItem item)
	{
		if (item.index == 711)
		{
			for (int i = 0; i < item.Parts.Count; i++)
			{
				if (!item.Parts[i].Unlocked)
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool HasJustUnlockedCard(CollectionCategory category)
	{
		return CollectionManager.HasJustUnlockedCard(category);
	}

	public float GetFillingRatio(CollectionCategory category)
	{
		return CollectionManager.GetFillingRatio(category);
	}

	/// <summary>
	/// Uses the stored current category and touches only the boards whose item belongs to it.
	/// </summary>
	public void ChangePinnedList()
	{
		for (int i = 0; i < this.Containers.Count; i++)
		{
			bool flag = this.Containers[i].Item.Category == this.m_currentCategory;
			if (flag)
			{
				this.Containers[i].SetButtonState();
			}
		}
	}
}
