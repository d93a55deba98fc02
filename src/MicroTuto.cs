/*
 * On Awake, sets the tutorial's player and enemy colors, saves the player color, and reports the
 * tutorial start to analytics.
 */
using UnityEngine;

public class MicroTuto : MonoBehaviour
{
	
	void Awake()
	{
		GameTools.PlayerColor = ColorTool.NeutralColor;
		PlayerPrefsX.SetColor("PlayerColor",GameTools.PlayerColor);
		GameTools.EnemyColor = ColorTool.GetColorFromIndex(3);
		Analytics.Instance.TutoStarts();
	}
}
