/*
 * On click, bumps the crown's scale and plays its selection sound.
 */
using UnityEngine;

public class Crown : MonoBehaviour
{
	public void OnClick()
	{
		GenericTool.TweenScaleBumpOneY (gameObject, Vector3.one, 0.3f, 1.5f, 0.9f, 0.9f);
		
		AudioController.Play("Gui_Macro_ColorSelect_CrownAnim");
	}
}
