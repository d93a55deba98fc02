/*
 * Drives the difficulty picker that opens from an area's preview button. Initialize hides the
 * sibling TerritoryDifficultySelector buttons and the controls, and sets the preview icon. OnClick
 * then fills the buttons from the area's territory list, fans them out to the right and shows
 * Validate and Cancel after a delay. OnChangeSelection handles each pick, switching between the
 * Validate button and a purchase button, and CheckLocks redraws the lock icons and background
 * width. Reset tweens everything back and FinishReset deactivates it. The static CurrentArea,
 * CurrentDifficulty and LabelTitle hold the open picker's state for other classes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShowDifficultySelector : MonoBehaviour
{
	/// <summary>
	/// Horizontal spacing of the fanned-out buttons; button k ends at k * 90 to the right of the
	/// first button, and the training button ends 90 to its left.
	/// </summary>
	private const float DistanceBetweenButton = 90f;
	public static AreaBehavior						CurrentArea = null;
	public static int								CurrentDifficulty = 0; 
	public static GameObject						LabelTitle;
	
	
	public GameObject[]								DifficultiesStars;
	
	public GameObject								ValidateButton;
	public GameObject								CancelButton;
	public GameObject								TrainingButton;
	public GameObject								DifficultyBG;
	public GameObject[]								CurrentDifficultyStars;
	public GameObject								TerritoryPrice;
	public GameObject								TerritoryLock;
	private List<GameObject>						m_TerritoryLocks;

	public int[]									inlineWidths;
	public int[]									outlineWidths;
	
	private Vector3									m_startValideScale; 
	private Vector3									m_startCancelScale; 
	private int										m_teritoryDifficultyCount;
	
	void Start()
	{
		Initialize();
	}
	
	public void Initialize()
	{
		// Collects the selector buttons that are siblings of this object and starts them hidden.
		TerritoryDifficultySelector[] clones = transform.parent.GetComponentsInChildren<TerritoryDifficultySelector>();
		foreach (TerritoryDifficultySelector element in clones)
		{
			element.gameObject.SetActive(false);	
		}
		
		ValidateButton.SetActive(false);
		TrainingButton.SetActive(false);
		DifficultyBG.SetActive(false);
		
		CancelButton.SetActive(false);
		TerritoryPrice.SetActive(false);
		
		m_TerritoryLocks = new List<GameObject>();
		// Fills the list in reverse child order, so index 0 is child 1 and index 1 is child 0;
		// SetNLocks therefore shows child 1 first. CheckLocks and FinishReset rely on this list
		// holding exactly two entries.
		for (int i = 0; i < 2; i++)
		{
			m_TerritoryLocks.Add(TerritoryLock.transform.GetChild(1-i).gameObject);	
		}
		
		// Captured before any tween changes them, so ShowValidate can bump the buttons back to
		// their authored size.
		m_startValideScale = ValidateButton.transform.localScale;
		m_startCancelScale = CancelButton.transform.localScale;
		
		DifficultyBG.transform.Find("Inline_color").GetComponent<UISprite>().material.SetColor("_MyColor", GameTools.PlayerColor);
		
		
		// The owning AreaBehavior sits on this object's grandparent.
		GameObject myActiveArea = transform.parent.parent.gameObject;
		AreaBehavior area = myActiveArea.GetComponent<AreaBehavior>();
		
		TrainingButton.GetComponent<AttackMyselfButton>().Area = area;
		
		SetSpriteToPreview(area);
		
		// Without a collider this object gets no OnClick, so the picker cannot open while a
		// LevelAttack instance exists.
		if (LevelAttack.Instance != null)
		{
			Destroy(this.collider);
		}
	}
	
	void HideAllCosts()
	{
		foreach (var a in MacroLevelCommon.Instance.Areas)
		{
			a.CostSprite.SetActive(false);
		}
	}
	
	void SetSpriteToPreview(AreaBehavior area)
	{
		// Only SubId 1 to 4 change the icon; any other value leaves the previous sprite and logs
		// nothing.
		if (area.SubId == 1)
		{
			CurrentDifficultyStars[0].GetComponent<UISprite>().spriteName = GetSpriteNameFromDifficulty(1);
		}
		else
		if (area.SubId == 2)
		{
			CurrentDifficultyStars[0].GetComponent<UISprite>().spriteName = GetSpriteNameFromDifficulty(2);
		}
		else 
		if (area.SubId == 3)
		{
			CurrentDifficultyStars[0].GetComponent<UISprite>().spriteName = GetSpriteNameFromDifficulty(3);
		}
		else 
		if (area.SubId == 4)
		{
			CurrentDifficultyStars[0].GetComponent<UISprite>().spriteName = GetSpriteNameFromDifficulty(4);
		}
	}
	
	public void Reset()
	{
		// Reverses OnClick: stars get their default sprite and scale 1, every button slides back
		// onto the first one, and the controls shrink and fade.
		TerritoryDifficultySelector[] clones = transform.parent.GetComponentsInChildren<TerritoryDifficultySelector>();
		foreach (var star in DifficultiesStars)
		{
			star.GetComponent<UISprite>().spriteName = "Switch_Map_0002";
			star.transform.localScale = Vector3.one;
		}
		
		foreach (TerritoryDifficultySelector element in clones)
		{
			TweenPosition tween = TweenPosition.Begin(element.gameObject, 0.2f, clones[0].transform.localPosition);
		}
		
		TweenScale.Begin(ValidateButton, 0.2f, Vector3.zero);
		TweenScale.Begin(CancelButton, 0.2f, Vector3.zero);
		TweenPosition.Begin(TrainingButton, 0.2f, clones[0].transform.localPosition);
		TweenAlpha.Begin(DifficultyBG, 0.2f, 0f);		
		
		
		GameObject myActiveArea = transform.parent.parent.gameObject;
		AreaBehavior area = myActiveArea.GetComponent<AreaBehavior>();
		
		SetSpriteToPreview(area);
		
		// Reactivated so the 0.2 s fade can play; FinishReset deactivates it once that time has
		// passed.
		DifficultyBG.SetActive(true);
		StartCoroutine(FinishReset());
		// Re-enables the sprites that OnClick hid.
		Show();
	}
	
	IEnumerator FinishReset()
	{
		// Waits the same 0.2 s as the Reset tweens so objects are deactivated only after they have
		// finished collapsing.
		yield return new WaitForSeconds(0.2f);
		TerritoryDifficultySelector[] clones = transform.parent.GetComponentsInChildren<TerritoryDifficultySelector>();
		foreach (var element in clones)
		{
			element.gameObject.SetActive(false);
		}
		
		ValidateButton.SetActive(false);
		if (TerritoryPrice != null)
			TerritoryPrice.SetActive(false);
		CancelButton.SetActive(false);
		TrainingButton.SetActive(false);
		DifficultyBG.SetActive(false);
		for (var a = 0; a < 2; ++a)
		{
			m_TerritoryLocks[a].SetActive(false);
		}
	}
	
	IEnumerator DrawDiffTips()
	{
		// Removes any tips already shown before the new ones are drawn a second later.
		Destroy(GameObject.Find("DiffTipsRoot"));
		yield return new WaitForSeconds(1f);
		LevelCreation.Instance.DrawTips("DiffTipsRoot", 3, 0.2f, new string[]{
																"Tuto_57"	,
																"Tuto_58"			
															});
	}
	
	void OnClick()
	{
		
		//ANTI CRASH MACRO
		if (LevelCreation.Instance == null)
		{
			return;
		}
		
		// OnClick sets the state to ChooseDifficulty further down, so a second click while the
		// picker is open returns here.
		if (LevelCreation.Instance.State != LevelCreation.LevelCreationState.Normal)
			return;
			
		LevelCreation.Instance.SkipPlayerRewardCollection();
		PillagingPieceMacro.LockCollecting = true;
		Hide();
		AudioController.Play("Gui_Click_Gen");
		AudioController.Play("Gui_Macro_DiffiultyMap_Opening");
		StartCoroutine(DrawDiffTips());
		
		GameObject board = GameObject.Find("ExtendZonePosition");
		board.transform.parent.gameObject.SetActive(true);
		board.SetActive(true);
		LabelTitle = GameObjectExtension.Instantiate("Macro3/Feedbacks/LabelChooseDifficulty", Vector3.zero, Quaternion.identity) as GameObject;
		LabelTitle.transform.parent = board.transform;
		LabelTitle.transform.localPosition = Vector3.zero;
		
		LevelCreation.Instance.State = LevelCreation.LevelCreationState.ChooseDifficulty;
		GameObject myActiveArea = transform.parent.parent.gameObject;
		CurrentArea = myActiveArea.GetComponent<AreaBehavior>();
		// SubId is used as a 1-based index below, so it must lie between 1 and the length of
		// DifficultiesStars.
		CurrentDifficulty = CurrentArea.SubId;
		
		CurrentArea.HideButtons();
		
		HideAllCosts();
		
		foreach (var starPreview in CurrentDifficultyStars)
		{
			// Duration 0 makes the preview stars invisible at once.
			TweenAlpha.Begin(starPreview, 0f, 0f);
		}
		
		TerritoryChoice territories = TerritoriesManager.Instance.GetTerritoryChoice(CurrentArea.AreaId);
		m_teritoryDifficultyCount = territories.Territories.Count;
		// Button j takes territory j's difficulty and icon; DifficultiesStars needs at least as
		// many entries as the territory list.
		for (int j = 0; j < territories.Territories.Count; j++)
		{	
			DifficultiesStars[j].GetComponent<TerritoryDifficultySelector>().DifficultyViewer.spriteName = GetSpriteNameFromDifficulty(territories.Territories[j].Difficulty);
			DifficultiesStars[j].GetComponent<TerritoryDifficultySelector>().Difficulty = territories.Territories[j].Difficulty;
		}
		
		this.collider.enabled = false;
		
		foreach (var star in DifficultiesStars)
		{
			star.SetActive(true);	
		}
		
		CreationCameraUpdater.Instance.SetDestination(CurrentArea.GetCenterArea());
		CreationCameraUpdater.Instance.SetZoomDestination(1f);
		CreationCameraUpdater.DisableCamera = true;
		DisabledManager.Instance.DisableObject("ButtonAttack");
		
		GameObject frontUi = GameObject.Find("FrontUI");
		// Hides every FrontUI child except AnchorTopRight.
		for (var i = 0; i < frontUi.transform.childCount; ++i)
		{
			if(frontUi.transform.GetChild(i).gameObject.name != "AnchorTopRight")
				frontUi.transform.GetChild(i).gameObject.SetActive(false);
		}
		
		TerritoryDifficultySelector.CurrentEditedArea.Clear();
		TerritoryDifficultySelector.CurrentEditedArea.Add(CurrentArea.SubId, CurrentArea);
		
		// Runs after the stars were activated, so they are included in the result. With three
		// buttons the targets are 0, 90 and 180 units right of the first, each tween starting from
		// the first button's position.
		TerritoryDifficultySelector[] clones = gameObject.transform.parent.GetComponentsInChildren<TerritoryDifficultySelector>();
		int counter = 0;
		foreach (TerritoryDifficultySelector element in clones)
		{			
			TweenPosition tween = TweenPosition.Begin(element.gameObject, 0.2f, clones[0].transform.localPosition + new Vector3(DistanceBetweenButton, 0f, 0f) * counter);
			tween.from = clones[0].transform.localPosition;
			counter++;
			
			if (element.Difficulty == CurrentArea.SubId)
				continue;
			
			// GetComponents reads the button's own object, so each tween scales the button itself
			// to 1. The current difficulty is skipped because it is enlarged to 1.15 just after.
			UISprite[] sprites = element.gameObject.GetComponents <UISprite>();
			foreach (var sprite in sprites)
			{
				TweenScale tweenScale = TweenScale.Begin(sprite.gameObject, 0.2f, (1f) * Vector3.one);				
			}
		}

		DifficultiesStars[CurrentDifficulty - 1].GetComponent<UISprite>().spriteName = "Switch_Map_0010";
		TweenScale.Begin(DifficultiesStars[CurrentDifficulty - 1], 0.2f, 1.15f * Vector3.one);
		
		TweenAlpha.Begin(DifficultyBG, 0.2f, 1f);
		DifficultyBG.SetActive(true);
		TweenPosition tweenTrain = TweenPosition.Begin(TrainingButton, 0.2f, clones[0].transform.localPosition - new Vector3(DistanceBetweenButton, 0f, 0f));
		tweenTrain.from = clones[0].transform.localPosition;
		
		StartCoroutine(ShowValidate());
		CheckLocks();
	}
	
	/// <summary>
	/// Runs once per territory. Each pass sets both buttons' alpha to 0, waits 0.3 s, then fades
	/// and bumps them in, so with three territories they appear three times and settle at 0.9 s.
	/// With no territories they stay hidden.
	/// </summary>
	IEnumerator ShowValidate()
	{
		List<TerritoryDifficultySelector> cloneSelector = 
			GenericTool.GetComponentsInChildren<TerritoryDifficultySelector>(gameObject.transform.parent);
		for (int i = m_teritoryDifficultyCount - 1; i >= 0; --i)
		{
			TweenAlpha.Begin(ValidateButton, 0f, 0f);
			TweenAlpha.Begin(CancelButton, 0f, 0f);
			yield return new WaitForSeconds(0.3f);
			ValidateButton.SetActive(true);
			TweenAlpha.Begin(ValidateButton, 0.2f, 1f);
			GenericTool.TweenScaleBump(ValidateButton, m_startValideScale, 0.2f, 2f,
									   0.9f);
		
			CancelButton.SetActive(true);
			TweenAlpha.Begin(CancelButton, 0.2f, 1f);
			GenericTool.TweenScaleBump(CancelButton, m_startCancelScale, 0.2f, 2f,
									   0.9f);

			ValidateButton.collider.enabled = true;
			CancelButton.collider.enabled = true;
			// Lets the difficulty buttons accept clicks once the controls are shown.
			TerritoryDifficultySelector.DisableClick = false;
		}	
	}
	
	string GetSpriteNameFromDifficulty(int difficulty)
	{	
		// Maps 1 to 4 onto sprite suffixes 5 to 8, for example 3 gives "Switch_Map_0007". Any
		// other value logs an error and falls back to the difficulty 1 sprite.
		if (difficulty == 1 || difficulty == 2 || difficulty == 3 || difficulty == 4)
			return "Switch_Map_000" + (difficulty + 4);
		else 
		{
			Logger.LogError("difficulty error");
			return "Switch_Map_0005";
		}
	}
	
	public void OnChangeSelection(AreaBehavior area, AreaBehavior newArea, TerritoryInfos infos, bool needPop = true)
	{
		// A difficulty is playable when the player owns it or when both of its costs are zero. It
		// can be bought only when the difficulty below it is owned or free.
		bool owning = GameTools.Player.OwnTerritoryDifficulty(newArea.AreaId, infos.Difficulty) ||
					  (infos.MoneyCost == 0 && infos.StrongMoneyCost == 0);
		bool prevOwned = GameTools.Player.OwnTerritoryDifficulty(newArea.AreaId, infos.Difficulty - 1) ||
						 (infos.MoneyCost == 0 && infos.StrongMoneyCost == 0);
		CancelButton.SetActive(true);
		ValidateButton.SetActive(owning);
		
		//Update debug button if any
		TrainingButton.GetComponent<AttackMyselfButton>().Area = newArea;
		
		if (!owning)
		{
			// needPop lets a caller update the buttons without notifying LevelCreation of the
			// switch.
			if (needPop)
				LevelCreation.Instance.OnDifficultySwitched(newArea, area);
			if (prevOwned)
			{
				TerritoryPrice.SetActive(true);
				TerritoryPrice.collider.enabled = true;
				int cost = 0;
				// The strong cost takes precedence. MoneyCost 500 with StrongMoneyCost 0 shows
				// "500" with the weak currency icon, while a strong cost of 3 shows "3" with the
				// strong icon.
				bool isPowerUp = infos.StrongMoneyCost > 0;
				if (infos.StrongMoneyCost > 0)
					cost = infos.StrongMoneyCost;
				else
					cost = infos.MoneyCost;
				TerritoryPrice.transform.Find("text").GetComponent<UILabel>().text = cost.ToString();
				TerritoryPrice.transform.Find("Money").GetComponent<UISprite>().spriteName = 
					(!isPowerUp) ? "Weak_currency" : "Strong_currency";
				TerritoryPrice.GetComponent<LockTerritoryButton>().Info = infos;
				TerritoryPrice.GetComponent<LockTerritoryButton>().Area = newArea;
			}
			else if (TerritoryPrice != null)
				TerritoryPrice.SetActive(false);
		}
		else
		{
			if (TerritoryPrice != null)
				TerritoryPrice.SetActive(false);
			if (needPop)
				LevelCreation.Instance.OnDifficultySwitched(newArea, area);
		}
		LevelCreation.Instance.CheckTileArea(newArea, false);
		
		CheckLocks();
	}
	
	void CheckLocks()
	{
		// Counts owned difficulties from 0 to 4. With n owned, 4 - n locks are shown, so n = 2
		// shows both locks, n = 3 shows one, and n of 4 or more shows none.
		float n = 0;
		int i;
		for (i = 0; i < 5; i++)
		{
			if (GameTools.Player.OwnTerritoryDifficulty(CurrentArea.AreaId, i))
			{
				n++;
			}
		}
		
		SetNLocks(4-(int)n);
		
		//Update bg border size
		int inlineWidth = 0;
		int outlineWidth = 0;
		// Width slot by owned count: 2 uses slot 0, 3 uses slot 1 and 4 uses slot 2. Any other
		// count uses inline slot 3 with outline slot 2, so inlineWidths needs four entries and
		// outlineWidths three.
		if (n == 2)
		{
			inlineWidth = inlineWidths[0];
			outlineWidth = outlineWidths[0];
		}
		else if (n == 3)
		{
			inlineWidth = inlineWidths[1];
			outlineWidth = outlineWidths[1];
		}
		else if (n == 4)
		{
			inlineWidth = inlineWidths[2];
			outlineWidth = outlineWidths[2];
		}
		else
		{
			inlineWidth = inlineWidths[3];
			outlineWidth = outlineWidths[2];
		}
		
		DifficultyBG.transform.Find("Inline_color").GetComponent<UISprite>().width = inlineWidth;
		DifficultyBG.transform.Find("Outline_color").GetComponent<UISprite>().width = outlineWidth;
		
		
		foreach (var d in DifficultiesStars)
		{
			UISprite sprite = d.transform.GetChild(0).GetComponent<UISprite>();
			int diff = d.GetComponent<TerritoryDifficultySelector>().Difficulty;
			// A button whose difficulty is at least n gets the "_off" sprite; with n = 2,
			// difficulty 1 stays lit while 2, 3 and 4 are dimmed.
			if (diff >= n)
			{
				sprite.spriteName = GetSpriteNameFromDifficulty(diff) + "_off";
			}
			else
			{
				sprite.spriteName = GetSpriteNameFromDifficulty(diff);
			}
		}
	}
	
	void SetNLocks(int i)
	{
		// Activates the first i locks and hides the rest; an i of 0 or less hides them all.
		for (int j = 0; j < m_TerritoryLocks.Count; j++)
		{
			if (j < i)
			{
				m_TerritoryLocks[j].SetActive(true);
			}
			else
			{
				m_TerritoryLocks[j].SetActive(false);
			}
		}
	}
	/// <summary>
	/// Public and static so other code can restore the cost markers that OnClick hides.
	/// </summary>
	public static void ShowAllCosts()
	{
		foreach (var a in MacroLevelCommon.Instance.Areas)
		{
			a.CostSprite.SetActive(true);
		}
	}
	
	void Hide()
	{
		// GetComponentsInChildren includes this object's own sprite, so the preview button
		// disappears along with its children.
		UISprite[] sp = GetComponentsInChildren<UISprite>();
		foreach (var s in sp)
		{
			s.enabled = false;
		}
	}
	void Show()
	{
		UISprite[] sp = GetComponentsInChildren<UISprite>();
		foreach (var s in sp)
		{
			s.enabled = true;
		}
	}
}
