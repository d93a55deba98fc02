/*
 * Colours a hexagon sprite by an Active flag, either at once or with a tween. It also exposes
 * child spots by index and a SubHexaActivated count that the path root sums to weight its random
 * picks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class ColorWarHexaProgression : MonoBehaviour
{
    public Color ActiveColor;
    public Color InactiveColor;
    public bool Active = false;

    public UISprite[] Hexagons;
    public List<Transform> hexaSpot;

    [HideInInspector]
    public int SubHexaActivated;
    
    private UISprite m_sprite;

	public void Awake ()
	{
        m_sprite = GetComponent<UISprite>();
        m_sprite.color = (Active) ? ActiveColor : InactiveColor;
	}

    public void SetInactive(bool tween = false)
    {
        m_sprite = GetComponent<UISprite>();

        Active = false;
        if (tween)
        {
            TweenColor.Begin(gameObject, 0.2f, InactiveColor);
        }
        else
        {
            m_sprite.color = InactiveColor;
        }
    }

    public void SetActive(bool tween = false)
    {
        m_sprite = GetComponent<UISprite>();

        Active = true;
        if (tween)
        {
            StartCoroutine(ActiveAnimation());
        }
        else
        {
            m_sprite.color = ActiveColor;
        }
    }

    /// <summary>
    /// Shrinks to 0.8 and back once over 0.2 s while flashing white, then fades to ActiveColor;
    /// Active is already true before the colour arrives.
    /// </summary>
    IEnumerator ActiveAnimation()
    {
        TweenScale tscale = TweenScale.Begin(gameObject, 0.2f, Vector3.one * 0.8f);
        tscale.style = UITweener.Style.PingPongOnce;

        TweenColor.Begin(gameObject, 0.2f, Color.white);
        yield return new WaitForSeconds(0.2f);
        TweenColor.Begin(gameObject, 0.2f, ActiveColor);
    }


    /// <summary>
    /// The path root asks for spots 0 to 2 here, its index taken modulo 3.
    /// </summary>
    public Transform GetHexaRoot(int i)
    {
        return hexaSpot[i];
    }
}
