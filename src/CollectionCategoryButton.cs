/*
 * Category tab for the collection grid: pressing it shows its category in Grid and plays a focus
 * sound, and it tints two decorations with the player colour once the player exists. The progress
 * bar and new-card indicator are filled from Grid, and SetActive raises or lowers the sprites'
 * draw depths.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CollectionCategoryButton : MonoBehaviour
{
	public CollectionCategory	Category;
	public GridCollection		Grid;
	public UISprite				Thumbnail;
	public UISprite				Deco1;
	public UISprite				Deco2;
	public UISprite				DecoCenter;
	public UISprite				DecoPastille;
	public UISprite				Outline;

	public UISlider				progressBar;

	public GameObject			UnlockedItemIndicator;

    public float                FillingRatio;

	public void OnEnable() {
		StartCoroutine(SetPastilleColor());
	}
	IEnumerator SetPastilleColor() {
		
		while (GameTools.Player == null){
			yield return new WaitForSeconds(0.5f);
		}
		DecoPastille.color = GameTools.PlayerColor;
		Deco2.color = GameTools.PlayerColor;
		
	}

	/// <summary>
	/// Acts only on press-down; the release call passes false.
	/// </summary>
	public void OnPress(bool pressed) {
		if (!pressed) return;
		Grid.ShowCategory(Category);
        AudioController.Play("Gui_TechTree_Slot_Focus");
	}

	public void VerifyUnlockedCollection() {
		UnlockedItemIndicator.SetActive(Grid.HasJustUnlockedCard(Category));
        UpdateProgress();
	}

    public void UpdateProgress()
    {
        FillingRatio = Grid.GetFillingRatio(Category);
        progressBar.value = FillingRatio;
    }

	public void SetActive(bool active) {
		// Active and inactive depths keep the same stacking: Outline under Thumbnail, under Deco1
		// and Deco2, under DecoCenter, under DecoPastille.
		Thumbnail.depth = (!active) ? 93 : 604;
		Deco1.depth = (!active) ? 95 : 605;
		Deco2.depth = (!active) ? 95 : 605;
		DecoCenter.depth = (!active) ? 96 : 608;
		DecoPastille.depth = (!active) ? 97 : 609;
		Outline.depth = (!active) ? 92 : 602;
	}
}
