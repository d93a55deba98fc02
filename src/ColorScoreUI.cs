using System;
using UnityEngine;

/// <summary> Score box of the score summary in color war. </summary>
public class ColorScoreUI : MonoBehaviour, IComparable<ColorScoreUI>
{
	#region Publics members

	/// <summary> Label to edit to set the score. </summary>
	public UILabel LabelScore;

	/// <summary> BG color of the box. </summary>
	public UISprite BGColor;

	/// <summary> Score set to the box. </summary>
	public int Score = 0;

	/// <summary> Sorting color index. </summary>
	public int SortingColorIndex;

	/// <summary> Score Animation </summary>
	public SpriteAnimable ScoreAnimation;
	
	/// <summary> Label to display star nb if some stars were gained. </summary>
	public UILabel LabelPoints;
	
	/// <summary> Small cup for winners TOP 3 of 1st round of ColorWar </summary>
	public GameObject LittleCrown;
	
	/// <summary> Big cup for the 1st winners of 1st round of ColorWar </summary>
	public GameObject BigCrown;
	
	/// <summary> Gift sprite. </summary>
	public UISprite GiftSprite;

	/// <summary> color of life bar/player </summary>
	public int ColorIndex;

	#endregion

	private static int s_currentDebugSupportBonusIndex;

	#region Unity overrides

	#endregion

	/// <summary>
	/// Equal scores with different colours, where neither is the bonus colour, fall through and
	/// return 0, so they keep no fixed order between them.
	/// </summary>
	public int CompareTo (ColorScoreUI other)
	{
		// With an equal score, the box holding the bonus support colour sorts after the other one.
		if (Score == other.Score)	{
			// if same score, check if same color
			if(ColorIndex == other.ColorIndex){
				return 0;
			}
			
			// if not same color and one color is the optionnal bonus color
			// put it upper in the sorted list
			if(ColorWarState.CurrentBonusSupportColor == ColorIndex){
				//place lower than other because of highest gap
				return 1;
			}
			// Mirrors the case above so the comparison stays symmetric.
			if(ColorWarState.CurrentBonusSupportColor == other.ColorIndex){
				//place lower than other because of highest gap
				return -1;
			}

		}
		
		// default order by descending score
		return -Score.CompareTo(other.Score);
	}
	
	/// <summary> Show that this player get a gift for his score. </summary>
	public void SetGift()
	{
		GiftSprite.gameObject.SetActive(true);
		GiftSprite.color = this.BGColor.color;
	}
	
	private void CheatSupportBonus ()
	{
	}
	
	/// <summary> Returns the informations correspondig to a bonus. </summary>
	public ColorWarBonusSupportInformations GetBonusSupportInformations(ColorWarState.ColorWarBonusSupport bonus)
	{
		// Needs an object named "BonusRoll" with a ColorWarBonusRoll in the scene, otherwise r is
		// null and this throws.
		GameObject r = GameObject.Find("BonusRoll");
		ColorWarBonusRoll roll = r.GetComponent<ColorWarBonusRoll>();
		
		foreach(ColorWarBonusSupportInformations info in roll.SupportBonusInformations)
		{
			if (info.BonusType == bonus)
			{
				return info;
			}
		}
		
		// When the bonus type is not listed, a default-built entry is returned, not null.
		return new ColorWarBonusSupportInformations();
	}

	public void ShowBonus ()
	{
		// Instantiate the windows which will see it, hide it and destroy it
		ColorwarContainer total = UnityEngine.Object.FindObjectOfType<ColorwarContainer>();
		ColorWarBonusRoll bonusRoll = UnityEngine.Object.FindObjectOfType<ColorWarBonusRoll>();
		
		// Both container and bonus roll are looked up by type, and container must exist or this
		// throws.
		var prefabBonusPreview = UnityEngine.Object.Instantiate(total.PrefabBonusPreview, Vector3.zero, Quaternion.identity) as GameObject;
		var bonusWindow = prefabBonusPreview.GetComponent<ColorWarBonusWindow>();
		
		bonusWindow.IsMyBonus = false;
		bonusWindow.Color = BGColor.color;
		bonusWindow.BonusSupport = new ColorWarBonusSupportInformations[1];
		bonusWindow.BonusSupport[0] = ColorWarState.GetSupportBonus();
		
		GenericTool.SetParentNGUI (prefabBonusPreview, total.AnchorTop.gameObject);
		// Placed 35 units under the top anchor after it has been reparented, so the offset is
		// relative to that anchor.
		prefabBonusPreview.transform.localPosition = new Vector3 (0, -35, 0);
		prefabBonusPreview.SetActive(true);
	}
}
