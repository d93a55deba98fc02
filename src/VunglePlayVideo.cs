/*
 * Drives a shop button that shows a rewarded video ad. The button stays disabled, with OosRoot
 * shown, until AdManager reports an ad ready. Clicking plays the ad. When the ad finishes, the
 * player gets a random soft-currency amount and the labels count up to the new totals. When the ad
 * ends, the next provider is asked to prepare another ad.
 */
using UnityEngine;
using System.Collections;

public class VunglePlayVideo : MonoBehaviour
{
	public UnityEngine.Vector2	MoneyAmoung;
	public UILabel				HardCurrencyLabel;
	public UILabel				SoftCurrLabel;

	public UnityEngine.GameObject  OosRoot;

	public ShopRootUI			ShopRoot;

	public int					RandPrism;
	private bool				m_rewardWon;

	private void Awake()
	{
		EnableCategory (false);
		if (AdManager.Instance != null)
			AdManager.Instance.PrepareAd(OnAdAvailable);
	}

	private void OnAdAvailable()
	{
		// This is Unity's destroyed-object check: if the button is gone by the time the ad is
		// ready, the preparation is cancelled and no events are hooked.
		if (this == null)
		{
			AdManager.Instance.CancelPrepareAd ();
				return;
		}

		AdManager.Instance.InitEvents(onAdStartedEvent, EndAd, AdFinished);
		EnableCategory (true);
	}

	IEnumerator PlayAd()
	{
		if(!AdManager.Instance.IsAdAvailable())
		{
			Debug.LogError("Ad not available");
			EndAd();
			yield break;
		}

		Analytics.Instance.WatchAdVIdeo();
        AdManager.Instance.ShowVideoAd();
		yield return new UnityEngine.WaitForSeconds(0.3f);
	}

	public void ClickEvent()
	{
		// The reward flag is reset for each click, and the collider is turned off so the ad cannot
		// be started twice.
		m_rewardWon = false;
		StartCoroutine(PlayAd());
		collider.enabled = false;
	}

	// Compte les notifications pour ne déclencher l'event qu'une seule fois.
	private void AdFinished(string partner)
	{
		if (m_rewardWon)
			return;

		m_rewardWon = true;
		// The float draw is truncated to an int, so 14.7 between 10 and 20 gives 14.
		int amount = (int) UnityEngine.Random.Range(MoneyAmoung.x,MoneyAmoung.y);
		LevelCreation.Instance.ModifyPlayerMoney(amount, true, true);
		MenuDisableOtherTask.PieceDrop += amount;

		ModifyLabels();
	}

	/// <summary>
	/// Re-arms the button: it stays disabled until the next provider's ad is ready and
	/// OnAdAvailable enables it again.
	/// </summary>
	private void EndAd()
	{
		EnableCategory(false);
		AdManager.Instance.SwitchCurrentAdProvider();
		AdManager.Instance.PrepareAd(OnAdAvailable);
	}

	public void EnableCategory(bool enable)
	{
		collider.enabled = enable;
		OosRoot.SetActive(!enable);

		UIButton btn = GetComponent<UIButton> ();
		if (btn != null)
			btn.isEnabled = enable;
	}

	void onAdStartedEvent()
	{

	}

	public void ModifyLabels()
	{
		// The difference is the current total minus the number now shown; the label must hold
		// plain integer text for int.Parse to succeed.
		int diff = (int)GameTools.Player.Money - int.Parse (SoftCurrLabel.text);
		// Running the coroutines on ShopRoot keeps them tied to ShopRoot rather than this button.
		ShopRoot.StartCoroutine(PlayFeedback (SoftCurrLabel, "Weak", diff, (int)GameTools.Player.Money));

		diff = GameTools.Player.HardCurrency - int.Parse (HardCurrencyLabel.text);
		ShopRoot.StartCoroutine(PlayFeedback (HardCurrencyLabel, "Strong", diff, GameTools.Player.HardCurrency));
	}

	IEnumerator PlayFeedback(UILabel label, string moneyType, int lossCount, int finalCount)
	{
		yield return new WaitForSeconds (0.5f);
		yield return new WaitForEndOfFrame (); // We need to wait in for sparks to play 
		if (lossCount > 0)
		{
			int steps = 10;
			float routineWait = 1f / steps;
			int toIncrement = lossCount / steps;

			Transform sparkTf = label.transform.parent.Find (moneyType + "Light");
			sparkTf.gameObject.SetActive (true);
			TweenScale scaleTween = sparkTf.GetComponent<TweenScale> ();

			if (moneyType == "Weak")
			{
				AudioController.Play("Gui_Shop_Account_Increment_Lp");
			}
			else
			{
				AudioController.Play("Gui_Shop_Account_Prisms_Lp");
			}

			// Counts from the shown value up to the total, one step every 0.1 s. A label of 100
			// with a total of 103 shows 101, 102 and 103.
			int curentNumber = finalCount - lossCount + 1;
			while (curentNumber < finalCount + 1)
			{
				scaleTween.enabled = true;
				scaleTween.Reset ();
				scaleTween.Play (true);
				int number = curentNumber;
				label.text = number.ToString ();
				GenericTool.TweenBumpBounce (label.transform.parent.Find (moneyType + "Title").gameObject, routineWait ,1 , 0.90f ,true);
				yield return new WaitForSeconds (routineWait);
				scaleTween.enabled = false;
				curentNumber += 1;
			}
			if (moneyType == "Weak")
			{
				AudioController.Stop("Gui_Shop_Account_Increment_Lp");
			}
			else
			{
				AudioController.Stop("Gui_Shop_Account_Prisms_Lp");
			}
			sparkTf.gameObject.SetActive (false);
			label.transform.parent.Find (moneyType + "Title").localScale = Vector3.one;
		}
	}
}
