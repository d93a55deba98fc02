/*
 * Switches the translation to extention and saves it as PlayerPrefs "Lang".
 */
using UnityEngine;

public class LangageManager : MonoBehaviour {
	
	public string extention;
	
	public void  ChangeLangage()
	{
		TranslationBase.Instance.ChangeLangage(extention);
		PlayerPrefs.SetString("Lang" , extention);
	}
}
