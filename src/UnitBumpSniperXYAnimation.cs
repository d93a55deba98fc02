/*
 * Scales a mercenary uniformly by 1 plus a bump curve over its durability, then restores its base
 * size. Initialise must run first, because it records that base size and builds the curve.
 */
using UnityEngine;

class UnitBumpSniperXYAnimation : UnitAnimation
{
	private Mercenary m_mercenary;

	private float m_defaultScaleX;
	private float m_defaultScaleY;
	private AnimationCurve m_bumpCurve;
	
	private float m_durability;
	private float m_durabilityTimer;
	private float m_value;
	
	private Sprite m_sprite;
	
	public UnitBumpSniperXYAnimation(string name, float durability, float value, Color color) : base(name, 0)
	{
		m_durabilityTimer = 0;
		
		m_durability = durability;
		m_value = value;
	}
	
	public void Initialise(Mercenary merc)
	{
		m_mercenary = merc;
		m_defaultScaleX = merc.UnitSizeX;
		m_defaultScaleY = merc.UnitSizeY;
		
		m_bumpCurve = new AnimationCurve();
		
		m_bumpCurve.AddKey(0.0f, 0.0f);
		// The curve rises from 0 to value at 30% progress, then falls back to 0.
		m_bumpCurve.AddKey(0.3f, m_value);
		m_bumpCurve.AddKey(1.0f, 0.0f);
	}
	
	protected override bool UpdateInternal(Unit unit, float deltaTime)
	{
		m_durabilityTimer += deltaTime;
		return ApplyEffect(unit);
	}
	
	public override bool ApplyEffect(Unit unit)
	{
		
		Soldier soldier = (unit as Soldier);

		// For example, with durability 0.5 and value 0.2, timer 0.15 gives progress 0.3 and a
		// scale of 1.2.
		float percentProgression = m_durabilityTimer / m_durability;
		
		float displacementSize = m_bumpCurve.Evaluate(percentProgression);

		Rescale(soldier, 1.0f + displacementSize);

		// when the animation ends
		if(m_durabilityTimer > m_durability)
		{
			// Once the time passes durability, the size is reset to the recorded base, and that
			// overrides the rescale just above.
			Rescale(soldier, 1.0f);
			return false;
		}
		
		return true;
	}

	private void Rescale(Soldier soldier, float percentProgression)
	{
		// The argument is a multiplier of the recorded base size, not an absolute size.
		soldier.UnitSizeX = m_defaultScaleX * percentProgression;
		soldier.UnitSizeY = m_defaultScaleY * percentProgression;
		soldier.Sprite.SetSizeXY(soldier.UnitSizeX, soldier.UnitSizeY);
	}
	
	public override bool Dispose()
	{
		// Puts the timer past durability so the next ApplyEffect resets the size and ends.
		m_durabilityTimer = m_durability + 1.0f;
		return base.Dispose();
	}
	
	private void UpdateSprite(Sprite sprite, float scaleX, float scaleY, float value)
	{
		sprite.SetSizeXY ((scaleX)*PowerUpsManager.Instance.BumpCurve.Curve.Evaluate(m_durabilityTimer), (scaleY)*PowerUpsManager.Instance.BumpCurve.Curve.Evaluate(m_durabilityTimer));
	}
}
