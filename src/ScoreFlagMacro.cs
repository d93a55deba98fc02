/*
 * Holds a label and a flag sprite for other code to set.
 */
using UnityEngine;

public class ScoreFlagMacro : MonoBehaviour 
{
	public UILabel Label; 
	public UISprite Flag;
}
