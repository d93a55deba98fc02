/*
 * Shows the player's life and damage gain on a level-up. Initialize fills the labels with
 * previous-level values and the gain, and PlayNewValue then moves them to the current values while
 * the soldier plays Happy. Initialize must run first, because PlayNewValue uses the values it
 * caches, and both need GameTools.Player set.
 */
using UnityEngine;
using System.Collections;

public class NewStatsPanel : MonoBehaviour 
{

	public UILabel			LabelLife;
	public UILabel			LabelDamage;
	public UILabel			LabelLifeBonus;
	public UILabel			LabelDamageBonus;
	
	public UISprite[]		SpritesToColor;
	
	public SpriteAnimable	Soldier;
	
	private int				m_previousLevelLife;
	private int				m_previousLevelDamage;
	private int				m_levelLife;
	private int				m_levelDamage;
	
	internal void Initialize()
	{
		foreach (UISprite sprite in SpritesToColor)
			sprite.color = GameTools.Player.Color;
		
		// Gains compare stats at Level - 1 and Level; for example, life of 100 then 120 shows
		// "100" and "+ 20".
		m_previousLevelLife		= PlayerProgression.GetLife(GameTools.Player.Level - 1);
		m_levelLife				= PlayerProgression.GetLife(GameTools.Player.Level);
		
		
		m_previousLevelDamage	= PlayerProgression.GetDamage(GameTools.Player.Level - 1);
		m_levelDamage			= PlayerProgression.GetDamage(GameTools.Player.Level);
		
		LabelLife.text			= m_previousLevelLife.ToString();
		LabelDamage.text		= m_previousLevelDamage.ToString();
		
		LabelLifeBonus.text		= "+ " + (m_levelLife - m_previousLevelLife).ToString();
		LabelDamageBonus.text	= "+ " + (m_levelDamage - m_previousLevelDamage).ToString();
		
		LabelDamageBonus.color	= GameTools.PlayerColor;
		LabelLifeBonus.color	= GameTools.PlayerColor;
	}
	
	internal void PlayNewValue()
	{
		StartCoroutine(PlayNewValueIEnumerator());
	}
	
	IEnumerator PlayNewValueIEnumerator()
	{
		Soldier.PlayAnimation("Happy");
		
		// Each main label gets a TweenTextValue from the previous-level number to the current one.
		TweenTextValue.Begin(LabelLife.gameObject, 0.6f, m_previousLevelLife, m_levelLife, "{0}");
		TweenTextValue.Begin(LabelDamage.gameObject, 0.6f, m_previousLevelDamage, m_levelDamage, "{0}");
		
		// The bonus labels turn white, lose their effect style and fade to alpha 0.4 over 0.2 s.
		LabelDamageBonus.color  				= Color.white;
		LabelLifeBonus.color					= Color.white;
		LabelDamageBonus.effectStyle			= UILabel.Effect.None;
		LabelLifeBonus.effectStyle				= UILabel.Effect.None;
		
		TweenAlpha.Begin(LabelDamageBonus.gameObject, 0.2f, 0.4f);
		TweenAlpha.Begin(LabelLifeBonus.gameObject, 0.2f, 0.4f);
		
		// From the start: Happy at 0, 0.4 and 0.8 s, with BumpNumbers on this panel at 0.6 s.
		yield return new WaitForSeconds(0.4f);
		
		Soldier.PlayAnimation("Happy");
		
		yield return new WaitForSeconds(0.2f);
		
		GetComponent<SpriteAnimable>().PlayAnimation("BumpNumbers");
		
		yield return new WaitForSeconds(0.2f);
		
		Soldier.PlayAnimation("Happy");
	}
	
	internal void HideNewValue()
	{
		// Hides only the bonus labels; the main values stay visible.
		LabelDamageBonus.enabled	= false;
		LabelLifeBonus.enabled		= false;
	}
	
}
