/*
 * Handles one shop category button. A click moves the category's booster page according to its
 * booster count and tells the shop root to move on. It then shows the page faded to zero, plays
 * the page's animation and copies the button's name into the root title. EnableCategory switches
 * the button and its out-of-stock overlay, and shows a best-price badge for promoted categories.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopCategoryButton : MonoBehaviour
{
	public ShopRootUI ShopRoot;
	public GameObject PageToShow;
	public ShopCategory Category;
	public UISprite BG;
	public UILabel Name;
	public UISprite Plate;
	public UISprite Illu;
	public GameObject OOSRoot;
	public GameObject BestPrice;
	
	private float m_lastTimeClic;
	
	public void ClickEvent()
	{
		AudioController.Play("Gui_Click_Gen");
		StartCoroutine(OnPressCoroutine());
	}
	
	public IEnumerator OnPressCoroutine()
	{
		if (PageToShow != null)
		{
			// Two boosters place the page at x -300, one booster at -81.5, and any other count at
			// -100. The y position is kept.
			if (ShopInfo.Instance.GetBoosterInCategory(Category).Count == 2)
				PageToShow.transform.localPosition = new Vector3(-300f, PageToShow.transform.localPosition.y, 0f);
			else
				if (ShopInfo.Instance.GetBoosterInCategory(Category).Count == 1)
					PageToShow.transform.localPosition = new Vector3(-81.5f, PageToShow.transform.localPosition.y, 0f);
				else
					PageToShow.transform.localPosition = new Vector3(-100f, PageToShow.transform.localPosition.y, 0f);
		}
		if (ShopRoot != null)
		{
			ShopRoot.OnNextPagePressed();
		}
		if (PageToShow != null)
		{
			PageToShow.SetActive(true);
			// The parent panel is set to zero alpha before PlayAnimation, so the animation starts
			// from hidden.
			PageToShow.GetComponentInParent<UIPanel>().alpha = 0f;
			PageToShow.GetComponent<ShopGridManager>().PlayAnimation();
			ShopRoot.TitleLabel.text = Name.text;
		}
		
		yield return new WaitForSeconds(0.5f);
	}
	
	public void EnableCategory(bool enable)
	{
		collider.enabled = enable;
		
		OOSRoot.SetActive(!enable);
		GetComponent<UIButton>().isEnabled = enable;
		
		CheckBestPrice(enable);
	}
	
	private void CheckBestPrice(bool enable)
	{
		if (BestPrice == null)
			return;
		
		bool sayYes = false;
		
		// A disabled category never shows the badge.
		if (!enable)
		{
			BestPrice.SetActive(false);
			return;
		}
		
		foreach (Booster booster in ShopInfo.Instance.Boosters)
		{
			if (booster.ShopCategory != Category)
				continue;
			// The badge shows when any booster in this category has meta key 131 or any active
			// promotion.
			if (booster.metas != null && booster.metas.ContainsKey(131))
				sayYes = true;
			if (booster.Promo.PromoType != Promotion.PromotionType.NONE)
				sayYes = true;
		}
		BestPrice.SetActive(sayYes);
	}
}
