/*
 * Shows a paged tutorial popup: on start it fades in a grey backdrop, then pops the panel in with
 * a sound and shows step 0. Clicks advance one page, the SetPage methods jump straight to a page,
 * and Close flags TutoSeen and destroys the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ColorWarTutoPopup : MonoBehaviour {

	readonly Color ActiveColor = Color.white;
	readonly Color InactiveColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);

	/// <summary>
	/// Static, so one closed popup marks it for every instance.
	/// </summary>
	public static bool TutoSeen;


	public GameObject CloseButton;
	public GameObject Grey;
	public GameObject RootPanel;
	public GameObject TimerLabels;

	byte m_currentIndex;

	public List<UISprite> StepIndicatorsList = new List<UISprite>();
	public List<GameObject> StepsList = new List<GameObject>();

	// Use this for initialization
	void Start()
	{
		// The coroutine runs up to its first wait before the scale is zeroed, so the panel stays
		// hidden until its bump tween starts 0.3 seconds later.
		StartCoroutine(OpenningCoroutine());
		RootPanel.transform.localScale = Vector3.zero;

		StepsList[m_currentIndex].SetActive(true);
		StepIndicatorsList[m_currentIndex].color = ActiveColor;
	}

	IEnumerator<object> OpenningCoroutine()
	{
		Grey.GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0f);
		TweenAlpha.Begin(Grey, 0.2f, 1f);

		yield return new WaitForSeconds(0.3f);

		TweenAlpha.Begin(RootPanel, 0.05f, 1f);
		GenericTool.TweenScaleBump(RootPanel, Vector3.one, 0.2f, 1.2f, 0.94f);
		AudioController.Play("Gui_Menu_Opening_Gen");
	}


	public void OnClick()
	{
		SetNextTutorialStep();
	}

	public void Close()
	{
		TutoSeen = true;
		AudioController.Play("Gui_Menu_Closing_Gen");
		Destroy(this.gameObject);
	}


	public void SetPage1()
	{
		SetCurrentPage(0);
	}

	public void SetPage2()
	{
		SetCurrentPage(1);
	}

	public void SetPage3()
	{
		SetCurrentPage(2);
	}

	public void SetPage4()
	{
		SetCurrentPage(3);
	}


	void SetNextTutorialStep()
	{
		SetCurrentPage((byte)(m_currentIndex + 1));
	}

	/// <summary>
	/// Out-of-range pages are ignored, so a click on the last page does nothing and the close
	/// button, shown on reaching it, is the way out. Timer labels appear from the second page on.
	/// </summary>
	void SetCurrentPage(byte index)
	{
		if (index >= StepsList.Count)
			return;

		StepsList[m_currentIndex].SetActive(false);
		StepIndicatorsList[m_currentIndex].color = InactiveColor;

		m_currentIndex = index;

		StepsList[m_currentIndex].SetActive(true);
		StepIndicatorsList[m_currentIndex].color = ActiveColor;
		if (m_currentIndex == StepsList.Count - 1)
		{
			CloseButton.SetActive(true);
		}

		TimerLabels.SetActive(m_currentIndex > 0);
		AudioController.Play("Gui_TechTree_Slot_Focus");

	}
}
