/*
 * Drives one color's button on the color-war map: it tints itself from ColorID, fills profile
 * stars and league from the assigned Player, and on click starts the move into an attack. A click
 * disables every color button's colliders, then GotoAttackAnimation zooms onto this button and
 * fades, and chains into ExecuteAttack. ExecuteAttack loads the attack scene and waits on
 * m_levelLoaded, which only the LevelLoaded callback sets. It then hands the player to LevelAttack
 * and unloads the map scene. Player must be set before Initialize or OnClick do anything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ColorWarButton : MonoBehaviour
{
	public int ColorID;
	public GameObject ZoomDestination;
	
	public List<UISprite> TintedSprites;
	
	public GameObject AllyToken;
	public GameObject AllyHeart;
    public GameObject TargetToken;
	
	
	public GameObject Pastille;
	public GameObject MyColorIndic;
	public GameObject LoadingLabel;

	public SceneManager SceneLoader;
	public UILabel NameLabel;
	public UILabel EloLabel;
	public UILabel LevelLabel;	

	[HideInInspector]
	public NetworkPlayer Player;

	public UISprite SpriteLeague;
	public UISprite[] SpriteStars;
	private int m_allyIndex;
	private int m_targetIndex;

	private bool m_levelLoaded = false;
	private static bool s_loadLevel;

	/// <summary>
	/// Weight of the team color in the pastille tint; the rest is white.
	/// </summary>
	private float m_pastilleColorSaturation = 0.5f;


	#region Unity overrides
	private void Awake()
	{
		this.NameLabel.enabled = false;
		this.EloLabel.enabled = false;
		this.LevelLabel.enabled = false;
		this.NameLabel.transform.parent.gameObject.SetActive(false);
	}
	
	private void Start()
	{
		foreach (UISprite T in TintedSprites)
		{
			T.color = ColorTool.GetColorFromIndex(this.ColorID);
		}
		
		if (GameTools.Player == null)
		{
			// Creates a default local player so the ColorID comparisons below always have a player
			// to read.
			GameTools.Player = new NetworkPlayer("bob", string.Empty);
		}
		
		this.MyColorIndic.SetActive(ColorID == GameTools.Player.ColorID);
		
        // The player's own color cannot be attacked, so its pastille is hidden and its click
        // collider turned off.
        if (ColorID == GameTools.Player.ColorID)
        {
            this.Pastille.SetActive(false);
            this.collider.enabled = false;
        }
		
		// Example: red (1,0,0,1) at 0.5 gives (1,0.5,0.5,1), a paler tint of the team color.
		this.Pastille.GetComponent<UISprite>().color = ColorTool.GetColorFromIndex(ColorID) * m_pastilleColorSaturation + Color.white * (1.0f - m_pastilleColorSaturation);
	}
    
    public void ShowButtonComponent(bool show)
    {
        // GetComponentsInChildren also returns colliders on this object itself.
        Collider[] cols = this.GetComponentsInChildren<Collider>();

        foreach (Collider col in cols)
        {
            col.enabled = show;
        }
        
    }
	
	/////////////////////////////////////
	//HomeCanvas Elements for Profile
	/////////////////////////////////////

	
	internal void Initialize()
	{
		// With no Player, stars and league sprite keep their current state.
		if (this.Player != null)
		{
			int starCount = this.Player.GetStarCount();

			// Example: starCount 2 with three star sprites enables the first two and their first
			// child, hiding the third.
			for (int i = 0; i < SpriteStars.Length; i++)
			{
				this.SpriteStars[i].enabled = i < starCount;
                this.SpriteStars[i].transform.GetChild(0).gameObject.SetActive(i < starCount);
			}

			int leagueId = this.Player.PlayerLeagueID;
			// Leagues 0, 1 and 2 map to their own sprites; any other ID, negative included, uses
			// the fourth.
			if (leagueId == 0)
			{
				this.SpriteLeague.spriteName = "Ranking_Hexa_0001";
			}
			else if (leagueId == 1)
			{
				this.SpriteLeague.spriteName = "Ranking_Hexa_0002";
			}
			else if (leagueId == 2)
			{
				this.SpriteLeague.spriteName = "Ranking_Hexa_0003";
			}
			else
			{
				this.SpriteLeague.spriteName = "Ranking_Hexa_0004";
			}
		}
		
		return;
	}

	#endregion
	
	#region Methodes publiques

	public void OnClick()
	{
		// Buttons without an assigned player ignore clicks.
		if (this.Player == null)
		{
			return;
		}

		SkinMacroBuilder.SoldierSkin = this.Player.SoldierSkinName;
		Analytics.Instance.StartLoadingScreen(Analytics.LoadingScreenType.ColorToAttack);

		//Desactive les colliders de ce bouton
		foreach (BoxCollider box in this.GetComponents<BoxCollider>())
		{
			box.enabled = false;
		}

		//Desactive les colliders de toutes les couleurs
		for (int i = 0; i < 6; i++)
		{
			// Looks up the buttons named Color00 to Color05 so no second color can be clicked
			// during the transition.
			GameObject colorButton = GameObject.Find("Color0" + i);
			foreach (BoxCollider box in colorButton.GetComponents<BoxCollider>())
			{
				box.enabled = false;
			}
		}

		StartCoroutine(GotoAttackAnimation(this.Player));
	}

	private void LevelLoaded()
	{
		// Callback given to LoadScene; ExecuteAttack polls this flag to know the scene is ready.
		this.m_levelLoaded = true;
	}
	
	public void StartGoToAttackAnimation()
	{
		AudioController.Play("Gui_Macro_ColorSelect_Outro");
		ScoringLevel.MapScoringData = null;
		
		GameObject CWContainer = GameObject.Find ("ColorWarContainer");
		Vector3 distToZero = this.gameObject.transform.localPosition ;
		
		// Animation vers le zoom pour aller dans attack
		TweenPosition PosTween = TweenPosition.Begin(CWContainer, 0.5f, -distToZero);
		TweenOrthoSize OrthoSizeCamTween = TweenOrthoSize.Begin(this.SceneLoader.GetComponentInChildren<UICamera>().gameObject,0.5f,0.01f);
 	}
 	
 	private IEnumerator GotoAttackAnimation(NetworkPlayer player)
	{
		AudioController.Play("Gui_Macro_ColorSelect_Outro");
		ScoringLevel.MapScoringData = null;
		
		GameObject CWContainer = GameObject.Find ("ColorWarContainer");
		CWContainer.GetComponent<ColorwarContainer>().ResetButtonPosition();
		// Offset of the zoom target inside the container, so moving the container by its negative
		// centers that point.
		Vector3 distToZero = this.gameObject.transform.localPosition + this.ZoomDestination.transform.localPosition;
		
		TweenPosition PosTween = TweenPosition.Begin(CWContainer, 0.5f, -distToZero);
		TweenOrthoSize OrthoSizeCamTween = TweenOrthoSize.Begin(this.SceneLoader.GetComponentInChildren<UICamera>().gameObject,0.5f,0.01f);
		
		// The fade starts 0.3 s into the 0.5 s zoom, and the pastille darkens 0.3 s later.
		yield return new WaitForSeconds(0.3f);
		CameraFade.ShowFade(CameraFade.AnimationType.Fade) ;
		
		//fade in noir
		yield return new WaitForSeconds(0.3f);
		TweenColor.Begin(this.Pastille.transform.parent.gameObject,0.1f,Color.black);
	
		//Start new Attack
		StartCoroutine(ExecuteAttack(player));

	}
	
	
	public void TintAllyToken (int colorID)
	{
        this.AllyHeart.transform.parent.gameObject.SetActive(true);
		this.AllyHeart.GetComponent<UISprite>().color	= ColorTool.GetColorFromIndex(colorID);
	}

	
	//New Attack
	private  IEnumerator ExecuteAttack(NetworkPlayer player)
	{
		ScoringLevel.MapScoringData = null;
		SceneManager.ForcedAwake = false;
		
		//load scene LevelAttack additively with loading scene
		this.SceneLoader.LoadScene("LevelAttack", this.LevelLoaded);
		this.m_levelLoaded = false;
		
		//wait that everything is loaded	
		while (! this.m_levelLoaded)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		// These statics are set only after loading, so the loaded level reads the chosen player
		// when StartNewAttack runs.
		GameTools.EnemyColor = player.Color;
		
		//Transmet les infos a du code dans le parent
		LevelAttack.PlayerToAttack = player;
		LevelAttack.StartNewAttack();

		//start attack
		this.SceneLoader.UnloadScene("ColorWar");	
		this.SceneLoader.ActiveLoadedScene("LevelAttack");
	} 
	#endregion
}
