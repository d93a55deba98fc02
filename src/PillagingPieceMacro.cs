/*
 * Shows a pile of piece sprites on a tile and turns a click on it into a collection. Start shows
 * the first PiecesCount sprites, gives the click animation a random swing amplitude, and stacks
 * sprite depths by area and tile position. OnClick plays the animation, reports the collection,
 * respawns the tile's item if there is one, and starts a coroutine on LevelCreation that adds the
 * money. A static counter of running collections keeps MenusManager.IsUsed true until the last one
 * finishes, and Initialize resets that counter.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

public class PillagingPieceMacro : MonoBehaviour {
	public UISprite[] Visuals;
	[HideInInspector]
	public int PiecesCount;
	[HideInInspector]
	public int CircleIndex;
	[HideInInspector]
	public AreaBehavior Area;
	[HideInInspector]
	public int TileID;
	[HideInInspector]
	public int AdditionalDepth;
    public SpriteAnimable SpriteAnimable;
    /// <summary>
    /// When set, OnClick ignores clicks entirely.
    /// </summary>
    public static bool LockCollecting;

    /// <summary>
    /// Number of collections whose money coroutine has not finished yet, shared by all pieces.
    /// </summary>
    static private int s_playingAnimationCount;

    static public void Initialize()
    {
        s_playingAnimationCount = 0;
    }

	// Use this for initialization
	void Start ()
	{
		int i=0;
		
		foreach(UISprite sprite in Visuals)
		{
			// Sprites beyond PiecesCount are hidden. For example, PiecesCount 2 with four visuals
			// shows only the first two.
			sprite.enabled = (i<PiecesCount);
			i++;
		}

		{
			// The integer overload gives -15 to 14. Values with a size below 5 are pushed out to 5
			// with their sign, so -3 becomes -5, and 0 becomes 5 because Mathf.Sign(0) is 1.
			float factor = UnityEngine.Random.Range(-15,15);
			if(Math.Abs(factor) < 5.0f)
			{
				factor = Mathf.Sign(factor) * 5.0f;
			}
			// A single piece animates the first sprite with Click1. Larger piles animate their top
			// sprite with Click0, and piles of 2 or 3 get their own durations.
			if(PiecesCount == 1)
			{
                SpriteAnimable.GetAnimation("Click1").GetAnimablePart(Visuals[0].gameObject).Angle.Amplitude = factor;
			}
			else
			{
                SpriteAnimable.GetAnimation("Click0").GetAnimablePart(Visuals[PiecesCount - 1].gameObject).Angle.Amplitude = factor;
			}
			

            if (PiecesCount == 2)
            {
                SpriteAnimable.GetAnimation("Click0").AnimDuration = 0.7f;
            }
            else if (PiecesCount == 3)
            {
                SpriteAnimable.GetAnimation("Click0").AnimDuration = 0.75f;
            }
			
            SetDepth();
		}
	}

    /// <summary>
    /// Depth is 4096 minus the area's y minus the tile's y, plus AdditionalDepth. Each following
    /// sprite gets one more, so later pieces draw above earlier ones. Returns early when no Area is
    /// set.
    /// </summary>
    void SetDepth()
    {
        if (Area == null)
        {
            return;
        }
        TileMacro tileMacro = Area.GetTileMacro(TileID);
        int tileFactor, areaOrderedFactor, coinFactor;
        Vector3 tilePos = tileMacro.transform.localPosition;
        tileFactor = -(int)tilePos.y;

        areaOrderedFactor = -(int)Area.transform.localPosition.y + tileFactor + 4096 + AdditionalDepth;

        coinFactor = 0;
        foreach (UISprite sprite in Visuals)
        {
            sprite.depth = areaOrderedFactor + coinFactor;
            ++coinFactor;
        }
    }
	
	public void OnClick()
	{
		if(LockCollecting)
		{
			return;
		}
		
		if(LevelCreation.Instance == null)
		{
			return;
		}
		
		//Lock all pillage pieces animation
        if (s_playingAnimationCount == 0)
        {
            if (MenusManager.Instance.IsUsed == true)
            {
                return;
            }
            MenusManager.Instance.IsUsed = true;
        }
		
		AudioController.Play("Gui_Macro_Pickup_GoldCoin"); 
        s_playingAnimationCount++;

        Analytics.Instance.CollectCoins(Area.AreaId, Area.SubId, Area.OrderId);
		NetworkWrapper.Instance.GetMyPieces(Area.AreaId,CircleIndex);
		
		//Play animation
        if (PiecesCount == 1)
        {
            SpriteAnimable.PlayAnimation("Click1");
        }
        else
        {
            SpriteAnimable.PlayAnimation("Click0");
        }

        // When the tile holds an item, that item respawns and the money arrives after 1.4 seconds
        // instead of 0.8.
        if (Area.GetTileMacro(TileID) != null && Area.GetTileMacro(TileID).GetTileItem() != null)
        {
            LevelCreation.TileItemRespawn(Area.GetTileMacro(TileID).GetTileItem(),1.0f);
            LevelCreation.Instance.StartCoroutine(GetPillagingPiecesAnimation(PiecesCount,1.4f));
        }
        else
        {
            LevelCreation.Instance.StartCoroutine(GetPillagingPiecesAnimation(PiecesCount, 0.8f));
        }
		// The collider is disabled at once, so the piece cannot be clicked again during the 1.25
		// seconds before it is destroyed.
		collider.enabled = false;
		Destroy(gameObject,1.25f);

        SuccesManager.Instance.AddVarData("AP025", PiecesCount);
        DailyQuestSingleton.Instance.PushDailyQuest("M2025", PiecesCount);
	}

	/// <summary>
	/// Fades the children of the first child to alpha, each lasting delta seconds longer than the
	/// one before. They run in child order, or in reverse when sideUp is false. For example,
	/// duration 0.5 and delta 0.1 give 0.5, 0.6 and 0.7.
	/// </summary>
	public void TweenAlphaInChildren(float duration, float alpha, bool sideUp = true, float delta = 0)
	{
		Transform TabMacroAlpha = transform.GetChild(0);
		float factor = 0.0f;
		if(sideUp)
		{
			foreach(Transform child in TabMacroAlpha)
			{
				TweenAlpha.Begin(child.gameObject,duration + factor,alpha);
				factor += delta;
			}
		}
		else
		{
			for(int childIndex = TabMacroAlpha.transform.childCount -1; childIndex >= 0; childIndex--)
			{
				TweenAlpha.Begin(TabMacroAlpha.transform.GetChild(childIndex).gameObject,duration + factor,alpha);
				factor += delta;
			}
		}
	}
	
	/// <summary>
	/// Runs on LevelCreation, so it outlives this object being destroyed 1.25 seconds after the
	/// click. Once the money is added the counter drops, and the last collection to finish frees
	/// MenusManager.
	/// </summary>
	IEnumerator GetPillagingPiecesAnimation(int piecesCount, float delay = 0)
	{
        yield return LevelCreation.Instance.StartCoroutine(LevelCreation.Instance.AddPlayerMoney(piecesCount, 0, delay, true));

        s_playingAnimationCount--;
        if(s_playingAnimationCount == 0)
        {
            MenusManager.Instance.IsUsed = false;
        }
	}
}
