/*
 * Lifts a flying mercenary up and back down after a delay and rescales its ray to match.
 * Initialise must run first to record the rest position and build the curves. Each frame resets
 * the position to that recorded spot plus a vertical offset.
 */
using UnityEngine;

class UnitBumpSaucerAnimation : UnitAnimation
{
	private static Vector3 m_spriteOffset = new Vector3(-0.5f, 0.8f, -0.5f);
	
	private Vector3 m_defaultPosition;
	private AnimationCurve m_bumpCurve;
	private AnimationCurve m_rotCurve;
	private MercenaryUFOA m_mercenary;

	private float m_timeToWait;
	private float m_durability;
	private float m_timer;
	private float m_durabilityTimer;
	private bool m_shown;
	private bool m_init;
	private float m_value;
	
	private Sprite m_sprite;
	
	public UnitBumpSaucerAnimation(string name, float timeToWait, float durability, float value, Color color) : base(name, 0)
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

	public void Initialise(MercenaryUFOA merc)
	{
		m_mercenary = merc;
		m_defaultPosition = merc.Position;

		m_bumpCurve = new AnimationCurve();

		m_bumpCurve.AddKey(0.0f, 0.0f);
		// The peak offset is value − 1 at 30% progress; value 1.5 gives a 0.5-unit lift.
		m_bumpCurve.AddKey(0.3f, m_value-1);
		m_bumpCurve.AddKey(1.0f, 0.0f);

		m_sprite = merc.Sprite;

		m_rotCurve = new AnimationCurve();

		m_rotCurve.AddKey(0, 0f);
		m_rotCurve.AddKey(0.25f, -1f);
		m_rotCurve.AddKey(0.5f, 0f);
		m_rotCurve.AddKey(0.75f, -1f);
		m_rotCurve.AddKey(1.0f, 0f);

	}
	
	protected override bool UpdateInternal(Unit unit, float deltaTime)
	{
		// update the time
		m_timer += deltaTime;
		
		if(m_timer > m_timeToWait)
		{
			m_durabilityTimer += Time.deltaTime;
			return ApplyEffect(unit);
		}
		return true;
	}
	
	public override bool ApplyEffect(Unit unit)
	{
		if(m_timer <= m_timeToWait)
			return true;
		
		// when the animation ends
		if(m_durabilityTimer >= m_durability)
		{

			// The rest position recorded in Initialise is restored, so any movement of the unit
			// during the bump is dropped.
			unit.Position = m_defaultPosition;
			m_mercenary.RescaleRay(1.0f);
			// Stop animation.
			return false;
		}

		float percentProgression = m_durabilityTimer / m_durability;
		
		float displacementVerticale = m_bumpCurve.Evaluate(percentProgression);

		// The ray is scaled by 1 plus the lift, so at a 0.5 lift it is 1.5 times its length.
		m_mercenary.RescaleRay(1.0f + displacementVerticale);

		unit.Position = m_defaultPosition + new Vector3(0.0f, displacementVerticale, 0.0f);

		return true;
	}
	
	public override bool Dispose()
	{
		// Pushes the timers past their limits so the next ApplyEffect restores the position and
		// the ray.
		m_durabilityTimer = m_durability + 1.0f;
		m_timer = m_timeToWait + 10;
		return base.Dispose();
	}
}
