/*
 * Handles a placed map item that the player can pick up and drop again onto tiles. Setting
 * IsDragging to true registers the object with LevelCreation and calls StartDragging. Unless a
 * second touch is down, StartDragging spawns a UI copy from Resources, hands it to LevelCreation
 * and destroys this object. Otherwise Update keeps this item under the pointer with raycasts and
 * tints the hovered unlocked TileMacro. When the pointer is released, EndDragging either parents
 * the item to a tile whose area cost is valid, or destroys it and decrements
 * ItemInfos.CurrentCount.
 */
using UnityEngine;
using System;

public class MacroDropableItem : TileItem
{
	public float CameraRatioScale = 2.0f;
	public GameObject Smoke1;
	public GameObject Smoke2;
	public GameObject Smoke3;
	public GameObject Visual;

	/// <summary>
	/// Six headings spaced 60 degrees apart, where -30 is the same heading as 330.
	/// </summary>
	public static float[] Angles = new float[]{30, 90, 150, 210, 270, -30}; //1/6 of circle

	private bool m_isDragging = false;
	public bool IsDragging
	{
		get{return m_isDragging;}
		// Only the change from false to true starts a drag. Setting true while already dragging,
		// or setting false, just stores the flag.
		set{
			if(value && !m_isDragging){
				LevelCreation.Instance.StartDragging(this.gameObject);
				StartDragging();
			}
			m_isDragging = value;
		}
	}
	
	private TileMacro m_tile;
	private AreaBehavior m_area;

	private void OnAwake()
	{
		Visual.transform.localScale *= ItemInfos.OnMapScale;
	}

	/// <summary>
	/// Mirrors the visual by the area's direction: the x scale becomes GetDirection() times the
	/// absolute OnMapScale. For example, a direction of -1 with OnMapScale 0.5 gives an x scale of
	/// -0.5, and the x of PositionOffset is negated in the same way. If a TweenScale exists, its
	/// target is updated too, so that a running scale tween ends on the mirrored scale.
	/// </summary>
	public void SetDirection(float duration = 0)
	{
		AreaBehavior area = transform.parent.GetComponent<TileMacro>().GetArea();
		Visual.transform.localScale = new Vector3(area.GetDirection() * Mathf.Abs(ItemInfos.OnMapScale),ItemInfos.OnMapScale,ItemInfos.OnMapScale);
		Vector3 newPos = new Vector3(area.GetDirection() * ItemInfos.PositionOffset.x,
		                    ItemInfos.PositionOffset.y,
		                    ItemInfos.PositionOffset.z);
		TweenPosition.Begin(gameObject,duration,newPos);
		
		if (Visual.GetComponent<TweenScale> () != null)
		{
			Visual.GetComponent<TweenScale>().to = new Vector3(area.GetDirection() * Mathf.Abs(ItemInfos.OnMapScale),ItemInfos.OnMapScale,ItemInfos.OnMapScale);
		}
	}
	
	void Update()
	{
		// Nothing happens unless this item is being dragged and map modification is not blocked.
		if( ! IsDragging || LevelCreation.Instance.BlockMapModification)
		{
			return;
		}
		
		// The tile is refreshed before the release check, so the tile hovered last is the one that
		// EndDragging drops onto.
		UpdateCurrentTile();
		
		//Stop dragging
		if( ! InputsManager.Instance.InputScreen0.IsDown)
		{
			EndDragging();
		}
	}
	
	/// <summary>
	/// Raycasts from the primary pointer. On a hit, the item sits 0.1 above the hit point and the
	/// hit collider's TileMacro becomes the candidate, while locked tiles and colliders without a
	/// tile give null. On a miss, the previous tile fades back to the default color, the tile is
	/// cleared, and the item is placed on the z = 0 plane instead.
	/// </summary>
	private void UpdateCurrentTile()
	{
		TileMacro newTile = null;

		Ray ray = Camera.main.ScreenPointToRay(InputsManager.Instance.InputScreen0.Position);
		
		RaycastHit hit;
		if(Physics.Raycast(ray,out hit))
		{
			transform.position = hit.point + 0.1f * Vector3.up;
			newTile = hit.collider.gameObject.GetComponent<TileMacro>();
			
			if(newTile == null){
			}else{
				if(newTile.Locked){
					newTile = null;
				}
			}
		}
		else
		{
			if(m_tile != null)
			{
				TweenColor.Begin(m_tile.gameObject,0.5f,TileMacro.DefaultColor);
			}
			
			m_tile = null;
			
			SetPosition();
		}
		
		// When the hovered tile changes, the new tile is tinted with the player color and the old
		// one fades back. After a miss both are null here, so nothing is tinted.
		if(m_tile != newTile)
		{
            if (newTile != null)
            {
                TweenColor.Begin(newTile.gameObject, 0.5f, GameTools.Player.Color);
			}
			
			if(m_tile != null)
			{
				TweenColor.Begin(m_tile.gameObject,0.5f,TileMacro.DefaultColor);
			}
		}
		
		m_tile = newTile;
	}
	
	public void SetPosition()
	{
		SetPosition(Vector2.zero);
	}
	
	/// <summary>
	/// Intersects the pointer ray, shifted by offset in screen space, with the plane z = 0 and
	/// lifts the point 0.1 along world up. If the ray does not reach the plane, the position stays
	/// unchanged.
	/// </summary>
	public void SetPosition(Vector2 offset)
	{
		Ray ray = Camera.main.ScreenPointToRay(InputsManager.Instance.InputScreen0.Position+offset);
		Plane plane = new Plane(new Vector3(0,0,1),0);
		
		float distanceToPoint;
		if(plane.Raycast(ray,out distanceToPoint))
		{
			transform.position = ray.origin + distanceToPoint * ray.direction + 0.1f * Vector3.up;
		}
	}

    /// <summary>
    /// Shows all three smoke objects layered just below the visual, at depths 1, 2 and 3 lower, and
    /// starts ping-pong scale and reddish color pulses on the visual. With randomSmoke, the first
    /// two smokes jump to the same random point of their alpha and position tweens, and all three
    /// get one shared random scale between 1.3 and 1.7.
    /// </summary>
    public void SetSmoke(bool randomSmoke = false)
    {
        int depth = Visual.GetComponent<UISprite>().depth;
        Smoke1.SetActive(true);
        Smoke2.SetActive(true);
        Smoke3.SetActive(true);
        
		float factor;
        if (randomSmoke == true)
        {
            factor = UnityEngine.Random.Range(0.0f, 1.0f);
            Smoke1.GetComponent<TweenAlpha>().tweenFactor = factor;
            Smoke1.GetComponent<TweenPosition>().tweenFactor = factor;
            Smoke2.GetComponent<TweenAlpha>().tweenFactor = factor;
            Smoke2.GetComponent<TweenPosition>().tweenFactor = factor;

            factor = UnityEngine.Random.Range(1.3f, 1.7f);
            Smoke1.transform.localScale = Vector3.one * factor;
            Smoke2.transform.localScale = Vector3.one * factor;
            Smoke3.transform.localScale = Vector3.one * factor;
        }
        
        Smoke1.GetComponent<UISprite>().depth = depth - 1;
        Smoke2.GetComponent<UISprite>().depth = depth - 2;
        Smoke3.GetComponent<UISprite>().depth = depth - 3;

		TweenScale ts = TweenScale.Begin(Visual, 0.2f, Visual.transform.localScale * 0.8f);
		ts.style = UITweener.Style.PingPong;

		// A zero-duration tween first sets the color to opaque white, so the ping-pong color pulse
		// starts from white.
		TweenColor.Begin(Visual, 0.0f, new Color(1,1,1,1));
		TweenColor tc = TweenColor.Begin(Visual, 0.2f, new Color(0.8f,0.3f,0.3f));
		tc.style = UITweener.Style.PingPong;
    }

    /// <summary>
    /// Moves the item up 100 local units while the visual and all smokes fade over half a second.
    /// Removing the visual's TweenColor stops the color pulse started by SetSmoke.
    /// </summary>
    public void HideDestroyedItem()
    {
        TweenPosition.Begin(gameObject, 0.5f, transform.localPosition + new Vector3(0, 100.0f, 0));
        TweenAlpha.Begin(Visual, 0.5f, 0.0f);
        TweenAlpha.Begin(Smoke1, 0.5f, 0.0f);
        TweenAlpha.Begin(Smoke2, 0.5f, 0.0f);
        TweenAlpha.Begin(Smoke3, 0.5f, 0.0f);

        Destroy(Visual.GetComponent<TweenColor>());
    }

	/// <summary>
	/// Drops the item straight onto the given tile by running the normal end-of-drag logic,
	/// including the cost check, saving and sounds.
	/// </summary>
	public void SetDrag(TileMacro tile)
	{
		m_tile = tile;
		EndDragging();
	}

    public string GetName()
    {
        return GetComponentInChildren<UISprite>().spriteName;
    }

	/// <summary>
	/// If a second touch is down, this returns without doing anything, and this map object stays
	/// marked as dragging. Otherwise the UI copy gets the same ItemInfos and a sprite sized to its
	/// atlas inner rect. Its scale is CameraRatioScale times OnMapScale divided by the orthographic
	/// size; for example, 2 * 0.5 / 5 = 0.2. The area is read before DestroyImmediate because this
	/// object can no longer be used after that call, and the area's cost is updated afterwards.
	/// </summary>
	private void StartDragging()
	{
        if (InputsManager.Instance.InputScreen1.IsDown)
        {
            return;
        }
        AudioController.Play("Gui_Macro_Undrop");
		GameObject modelObject = Instantiate(Resources.Load("Macro3/UIDropableItem"),Vector3.zero,Quaternion.identity) as GameObject;

		UISprite sprite = modelObject.GetComponentInChildren<UISprite>();
		sprite.spriteName = ItemInfos.TextureName;
		sprite.width = (int)sprite.GetAtlasSprite().inner.width;
		sprite.height = (int)sprite.GetAtlasSprite().inner.height;
		modelObject.GetComponent<UIDropableItem>().ItemInfos = ItemInfos;
		modelObject.GetComponent<UIDropableItem>().StartDragging();

		sprite.transform.localPosition = new Vector3(0,40,0);
		modelObject.GetComponent<UIDropableItem>().transform.localScale = CameraRatioScale * Vector3.one * ItemInfos.OnMapScale / Camera.main.orthographicSize;

		LevelCreation.Instance.StartDragging(modelObject);

		AreaBehavior area = transform.parent.GetComponent<TileMacro>().GetArea();

		DestroyImmediate(gameObject);
		area.UpdateCost(0);
	}

	private void EndDragging()
	{
		IsDragging = false;
		
		UISprite sprite =  GetComponentInChildren<UISprite>();
		sprite.depth = 14;
		
		// Stays true unless the placement branch is reached. Every other path destroys the item.
		bool destructionRequested = true;

		if(m_tile != null)
		{
			TileMacro tile = m_tile.GetComponent<TileMacro>();
			TweenColor.Begin(m_tile.gameObject,0.5f,TileMacro.DefaultColor);

			AreaBehavior area = tile.GetArea();
			// Placement needs a valid cost in the target area. Any existing child of the tile, the
			// previous item, is destroyed so the new item replaces it.
			if(area.IsCostValid())
			{
				//Remove previous item
				if(tile.transform.childCount > 0)
				{
					Destroy(tile.transform.GetChild(0).gameObject);
				}

				Analytics.Instance.BuildDefenseUnit(sprite.spriteName, area.AreaId, tile.Index);

				//Add item to tile
				destructionRequested = false;
                // The item becomes a child of the tile, and its sprite tweens to the tile's local
                // origin at map scale over 0.15 seconds.
                GenericTool.SetParentNGUI(gameObject, m_tile.gameObject);
				TweenPosition.Begin(sprite.gameObject,0.15f,Vector3.zero);
				TweenScale.Begin(sprite.gameObject,0.15f,Vector3.one * ItemInfos.OnMapScale);
                SetDepth();

				//SUCCESS
				if(ItemInfos.MicroItem == CommonLoader.SpecialItem.Bunker)
				{
					SuccesManager.Instance.CallVerifySucces("AD003",1);
				}
				if(ItemInfos.MicroItem == CommonLoader.SpecialItem.Tank)
				{
					SuccesManager.Instance.CallVerifySucces("AD000",1);
				}
				if(ItemInfos.MicroItem == CommonLoader.SpecialItem.Canon)
				{
					SuccesManager.Instance.CallVerifySucces("AD001",1);
				}
				if(ItemInfos.MicroItem == CommonLoader.SpecialItem.Turret)
				{
					SuccesManager.Instance.CallVerifySucces("AD002",1);
				}
				if(ItemInfos.MicroItem == CommonLoader.SpecialItem.Van)
				{
					SuccesManager.Instance.CallVerifySucces("AD019",1);
				}
				if(ItemInfos.MicroItem == CommonLoader.SpecialItem.RotoTank)
				{
					SuccesManager.Instance.CallVerifySucces("AD020",1);
				}
				if(ItemInfos.MicroItem == CommonLoader.SpecialItem.Turtle)
				{
					SuccesManager.Instance.CallVerifySucces("AD022",1);
				}

				if (LevelCreation.Instance != null)
				{
					MacroLevelCommon.Instance.SaveLevel(true, null);
				}
				
				// Dropping onto a tile that holds a pillaging piece collects the piece as if it
				// had been clicked.
				if(tile.PillagingPiece != null)
				{
					tile.PillagingPiece.OnClick();
				}

				// A daily quest step is pushed when the area's current cost is at least 165.
				if(area.CurrentCost >= 165)
				{
					DailyQuestSingleton.Instance.PushDailyQuest("M3019",1);
				}
			}
		}

		//Item was not dropped in a valid tile
		if(destructionRequested)
		{
			// A failed drop takes one off ItemInfos.CurrentCount. The sound differs between a tile
			// that was rejected for its cost and a drop outside any tile.
			ItemInfos.CurrentCount -= 1;
			Destroy(gameObject);
			if (LevelCreation.Instance != null)
			{
				MacroLevelCommon.Instance.SaveLevel(true, null);
			}
			if(m_tile != null)
			{
				AudioController.Play("Gui_Wrong_Gen");
			}else{
				AudioController.Play("Gui_Remove_Unity");
			}
		}else{
			// A successful drop faces the item along the area's direction with a 0.15 second
			// tween.
			SetDirection(0.15f);
			AudioController.Play("Gui_Drop_Unity_Gen");
		}
		
		LevelCreation.Instance.EndDragging();
	}

    /// <summary>
    /// Draw order comes from position: 4096 minus the area's y minus the tile's y. For example,
    /// area y 100 and tile y -20 give 4096 - 100 + 20 = 4016, so tiles lower on screen get a higher
    /// depth. When no tile is stored, the parent TileMacro is used.
    /// </summary>
    public override void SetDepth()
    {
        if (m_tile == null)
        {
            m_tile = transform.parent.GetComponent<TileMacro>();
        }

        int tileFactor;
        Vector3 tilePos = m_tile.GetArea().transform.localPosition;
        tileFactor = -(int)tilePos.y + 4096;

        int macroOrder = tileFactor - (int)m_tile.transform.localPosition.y;
        Visual.GetComponent<UISprite>().depth = macroOrder;
    }
}
