/*
 * Reports an Escape key press this frame unless Blocked is set, which force overrides.
 */
using UnityEngine;

public class BackButtonHelper{
	public static bool Blocked = false;
	public static bool IsBackDown(bool force = false) {
		if (Blocked && !force) {
			return false;
		}
		return Input.GetKeyDown(KeyCode.Escape);
	}
}
