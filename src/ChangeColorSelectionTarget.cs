/*
 * On press, not release, tells the linked color selector whether to target the enemy color.
 */
using UnityEngine;

public class ChangeColorSelectionTarget : MonoBehaviour
{
	public ColorListSelector m_colorSelector;
	public bool setEnemyForColorSelector;

	void OnPress(bool isPressed)
	{
		if(!isPressed)
			return;

		m_colorSelector.ChangeColorTarget(setEnemyForColorSelector);
	}
}
