/*
 * Keeps ground stain sprites in one sprite batch and fades them over time. Initialize must create
 * the batch before AddDeadMark is called. AddDeadMark records each sprite together with its
 * lifetime, and Update, called once per frame, fades it in, fades it out, then removes it from the
 * batch and from the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class FeedbacksManager
{
	private SpriteBatchInfos m_spriteBatchDeathMark;
	private List<DeadMarkInfos> m_marks = new List<DeadMarkInfos>();
	
	public FeedbacksManager()
	{
	}
	
	public void Initialize()
	{
		m_spriteBatchDeathMark = SpriteManager.Instance.CreateSpriteBatch("DeadMark_Red", -1);	
	}
	
	public void Destroy()
	{
		m_spriteBatchDeathMark  = null;
		m_marks                 = null;
	}
	
	public void Update()
	{
		// Iterates backwards so RemoveAt does not skip the next mark.
		for(int i = m_marks.Count - 1; i >= 0 ; --i)
		{
			float fullDuration  = m_marks[i].Duration;
			m_marks[i].Timer    -= Time.deltaTime;
			
			float fullDurationFirstHalf = fullDuration - 0.1f;
			
			
			// Fade-in over the first 0.1 s: with Duration 3 and Timer 2.95, alpha is 1 - 0.05 =
			// 0.95.
			if(m_marks[i].Timer > fullDurationFirstHalf)
			{
				Color c = m_marks[i].Sprite.color;
				c.a = 1.0f - (m_marks[i].Timer - fullDurationFirstHalf);
				m_marks[i].Sprite.SetColor(c);
			}
			
			// Fade-out over the last second: alpha equals the remaining time, and the mark is
			// removed once Timer reaches zero.
			if(m_marks[i].Timer < 1.0f)
			{
				if(m_marks[i].Timer > 0.0f)
				{
					Color c = m_marks[i].Sprite.color;
					c.a = m_marks[i].Timer;
					m_marks[i].Sprite.SetColor(c);
				}
				
				if(m_marks[i].Timer <= 0.0f)
				{
					m_spriteBatchDeathMark.SpriteBatch.RemoveSprite(m_marks[i].Sprite);
					m_marks.RemoveAt(i);
				}
			}
		}
	}

	public void AddDeadMark(Vector3 position, float size, bool lead, Color color, float splashTimer)
	{
		position += new Vector3(0.4f,0.1f,0.4f);
		
		// Random.Range with int arguments excludes the upper bound, so the picked sprite name is
		// one of five.
		string spriteName = "tache_" + Random.Range(1,6);
		if(lead)
		{
			spriteName = "tache_lead";
			size = 7.0f;
		}
		
		Sprite newSprite = m_spriteBatchDeathMark.AddSprite(size,size, spriteName, position);
		newSprite.offset = position;
		newSprite.SetColor(color);
		newSprite.SetSizeXZ(size,size);
		m_spriteBatchDeathMark.SpriteBatch.UpdateBounds();
		
		
		m_marks.Add(new DeadMarkInfos(newSprite, splashTimer));
	}
}

class DeadMarkInfos
{
	public Sprite Sprite;
	
	public float Timer;
	
	public float Duration;
	
	public DeadMarkInfos(Sprite sprite, float timer)
	{
		Sprite	= sprite;
		Timer	= timer;
		
		Duration = timer;
	}
}
