/*
 * Toggle for one upgrade level of the selected module. Redraw turns it on when the info's Upgrade
 * equals UpgradeIndex, and shows lock markers when that level is not owned. OnClic resets the
 * info's upgrade to 0 and clears every selector. If this one was off, it then sets the info to
 * UpgradeIndex, so clicking the active toggle returns to upgrade 0. Either way
 * EquipeModuleButton.OnUpgradeChange receives the result.
 */
using UnityEngine;

public class ModuleUpgradeSelector : MonoBehaviour
{
	public EquipeModuleButton		EquipButton;
    public BossMonoBehavior.BossPartCannonType UpgradeIndex;
	public ModuleUpgradeRoot		Root;
	public GameObject				OnButton;
	public GameObject				OffButton;

	public GameObject				LockInfoOn;
	public GameObject				LockInfoOff;

	private EquipedModuleInfo		m_info;
	private bool					m_currentUpgrade;

	private bool					m_isOwned;

	public void				Redraw(EquipedModuleInfo info)
	{
		m_info					= info;
		m_currentUpgrade		= info.Upgrade == UpgradeIndex;
		OnButton.SetActive(m_currentUpgrade);
		OffButton.SetActive(!m_currentUpgrade);

		bool[]		packArray	= info.Info.GetUpgradeArray();
		// UpgradeIndex minus one indexes the owned array, so value 1 reads element 0; UpgradeIndex
		// must be at least 1.
		m_isOwned				= packArray[(int)UpgradeIndex - 1];
		LockInfoOn.SetActive(!m_isOwned);
		LockInfoOff.SetActive(!m_isOwned);
	}

	public void				OnClic()
	{
		TutoMacroManager.WaitPlayerInput		= false;
		bool		tmp			= m_currentUpgrade;
		if (m_info != null)
		{
			m_info.Upgrade			= 0;
		}
		Root.ClearAllOutlines();

		m_currentUpgrade		= !tmp;

		AudioController.Play("Gui_TechTree_Category_Swich");

		if (m_currentUpgrade)
		{
			// m_info is dereferenced here without the check above, so Redraw must have run first.
			m_info.Upgrade			= UpgradeIndex;
			OnButton.SetActive(true);
			OffButton.SetActive(false);
		}
		EquipButton.OnUpgradeChange(m_info.Upgrade);
	}

	public void				Deselect()
	{
		m_currentUpgrade		= false;
		OnButton.SetActive(false);
		OffButton.SetActive(true);
	}

	public void				VisualDisable()
	{
		Deselect();
		LockInfoOff.SetActive(false);
	}
}
