/*
 * One boss equipment slot for a ModuleType. A click makes it EquipeModuleButton's edited slot and
 * outlines it. It enables the upgrade panel only for an upgradable module, and resets and refills
 * BossInventory for its type. ChangeModule and SetModule store an EquipedModuleInfo and redraw the
 * slot: the default sprite when empty, otherwise the module sprite with an upgrade badge.
 * NeedRefreshAction reports the new info to a listener.
 */
using UnityEngine;

public class ModuleSlot : MonoBehaviour
{
	public delegate void	OnNeedRefresh(EquipedModuleInfo slot);

	public ModuleType		ModuleType;
	public BossInventory	Inventory;

	public GameObject		UpgradeRoot;
	public UISprite			Visual;
	/// <summary>
	/// Passed to BossInventory.FillInventory together with this slot's type and module.
	/// </summary>
	public ModuleSlot		SameTypeSlot;
	public GameObject		Outline;
	public UISprite			UpgradeSprite;
	public EquipeModuleButton EquipeButton;

    /// <summary>
    /// Sprite shown when the slot is empty and on OnOpening.
    /// </summary>
    public string           DefaultModuleName;

	public OnNeedRefresh	NeedRefreshAction;

	private bool			m_outlined;

	private EquipedModuleInfo	m_currentModuleInfo;

	public void					Awake()
	{
		Outlined				= false;
	}

    public void                 OnOpening()
    {
        Outlined                = false;
        ForceVisual(DefaultModuleName);
    }

	/// <summary>
	/// The setter keeps the Outline object's active state in step, so assign the property rather
	/// than m_outlined.
	/// </summary>
	public bool				Outlined
	{
		get
		{
			return m_outlined;
		}
		set
		{
			m_outlined			= value;
			Outline.SetActive(m_outlined);
		}
	}

	public void				OnClic()
	{
		AudioController.Play("Gui_TechTree_Slot_Focus");
		TutoMacroManager.WaitPlayerInput	= false;

		EquipeButton.SetEditedSlot(this);

		Outlined			= true;

		UpgradeRoot.GetComponent<ModuleUpgradeRoot>().SetEnable(m_currentModuleInfo != null && m_currentModuleInfo.Info.HasUpgrade);

		// Pushes this slot's module, possibly null, as the button's current info before the
		// inventory is rebuilt.
		EquipeButton.CurrentInfo = m_currentModuleInfo;
		
		Inventory.ResetCategory(ModuleType, m_currentModuleInfo);

        Inventory.FillInventory(ModuleType, m_currentModuleInfo, SameTypeSlot);

		// NeedRefreshAction is called without a null check here, so it must be assigned for slots
		// holding upgradable modules.
		if (m_currentModuleInfo != null && m_currentModuleInfo.Info.HasUpgrade)
			NeedRefreshAction(m_currentModuleInfo);
	}

	public void				ChangeModule(ModuleInfo info)
	{
		// The inventory maps the ModuleInfo to its EquipedModuleInfo; the listener below is only
		// called if one is set.
		m_currentModuleInfo	= Inventory.GetEquipedInfo(info, ModuleType);

		RefreshVisual();

		if (NeedRefreshAction != null)
			NeedRefreshAction(m_currentModuleInfo);
	}

	public void				ChangeModule(EquipedModuleInfo info)
	{
		m_currentModuleInfo	= info;

		RefreshVisual();

		// Called without a null check, so NeedRefreshAction must be assigned before this overload
		// is used.
		NeedRefreshAction(m_currentModuleInfo);
	}

	/// <summary>
	/// Redraws like RefreshVisual but neither refills the inventory nor notifies, and it also hides
	/// the badge when the slot is empty.
	/// </summary>
	public void				SetModule(EquipedModuleInfo info)
	{
		m_currentModuleInfo		= info;

		if (m_currentModuleInfo == null)
		{
			Visual.alpha		= 1;
			Visual.spriteName	= DefaultModuleName;
			// An empty slot gets a zero-alpha default button colour; a filled slot gets white.
			GetComponent<UIButton>().defaultColor		= new Color(1, 1, 1, 0);
			if (UpgradeSprite != null)
				UpgradeSprite.gameObject.SetActive(false);
		}
		else
		{
			GetComponent<UIButton>().defaultColor		= Color.white;
			Visual.alpha		= 1;
			SetUpgradePastille(info);
			Visual.spriteName	= m_currentModuleInfo.GetSpriteName();
		}
	}

	private void		SetUpgradePastille(EquipedModuleInfo info)
	{
		// The badge sprite is set for UpgradeA, B or C; any other non-zero value keeps the
		// previous sprite name.
		if (info.Upgrade != 0)
		{
			if (UpgradeSprite != null)
			{
				UpgradeSprite.gameObject.SetActive(true);
				if (info.Upgrade == BossMonoBehavior.BossPartCannonType.UpgradeA)
					UpgradeSprite.spriteName			= "Upgrade_A";
				if (info.Upgrade == BossMonoBehavior.BossPartCannonType.UpgradeB)
					UpgradeSprite.spriteName			= "Upgrade_B";
				if (info.Upgrade == BossMonoBehavior.BossPartCannonType.UpgradeC)
					UpgradeSprite.spriteName			= "Upgrade_C";
			}
		}
		else if (UpgradeSprite != null)
			UpgradeSprite.gameObject.SetActive(false);
	}

	public void				RefreshVisual()
	{
		if (m_currentModuleInfo == null)
		{
			Visual.alpha		= 1;
			Visual.spriteName	= DefaultModuleName;
			GetComponent<UIButton>().defaultColor		= new Color(1, 1, 1, 0);
		}
		else
		{
			GetComponent<UIButton>().defaultColor		= Color.white;
			Visual.alpha		= 1;
			Visual.spriteName	= m_currentModuleInfo.GetSpriteName();

			// So every ChangeModule with a module also rebuilds the inventory for this type.
			Inventory.FillInventory(ModuleType, m_currentModuleInfo, SameTypeSlot);

			SetUpgradePastille(m_currentModuleInfo);

		}
	}

	/// <summary>
	/// Changes only the drawn sprite; the stored module, and with it HasInfo, is untouched.
	/// </summary>
	public void				ForceVisual(string name)
	{
		GetComponent<UIButton>().defaultColor		= Color.white;
		Visual.alpha		= 1;
		Visual.spriteName	= name;
	}

	public bool				HasInfo()
	{
		return (m_currentModuleInfo != null);
	}

	public string			GetInfoPrefabName()
	{
		// Throws if no module is set; check HasInfo first.
		return m_currentModuleInfo.Info.Name;
	}

	public EquipedModuleInfo GetInfo()
	{
		return m_currentModuleInfo;
	}
}
