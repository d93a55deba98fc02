/*
 * Switches a UISprite between two atlas sprites, sizing it to each sprite's inner rect, and
 * toggles a TweenScale pulse. The start call saves the current depth and raises it to 50, and the
 * stop call restores the saved depth.
 */
using UnityEngine;

public class Lock : MonoBehaviour {

	private UISprite m_sprite;
	private int m_lastDepth;

	void Awake()
	{
		m_sprite = GetComponent<UISprite>();
	}

	public void StartUnlockableFeedback()
	{
		m_sprite.spriteName = "Cell_0006";

		UIAtlas.Sprite sprite = m_sprite.GetAtlasSprite();
		m_sprite.width = (int)sprite.inner.width;
		m_sprite.height = (int)sprite.inner.height;
        
		GetComponent<TweenScale> ().enabled = true;

		// StartUnlockableFeedback has to run before StopUnlockableFeedback. A second start call in
		// a row would overwrite the saved depth with 50.
		m_lastDepth = m_sprite.depth;
		m_sprite.depth = 50;
	}

	public void StopUnlockableFeedback()
	{
		m_sprite.spriteName = "Cell_0004";

		UIAtlas.Sprite sprite = m_sprite.GetAtlasSprite();
		m_sprite.width = (int)sprite.inner.width;
		m_sprite.height = (int)sprite.inner.height;

		GetComponent<TweenScale> ().enabled = false;

		m_sprite.depth = m_lastDepth;
	}

	public void StopPulse(){
		GetComponent<TweenScale> ().enabled = false;
	}

	public void StartPulse(){
		GetComponent<TweenScale> ().enabled = true;
	}

}
