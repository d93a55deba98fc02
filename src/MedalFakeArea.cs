/*
 * Turns off its collider when ClickMedal runs, unless AllowDisable is false.
 */
using UnityEngine;

public class MedalFakeArea : MonoBehaviour
{
	public bool AllowDisable = true;

	private void ClickMedal()
	{
		if (!AllowDisable)
			return;
		
		
		collider.enabled = false;
	}
}
