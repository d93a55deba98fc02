/*
 * Shows one shop article in a grid and handles clicks on it. PrepareBranch, through Initialize,
 * finds the booster whose ArticleID matches ShopInfoID and fills in the title, description and
 * price. It also works out whether the article is out of stock or tech-locked, then sets the buy
 * button. Once the parent grid reports BoostersReady, coroutines load the illustration and fade
 * the panels in. A click first tests the info button, then either opens ShopPruchaseController
 * with callbacks that lock and unlock the whole grid, or plays refusal feedback. OnEnable
 * re-checks stock and affordability only after Initialize has run.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/*!
 * @brief Represent a branch in shop 
 */
public class ShopBranchUI : MonoBehaviour
{
	/**
	 * @brief delegate to notified when texture finish to load
	 */
	[HideInInspector]
	public delegate void OnTextureLoaded_Event(Texture texture);
	
	//no ref
	public GameObject BuyButton;
	/// <summary>
	/// PrepareBranch uses the first booster in ShopInfo.Boosters whose ArticleID equals this value.
	/// If none matches, m_booster stays null and the loader assignment after the search fails.
	/// </summary>
	public int ShopInfoID;
	public UILabel CostLabel;
	public Transform RealPricePosition;
	public Transform IlluRoot;
	public GameObject StrongCostSprite;
	public GameObject WeakCostSprite;
	public UILabel DescriptionLabel;
	public GameObject OOSSprite;
	public GameObject TechTreeLock;
	public UITexture Picture;
	public GameObject InfoButton;
	public ShopBranchRibbon Ribbon;
	public GameObject Timer;
	//ref
	[HideInInspector]
	public int ShopBranchIndex;							///<follow sequential order in shop
	
	//public //readonly
	public int ArticleID											{get{ return m_booster.ArticleID; }}	///<Unibill item id or negative id for hardcode item
	//public delegate
	public OnTextureLoaded_Event OnTextureLoaded;		///<Call on delegates when textures is loaded
	//public
	public bool TextureLoaded;								///<true if textures as been well loaded

	/// <summary>
	/// This branch in the booster page's category tree: LowerLevel lists, in their order, the upgrade categories of
	/// the branch whose index is this branch's place in its grid.
	/// </summary>
	public ShopCategoryLevel CategoryBranch
	{
		get
		{
			// Gets the branch number from this object's position in the parent grid's BranchsUI
			// list, so the result changes if the grid reorders its branches.
			int branch = NGUITools.FindInParents<ShopGridManager>(gameObject).BranchsUI.IndexOf(this);
			ShopCategoryLevel categories = new ShopCategoryLevel();
			foreach (CommonLoader.SpecialItem item in Enum.GetValues(typeof(CommonLoader.SpecialItem)))
			{
				CommonLoader.UpgradeCategoryInfo info = CommonLoader.GetUpgradeCategory(item);
				// Upgrade categories with an empty name are skipped, whatever their Branch is.
				if (info.CategoryName != string.Empty && info.Branch == branch)
				{
					categories.Subs.Add(info);
				}
			}
			// Sorts in ascending Index, so categories with Index 3 and 1 come out as 1, then 3.
			categories.Subs.Sort((a, b) => a.Index.CompareTo(b.Index));
			return new ShopCategoryLevel { LowerLevel = categories };
		}
	}

	//functions
	public void Start()
	{
		// Cached for PlayShopConfirmation, which hands this branch to the root for confirmation.
		m_shopRoot = GetComponentInParent<ShopRootUI>();
	}
	
	void OnEnable()
	{
		// Restores the lock's scale and alpha in case the branch was hidden while the refusal
		// shake was running.
		ResetLock();
		
		if (m_buyButtonComponent == null)
			m_buyButtonComponent = BuyButton.GetComponentInChildren<UIButton>();
		// Closes the info panel every time the branch is shown again.
		if (InfoButton.GetComponent<ShopInfoPackButton>().ShowInfo)
			InfoButton.GetComponent<ShopInfoPackButton>().SetInfoVisible(false);
		
		// Before Initialize, m_booster is null, so there is nothing to check yet. Afterwards,
		// stock and money are checked again because they may have changed while the branch was
		// hidden.
		if (m_initialized)
		{
			VerifyOutOfStock();
			CheckSaleEnable();
		}
	}
	
	void OnDisable()
	{
		// Clears the booster's illustration as well as the picture, so the load coroutines wait
		// for a freshly loaded texture instead of reusing the old one.
		Picture.alpha = 0f;
		Picture.mainTexture = null;
		if (m_booster != null)
			m_booster.BoosterIllu = null;
	}

	public void Initialize()
	{
		PrepareBranch();
		m_initialized = true;
	}

	/*!
	 * @brief make component finding and started variable control before showing branches 
	 */
	public void PrepareBranch()
	{
		// Both objects are found by scene name, so each must exist when this runs.
		m_shopInfo = GameObject.Find("ShopInfos").GetComponent<ShopInfo>();
		m_mercenaries = GameObject.Find("MercenariesManager").GetComponent<MercenariesManager>();
		m_menuController = NGUITools.FindInParents<MenuDisableOtherTask>(gameObject);
		foreach (Booster booster in m_shopInfo.Boosters)
		{
			if (booster.ArticleID == ShopInfoID)
			{
				m_booster = booster;
				break;
			}
		}
		
		m_booster.ImageLoader = m_shopInfo.GetIlluLoader();
		
		// Articles in the Tresor category get no info button.
		if (m_booster.ShopCategory == ShopCategory.Tresor)
			InfoButton.SetActive(false);
		
		// Must run before CheckSaleEnable, which reads the IsOutOfStock and UnknownTechno flags
		// set here.
		VerifyOutOfStock();
		
		IlluRoot.GetComponentInChildren<UILabel>().text = GetTitle();
		DescriptionLabel.text = m_booster.Description;
		
		string price = m_booster.CostWeak.ToString();
		WeakCostSprite.SetActive(true);
		StrongCostSprite.SetActive(false);
		// Price cases: a nonzero CostWeak is shown with the weak sprite. With CostWeak 0 and, say,
		// CostStrong 50, the label shows "50" with the strong sprite. When both are 0, the store
		// price of the Unibill pack is shown with no sprite, at RealPricePosition.
		if (m_booster.CostWeak == 0)
		{
			if (m_booster.CostStrong == 0)
			{
				CostLabel.pivot = UILabel.Pivot.Bottom;
				WeakCostSprite.SetActive(false);
				StrongCostSprite.SetActive(false);
				price = GetPackPrice(ShopPruchaseController.GetShopToUnibillPack(m_booster));
				CostLabel.transform.localPosition = RealPricePosition.localPosition;
			}
			else
			{
				WeakCostSprite.SetActive(false);
				StrongCostSprite.SetActive(true);
				price = m_booster.CostStrong.ToString();
			}
		}
		
		CostLabel.text = price;
		
		CheckSaleEnable();
		
		if (Ribbon != null)
		{
			DrawRibbon();
			Ribbon.SetPromotion(m_booster.Promo, (m_booster.SoftPurse > 0));
			// A tech-locked article hides its percent promotion even though the ribbon's promotion
			// was just set.
			if (UnknownTechno) Ribbon.SetPromoDisable();
		}
	}
	
	void DrawRibbon()
	{
		// The ribbon appears only for unlocked articles with a positive purse. Soft purse takes
		// priority for the text: SoftPurse 100 and HardPurse 5 show both sprites with the text
		// "100".
		if (UnknownTechno == false && (m_booster.SoftPurse > 0 || m_booster.HardPurse > 0))
		{
			Ribbon.gameObject.SetActive(true);
			Ribbon.SoftSprite.SetActive(m_booster.SoftPurse > 0);
			Ribbon.HardSprite.SetActive(m_booster.HardPurse > 0);
			if (m_booster.SoftPurse > 0)
				Ribbon.RibbonText.text = m_booster.SoftPurse.ToString();
			else
				Ribbon.RibbonText.text = m_booster.HardPurse.ToString();
		}
		else
			Ribbon.gameObject.SetActive(false);
	}
	
	string GetPackPrice(string packName)
	{
		return UniBillManager.GetPackPrice(packName);
	}

	/*!
	 * @brief get displayed title of branch
	 */
	public string GetTitle()
	{
		return m_booster.ID;
	}

	/*!
	 * @brief get true if branch is in WeakCost
	 */
	public bool IsWeakCost()
	{
		// True for any nonzero CostWeak, including a negative one.
		return m_booster.CostWeak == 0 ? false : true;
	}

	/*!
	 * @brief get displayed cost of branch in string
	 */
	public string GetCost()
	{
		// Returns the larger of the two costs. For example, weak 0 and strong 50 gives "50", while
		// a real-money pack with both costs at 0 gives "0".
		return Mathf.Max(m_booster.CostWeak, m_booster.CostStrong).ToString();
	}
	
	/*!
	 * @brief verify the exclusivity of booster
	 */
	void VerifyOutOfStock()
	{
		// UnknownTechno is reset and only re-derived while in stock, so an out-of-stock article
		// never shows the tech-tree lock.
		UnknownTechno = false;
		IsOutOfStock = m_booster.IsOutOfStock;
		
		if (m_booster.IsOutOfStock == false)
			CheckPlayerSpecificRestriction();
		OOSSprite.SetActive(IsOutOfStock);
		
		if (IsOutOfStock)
		{
			// Tilts the out-of-stock stamp by a random angle between -10 and 10 degrees.
			OOSSprite.transform.localRotation = Quaternion.Euler(new Vector3(0f,0f, UnityEngine.Random.value*20 - 10));
			OOSSprite.GetComponentInChildren<UILabel>().OriginalText = m_booster.OutOfStockReason;
		}
		
		TechTreeLock.SetActive(UnknownTechno);
	}
	
	private bool IsOutOfStock = false;
	private bool UnknownTechno = false;
	
	private IEnumerator SetBoosterIllu()
	{
		// Hides the picture and every child panel and removes any running fades, so the fade-in
		// below always starts from zero.
		UIPanel[] uiPanels = GetComponentsInChildren<UIPanel>();
		Destroy(GetComponent<TweenAlpha>());
		for (int i = 0; i < uiPanels.Length ; i++) {
			UIPanel child = uiPanels[i];
			child.alpha = 0f;
			Destroy(child.GetComponent<TweenAlpha>());
		}
		Picture.alpha = 0f;
		Destroy(Picture.gameObject.GetComponent<TweenAlpha>());
		// Polls every 0.5 s until the grid's boosters are ready.
		while (GetComponentInParent<ShopGridManager>().BoostersReady == false)
		{
			yield return new WaitForSeconds(0.5f);
		}
		// Requests the booster's key with a "T" suffix. The loop below then polls every 0.1 s
		// until booster.OnLoad leaves a texture in BoosterIllu, with no time limit.
		m_booster.ImageLoader.LoadTexture(m_booster.Key+"T", m_booster, new ImageCache.OnLoadAction(m_booster.OnLoad), "");
		while (m_booster.BoosterIllu == null)
		{
			yield return new WaitForSeconds(0.1f);
		}
		Picture.mainTexture = m_booster.BoosterIllu;

		// Staggers branches by their index, so branch 3 starts its fade 0.3 s after the texture
		// arrives.
		yield return new WaitForSeconds(0.1f*ShopBranchIndex);
		TweenAlpha.Begin(Picture.gameObject, 0.3f, 1f);
		uiPanels = GetComponentsInChildren<UIPanel>();
		for (int i = 0; i < uiPanels.Length ; i++) {
			UIPanel child = uiPanels[i];
			TweenAlpha.Begin(child.gameObject, 0.3f, 1f);
		}
		
		// The callback fires once and is then dropped.
		if (OnTextureLoaded != null)
		{
			OnTextureLoaded(m_booster.BoosterIllu);
			OnTextureLoaded = null;
		}
	}
	
	/// <summary>
	/// Does the same load as SetBoosterIllu with a fixed 0.1 s delay and without hiding anything
	/// first. PrepareIlluReload does the hiding. TextureLoaded becomes true only after the fades
	/// have started.
	/// </summary>
	public IEnumerator SetBoosterIlluFromParent()
	{
		while (GetComponentInParent<ShopGridManager>().BoostersReady == false)
		{
			yield return new WaitForSeconds(0.5f);
		}
		m_booster.ImageLoader.LoadTexture(m_booster.Key+"T", m_booster, new ImageCache.OnLoadAction(m_booster.OnLoad), "");
		while (m_booster.BoosterIllu == null)
		{
			yield return new WaitForSeconds(0.1f);
		}
		Picture.mainTexture = m_booster.BoosterIllu;

		yield return new WaitForSeconds(0.1f);
		TweenAlpha.Begin(Picture.gameObject, 0.3f, 1f);
		UIPanel[] uiPanels = GetComponentsInChildren<UIPanel>();
		for (int i = 0; i < uiPanels.Length ; i++) {
			UIPanel child = uiPanels[i];
			TweenAlpha.Begin(child.gameObject, 0.3f, 1f);
		}
		
		if (OnTextureLoaded != null)
		{
			OnTextureLoaded(m_booster.BoosterIllu);
			OnTextureLoaded = null;
		}
		TextureLoaded = true;
	}
	
	/*!
	 * @brief destroy texture and prepare for reload
	 */
	public void PrepareIlluReload()
	{
		TextureLoaded = false;
		Destroy(GetComponent<TweenAlpha>());
		UIPanel[] uiPanels = GetComponentsInChildren<UIPanel>();
		for (int i = 0; i < uiPanels.Length ; i++) {
			UIPanel child = uiPanels[i];
			child.alpha = 0f;
			Destroy(child.GetComponent<TweenAlpha>());
		}
		Picture.alpha = 0f;
		Destroy(Picture.gameObject.GetComponent<TweenAlpha>());
		
		// Releases any waiting listener with the current illustration, which may be null, before
		// the reload.
		if (OnTextureLoaded != null)
		{
			OnTextureLoaded(m_booster.BoosterIllu);
			OnTextureLoaded = null;
		}
	}
	
	private void CheckPlayerSpecificRestriction()
	{
		// Only Item-category boosters can be tech-locked.
		if (m_booster.ShopCategory == ShopCategory.Item)
		{
			List<ItemInfos> items = new List<ItemInfos>(MacroItemInfos.Instance.Items);
			foreach (ItemInfos itemInfos in items)
			{
				// UBItem and UBItem_upgrade are parallel lists read at the same index. For
				// example, if UBItem[1] is X and UBItem_upgrade[1] is 2, and the player's item X
				// at upgrade 2 has its tech tree inactive, the article is locked.
				for (int index = 0; index < m_booster.UBItem.Count; index++)
				{
					CommonLoader.SpecialItem technoItem = m_booster.UBItem[index];
					if (itemInfos.MicroItem == technoItem && itemInfos.UpgradeIndex == m_booster.UBItem_upgrade[index] &&
					    itemInfos.TechTreeActivated == false)
					{
						UnknownTechno = true;
					}
				}
			}
		}
	}
	
	/*!
	 * @brief force boster to be a unique one (use only in special tutorial condition)
	 */
	public void ForceSetUnique()
	{
		// Runs unless the booster is already unique, bought and out of stock all at once.
		if (m_booster.isUnique == false || m_booster.AlreadyBought == false ||
			m_booster.IsOutOfStock == false )
		{
			m_booster.isUnique = true;
			m_booster.IsOutOfStock = true; // ils utilise deja isOutOfStock comme etant le unique a ton d'apres eux ...
			m_booster.AlreadyBought = true;
			m_booster.OutOfStockReason = TranslationBase.Instance.GetTranslationFor("OUT_OF_STOCK");
			
			// Stops clicks on this branch. The VerifyOutOfStock call then stamps the branch using
			// the reason set above.
			collider.enabled = false;
			OOSSprite.SetActive(true);
			VerifyOutOfStock();
		}
	}
	
	/*!
	 * @brief get true if booster is unique
	 */
	public bool IsSetUnique()
	{
		return (m_booster.isUnique && m_booster.AlreadyBought);
	}
	
	/*!
	 * @brief allow or forbid click and disable sprite if player havn't money
	 * @param AllowEnable is true for waiting for false animation
	 * @return success
	 */
	public bool CheckSaleEnable(bool AllowEnable = true)
	{
		// Buying needs enough money, the article not being a unique one already bought, stock, and
		// no tech-tree lock.
		bool MoneyOk = CheckMoneySold();
		bool IlleAchat = m_booster.isUnique && m_booster.AlreadyBought;
		bool canBuy = !IlleAchat && MoneyOk && !IsOutOfStock && !UnknownTechno ;
		bool Enable = canBuy && AllowEnable;
		
		m_buyButtonComponent.isEnabled = Enable;
		// With AllowEnable false, the button and collider are disabled, but the return value still
		// reports whether the article could be bought.
		collider.enabled = AllowEnable;
		
		if(BuyButton.GetComponentInChildren<UIButton>() != null)
			CostLabel.color = Enable ? Color.white : BuyButton.GetComponentInChildren<UIButton>().disabledColor;
		return canBuy;
	}
	
	/*!
	 * @brief get true if player have money
	 */
	public bool CheckMoneySold()
	{
		// Returns false when there is no player.
		if (GameTools.Player == null)
			return false;
		bool money = true;
		// With both costs at 0, as for a real-money pack, money is never a blocker.
		if (m_booster.CostWeak != 0 || m_booster.CostStrong != 0)
		{
			// Either currency is enough if its cost is positive and covered. For example, CostWeak
			// 100, CostStrong 0 and Money 80 returns false.
			money = (GameTools.Player.Money >= m_booster.CostWeak && m_booster.CostWeak > 0) ||
				(GameTools.Player.HardCurrency >= m_booster.CostStrong && m_booster.CostStrong > 0);
		}
		
		return money;
	}
	
	/*!
	 * @brief show purshase banner
	 */
	public void Buy()
	{
		// Locks every booster in the grid while the purchase flow is open. Only OnPurchaseEnd and
		// OnPurchaseDeny unlock them again.
		NGUITools.FindInParents<ShopGridManager>(gameObject).EnableAllBooster(false);
		AudioController.Play("Gui_Click_Gen");
		ShopPruchaseController controller = ShopPruchaseController.Instance;
		controller.Initialize(m_booster);
		// Each Buy overwrites the controller's callbacks, so only the branch clicked last receives
		// them.
		controller.OnItemBought = u_itemList => {
			if (m_menuController != null)
				m_menuController.AddNewItemToList(u_itemList);
		};
		
		controller.OnWeakBuyTry = () => StartCoroutine(PlayShopConfirmation());
		
		controller.OnPurchaseStart = () => {
			GenericTool.TweenBumpBounce(gameObject, 0.15f, 1f, 0.9f, true);
			NGUITools.FindInParents<ShopGridManager>(gameObject).EnableAllBooster(false);
		};
		
		controller.OnPurchaseEnd = () => {
			// Reloads the bought booster's category first, then unlocks the grid.
			m_shopInfo.ReloadCategorieAfterBuying(m_booster.ShopCategory);
			
			NGUITools.FindInParents<ShopGridManager>(gameObject).EnableAllBooster(true);
		};
		
		controller.OnPurchaseDeny = () => {
			NGUITools.FindInParents<ShopGridManager>(gameObject).EnableAllBooster(true);
		};
		
		controller.OnPurchaseRecieved = () => {
			NGUITools.FindInParents<ShopGridManager>(gameObject).CheckBoosterPrices();
		};
		// Starts the purchase only after every callback has been wired.
		controller.Buy();
	}

	/*!
	 * @brief play animation and post dd3 explanation about donation
	 */
	private IEnumerator PlayShopConfirmation()
	{

		GenericTool.TweenBumpBounce(gameObject, 0.15f, 1f, 0.9f, true);
		// Waits until the 0.15 s bounce has played before asking the root for confirmation.
		yield return new WaitForSeconds(0.3f);
		m_shopRoot.CallForConfirmation(this);
	}
	
	/*!
	 * @brief get a random index reflecting proba in current booster
	 * @param probaList is (1%,2%,3%)
	 * @return index(1,2,3)
	 */
	private int GetBoosterUpgrade(List<int>probaList)
	{
		// Draws from 0 to 99 and counts the first three thresholds at or below it, so the result
		// is 1 to 3. For example, with 10, 20, 70 and a draw of 25, the result is 2. The list
		// needs at least three entries.
		int value = 0;
		int random = (int)(UnityEngine.Random.value * 100);
		int cmp = 0;
		for(int i = 0; i < 3; i++)
		{
			if(random >= cmp)
				value++;
			cmp += probaList[i];
		}
		return value;
	}

	/*!
	 * @brief coroutine for delay in donation refuse explation
	 */
	private IEnumerator RestLockCoroutine()
	{
		// Lets the looping lock shake run for 0.3 s; ResetLock then stops it.
		yield return new WaitForSeconds(0.3f);
		ResetLock();
	}
	
	/*!
	 * @brief independantly turn on the zoom param of lock
	 */
	private void ResetLock()
	{
		TechTreeLock.transform.localScale = Vector3.one;
		TechTreeLock.GetComponent<UISprite>().alpha = 1f;
		Destroy(TechTreeLock.GetComponent<TweenScale>());
		Destroy(TechTreeLock.GetComponent<TweenAlpha>());
	}

	/*!
	 * @brief test if player didn't empty the info button
	 * @return test result
	 */
	bool HasHitInfo()
	{
		// Enables the info collider just for this raycast from the parent camera at the primary
		// input position. On a hit, it forwards a release to the info button and disables the
		// collider again.
		InfoButton.collider.enabled = true;
		Ray ray = GetComponentInParent<Camera>().ScreenPointToRay(InputsManager.Instance.InputScreen0.Position);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit) && hit.collider == InfoButton.collider)
		{
			InfoButton.GetComponent<ShopInfoPackButton>().OnPress(false);
			InfoButton.collider.enabled = false;
			return true;
		}
		return false;
	}

	/*!
	 * @brief send event when player clicked
	 */
	public void OnSingleClick()
	{
		if (HasHitInfo())
			return;
		//buy
		if (CheckSaleEnable())
			Buy();
		//clic warning
		else
		{
			// An article that is out of stock or already bought only gets the error sound.
			AudioController.Play("Gui_Wrong_Gen");
			//techno locked
			if (UnknownTechno)
			{
				// Tweens the lock's x scale toward 1.1. The curve goes 0, 1, -1, 0, so the x scale
				// swings between 1.1 and 0.9 in a loop until RestLockCoroutine stops it.
				TweenScale anim = TweenScale.Begin(TechTreeLock, 0.3f, new Vector3(1.1f,1,1));
				List<Keyframe> frames = new List<Keyframe>();
				frames.Add(new Keyframe(0f,0f));
				frames.Add(new Keyframe(0.5f,1f));
				frames.Add(new Keyframe(0.75f,-1f));
				frames.Add(new Keyframe(1f,0f));
				anim.animationCurve.keys = frames.ToArray();
				anim.style = UITweener.Style.Loop;
				StartCoroutine(RestLockCoroutine());
			}
			else if (!CheckMoneySold()) //no money
			{
				// Flashes the price red, then tweens it back to its previous color over 0.3 s.
				Color save = CostLabel.color;
				CostLabel.color = Color.red;
				TweenColor.Begin(CostLabel.gameObject, 0.3f, save);
			}
				
		}
	}
	
	/*****************************************************
	 *					Object Return					 *
	 *****************************************************/
	/*!
	 * @brief get inner booster
	 */
	public Booster GetBooster(){return m_booster;}
	
	/*****************************************************
	 *					Private Implementation			 *
	 *****************************************************/
	private ShopRootUI				m_shopRoot;
	private ShopInfo				m_shopInfo;
	private MercenariesManager		m_mercenaries;
	private UIButton				m_buyButtonComponent;
	/// <summary>
	/// Null until PrepareBranch finds the matching booster.
	/// </summary>
	private Booster					m_booster;
	private MenuDisableOtherTask	m_menuController;
	/// <summary>
	/// Set by Initialize; lets OnEnable refresh stock and sale state.
	/// </summary>
	private bool					m_initialized;
}
