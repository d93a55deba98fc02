using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
/// <summary>
/// Script controlant l'animation d'un bar du chart
/// </summary>
public class ChartBar : MonoBehaviour {

	#region Variables publiques
	public int ColorIndex;

	//Composants du bar
	public UISprite SpriteOutline;
	public UISprite SpriteFront;
	public UISprite SpriteBackground;
	
	//Resultats associés au bar
	public ColorWarResult Result;
	
	//Anim associers a  la bar
	public UISprite[] Soldiers;
	public UISprite[] SoldiersColor;
	public UISprite   CharRank;
	public UILabel    LabelRank;

	public GameObject RankParent;

	//Cadeaux associes a la bar
	public UISprite[] Gifts;
	#endregion
	
	#region Variables privees
	//Nombre de chose a afficher par classement 
	private int[] RewardsCountByRank = new int[]{8,5,4,3,2,1};

	//Variable stockant le palier actuellement affiche
	private int m_stepAdded = 0;
	#endregion

	#region Methode unity overridees
	private void Awake()
	{
		SpriteFront.color    = ColorTool.GetColorFromIndex(ColorIndex);
		SpriteOutline.color  = ColorTool.GetColorFromIndex(ColorIndex);
		LabelRank.color      = ColorTool.GetColorFromIndex(ColorIndex);
		CharRank.color       = ColorTool.GetColorFromIndex(ColorIndex);
		CharRank.alpha		 = 0;
		LabelRank.alpha		 = 0;
		
		for(int i = 0; i < SoldiersColor.Length; i++){
			SoldiersColor[i].color = ColorTool.GetColorFromIndex(ColorIndex);
			SoldiersColor[i].enabled = false;
			SoldiersColor[i].enabled = true;
		}

		for(int i = 0; i < Gifts.Length; i++){
			Gifts[i].gameObject.SetActive(false);
		}
	}
	#endregion
	
	#region Methodes coroutines
	/// <summary>
	/// Coroutine executant l'animation d'ajout d'un palier au requis de palier 
	/// </summary>
	/// <returns> The step. </returns>
	/// <param name="heightsByStep">Heights by step.</param>
	public IEnumerator AddStep(int[] heightsByStep)
	{
		//Recupere le nb d'element a debloquer par rapport au classement dans le tournoi
		int countRewardsToDisplay = this.RewardsCountByRank[Result.Rank];

		//On evalue le nouveau nb d'element
		//	Si le nb depasse le nb total d'element a afficher, on n'ajout pas de palier
		if (countRewardsToDisplay + m_stepAdded < heightsByStep.Length) {
			//on ajoute un palier a afficher
			m_stepAdded++;
		}
		//On rajoute le nb de palier a afficher en fonction du classement
		countRewardsToDisplay += m_stepAdded;

		//Hauteur de la barre pour ce classement
		int height = heightsByStep[countRewardsToDisplay-1]; 
		
		//Si le nb de palier est inferieur ou egal au nb d'element de recompense dispo
		if (m_stepAdded <= heightsByStep.Length){
			//J'execute l'anim d'ajustement de palier
			yield return StartCoroutine(AnimationHeight(height,0.3f));
		}
	}
	
	/// <summary>
	/// Grows the front, outline, shadow, soldiers and rank marker to the given height in the given
	/// time, then fades the rank in over 0.2 s; it returns at once and does not wait for the
	/// tweens.
	/// </summary>
	private IEnumerator AnimationHeight(int height, float timer)
	{
		// Rank is zero-based, so rank 0 is shown as "1".
		LabelRank.text = (this.Result.Rank +1).ToString();

		//Curve constantes
		float firstKeyframeHeightPercent = 0.5f;
		float firstKeyframeVeloPercent = 0.85f;
		
		//Anim du panel
		TweenHeight chartBarHeight = TweenHeight.Begin(this.SpriteFront,timer,height);
		chartBarHeight.ignoreTimeScale = false;		
		// Adds a key at half time with value 0.85, so the bar covers 85% of its growth in the
		// first half and then slows down.
		chartBarHeight.animationCurve.AddKey(firstKeyframeHeightPercent,firstKeyframeVeloPercent);
		// Removes the key at index 2 of the curve after the 0.5 key is added; the code relies on
		// this index, so changing the key added above shifts which key is removed.
		chartBarHeight.animationCurve.RemoveKey(2);
		// Puts back an end key at (1,1) with flat tangents so the tween always ends exactly on the
		// target height.
		chartBarHeight.animationCurve.AddKey(new Keyframe(1.0f,1.0f,0.0f,0.0f));
		
		//Anim de l'outline du panel
		TweenHeight tweenchartBarOutlineHeight = TweenHeight.Begin(this.SpriteOutline,timer,height);
		tweenchartBarOutlineHeight.ignoreTimeScale = false;		
		tweenchartBarOutlineHeight.animationCurve.AddKey(firstKeyframeHeightPercent,firstKeyframeVeloPercent);
		tweenchartBarOutlineHeight.animationCurve.RemoveKey(2);
		tweenchartBarOutlineHeight.animationCurve.AddKey(new Keyframe(1.0f,1.0f,0.0f,0.0f));

		//Anim de l'ombre a l'interieur du panel
		TweenHeight tweenchartBarbackgroundHeight = TweenHeight.Begin(this.SpriteBackground,timer,height);
		tweenchartBarbackgroundHeight.ignoreTimeScale = false;		
		tweenchartBarbackgroundHeight.animationCurve.AddKey(firstKeyframeHeightPercent,firstKeyframeVeloPercent);
		tweenchartBarbackgroundHeight.animationCurve.RemoveKey(2);
		tweenchartBarbackgroundHeight.animationCurve.AddKey(new Keyframe(1.0f,1.0f,0.0f,0.0f));

		//Anim des soldats a l'inetrieur du panel
		for (int i = 0; i < this.Soldiers.Length; i++) {
			// Soldiers sit 16 units above the bar top, keeping their own x and z.
			TweenPosition tweenSoldierPosition = TweenPosition.Begin(this.Soldiers[i].gameObject,timer,
				new Vector3(this.Soldiers[i].transform.localPosition.x,height+16,this.Soldiers[i].transform.localPosition.z));
			tweenSoldierPosition.ignoreTimeScale = false;		
			tweenSoldierPosition.animationCurve.AddKey(firstKeyframeHeightPercent,firstKeyframeVeloPercent);
			tweenSoldierPosition.animationCurve.RemoveKey(2);
			tweenSoldierPosition.animationCurve.AddKey(new Keyframe(1.0f,1.0f,0.0f,0.0f));
		}

		// The rank marker goes 45 units below the bar top, so it stays inside the bar.
		TweenPosition tweenRankPosition = TweenPosition.Begin(this.CharRank.gameObject,timer,
		                                                              new Vector3(this.CharRank.transform.localPosition.x,height-45,this.CharRank.transform.localPosition.z));
		tweenRankPosition.ignoreTimeScale = false;		
		tweenRankPosition.animationCurve.AddKey(firstKeyframeHeightPercent,firstKeyframeVeloPercent);
		tweenRankPosition.animationCurve.RemoveKey(2);
		tweenRankPosition.animationCurve.AddKey(new Keyframe(1.0f,1.0f,0.0f,0.0f));
		
		TweenAlpha tweenMedalAppear = TweenAlpha.Begin(this.CharRank.gameObject,0.2f,1.0f);
		tweenMedalAppear.ignoreTimeScale = false;
		
		tweenMedalAppear = TweenAlpha.Begin(this.LabelRank.gameObject,0.2f,1.0f);
		tweenMedalAppear.ignoreTimeScale = false;

		yield break;
	}
	
	public IEnumerator PlayAnimation(int[] heightsByStep)
	{
		//Recupere le nb d'element a debloquer par rapport au classement dans le tournoi
		int countRewardsToDisplay = this.RewardsCountByRank[Result.Rank];

		//On rajoute le nb de palier a afficher en fonction du classement
		countRewardsToDisplay += m_stepAdded;

		//Hauteur de la barre pour ce classement
		int height =  heightsByStep[countRewardsToDisplay-1]; 
		
		//Temps que mettra la barre a s'etendre selon la victoire/defaite dans le tournoi
		float time = (6  - this.Result.Rank) * 0.15f;
		// Rank 0 gets 0.9 to 1.1 s and rank 5 gets 0.15 to 0.35 s, so better ranks grow for
		// longer, with a random offset so bars do not move in step.
		float timer = UnityEngine.Random.Range(time,time+0.2f);
		
		//Animation d'ajustement de la barre (palier)
		yield return StartCoroutine(AnimationHeight(height,timer));
	}

	public IEnumerator ShowGift()
	{
		//Recupere le nb d'element a debloquer par rapport au classement dans le tournoi
		int countRewardsToDisplay = this.RewardsCountByRank[Result.Rank];
		
		//On rajoute le nb de palier a afficher en fonction du classement
		countRewardsToDisplay += m_stepAdded;
		// Caps the count at 10 because the lookup below only has keys 1 to 10; a count of 0 or
		// above 10 without this cap would throw KeyNotFoundException.
		countRewardsToDisplay = Math.Min(10,countRewardsToDisplay); // le nb de recompense doit etre entre 1 et 10

		//Recupre le nb d'elements a afficher en fonction du classement
		Dictionary<int,int> RewardsPerRank = new Dictionary<int, int>();
		// Maps the unlocked step count to the number of gift icons shown, for example 7 steps give
		// 5 icons.
		RewardsPerRank.Add(10,6);
		RewardsPerRank.Add(9,6);
		RewardsPerRank.Add(8,6);
		RewardsPerRank.Add(7,5);
		RewardsPerRank.Add(6,4);
		RewardsPerRank.Add(5,4);
		RewardsPerRank.Add(4,3);
		RewardsPerRank.Add(3,2);
		RewardsPerRank.Add(2,2);
		RewardsPerRank.Add(1,1);

		// Gifts are only filled when the scene singleton exists; the curtain animation below still
		// runs without it.
		if (ColorWarScene.Instance != null)
		{
			//recupere le nb de recompenses a afficher
			int RewardsToDisplay = RewardsPerRank[countRewardsToDisplay];
			
			//on met a jour l'affichage pour chacun des elements recompenses
			for (int i = 0; i< RewardsToDisplay; i++)
			{
				//active le gameObject reprenant les recompenses pour ce rang
				this.Gifts[i].gameObject.SetActive(true);
				//recupere la recompense depuis le scriptable object
				ColorWarReward rew = ColorWarScene.Instance.Rewards[(countRewardsToDisplay - i) - 1] ;
				//applique le sprite
				this.Gifts[i].spriteName = rew.Texture;
				//deplace l'element pour suivre le nb maximal d'elements
				this.Gifts[i].transform.localPosition = new Vector3(0,-25+((RewardsToDisplay)*50)-(i*50),0);
			}
			
			//Desactive les elements restants
			for (int i = RewardsToDisplay; i < this.Gifts.Length; i++)
			{
				this.Gifts[i].gameObject.SetActive(false);
			}
		}
		
		//on efface les informations
		this.RankParent.SetActive(false);

		//on fait tourner le panel
		TweenRotation RemoveCurtainRot = TweenRotation.Begin(this.SpriteFront.gameObject,0.8f,Quaternion.Euler(0,0,-14));
		RemoveCurtainRot.ignoreTimeScale = false;
		TweenAlpha RemoveCurtainFade = TweenAlpha.Begin(this.SpriteFront.gameObject,0.6f,0);
		RemoveCurtainFade.ignoreTimeScale = false;
		// The front is rotated, faded and shrunk to 20 at the same moment, so it looks like a
		// curtain falling away to show the gifts.
		TweenHeight tweenchartBarHeight = TweenHeight.Begin(this.SpriteFront,0.6f,20);
		tweenchartBarHeight.ignoreTimeScale = false;		
		
		
		AudioController.Play("Gui_WarReward_CurtainRemoving");
		
		yield break;
	}
	#endregion
}
