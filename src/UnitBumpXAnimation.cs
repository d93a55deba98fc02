/*
 * Wobbles only the width of a mercenary over the durability time, then restores it. Initialise
 * must run first to record the base width and build the curve.
 */
using UnityEngine;

class UnitBumpXAnimation : UnitAnimation
{
	private Mercenary m_mercenary;
	
	private float m_defaultScaleX;
	private float m_defaultScaleY;
	private AnimationCurve m_bumpCurve;
	
	private float m_durability;
	private float m_durabilityTimer;
	private float m_value;
	
	private Sprite m_sprite;
	
	public UnitBumpXAnimation(string name, float durability) : base(name, 0)
	{
		m_durabilityTimer = 0;
		
		m_durability = durability;
	}
	
	public void Initialise(Mercenary merc)
	{
		m_mercenary = merc;
		m_defaultScaleX = merc.UnitSizeX;
		
		m_bumpCurve = new AnimationCurve();
		
		// The keys are absolute widths: base, then 110% at half-way, base at 0.7, 75% at 0.85, and
		// base again at the end.
		m_bumpCurve.AddKey(0.0f, m_defaultScaleX);
		m_bumpCurve.AddKey(0.5f, 1.1f*m_defaultScaleX);
		m_bumpCurve.AddKey(0.7f, m_defaultScaleX);
		m_bumpCurve.AddKey(0.85f, 0.75f*m_defaultScaleX);
		m_bumpCurve.AddKey(1f, m_defaultScaleX);
	}
	
	protected override bool UpdateInternal(Unit unit, float deltaTime)
	{
		m_durabilityTimer += deltaTime;
		return ApplyEffect(unit);
	}
	
	public override bool ApplyEffect(Unit unit)
	{
		
		Soldier soldier = (unit as Soldier);
		
		float percentProgression = m_durabilityTimer / m_durability;
		
		// For example, a base width of 2 at progress 0.85 gives a width of 1.5.
		float displacementSize = m_bumpCurve.Evaluate(percentProgression);
		
		Rescale(soldier, displacementSize);

		// when the animation ends
		if(m_durabilityTimer > m_durability)
		{
			
			// Rescale takes an absolute width here, unlike the multiplier used by the uniform
			// bump.
			Rescale(soldier, m_defaultScaleX);
			// Stop animation.
			return false;
		}
		
		return true;
	}

	private void Rescale(Soldier soldier, float scale)
	{
		soldier.UnitSizeX = scale;
		// The height is passed through unchanged, so only the width moves.
		soldier.Sprite.SetSizeXY(soldier.UnitSizeX, soldier.UnitSizeY);
	}
	
	public override bool Dispose()
	{
		// Puts the timer past durability so the next ApplyEffect restores the width and ends.
		m_durabilityTimer = m_durability + 1.0f;
		return base.Dispose();
	}
	
	private void UpdateSprite(Sprite sprite, float scaleX, float scaleY, float value)
	{
		sprite.SetSizeXY ((scaleX)*PowerUpsManager.Instance.BumpCurve.Curve.Evaluate(m_durabilityTimer), (scaleY)*PowerUpsManager.Instance.BumpCurve.Curve.Evaluate(m_durabilityTimer));
	}
}
