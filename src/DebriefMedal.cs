/*
 * Collects all medals of one area with one click. OnClick flags every medal under Area as clicked.
 * A coroutine then switches each medal to its end animation at 0.2 s intervals and credits their
 * summed XP and medals in one award.
 */
using UnityEngine;
using System.Collections;

public class DebriefMedal : MonoBehaviour
{
	public AreaBehavior Area;
	public SpriteAnimable AnimationStart;
	public SpriteAnimable AnimationEnd;
	public int XpWon;
	public int MedalsWon;

	private bool Clicked = false;
	
	public void OnClick()
	{
		if (Clicked)
		{
			return;
		}
		// Started before the flags are set because StartCoroutine runs up to the first yield at
		// once, and ProcessClick checks Clicked there. Hosting it on NetworkWrapper keeps it
		// running when OnAnimEnd destroys medals.
		NetworkWrapper.Instance.StartCoroutine(ProcessClick());
		DebriefMedal[] areaMedals = Area.transform.GetComponentsInChildren<DebriefMedal>();
		foreach (DebriefMedal medal in areaMedals)
		{
			medal.Clicked = true;
		}
		LevelCreation.Instance.DebriefMedalCount -= areaMedals.Length;
	}
	
	IEnumerator ProcessClick()
	{
		if (Clicked)
		{
			yield break;
		}
		int totalXPWon = 0;
		int totalMedalsWon = 0;
		DebriefMedal[] areaMedals = Area.transform.GetComponentsInChildren<DebriefMedal>();
		for (int i = 0; i < areaMedals.Length; ++i)
		{
			DebriefMedal m = areaMedals[i];
			m.Process();
			totalXPWon += m.XpWon;
			totalMedalsWon += m.MedalsWon;
			AudioController.Play("Gui_Macro_Medal_Pickup");
			yield return new WaitForSeconds(0.2f);
		}
		if ((totalMedalsWon != 0) || totalXPWon != 0)
		{
			NetworkWrapper.Instance.StartCoroutine(LevelCreation.Instance.AddPlayerXPAndCheckLevelUp(totalXPWon, 0, false));
			NetworkWrapper.Instance.StartCoroutine(LevelCreation.Instance.AddPlayerMoney(totalMedalsWon, 0, 0f, false));
		}
	}

	public void OnAnimEnd()
	{
		Destroy(gameObject);
	}
	
	private bool _processed;
	public void Process()
	{
		if (_processed)
		{
			return;
		}
		AnimationStart.enabled = false;
		AnimationEnd.enabled = true;
		_processed = true;
	}
}
