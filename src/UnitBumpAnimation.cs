/*
 * Bumps a soldier's size after a delay. Once timer passes timeToWait, both width and height follow
 * the BumpSameSize curve. When the durability time is used up, the sprite snaps back to the
 * default size.
 */
using UnityEngine;

class UnitBumpAnimation : UnitAnimation
{
	private static Vector3 m_spriteOffset = new Vector3(-0.5f, 0.8f, -0.5f);

	private float m_timeToWait;
	private float m_durability;
	private float m_timer;
	private float m_durabilityTimer;
	private bool m_shown;
	private bool m_init;
	private float m_value;

	private Sprite m_sprite;

	public UnitBumpAnimation(string name, float timeToWait, float durability, float value, Color color) : base(name, 0)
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
			// The wait uses the deltaTime argument, but the bump phase uses Time.deltaTime.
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

		// The curve is sampled in seconds, clamped to 0–0.45, not by progress; any durability
		// above 0.45 s holds the curve's 0.45 value.
		float ownedDurability = Mathf.Clamp(m_durabilityTimer, 0.0f, 0.45f);
		unit.UnitSizeX = unit.UnitDefaultSizeX * PowerUpsManager.Instance.BumpSameSize.Curve.Evaluate(ownedDurability);
		unit.UnitSizeY = unit.UnitDefaultSizeY * PowerUpsManager.Instance.BumpSameSize.Curve.Evaluate(ownedDurability);
		soldier.Sprite.SetSizeXY(unit.UnitSizeX, unit.UnitSizeY);

		// when the animation ends
		if(m_durabilityTimer >= m_durability)
		{

			// Only the sprite is reset here; UnitSizeX and UnitSizeY keep the last values set from
			// the curve.
			soldier.Sprite.SetSizeXY(unit.UnitDefaultSizeX, unit.UnitDefaultSizeY);

			// Stop animation.
			return false;
		}

		return true;
	}

	public override bool Dispose()
	{
		// Pushing both timers past their limits makes the next ApplyEffect take the end branch and
		// restore the sprite size.
		m_durabilityTimer = m_durability + 1.0f;
		m_timer = m_timeToWait + 10;
		return base.Dispose();
	}

	private void UpdateSprite(Sprite sprite, float scaleX, float scaleY, float value)
	{
		// Samples BumpCurve at the raw durability time in seconds.
		sprite.SetSizeXY ((scaleX)*PowerUpsManager.Instance.BumpCurve.Curve.Evaluate(m_durabilityTimer), (scaleY)*PowerUpsManager.Instance.BumpCurve.Curve.Evaluate(m_durabilityTimer));
	}
}
