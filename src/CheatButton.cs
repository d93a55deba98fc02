/*
 * On start, grants cheat money through a shared XpAndLevelDebug and keeps this button active.
 */
using UnityEngine;


public class CheatButton : MonoBehaviour 
{
    static private XpAndLevelDebug xpbug = new XpAndLevelDebug();

	void Start () 
    {
        xpbug.CheatMoneyGold();
        gameObject.SetActive(true);
	}
	void Update () 
    {
	}

    public void OptionMenu() 
    {

    }
}
