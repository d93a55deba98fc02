/*
 * Pulses a mercenary's width and height from curves loaded from a prefab for three seconds. Each
 * two-second pass of the curves repeats, so the effect runs one and a half cycles before it ends.
 */
using System;
using UnityEngine;


public class UnitMercenaryExplosionAnimation : UnitAnimation
{
	private readonly float m_timeEnd = 2f;
	private readonly float m_totalTimeEnd = 3f;
	private bool m_initialized = false;
	private float m_timer;
	private float m_totalTimer;
	private SpritePartCurveOffset m_curveHeight;
	private SpritePartCurveOffset m_curveWidth;
	private float m_YDefaultSize;
	private float m_XDefaultSize;

	public UnitMercenaryExplosionAnimation(string name): base(name, 0)
	{
		m_timer = 0;
	}
	
	public float Timer
	{
		get{ return m_timer;}
		set{ m_timer = value;}
	}
	
	protected override bool UpdateInternal(Unit unit, float deltaTime)
	{
		if (m_initialized == false) 
		{
			m_initialized = true;
			// The prefab is instantiated only to copy its curve settings and is destroyed right
			// after.
			GameObject ExplosionGameObject = GameObjectExtension.Instantiate("Mercenaries/MercenaryExplosionCurves", Vector3.zero, Quaternion.identity);
			MercenaryExplosionCurves refCurve = ExplosionGameObject.GetComponent<MercenaryExplosionCurves>();
			m_curveHeight = refCurve.CurveHeight;
			m_curveWidth = refCurve.CurveWidth;
			m_YDefaultSize = unit.UnitSizeY;
			m_XDefaultSize = unit.UnitSizeX;
			UnityEngine.Object.Destroy(ExplosionGameObject);
			return true;
		}
		// p is the position within the current 2-second cycle.
		float p = m_timer / m_timeEnd;
		
		// Each size is the base size times curve × amplitude + offset.
		unit.UnitSizeY = m_YDefaultSize * (m_curveHeight.Curve.Evaluate(p) * m_curveHeight.Amplitude + m_curveHeight.Offset);
		unit.UnitSizeX = m_XDefaultSize * (m_curveWidth.Curve.Evaluate(p) * m_curveWidth.Amplitude + m_curveWidth.Offset);
		((Soldier)unit).Sprite.SetSizeXY(unit.UnitSizeX, unit.UnitSizeY);
		
		m_timer += Time.deltaTime;
		
		
		if (m_timer > m_timeEnd) 
		{
			// Subtracting wraps the cycle, so a timer of 2.1 continues at 0.1.
			m_timer -= m_timeEnd;
		}
		
		// The total timer never wraps, and it ends the animation after 3 s.
		m_totalTimer += Time.deltaTime;
		if (m_totalTimer > m_totalTimeEnd)
		{
			return false;
		}
		return true;
	}
}
