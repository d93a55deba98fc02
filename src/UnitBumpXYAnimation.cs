/*
 * Bumps a soldier's width and height together after a delay. Both are set from BumpCurve, sampled
 * by normalised progress. At the end, both the unit's size and the sprite return to the defaults.
 */
using UnityEngine;

class UnitBumpXYAnimation : UnitAnimation
{
	private static Vector3 m_spriteOffset = new Vector3(-0.5f, 0.8f, -0.5f);
	
	private float m_timeToWait;
	private float m_durability;
	private float m_timer;
	private float m_durabilityTimer;
	private bool m_shown;
	private bool m_init;
	private float m_value;
	private float m_savedSize;
	
	private Sprite m_sprite;
	
	public UnitBumpXYAnimation(string name, float timeToWait, float durability, float value, Color color) : base(name, 0)
	{
		m_timer = 0;
		m_durabilityTimer = 0;
		
		m_shown = true;
		
		m_timeToWait = timeToWait;
		m_durability = durability;
		m_value = value;
	}
	
	public float Timer
	{
		get{ return m_timer;}
		set{ m_timer = value;}
	}

	protected override bool UpdateInternal(Unit unit, float deltaTime)
	{
		// update the time
		m_timer += deltaTime;
		
		if(m_timer > m_timeToWait)
		{
			// The wait uses the deltaTime argument, but the bump uses Time.deltaTime.
			m_durabilityTimer += Time.deltaTime;
			return ApplyEffect(unit);
		}
		return true;
	}
	
	public override bool ApplyEffect(Unit unit)
	{
		if(m_timer <= m_timeToWait)
			return true;
		
		Soldier soldier = (unit as Soldier);
		
		// Progress is clamped to 0–1; durability 0.4 and a timer of 0.1 sample the curve at 0.25.
		float ownedDurability = Mathf.Clamp01(m_durabilityTimer/m_durability);
		unit.UnitSizeX = unit.UnitDefaultSizeX * PowerUpsManager.Instance.BumpCurve.Curve.Evaluate(ownedDurability);
		unit.UnitSizeY = unit.UnitDefaultSizeY * PowerUpsManager.Instance.BumpCurve.Curve.Evaluate(ownedDurability);
		soldier.Sprite.SetSizeXY(unit.UnitSizeX, unit.UnitSizeY);

		
		// when the animation ends
		if(m_durabilityTimer > m_durability)
		{

			soldier.Sprite.SetSizeXY(unit.UnitDefaultSizeX, unit.UnitDefaultSizeY);

			unit.UnitSizeX = unit.UnitDefaultSizeX;
			unit.UnitSizeY = unit.UnitDefaultSizeY;
			// Stop animation.
			return false;
		}
		return true;
	}
	
	public override bool Dispose()
	{
		// Pushes both timers well past their limits so the next ApplyEffect takes the end branch
		// and resets the size.
		m_durabilityTimer = m_durability + 10.0f;
		m_timer = m_timeToWait + 10;
		return base.Dispose();
	}
	
	private void UpdateSprite(Sprite sprite, float scaleX, float scaleY, float value)
	{
		sprite.SetSizeXY ((scaleX)*PowerUpsManager.Instance.BumpCurve.Curve.Evaluate(m_durabilityTimer), (scaleY)*PowerUpsManager.Instance.BumpCurve.Curve.Evaluate(m_durabilityTimer));
	}
}
