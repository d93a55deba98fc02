/*
 * Draws a shop branch's currency ribbon and its promotion badges. The first Update tints the
 * ribbon and count background with the player's color. After that, whenever the label text differs
 * from m_labelText, Update resizes the ribbon to fit the label and reapplies the stored promotion.
 * SetPromotion stores the promotion and currency flag that this reapply uses.
 */
using UnityEngine;

public class ShopBranchRibbon : MonoBehaviour
{	
	public GameObject SoftSprite;
	public GameObject HardSprite;
	public UILabel RibbonText;
	public UISprite Ribbon;
	public UILabel PromoLabel;
	public UISprite BonusCountToColor;
	public GameObject PromoCountPatch;
	public GameObject PromoCountSoft;
	public GameObject PromoCountHard;
	public UILabel PromoCountText;
	
	public int SizeMargin = 80;
	
	private Promotion m_promotion;
	private bool m_softCurrency;
	private bool m_initialise;
	private string m_labelText;
	
	void Initialise()
	{
		Ribbon.color = GameTools.Player.Color;
		BonusCountToColor.color = GameTools.Player.Color;
		m_initialise = true;
	}
	
	void Update()
	{
		if (m_initialise == false)
			Initialise();
		
		if (RibbonText.text == m_labelText)
			return;
		
		// Example: a 120-unit label with SizeMargin 80 gives a 200-unit ribbon, and the reapplied
		// SetPromotion then moves the count patch to x 175.
		Ribbon.width = (int)RibbonText.width + SizeMargin;
		
		if (m_promotion != null)
			SetPromotion(m_promotion, m_softCurrency);
	}
	
	public void SetPromotion(Booster booster)
	{
		SetPromotion(booster.Promo, (booster.SoftPurse > 0));
	}
	
	public void SetPromotion(Promotion promo, bool softCurrency)
	{
		m_promotion = promo;
		m_softCurrency = softCurrency;
		PromoCountSoft.SetActive(softCurrency);
		PromoCountHard.SetActive(!softCurrency);
		if (PromoLabel != null)
		{
			PromoLabel.gameObject.SetActive(promo.PromoType == Promotion.PromotionType.PERCENT);
			if (promo.PromoType == Promotion.PromotionType.PERCENT)
				PromoLabel.text = "-"+promo.PromoValue+"%";
		}
		
		if (PromoCountPatch != null)
		{
			PromoCountPatch.gameObject.SetActive(promo.PromoType == Promotion.PromotionType.COUNT);
			PromoCountPatch.transform.localPosition = new Vector3(Ribbon.width-25,0f,0f);
			if (promo.PromoType == Promotion.PromotionType.COUNT)
				PromoCountText.text = "+"+promo.PromoValue;
		}
	}
	
	public void SetPromoDisable()
	{
		// With no stored promotion, Update stops reapplying it. Only the percent label is hidden
		// here; the count patch keeps its state.
		m_promotion = null;
		PromoLabel.gameObject.SetActive(false);
	}
}
