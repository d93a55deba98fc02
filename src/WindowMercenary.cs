/*
 * Runs a mercenary detail window. SetMercInfo fills the labels, avatar material, price and
 * buy/rent buttons from a selector, then animates the panel in. TryBuy and RentAMercenary check
 * hard currency and open a confirmation window whose Validate callback is AcceptBuy or AcceptRent.
 * Those send a purchase through NetworkWrapper and hide both buttons until the reply arrives. An
 * error reply shows the buttons again, while success unlocks the mercenary on its selector and,
 * for a rental, also selects it. SetMercInfo must run before any price or purchase, because
 * GetPrice and AcceptBuy read m_item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WindowMercenary : MonoBehaviour
{
	public MercenariesManager.MercenaryInfos	MercenaryInfos;

	public UILabel						LabelTitle;
	public UILabel						LabelDescription;
	public UILabel						LabelPrice;
	public UILabel						LabelPriceRent;
	public UITexture					SpriteMercenary;
	public MercenarySelector			CurrentSelector;
	public GameObject					ButtonBuy;
	public GameObject					ButtonRent;
	public GameObject					ButtonValidate;
	public GameObject					MercsWindow;
	public ShopValidationWindow			ValidationWindow;
	public GameObject					SpriteMercenaryAvailable;
	public State						CurrentState;

	/// <summary>
	/// Collection item looked up from the mercenary index in SetMercInfo; it stays null until the
	/// first call.
	/// </summary>
	private CollectionItem				m_item;
	/// <summary>
	/// Set on the first display, so that later calls play a small bump instead of the delayed
	/// fade-in.
	/// </summary>
	private bool						m_isInitialized;
	private GameObject					m_openShopObject;

	private void						Awake()
	{
		// The panel starts invisible; SetMercInfo reads this alpha to tell a first display from a
		// refresh.
		GetComponent<UIPanel>().alpha = 0;
	}

	public void							SetMercInfo(MercenarySelector mercSelector, bool available)
	{
		MercenaryInfos = mercSelector.MercenaryInfos;

		// Choosing the same selector again leaves the labels, buttons and price as they are.
		if (CurrentSelector == mercSelector)
			return ;

		m_item = CollectionManager.GetCollectionItem(MercenaryInfos.Index);

		SpriteMercenaryAvailable.GetComponent<UISprite>().color = GameTools.PlayerColor;
		// Three cases: DisableRentAndBuy hides the marker and both buttons, available shows only
		// the marker, otherwise both buttons show along with the rent token price.
		if (mercSelector.DisableRentAndBuy)
		{
			SpriteMercenaryAvailable.SetActive(false);
			ButtonBuy.SetActive(false);
			ButtonRent.SetActive(false);
		}
		else if (available)
		{
			SpriteMercenaryAvailable.SetActive(true);
			ButtonBuy.SetActive(false);
			ButtonRent.SetActive(false);
		}
		else
		{
			SpriteMercenaryAvailable.SetActive(false);
			ButtonBuy.SetActive(true);
			ButtonRent.SetActive(true);
			LabelPriceRent.text = ShopInfo.Instance.GetTokenPrice(ShopInfo.ShopTokenItem.RentAMerc).ToString();
		}

		// Refresh while visible: the window scales from 0.975 to 1 over 0.15 s, with curve keys
		// 1.025 at 0.6 and 0.975 at 0.9 giving a slight wobble.
		if (GetComponent<UIPanel>().alpha >= 1 && m_isInitialized)
		{
			gameObject.SetActive(true);

			MercsWindow.transform.localScale = Vector3.one * 0.975f;
			TweenScale tween = TweenScale.Begin(MercsWindow, 0.15f, Vector3.one);
			tween.animationCurve.AddKey(0.6f, 1.025f);
			tween.animationCurve.AddKey(0.9f, 0.975f);
		}
		else
		{
			// The flag is set before Show runs, so a second call during its 0.2 s delay still sees
			// alpha 0 and takes this path again.
			m_isInitialized = true;
			gameObject.SetActive(true);
			StartCoroutine(Show());
		}

        LabelTitle.text = MercenaryInfos.Name;
        LabelDescription.text = MercenaryInfos.Description;

        Texture2D textureAvatar = Resources.Load<Texture2D>(MercenaryInfos.UITextureName);
        // The mask shares the avatar's name but is loaded from the Mask folder.
        Texture2D textureMask = Resources.Load<Texture2D>("Mask/" + MercenaryInfos.UITextureName);

        SpriteMercenary.material.SetColor("_MyColor", GameTools.EnemyColor);
        SpriteMercenary.material.SetColor("_TheirColor", GameTools.PlayerColor);
        SpriteMercenary.material.SetTexture("_MaskTex", textureMask);
        SpriteMercenary.mainTexture = textureAvatar;
        SpriteMercenary.enabled = false;
        SpriteMercenary.enabled = true;

        // Stored only after the content is filled, so the check at the top compares against the
        // last completed selection.
        CurrentSelector = mercSelector;

		// Computed after m_item is assigned above, since GetPrice iterates its parts.
		LabelPrice.text = GetPrice().ToString();
	}

	/// <summary>
	/// Waits 0.2 s, grows the window from 0.75 with keys 1.05 and 0.95, and only then makes the
	/// panel visible.
	/// </summary>
	private IEnumerator					Show()
	{
		yield return new WaitForSeconds(0.2f);

		MercsWindow.transform.localScale = Vector3.one * 0.75f;
		TweenScale tween = TweenScale.Begin(MercsWindow, 0.15f, Vector3.one);
		tween.animationCurve.AddKey(0.6f, 1.05f);
		tween.animationCurve.AddKey(0.9f, 0.95f);
		GetComponent<UIPanel>().alpha = 1;
	}

	/// <summary>
	/// Sums CollectionBoard prices of the parts whose state under the key "itemID_partID" is false;
	/// for example, three parts with one owned and the others priced 50 and 30 give 80, and all
	/// owned gives 0.
	/// </summary>
	public int							GetPrice()
	{
		int price = 0;

		for (int i = 0; i < m_item.Parts.Count; i++)
		{
			if (!GameTools.Player.Collection.GetPartState(m_item.ID + "_" + m_item.Parts[i].ID))
			{
				price += CollectionBoard.GetPartPrice(m_item.Parts[i]);
			}
		}
		return (price);
	}

	public void							TryBuy()
	{
		// On failure, CheckMoney has already opened the currency popup.
		if (CheckMoney(GetPrice()) == false)
			return ;

		ValidationWindow.gameObject.SetActive(true);
		ValidationWindow.ChangeText(string.Empty, "SCA1");
		ValidationWindow.SetMoneySprite(false);
		ValidationWindow.SetMoneyButton(true);
		ValidationWindow.SetMoneyLabel(GetPrice().ToString());
		ValidationWindow.Validate = AcceptBuy;
		ValidationWindow.Bump(true);
	}

	public void							RentAMercenary()
	{
		int price = ShopInfo.Instance.GetTokenPrice(ShopInfo.ShopTokenItem.RentAMerc);

		if (CheckMoney(price) == false)
			return ;

        ValidationWindow.gameObject.SetActive(true);

		ValidationWindow.ChangeText(string.Empty, "Merc_Loc");
		ValidationWindow.SetMoneySprite(false);
		ValidationWindow.SetMoneyButton(true);
		ValidationWindow.SetMoneyLabel(price.ToString());
		ValidationWindow.Validate = AcceptRent;
		ValidationWindow.Bump(true);
	}

	private void						AcceptRent()
	{
		// Both buttons stay hidden while the request is pending and are shown again only by an
		// error reply.
		NetworkWrapper.Instance.Buy(new List<int> { 7865 }, RentReceived);
		ValidationWindow.gameObject.SetActive(false);
		ButtonBuy.SetActive(false);
		ButtonRent.SetActive(false);
	}

	private void						RentReceived(HttpServiceJSONCall.ConnectionState connectionState, SimpleJSON.JSONNode jsonNode)
	{
		// The comparison uses a quoted string because ToString on a SimpleJSON string node keeps
		// its quotes.
		if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
		{
			ButtonBuy.SetActive(true);
			ButtonRent.SetActive(true);

			connectionState.CancelRetry = true;
			string error = jsonNode["reason"].ToString();
			if (error == "\"PAIDFAILED\"")
			{
				Logger.LogError(" ! PAIDFAILED !");
			}
			return ;
		}

		Analytics.Instance.RentMercenary(MercenaryInfos.Index);

		// A rental only updates the selector and marker; unlike UnlockMercenary, it marks no
		// collection parts.
		UnlockMercenaryInternal();
		MercenaryWindowClose.CloseWindow();
		MercenariesManager.MercenarySelected = MercenaryInfos.Index;
		TexturesModifier.SetAddonProperty("Mercenary", MercenaryInfos.TextureName);
		MercenaryWindowValidate.ShowMercenaryChoosed();
	}

	private void						AcceptBuy()
	{
		int price = GetPrice();

		// A price of 0 means every part is owned, so the item is unlocked locally with no network
		// call.
		if (price == 0)
		{
			UnlockMercenary();
			return ;
		}

		List<int> items = new List<int>();
		for (int i = 0; i < m_item.Parts.Count; i++)
		{
			if (!GameTools.Player.Collection.GetPartState(m_item.ID + "_" + m_item.Parts[i].ID))
			{
				// The name is built from the item ID and rarity plus one; for example, item 12
				// with rarity value 2 gives "TACTILEWARS_12_3".
				string itemCardName = string.Format("TACTILEWARS_{0}_{1}", m_item.ID, (int)m_item.Parts[i].Rarity + 1);
                Logger.LogError(itemCardName);
				items.Add(ShopInfo.Instance.DictionaryCards[itemCardName]);
			}
		}
		NetworkWrapper.Instance.Buy(items, BuyReceived);
		ValidationWindow.gameObject.SetActive(false);
		ButtonBuy.SetActive(false);
		ButtonRent.SetActive(false);
	}

	private void						BuyReceived(HttpServiceJSONCall.ConnectionState connectionState, SimpleJSON.JSONNode jsonNode)
	{
		if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
		{
			ButtonBuy.SetActive(true);
			ButtonRent.SetActive(true);

			connectionState.CancelRetry = true;
			string error = jsonNode["reason"].ToString();
			if (error == "\"PAIDFAILED\"")
			{
				Logger.LogError(" ! PAIDFAILED !");
			}
			return ;
		}

		UnlockMercenary();
	}

	private void						UnlockMercenary()
	{
		// Marks the full item and then each part as collected before updating the selector.
		GameTools.Player.Collection.UnlockFullItem(m_item);
		foreach (CollectionPart part in m_item.Parts)
		{
			GameTools.Player.Collection.CollectPart(m_item.ID, part.ID);
		}
		UnlockMercenaryInternal();
	}

	private void						UnlockMercenaryInternal()
	{
		CurrentSelector.Available = true;
        SpriteMercenaryAvailable.SetActive(true);
        GenericTool.TweenBumpBounce(SpriteMercenaryAvailable, 0.15f, 1.0f, 0.90f);
    }

	public bool							CheckMoney(int prismCost)
	{
		// A balance equal to the cost passes.
		if (GameTools.Player.HardCurrency < prismCost)
		{
			Debug.Log("uiuiiuii" + Time.frameCount);
			OpenShopPopup();
			return (false);
		}
		return (true);
	}

	private void						OpenShopPopup()
	{
		m_openShopObject = Instantiate(Resources.Load("Shop/OpenShopCurrencyPack")) as GameObject;
		// Renamed so that DestroyShopPopup can find it by name.
		m_openShopObject.name = "OpenShopCurrencyPack";
		m_openShopObject.GetComponent<OpenShopCurencyPage>().Initialise(0, 0, null);
		m_openShopObject.GetComponent<OpenShopCurencyPage>().RefuseAction = DestroyShopPopup;
		m_openShopObject.GetComponent<OpenShopCurencyPage>().ValidateAction = OnShopCall;
	}

	public void							DestroyShopPopup()
	{
		// Both objects are found by name in the scene, not through m_openShopObject.
		Destroy(GameObject.Find("Popup"));
		Destroy(GameObject.Find("OpenShopCurrencyPack"));
	}

	public void							OnShopCall()
	{
		// Disables the front root, opens the shop with InitialAction as its callback, and removes
		// the popup two frames later.
		DisabledManager.Instance.DisableObject("Root_Front");
		m_openShopObject.GetComponent<OpenShopCurencyPage>().OnOpenShop(InitialAction);
		StartCoroutine(DestroyPopupCoroutine());
	}

	private IEnumerator					DestroyPopupCoroutine()
	{
		// Two end-of-frame waits run before "Mercs" is disabled and the popup is destroyed.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		DisabledManager.Instance.DisableObject("Mercs");
		DestroyShopPopup();
	}

	private void						InitialAction(ShopRootUI root)
	{
		// The listener is added at most once per shop root.
		if (root.GetComponent<MercenaryShopListener>() == null)
		{
			root.gameObject.AddComponent<MercenaryShopListener>();
		}
		root.Grey.GetComponent<UISprite>().enabled = true;
		CreationCameraUpdater.DisableCamera = true;
	}

    public enum							State
	{
		None,	Owned,	Selected,
	}
}
