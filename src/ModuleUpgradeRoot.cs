/*
 * Groups the three upgrade selectors: RedrawUpgrade and ClearAllOutlines fan out to each of them,
 * and SetEnable switches their buttons and the filter overlay together.
 */
using UnityEngine;

public class ModuleUpgradeRoot : MonoBehaviour
{
	public ModuleUpgradeSelector	Upgrade01;
	public ModuleUpgradeSelector	Upgrade02;
	public ModuleUpgradeSelector	Upgrade03;

	public GameObject		Filter;
	public UISprite			SelectionWindow;

	public void				RedrawUpgrade(EquipedModuleInfo info)
	{
		Upgrade01.Redraw(info);
		Upgrade02.Redraw(info);
		Upgrade03.Redraw(info);
	}

	public void				ClearAllOutlines()
	{
		Upgrade01.Deselect();
		Upgrade02.Deselect();
		Upgrade03.Deselect();
	}

	public void				SetEnable(bool enable, bool forcePreview = false)
	{
		// The window is hidden only when disabled without forcePreview; for example,
		// SetEnable(false, true) keeps it visible.
		SelectionWindow.alpha = (!enable && !forcePreview)  ? 0 : 1;

		Filter.SetActive(!enable);
		Upgrade01.GetComponent<UIButton>().enabled	= enable;
		Upgrade02.GetComponent<UIButton>().enabled	= enable;
		Upgrade03.GetComponent<UIButton>().enabled	= enable;

		if (!enable)
		{
			Upgrade01.VisualDisable();
			Upgrade02.VisualDisable();
			Upgrade03.VisualDisable();
		}
	}
}
