/*
 * Shows a pulsing arrow at one edge of a parent NGUI sprite while the grid it watches has hidden
 * entries on that side. Start places the arrow once from the parent's size and hides it. Each
 * Update rebuilds the cached list of the grid's inner children, checks for hidden items in the
 * arrow's direction, and then either zeroes the alpha or drives it along a triangle wave whose
 * static timer every instance shares.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
public class ArrowBarBehavior : MonoBehaviour {
	
	public float Offset = 15f;
	public SideType Side;
	public Transform Grid;
	public float Amplitude = 0.1f;
	public float MinAlpha = 0.3f;
	public float Period = 1f;
	public DraggableType Type;
	public bool Sorted = false;
	public AnchorType Anchor;
																																	
	private UISprite m_sprite;
	private bool m_enabled;
	private List<Transform> m_childCachedList = null;
	private static float s_timer;
	private static float s_alpha;

	public enum DraggableType
	{
		ItemSelector,
		MercenarySelector
	}
	
	public enum SideType
	{
		Left,
		Right
	}

	public enum AnchorType
	{
		Left,
		Bottom
	}
										
	// Use this for initialization																				
	void Start () 
	{


		if (Side == SideType.Right)
		{
			// The parent's width is read into height and its height into width, and the positions
			// below use them that way. Example: a parent 200 wide with Offset 15 on the Right side
			// gives x = 185 with the Left anchor, and x = 85 with y at half the parent's height
			// with the Bottom anchor.
			float height = transform.parent.GetComponent<UISprite>().width;
			float width = transform.parent.GetComponent<UISprite>().height;
			
			if (Anchor == AnchorType.Left)
			{
				transform.localPosition = new Vector3(height - Offset , 0f, 0f);
			}
			else if (Anchor == AnchorType.Bottom)
			{
				transform.localPosition = new Vector3(height * 0.5f - Offset , width * 0.5f, 0f);
			}
		}
		else
		{
			float height = transform.parent.GetComponent<UISprite>().width;
			float width = transform.parent.GetComponent<UISprite>().height;
			
			if (Anchor == AnchorType.Left)
			{
				transform.localPosition = new Vector3(Offset, 0f, 0f);
			}
			else if (Anchor == AnchorType.Bottom)
			{
				transform.localPosition = new Vector3(-height * 0.5f + Offset, width * 0.5f, 0f);
			}
		}


        // Workaround until NGUI fix this
        if ( UnityEngine.Application.loadedLevelName == "CreationMap" )
        {
            transform.localPosition = transform.localPosition + new Vector3(0f, 1.27f, 0f);
        }
        else
        {
            transform.localPosition = transform.localPosition + new Vector3(0f, 2.5f, 0f);
        }
				
		m_sprite = GetComponent<UISprite>();
		// The shared alpha starts at its floor, and the arrow stays hidden until Update finds a
		// hidden item.
		s_alpha = MinAlpha;
		UpdateColorAlpha(0);

    }

    private void UpdateGridItemsList()
	{
        // The cache is rebuilt when it is missing or when its count differs from the grid's raw
        // child count. It holds only active children and never the first or last child.
        if (m_childCachedList == null || m_childCachedList.Count != Grid.childCount)
        {
            m_childCachedList = new List<Transform>();
            for (int i = 0; i < Grid.childCount; ++i)
            {
                if (i == 0 || i == Grid.childCount - 1)
                {

                    continue;
                }
                Transform t = Grid.GetChild(i);
                if (t && NGUITools.GetActive(t.gameObject))
                {
                    m_childCachedList.Add(t);
                }

            }
            if (Sorted)
                m_childCachedList.Sort(UIGrid.SortByName);

        }
    }
	
	private bool CheckItemsInGrid(int side = 1)
	{
		// Returns true as soon as a hidden item has a visible item somewhere after it in the side
		// direction. Example: [hidden, visible] gives true for side 1 and false for side -1. Each
		// child must carry the component that matches Type.
		for (int i = 0; i < m_childCachedList.Count; i++)
		{
			switch (Type)
			{
			case DraggableType.ItemSelector:
				ItemSelector item1 = m_childCachedList[i].GetComponent<ItemSelector>();
				if (item1.IsHided())
				{
					for (int j = i + side; j >= 0 && j < m_childCachedList.Count; j += side)
					{   
						item1 = m_childCachedList[j].GetComponent<ItemSelector>();
						if (!item1.IsHided())
						{
							return true;
						}
					}
				}
				break;
			case DraggableType.MercenarySelector:
				MercenarySelector item2 = m_childCachedList[i].GetComponent<MercenarySelector>();
				if (item2.IsHided())
				{
					for (int j = i + side; j >= 0 && j < m_childCachedList.Count; j += side)
					{   
						item2 = m_childCachedList[j].GetComponent<MercenarySelector>();
						if (!item2.IsHided())
						{
							return true;
						}
					}
				}
				break;
			}
		}
		return false;
	}
								
	private bool LookForElementHided()
	{
		if (Side == SideType.Left)
		{
			return CheckItemsInGrid(1);
		}
		else
		{
			return CheckItemsInGrid(-1);
		}
	}

	
	void Update()
	{
		// The timer is static, so each enabled instance adds half a frame's time to it, and two
		// arrows advance it twice as fast.
		s_timer += Time.deltaTime * 0.5f;
		// Every frame this overwrites the inspector value of Sorted with the grid's setting.
		Sorted = this.Grid.GetComponent<UIGrid>().sorted;
		UpdateGridItemsList();
		m_enabled = LookForElementHided();
		if (!m_enabled)
		{
			UpdateColorAlpha(0);
		}
		else
		{
			// This is a triangle wave. With Period 1, Amplitude 0.1 and MinAlpha 0.3 it gives 0.35
			// at timer 0.25, a peak of 0.4 at 0.5, and 0.35 again at 0.75.
			if (s_timer < Period * 0.5f)
			{
				s_alpha = (s_timer / (Period * 0.5f)) * Amplitude + MinAlpha;
				UpdateColorAlpha(s_alpha);
			}
			else if (s_timer < Period)
			{
				s_alpha = Amplitude + MinAlpha - ((s_timer - Period * 0.5f)) * Amplitude / (Period * 0.5f);
				UpdateColorAlpha(s_alpha);
			}
			else
			{
				// Wraps the timer without updating the alpha on that frame.
				s_timer -= Period;
			}
		}
	}
	
	private void UpdateColorAlpha(float alpha)
	{
		// Color is a struct, so the copy must be written back for the change to reach the sprite.
		Color c = m_sprite.color;
		c.a = alpha;
		m_sprite.color = c;
	}
}
