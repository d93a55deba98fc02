/*
 * Inventory entry for one boss module. Initialise binds a ModuleInfo through an EquipedModuleInfo
 * that is created once and reused, and dims the sprite when upgradeField is negative. A click
 * makes it EquipeModuleButton's current selector and enables or just previews the upgrade panel.
 * The parent BossInventory then centres on it. The panel drives its fade value through
 * OutOfPanelAction and InBorder.
 */
using UnityEngine;

public class ModuleSelector : MonoBehaviour, ICustomDraggable
{
	public UISprite			Sprite;
	public ModuleUpgradeRoot UpgradeRoot;
	public EquipeModuleButton EquipeButton;
	public GameObject		EquipedSign;
	public GameObject		Outline;

	private EquipedModuleInfo	m_info;
	private float			m_curentAlpha;
	/// <summary>
	/// Alpha ceiling; Initialise lowers it for locked modules, so InBorder clamps them dimmer.
	/// </summary>
	private float			m_maxAplha		= 1;
	private float?			m_lastTime		= null;
	private float			startAlpha;
	private float			timeEllapsed;

	public void				Initialise(ModuleInfo info, int upgradeField)
	{
		Outline.SetActive(false);

		// A null info returns before binding, leaving any earlier m_info in place.
		if (info == null)
			return;

		if (m_info == null)
			m_info      			= new EquipedModuleInfo();

		m_info.Info					= info;

		Sprite.spriteName			= m_info.GetSpriteName();

		m_info.Info.UpgradeField	= upgradeField;

		CheckUnlockedModule(upgradeField);
	}

	public void			CheckUnlockedModule(int upgradeField) 
	{
		if (upgradeField < 0)
		{
			// Locked module: alpha capped at 200/255, about 0.78, and grey tint 100/255;
			// Sprite.alpha below replaces the tint's zero alpha.
			m_maxAplha				= 200.0f / 255.0f;
			float	grey			= 100.0f / 255.0f;
			Sprite.color			= new Color(grey, grey, grey, 0);
		}
		else
		{
			Sprite.color			= Color.white;
			m_maxAplha				= 1;
		}

		Sprite.alpha				= m_maxAplha;
	}

	public void			OutOfPanelAction()
	{
		m_curentAlpha				= 0;
	}

	public bool			IsHided()
	{
		// True only when the value is exactly 0, as set by OutOfPanelAction or by InBorder(0).
		return m_curentAlpha == 0;
	}

	public void			InPanelAction()
	{
		if (m_lastTime == null)
		{
			m_lastTime				= Time.realtimeSinceStartup;
			startAlpha				= m_curentAlpha;
			timeEllapsed			= 0;
		}

		float		deltaTime		= Time.realtimeSinceStartup - (float)m_lastTime;
	}

	private void		UpdateAlpha(float targetValue, float deltaTime, float totalTime)
	{
		m_curentAlpha				+= ((targetValue - startAlpha) * deltaTime) / totalTime;

		timeEllapsed				+= deltaTime;

		if (timeEllapsed > totalTime)
			m_lastTime				= null;

		Sprite.alpha				= m_curentAlpha;
	}

	public void		OnHorizontalScroll()
	{
	}

	public void		OnVerticalScroll()
	{
	}

	public void		OnSingleClick()
	{
		TutoMacroManager.WaitPlayerInput	= false;
		AudioController.Play("Gui_Click_Gen");
		OnSelection();
	}

	public void		OnSelection()
	{
		EquipeButton.SetCurrentSelector(this);
		Outline.SetActive(true);

		// The second argument keeps the selection window visible even when the module has no
		// upgrades.
		UpgradeRoot.SetEnable(m_info.Info.HasUpgrade, true);

		if (m_info.Info.HasUpgrade) 
		{
			UpgradeRoot.RedrawUpgrade (m_info);
		}

		// Any exception from centring, such as a missing BossInventory parent, is swallowed so the
		// selection still completes.
		try
		{
			GetComponentInParent<BossInventory>().CenterModule(this);
		}
		catch (System.Exception)
		{
		}
	}

	public void		InBorder(float borderRatio)
	{
		// For example, 0.9 on a locked module is clamped to about 0.78.
		m_curentAlpha				= Mathf.Clamp(borderRatio, 0, m_maxAplha);
	}

	public void		NewFadeFinished()
	{
		transform.FindChild("SpriteNew").transform.localScale			= Vector3.zero;
		transform.FindChild("SpriteNew").GetComponent<TweenScale>().enabled	= false;
	}

	public void		NeedUpdate()
	{
	}

	public string GetModuleName()
	{
		return m_info.Info.Name;
	}

	public EquipedModuleInfo		GetEquipedInfo()
	{
		return m_info;
	}
}
