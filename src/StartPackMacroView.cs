/*
 * Cycles a banner through the promotion-category boosters, with a live countdown to each offer's
 * end. Start hides the root, and a coroutine waits for ShopInfo and the player before building one
 * MacroPromoView per booster, each loading its texture asynchronously. Update then shows the
 * banner from tutorial step 15 and swaps to the next view every SwapPackTimer seconds. An offer is
 * removed from the list and from ShopInfo.Boosters when its time runs out or its booster
 * disappears. With no offers left, the whole object fades out and destroys itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StartPackMacroView : MonoBehaviour
{
	/// <summary>
	/// Key for the booster meta whose first value is read as the offer's length in days.
	/// </summary>
	private const int TIMER_LIMIT_META = 131;
	public int SwapPackTimer = 10;
	public UILabel Decompte;
	public GameObject Root;
	public List<MacroPromoView> MacroViewItems;
	public UITexture TextureView;
	private int m_itemIndex;
	private bool m_ready;
	private bool m_destroyed;
	private float m_lastSwapTime;
	private float m_startTime;

	private void Start()
	{
		Root.SetActive(false);
		StartCoroutine(WaitForShopinfo());
	}

	private IEnumerator WaitForShopinfo()
	{
		MacroViewItems = new List<MacroPromoView>();
		while (!ShopInfo.Instance.IsReady)
		{
			yield return new WaitAction(0.1f);
		}
		while (GameTools.Player == null)
		{
			yield return new WaitAction(0.1f);
		}
		foreach (Booster item in ShopInfo.Instance.GetBoosterInCategory(ShopCategory.Promotion))
		{
			if (item != null)
			{
				CreateMacroView(item);
			}
		}
		m_ready = true;
		m_lastSwapTime = Time.realtimeSinceStartup;
		// The starting index is random: with 3 views, Random.value times 2 truncates to 0 or 1,
		// and reaches 2 only when the value is exactly 1.
		ChangeItem((int)((float)(MacroViewItems.Count - 1) * UnityEngine.Random.value));
		m_startTime = Time.realtimeSinceStartup;
	}

	private void CreateMacroView(Booster boost)
	{
		MacroPromoView macroPromoView = new MacroPromoView();
		macroPromoView.ShopItemID = boost.ArticleID;
		int offerDays = 0;
		BoosterMeta boosterMeta = null;
		if (boost.metas != null)
		{
			boosterMeta = boost.metas[TIMER_LIMIT_META];
		}
		if (boosterMeta != null && boosterMeta.metadata.Count > 0)
		{
			offerDays = boosterMeta.metadata[0];
		}
		TimeSpan timeSpan = GameTools.Player.ServerTime - GameTools.Player.CreateAccountTime;
		// With a fixed EndDate, the remaining time runs from the server time to that date, with
		// seconds dropped.
		if (boost.EndDate != DateTime.MinValue)
		{
			macroPromoView.EndDate = boost.EndDate;
			timeSpan = boost.EndDate - GameTools.Player.ServerTime;
			macroPromoView.RemainingSeconds = timeSpan.Days * 3600 * 24 + timeSpan.Hours * 3600 + timeSpan.Minutes * 60;
		}
		else
		{
			// Without an end date the offer lasts offerDays from account creation: 3 days with 1
			// day 2 h elapsed gives 259200 - 93600 = 165600 s.
			macroPromoView.RemainingSeconds = timeSpan.Days * 3600 * 24 + timeSpan.Hours * 3600 + timeSpan.Minutes * 60;
			macroPromoView.RemainingSeconds = offerDays * 3600 * 24 - macroPromoView.RemainingSeconds;
			macroPromoView.EndDate = GameTools.Player.CreateAccountTime + new TimeSpan(offerDays, 0, 0, 0);
		}
		ShopInfo.Instance.GetIlluLoader().LoadTexture("Macro", boost, macroPromoView.OnLoadTexture, "macro");
		MacroViewItems.Add(macroPromoView);
	}

	private void Update()
	{
		if (GameTools.Player == null || !m_ready)
		{
			return;
		}
		if (GameTools.Player.TutorialStep < 15)
		{
			Root.SetActive(false);
		}
		else if (ShopInfo.Instance.IsReady)
		{
			Root.SetActive(true);
		}
		// A swap needs at least two views; SwapPack resets m_lastSwapTime before its first yield,
		// so only one swap starts per interval.
		if (Time.realtimeSinceStartup - m_lastSwapTime > (float)SwapPackTimer && MacroViewItems.Count > 1)
		{
			StartCoroutine(SwapPack());
		}
		if (MacroViewItems.Count > 0)
		{
			if (TextureView.mainTexture == null)
			{
				TextureView.alpha = 0f;
				if ((bool)MacroViewItems[m_itemIndex].MacroTexture)
				{
					TextureView.mainTexture = MacroViewItems[m_itemIndex].MacroTexture;
				}
			}
			else
			{
				TextureView.alpha = 1f;
			}
			MacroViewItems[m_itemIndex].RemainingSeconds = Mathf.Max(MacroViewItems[m_itemIndex].RemainingSeconds, 0f);
			// The countdown is EndDate minus server time, minus the real time since the list was
			// built, so it keeps ticking between server updates; 1 day 2 h 3 min 4 s left shows as
			// 26:03:04.
			TimeSpan t = MacroViewItems[m_itemIndex].EndDate - GameTools.Player.ServerTime;
			TimeSpan t2 = new TimeSpan(0, 0, (int)(Time.realtimeSinceStartup - m_startTime));
			t = t.Subtract(t2);
			int hours = t.Days * 24 + t.Hours;
			int minutes = t.Minutes;
			int seconds = t.Seconds;
			string countdown = hours.ToString("00") + ":" + minutes.ToString("00") + ":" + seconds.ToString("00");
			MacroViewItems[m_itemIndex].RemainingSeconds = (float)t.TotalSeconds;
			Decompte.text = countdown;
			// An expired offer, or one whose booster is no longer listed, is removed and the
			// banner restarts at index 0.
			if (MacroViewItems[m_itemIndex].RemainingSeconds < 0.0001f || ShopInfo.Instance.GetBoosterByArticleID(MacroViewItems[m_itemIndex].ShopItemID) == null)
			{
				DeleteMacroView();
				ChangeItem(0);
				m_itemIndex = 0;
			}
		}
		else if (!m_destroyed)
		{
			StartCoroutine(DeletePack());
		}
	}

	private IEnumerator SwapPack()
	{
		m_lastSwapTime = Time.realtimeSinceStartup;
		GetComponent<SpriteAnimable>().PlayAnimation("Close");
		yield return new WaitForSeconds(0.4f);
		// Wraps to 0 after the last view, between the Close and Open animations, which start 0.4 s
		// apart.
		ChangeItem((m_itemIndex + 1) % MacroViewItems.Count);
		GetComponent<SpriteAnimable>().PlayAnimation("Open");
	}

	private void DeleteMacroView()
	{
		MacroPromoView macroPromoView = MacroViewItems[m_itemIndex];
		Booster boosterByArticleID = ShopInfo.Instance.GetBoosterByArticleID(macroPromoView.ShopItemID);
		if (boosterByArticleID != null)
		{
			// Drops the booster from ShopInfo.Boosters too, not only from this banner.
			ShopInfo.Instance.Boosters.Remove(boosterByArticleID);
		}
		MacroViewItems.RemoveAt(m_itemIndex);
	}

	private void ChangeItem(int newIndex)
	{
		// Out-of-range indices are ignored, so the current view stays.
		if (MacroViewItems.Count <= newIndex)
		{
			return;
		}
		m_itemIndex = newIndex;
		TextureView.mainTexture = MacroViewItems[m_itemIndex].MacroTexture;
	}

	public IEnumerator DeletePack()
	{
		// The flag is set first so Update starts no second fade during the 0.2 s before
		// destruction.
		m_destroyed = true;
		TweenAlpha.Begin(base.gameObject, 0.2f, 0f);
		yield return new WaitForSeconds(0.2f);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void OnClic()
	{
		// Opens the shop on the PromoGrid page with the previous button shown, then clears
		// PageToOpen again.
		GameObject gameObject = GameObject.Find("ShopRoot");
		OpenShopButton shopButton = gameObject.GetComponent<MenuDisableOtherTask>().ShopButton;
		shopButton.PreviousEnable = true;
		shopButton.PageToOpen = "PromoGrid";
		shopButton.TryOpenShop();
		shopButton.PageToOpen = string.Empty;
	}
}

/// <summary>
/// Per-offer banner state; OnLoadTexture is the callback through which the illustration loader sets
/// MacroTexture.
/// </summary>
public class MacroPromoView
{
	public System.DateTime EndDate;
	public Texture2D MacroTexture;
	public float RemainingSeconds = 84265f;
	public int ShopItemID = 6832;

	public void OnLoadTexture(Texture2D texture)
	{
		MacroTexture = texture;
	}
}
