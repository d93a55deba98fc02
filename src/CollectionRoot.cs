/*
 * Runs the collection screen's header and purchase popups. PlayShop and SimulateGatlingPopup
 * remember a board and open ValidationWindow with its price. The window's Validate callback then
 * does either a full buy on the board or a network unlock. Every frame, the component either
 * forwards the back key to the close button or refreshes the hard-currency label, spawning a
 * floating difference when the balance has changed.
 */
using UnityEngine;
using System.Collections;

public class CollectionRoot : MonoBehaviour
{
	public ShopValidationWindow ValidationWindow;
	public UILabel HardCurrencyLabel = null;
	public GameObject Feedback;
	public UIButton CloseButton;
	public GameObject ShopButton;

	/// <summary>
	/// Last balance shown. Zero counts as none yet, so the label is set without a floating
	/// difference.
	/// </summary>
	private int m_lastHardCurrency = 0;
	
	private CollectionBoard m_board = null;
	
	public void OnEnable()
	{
		UpdateHardCurrencyLabel();
	}

	public void OnOpenCollection()
	{
		StartCoroutine(OnOpenShopCoroutine());
	}

	/// <summary>
	/// Waits half a second, then fades the shop button in from transparent over 0.3 seconds.
	/// </summary>
	IEnumerator OnOpenShopCoroutine()
	{
		yield return new WaitForSeconds(0.5f);
		ShopButton.GetComponent<UIPanel>().alpha = 0;
		TweenAlpha tweenAlpha = TweenAlpha.Begin(ShopButton, 0.3f, 1);
	}

	public void PlayShop(CollectionBoard board) 
	{
		// Kept for AcceptBuy, which the confirmation window calls later.
		m_board = board;
		CallForConfirmation();
	}

    public void SimulateGatlingPopup(CollectionBoard board)
    {
        m_board = board;
        ValidationWindow.gameObject.SetActive(true);
        ValidationWindow.ChangeText(string.Empty, "SCA1");
        ValidationWindow.SetMoneySprite(false);
        ValidationWindow.SetMoneyButton(true);
        ValidationWindow.SetMoneyLabel(m_board.GetPrice(true).ToString());
        ValidationWindow.Validate = AcceptGatlingBuy;
        ValidationWindow.Bump(true);
    }

    void AcceptGatlingBuy()
    {
        // The board's UnlockGatling is passed as the callback; the window closes without waiting
        // for the reply.
        NetworkWrapper.Instance.UnlockItem("13", m_board.UnlockGatling, "0");
        ValidationWindow.gameObject.SetActive(false);
    }

	public void CallForConfirmation()
	{
		ValidationWindow.gameObject.SetActive(true);
		ValidationWindow.ChangeText(string.Empty, "SCA1");
		ValidationWindow.SetMoneySprite(false);
		ValidationWindow.SetMoneyButton(true);
		ValidationWindow.SetMoneyLabel(m_board.GetPrice(true).ToString());
		ValidationWindow.Validate = AcceptBuy;
		ValidationWindow.Bump(true);
	}

	void AcceptBuy()
	{
		m_board.OnBuyAll();
		ValidationWindow.gameObject.SetActive(false);
		// Refreshing right away shows the spend as a floating difference.
		UpdateHardCurrencyLabel();
	}

	public void UpdateHardCurrencyLabel()
	{
		if (GameTools.Player != null)
		{
			// Worked case: last 120, now 100 gives diff -20, and the empty sign shows "-20"; now
			// 150 gives "+30".
			if(GameTools.Player.HardCurrency == m_lastHardCurrency || m_lastHardCurrency == 0)
			{
				HardCurrencyLabel.text = GameTools.Player.HardCurrency.ToString();
				m_lastHardCurrency = GameTools.Player.HardCurrency;
			}
			else
			{
				GameObject go = Instantiate(Feedback, Feedback.transform.position, Quaternion.identity) as GameObject;
				GenericTool.SetParentNGUI(go, Feedback.transform.parent.gameObject);
				int diffMoney = GameTools.Player.HardCurrency - m_lastHardCurrency;
				
				string sign = diffMoney < 0 ? "" : "+";
				
				go.GetComponent<UILabel>().text = sign + diffMoney.ToString();
				go.SetActive(true);
				// The floating label is removed after one second.
				Destroy(go, 1);
				
				HardCurrencyLabel.text = GameTools.Player.HardCurrency.ToString();
				m_lastHardCurrency = GameTools.Player.HardCurrency;
			}
		}
		else
		{
			HardCurrencyLabel.text = string.Empty;
		}
	}

	public IEnumerator OnClose()
	{
		// After 0.2 seconds, before the 0.3-second tween ends, alpha is forced to 0 and the tween
		// is disabled.
		TweenAlpha tweenAlpha = TweenAlpha.Begin(ShopButton, 0.3f, 0);
		yield return new WaitForSeconds(0.2f);
		ShopButton.GetComponent<UIPanel>().alpha = 0;
		tweenAlpha.enabled = false;
	}
	
	public void Update()
	{
		// The back key acts as a press on the close button; the label is not refreshed on that
		// frame.
		if(BackButtonHelper.IsBackDown(false))
		{
			CloseButton.OnPress(true);
		}
		else
		{
			UpdateHardCurrencyLabel();
		}
	}
}
