/*
 * Drives the buy button of the boss workshop. ModuleSelector and ModuleSlot push the current
 * selector, slot and EquipedModuleInfo into it. NeedRefresh decides from the selected upgrade
 * whether the module still has to be bought, and shows the button and price only then. A click
 * checks hard currency and asks for confirmation in a reused ShopValidationWindow. It then buys
 * through NetworkWrapper one shop pack per missing part, plus the chosen upgrade. BuyReceived
 * applies the result locally; in tutorial mode the click skips the network and calls it directly
 * at price zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class EquipeModuleButton : MonoBehaviour
{
	public SpriteSwapper			Preview;
	public UISprite					SelectionWindow;
	public ShopValidationWindow		ValidationWindowPrefab;

	public BossWorkShopRoot			Workshop;
	public GameObject				EquipText;
	public GameObject				PriceRoot;
	public UILabel					PriceLabel;

	/// <summary>
	/// These three are set at runtime by SetEditedSlot, SetCurrentSelector and ModuleSlot.OnClic,
	/// are not serialized, and stay null until the player picks something.
	/// </summary>
	[System.NonSerialized][HideInInspector]
	public ModuleSlot				EditedSlot;
	[System.NonSerialized][HideInInspector]
	public EquipedModuleInfo		CurrentInfo;
	[System.NonSerialized][HideInInspector]
	public ModuleSelector			CurrentSelector;

	/// <summary>
	/// Computed by NeedRefresh; only when true does a normal click start the purchase path.
	/// </summary>
	private bool					m_needBuy;
	/// <summary>
	/// Created from ValidationWindowPrefab on the first confirmation, then reused by toggling its
	/// active state.
	/// </summary>
	private ShopValidationWindow	m_validationWindow;

	/// <summary>
	/// When true, GetPrice returns 0 and OnClic bypasses the money check, confirmation and network
	/// call.
	/// </summary>
	private bool					m_tutoMode	= false;

	/// <summary>
	/// Calls NeedRefresh, which reads CurrentInfo, so a module must already be selected.
	/// </summary>
	public void				setTutoState(bool enable)
	{
		m_tutoMode				= enable;
		NeedRefresh();
	}

	public void				Clear()
	{
		CurrentInfo = null;
		CurrentSelector = null;
		EditedSlot = null;
	}

	public void				OnClic()
	{
		if (m_tutoMode)
		{
			TutoMacroManager.WaitPlayerInput	= false;
			AudioController.Play("Gui_Shop_Buy");

			// Fakes a successful purchase: a fresh ConnectionState with a null node is passed, and
			// BuyReceived only reads the node on its Error branch.
			BuyReceived(new HttpServiceJSONCall.ConnectionState(), null);
		}
		else
		{
			AudioController.Play("Gui_Click_Gen");

			if (m_needBuy)
			{
				// The button stays disabled until DenyBuy, DestroyShopPopup, OnShopCall, a failed
				// recheck in OnBuyAll or BuyReceived enables it again.
				gameObject.GetComponent<UIButton>().enabled	= false;

				if (CheckMoneyAmong())
					CallForConfirmation();
			}
		}
	}

	/// <summary>
	/// Returns false and opens the currency pack popup only when HardCurrency is below hardPrice.
	/// </summary>
	private bool			CheckMoneyAmong()
	{
		int	hardPrice	= -1;
		if (GameTools.Player.HardCurrency < hardPrice)
		{
			OpenShopPopup();
			return false;
		}
		return true;
	}

	private void			OpenShopPopup()
	{
		// The popup is named so DestroyShopPopup can find it with GameObject.Find; refusing closes
		// it, validating goes through OnShopCall to the shop.
		GameObject popupShop	    = Instantiate(Resources.Load("Shop/OpenShopCurrencyPack")) as GameObject;
		popupShop.name				= "OpenShopCurrencyPack";
		popupShop.GetComponent<OpenShopCurencyPage>().Initialise(0, 0, null, true);
		popupShop.GetComponent<OpenShopCurencyPage>().RefuseAction    = DestroyShopPopup;
		popupShop.GetComponent<OpenShopCurencyPage>().ValidateAction     = OnShopCall;
	}

	public void				DestroyShopPopup()
	{
		gameObject.GetComponent<UIButton>().enabled     = true;
		// Objects are found by name, so this destroys whichever scene objects named Popup and
		// OpenShopCurrencyPack Find returns.
		GameObject.Destroy(GameObject.Find("Popup"));
		GameObject.Destroy(GameObject.Find("OpenShopCurrencyPack"));
	}

	public void				OnShopCall()
	{
		gameObject.GetComponent<UIButton>().enabled     = true;
		DestroyShopPopup();
		LevelCreation.Instance.OnHideFrontMenu();
		LevelCreation.Instance.CollectionToShop();
		// The coroutine runs on LevelCreation's instance, so it does not depend on this object's
		// active state after the switch to the shop.
		LevelCreation.Instance.StartCoroutine(ShopCallCoroutine());
	}

	private IEnumerator		ShopCallCoroutine()
	{
		yield return new WaitForSeconds(0.1F);

		// ShopRoot is looked up by name after the short delay; if TryOpenShop fails the view goes
		// back to the collection.
		GameObject	shopRoot		    = GameObject.Find("ShopRoot");
		OpenShopButton	shopButton		= shopRoot.GetComponent<MenuDisableOtherTask>().ShopButton;
		shopButton.PageToOpen	    = "TresorGridHardOnly";

		bool opened				= shopButton.TryOpenShop();
		if (!opened)
			LevelCreation.Instance.ShopToCollection();
		else
		{
			// On success a CollectionShopListener with ToCollection false is added to ShopRoot,
			// and a screen fade is started on DisabledManager.
			CollectionShopListener	listener	= shopRoot.AddComponent<CollectionShopListener>();
			listener.ToCollection				= false;
			DisabledManager.Instance.StartCoroutine(GenericTool.FadeAndFakeScreenOutEnumerator());
		}
	}

	/// <summary>
	/// The window shows GetPrice as its money label; Validate is wired to AcceptBuy and Refuse to
	/// DenyBuy.
	/// </summary>
	private void			CallForConfirmation()
	{
		if (m_validationWindow == null)
			m_validationWindow		= Instantiate(ValidationWindowPrefab) as ShopValidationWindow;

		m_validationWindow.gameObject.SetActive(true);
		m_validationWindow.ChangeText(string.Empty, "SCA1");
		m_validationWindow.SetMoneySprite(false);
		m_validationWindow.SetMoneyButton(true);
		m_validationWindow.SetMoneyLabel(GetPrice().ToString());
		m_validationWindow.Validate = AcceptBuy;
		m_validationWindow.Refuse = DenyBuy;
		m_validationWindow.Bump(true);
	}

	private void			AcceptBuy()
	{
		OnBuyAll();
		m_validationWindow.gameObject.SetActive(false);
	}

	private void			DenyBuy()
	{
		gameObject.GetComponent<UIButton>().enabled = true;
		m_validationWindow.gameObject.SetActive(false);
	}

	/// <summary>
	/// Money is checked again here because this also runs from the confirmation. Each part the
	/// player lacks adds the pack keyed TACTILEWARS_{item}_{rarity+1}. For example, item 7 with a
	/// missing part of rarity value 0 gives key TACTILEWARS_7_1. Dictionary indexing throws if a
	/// key is absent.
	/// </summary>
	public void OnBuyAll()
	{
		if (!CheckMoneyAmong())
		{
			gameObject.GetComponent<UIButton>().enabled = true;
			return;
		}

		List<int>		packList		= new List<int>();

		CollectionItem	item	= CollectionManager.GetCollectionItem(CurrentInfo.Info.ID);
		for (int i = 0; i < item.Parts.Count; i++)
		{
			if (!GameTools.Player.Collection.GetPartState(item.ID + "_" + item.Parts[i].ID))
			{
				string	cardId	= string.Format("TACTILEWARS_{0}_{1}", item.ID, (int)item.Parts[i].Rarity + 1);
				packList.Add(ShopInfo.Instance.DictionaryCards[cardId]);
			}
		}
		int		upgradeIndex	= GetItemUpgrade(item);
		if (upgradeIndex != -1)
			packList.Add(upgradeIndex);

		NetworkWrapper.Instance.Buy(packList, BuyReceived);
	}

	/// <summary>
	/// Returns -1 for Basic, meaning no upgrade pack. Otherwise it looks up
	/// TACTILEWARS_UPGRADE_{item}_{upgrade value}; an upgrade of value 2 on item 7 gives
	/// TACTILEWARS_UPGRADE_7_2.
	/// </summary>
	private int		GetItemUpgrade(CollectionItem item)
	{
		if (CurrentInfo.Upgrade == BossMonoBehavior.BossPartCannonType.Basic)
			return -1;
		string	upgradeId	= string.Format("TACTILEWARS_UPGRADE_{0}_{1}", item.ID, (int)CurrentInfo.Upgrade);
		return ShopInfo.Instance.DictionaryCards[upgradeId];
	}

	private void			BuyReceived(HttpServiceJSONCall.ConnectionState connectionState, JSONNode jsonNode)
	{
		// Re-enabled before the status check, so the button is usable again on both error and
		// success.
		gameObject.GetComponent<UIButton>().enabled = true;
		
		if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
		{
			// Retries are cancelled; the reason is compared together with its JSON quotes, as
			// SimpleJSON's ToString writes string nodes quoted.
			connectionState.CancelRetry = true;
			string	message	= jsonNode["reason"].ToString();
			
			if (message == "\"PAIDFAILED\"")
				Logger.LogError(" ! PAIDFAILED !");
			return;
		}

		// The charge is taken before the unlock loop, from GetPrice's count of parts not yet
		// owned.
		LevelCreation.Instance.ModifyPlayerHardMoney(-GetPrice(), true);
		CollectionItem	item	= CollectionManager.GetCollectionItem(CurrentInfo.Info.ID);

		foreach (CollectionPart	part in item.Parts)
		{
			// Each part whose Unlocked flag is false is unlocked and collected, and its
			// JustUnlocked flag is cleared.
			if (!part.Unlocked)
			{
				GameTools.Player.Collection.UnlockSpecificCard(item.index, part.ID, false);
				GameTools.Player.Collection.CollectPart(item.ID, part.ID);
				part.JustUnlocked	= false;
			}
		}

		// The AP037 counter is incremented only outside the tutorial, and only if locked cards
		// remain before UnlockFullItem runs.
		if (!m_tutoMode && GameTools.Player.Collection.GetLockedCardCount(item) > 0) {
			SuccesManager.Instance.AddVarData("AP037", 1);
		}
		GameTools.Player.Collection.UnlockFullItem(item);
		// Stores the bought upgrade on the info. The workshop then unlocks the module, and
		// NeedRefresh re-reads ownership to hide or show the button and price.
		CurrentInfo.AddUpgrade((int)CurrentInfo.Upgrade);
		if (CurrentInfo.Upgrade != BossMonoBehavior.BossPartCannonType.Basic && GameTools.Player.BossTutoStep > 4)
			SuccesManager.Instance.AddVarData("AP040", 1);

		Workshop.UnlockModule(CurrentInfo, (int)CurrentInfo.Upgrade);
		NeedRefresh();
	}

	/// <summary>
	/// Zero in the tutorial and 999 with no player. Otherwise it adds up GetPartPrice for each part
	/// not yet owned, plus the upgrade price when one is found. For example, missing parts at 50
	/// and 30 with an upgrade priced 20 give 100.
	/// </summary>
	private int				GetPrice()
	{
		if (m_tutoMode)
			return 0;

		if (GameTools.Player == null)
			return 999;

		CollectionItem	item	= CollectionManager.GetCollectionItem(CurrentInfo.Info.ID);

		int				price	= 0;

		for (int i = 0; i < item.Parts.Count; i++)
		{
			if (!GameTools.Player.Collection.GetPartState(item.ID + "_" + item.Parts[i].ID))
				price += CollectionBoard.GetPartPrice(item.Parts[i]);
		}
		if (CurrentInfo.Upgrade != 0)
		{
			string	upgradeId	= string.Format("TACTILEWARS_UPGRADE_{0}_{1}", item.ID, (int)CurrentInfo.Upgrade);
			int		result		= 0;
			// An upgrade with no price entry adds nothing here, whereas GetItemUpgrade indexes
			// directly.
			if (ShopInfo.Instance.DictionaryCardPrice.TryGetValue(upgradeId, out result))
				price += result;
		}
		return price;
	}

	/// <summary>
	/// Moves the outline off the previous slot. The button and preview are shown only if the new
	/// slot holds a module, whose Basic sprite then fills the selection window; moduleSlot must not
	/// be null.
	/// </summary>
	public void			SetEditedSlot(ModuleSlot moduleSlot)
	{
		if (EditedSlot != null)
			EditedSlot.Outlined		= false;

		gameObject.SetActive(moduleSlot.GetInfo() != null);
		Preview.gameObject.SetActive(moduleSlot.GetInfo() != null);

		EditedSlot					= moduleSlot;

		if (moduleSlot.HasInfo())
			SelectionWindow.spriteName	= moduleSlot.GetInfo().GetSpriteName(BossMonoBehavior.BossPartCannonType.Basic);
	}

	public void			SetCurrentSelector(ModuleSelector selector)
	{
		if (CurrentSelector != null)
			CurrentSelector.Outline.SetActive(false);

		CurrentSelector				= selector;

		// CurrentInfo is set first because RefreshPreview, the sprite lookup, RebuildBoss and
		// NeedRefresh all read it.
		CurrentInfo					= selector.GetEquipedInfo();

		RefreshPreview();
		SelectionWindow.spriteName	= CurrentInfo.GetSpriteName(BossMonoBehavior.BossPartCannonType.Basic);

		if (EditedSlot != null)
			EditedSlot.SetModule(CurrentInfo);

		

		Workshop.RebuildBoss(CurrentInfo, CurrentInfo.Upgrade);
		NeedRefresh();
	}

	private void		RefreshPreview()
	{
		Preview.Reset();
		// Preview frames come from the info for its current upgrade, after Reset.
		Preview.Sprites				= CurrentInfo.GetPreviewTextures(CurrentInfo.Upgrade);
	}

	/// <summary>
	/// Upgrade value minus one indexes the owned-upgrade array; for example, value 2 reads
	/// GetUpgradeArray()[1]. For a negative index, ownership comes from UpgradeField instead, and a
	/// negative UpgradeField means the module must be bought. Both branches show the preview and
	/// refresh the price label.
	/// </summary>
	public void			NeedRefresh()
	{
		int	buildedLevel	= (int)CurrentInfo.Upgrade - 1;
		if (buildedLevel >= 0)
		{
			m_needBuy = !CurrentInfo.Info.GetUpgradeArray()[buildedLevel];
			gameObject.SetActive(m_needBuy);
			PriceRoot.SetActive(m_needBuy);
			Preview.gameObject.SetActive(true);
			PriceLabel.text = GetPrice().ToString();
		}
		else
		{
			m_needBuy = CurrentInfo.Info.UpgradeField < 0;
			gameObject.SetActive(m_needBuy);
			PriceRoot.SetActive(m_needBuy);
			Preview.gameObject.SetActive(true);
			PriceLabel.text = GetPrice().ToString();
		}
	}

	/// <summary>
	/// Called by ModuleUpgradeSelector after it set CurrentInfo.Upgrade. The boss is rebuilt with
	/// the passed upgrade, then NeedRefresh and RefreshPreview read the stored one.
	/// </summary>
	public void			OnUpgradeChange(BossMonoBehavior.BossPartCannonType upgrade)
	{
		Workshop.RebuildBoss(CurrentInfo, upgrade);
		NeedRefresh();
		RefreshPreview();
	}
}
