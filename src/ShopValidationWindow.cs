/*
 * Runs a purchase confirmation popup. PreparFromBranch fills the price, currency icon, picture,
 * ribbon and text from a shop branch, and Accept or Deny then call the Validate or Refuse
 * delegate. Awake installs defaults: accept buys a soft currency pack, and refuse closes the
 * window and raises the controller's deny callback. Callers can replace either delegate.
 */
using System.Collections;
using UnityEngine;

public class ShopValidationWindow : MonoBehaviour
{
	public UILabel Description;
	public GameObject GlobalWindow;
	public UISprite MoneySpriteWeak;
	public UISprite MoneySpriteHard;
	private ButtonValidate.PressedAction m_refuse;
	public UILabel Title;
	public ButtonValidate.PressedAction Validate;
	public UILabel YesButtonLabel;
	public GameObject YesMoneyButton;
	public GameObject YesButton;
	public UITexture ItemTexture;
	public ShopBranchRibbon Ribbon;

	public ButtonValidate.PressedAction Refuse
	{
		get
		{
			return m_refuse;
		}
		set
		{
			m_refuse = value;
		}
	}

	public void Awake()
	{
		Validate = DefaultAccept;
		Refuse = DefaultRefuse;
		// Awake runs once, on first activation, so this bump and its sound play only then; later
		// openings rely on the caller bumping again.
		Bump();
	}

	public void Bump(bool withSound = true)
	{
		GenericTool.TweenScaleBump(GlobalWindow, Vector3.one, 0.3f, 1.2f, 0.9f);
		if (withSound)
		{
			AudioController.Play("Gui_Shop_Popup_In");
		}
	}

	public void Accept()
	{
		StartCoroutine(AcceptCoroutine());
	}

	private IEnumerator AcceptCoroutine()
	{
		// Bumps without sound and waits 0.3 s, the bump's duration, before Validate runs.
		Bump(false);
		yield return new WaitForSeconds(0.3f);
		ExecuteAccept();
	}

	private void ExecuteAccept()
	{
		AudioController.Play("Gui_Shop_Popup_Yes");
		AudioController.Stop("Amb_Wind01_Lp");
		// Releases the tutorial's wait for player input before the validate callback runs.
		TutoMacroManager.WaitPlayerInput = false;
		Validate();
	}

	public void Deny()
	{
		AudioController.Play("Gui_Shop_Popup_No");
		Refuse();
	}

	public void PreparFromBranch(ShopBranchUI branch)
	{
		SetMoneyButton(true);
		SetMoneySprite(branch.IsWeakCost());
		SetMoneyLabel(branch.GetCost());
		ItemTexture.alpha = 0f;
		// When the branch picture isn't ready, the handler is registered on the branch to apply it
		// later; in both cases the image starts invisible and fades in over 0.3 s.
		if (branch.TextureLoaded && branch.Picture.mainTexture != null)
		{
			OnTextureLoaded(branch.Picture.mainTexture);
		}
		else
		{
			branch.OnTextureLoaded = OnTextureLoaded;
		}
		DrawRibbon(branch.GetBooster());
		Ribbon.SetPromotion(branch.GetBooster());
		ChangeText("SCA1", branch.GetTitle());
	}

	private void DrawRibbon(Booster booster)
	{
		// The ribbon shows when either purse is positive; with both positive, both icons show but
		// the text gives the soft amount. For soft 0 and hard 50, only the hard icon and "50"
		// show.
		if (booster.SoftPurse > 0 || booster.HardPurse > 0)
		{
			Ribbon.gameObject.SetActive(true);
			Ribbon.SoftSprite.SetActive(booster.SoftPurse > 0);
			Ribbon.HardSprite.SetActive(booster.HardPurse > 0);
			if (booster.SoftPurse > 0)
			{
				Ribbon.RibbonText.text = booster.SoftPurse.ToString();
			}
			else
			{
				Ribbon.RibbonText.text = booster.HardPurse.ToString();
			}
		}
		else
		{
			Ribbon.gameObject.SetActive(false);
		}
	}

	public void OnTextureLoaded(Texture boosterIllu)
	{
		ItemTexture.mainTexture = boosterIllu;
		TweenAlpha.Begin(ItemTexture.gameObject, 0.3f, 1f);
	}

	public void SetMoneyLabel(string cost)
	{
		YesButtonLabel.GetComponent<UILabel>().text = cost;
	}

	public void SetMoneyButton(bool activate)
	{
		YesMoneyButton.SetActive(activate);
		// YesButton is optional; when present it is always shown opposite to the money button.
		if (YesButton != null)
		{
			YesButton.SetActive(!activate);
		}
	}

	public void SetMoneySprite(bool isWeak)
	{
		MoneySpriteWeak.gameObject.SetActive(isWeak);
		MoneySpriteHard.gameObject.SetActive(!isWeak);
	}

	public void ChangeText(string title, string newText)
	{
		Title.OriginalText = title;
		Description.OriginalText = newText;
	}

	public void EnableWindow(bool b)
	{
		GlobalWindow.SetActive(b);
	}

	private void DefaultAccept()
	{
		ShopPruchaseController.Instance.BuysoftCurrencyPack();
		CloseWindow();
	}

	private void DefaultRefuse()
	{
		CloseWindow();
		if (ShopPruchaseController.Instance.OnPurchaseDeny != null)
		{
			ShopPruchaseController.Instance.OnPurchaseDeny();
		}
	}

	public void CloseWindow()
	{
		base.gameObject.SetActive(false);
	}
}
