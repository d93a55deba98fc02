/*
 * Runs a mercenary's beam death and, optionally, revive sequence for 2.6 seconds. The first update
 * only spawns the beam object and records the base height. Later updates move the beam with the
 * soldier and play the out and in height/alpha curves in time windows taken from the beam. They
 * also trigger the beam's revive animation once and tint the sprite black with the current alpha.
 * The out part is skipped when both revive and ejection are set.
 */
using UnityEngine;


class UnitMercenaryDeathAnimation : UnitAnimation
{
	private readonly float m_timeEnd = 2.6f;
	private readonly bool m_addSplash;
	private bool m_initialized;
	private float m_timer;
	private bool m_revive;
	private bool m_NeedReviveAnimation;
	private MercenaryDeathBeam m_beam;
	private SpritePartAnimable m_BeamOutPart;
	private SpritePartAnimable m_BeamInPart;
	private float YDefaultSize;
	/// <summary>
	/// It starts at 1, so before any window the sprite is drawn opaque black.
	/// </summary>
	private float m_alpha = 1f;
	private bool m_ejection;
	private bool m_reviveOnly;
	private bool m_disappeared;
	
	public UnitMercenaryDeathAnimation(string name, bool revive, bool ejection = false)
		: base(name, 0)
	{
		m_revive = revive;
		m_ejection = ejection;
		// Only a revive with ejection skips the vanish and plays just the return.
		m_reviveOnly = m_ejection && m_revive == true;
		m_NeedReviveAnimation = revive;
	}
	
	protected override bool UpdateInternal(Unit unit, float deltaTime)
	{
		Soldier soldier = unit as Soldier;
		
		
		if (m_initialized == false)
		{
			m_initialized = true;
			// The base height is taken on the first frame and is used as the reference for every
			// curve.
			YDefaultSize = unit.UnitSizeY;
			GameObject BeamGameObject = GameObjectExtension
				.Instantiate("Mercenaries/MercenaryDeathBeam",
				             soldier.Position + soldier.DrawingOffset + new Vector3(0f, 0.2f, 0f),
				             Quaternion.identity);
			BeamGameObject.SetActive(true);
			m_beam = BeamGameObject.GetComponentInChildren<MercenaryDeathBeam>();
			
			m_beam.Revive = m_revive;
			m_BeamOutPart = m_beam.GetOutPart();
			m_BeamInPart = m_beam.GetInPart();
			if (m_reviveOnly) 
			{
				m_beam.ReviveOnly = true;
				m_disappeared = true;
			}
			
			return true;
		}
		// If the beam component was not found, the sequence ends on the next frame.
		if (m_beam != null) 
		{
			// The beam follows the soldier's plain position, without the drawing offset used when
			// it was spawned.
			m_beam.transform.position = soldier.Position;
		}
		else
		{
			return false;
		}
		if (m_reviveOnly == false) 
		{
			UpdateOutAnimation(unit, soldier);
		}
		UpdateInAnimation(unit, soldier);
		if (m_NeedReviveAnimation && m_timer > m_beam.StartReviveTime) 
		{
			m_NeedReviveAnimation = false;
			m_beam.PlayReviveAnimation();
		}
		
		soldier.Sprite.SetColor(new Color(0f, 0f, 0f, m_alpha));
		
		// The timer advances after the windows are evaluated, so each frame tests the time reached
		// by the previous frame.
		m_timer += Time.deltaTime;
		
		// After 2.6 s the height is restored, ReviveCallBack runs once
		// and the animation ends.
		if (m_timer > m_timeEnd)
		{
			soldier.Sprite.SetSizeXY(unit.UnitSizeX, YDefaultSize);
			Mercenary merc = unit as Mercenary;
			if (merc != null)
			{
				merc.ReviveCallBack();
			}
			return false;
		}
		
		return true;
	}
	
	void UpdateOutAnimation(Unit unit, Soldier soldier)
	{
		if (m_timer > m_beam.StartMercOutAnimation && m_timer < m_beam.StartMercOutAnimation + m_beam.MercOutAnimationDuration)
		{
			// Progress inside the window: a start of 0.5, a length of 1 and a timer of 1.0 give
			// 0.5.
			float percentage = (m_timer - m_beam.StartMercOutAnimation)/m_beam.MercOutAnimationDuration;
			
			unit.UnitSizeY = YDefaultSize * m_BeamOutPart.CurveHeight.Curve.Evaluate(percentage);
			soldier.Sprite.SetSizeXY(unit.UnitSizeX, unit.UnitSizeY);
			m_alpha = m_BeamOutPart.Alpha.Curve.Evaluate(percentage);
		}
		else if (m_timer > m_beam.StartMercOutAnimation + m_beam.MercOutAnimationDuration
		         && m_timer - Time.deltaTime < m_beam.StartMercOutAnimation + m_beam.MercOutAnimationDuration)
		{
			unit.UnitSizeY = YDefaultSize * m_BeamOutPart.CurveHeight.Curve.Evaluate(1f);
			soldier.Sprite.SetSizeXY(unit.UnitSizeX, unit.UnitSizeY);
			m_alpha = m_BeamOutPart.Alpha.Curve.Evaluate(1f);
		}
	}
	
	void UpdateInAnimation(Unit unit, Soldier soldier)
	{
		if (m_revive == false)
		{
			return;
		}
		// This mirrors the out window, using the in curves and timings.
		if (m_timer > m_beam.StartMercInAnimation && m_timer < m_beam.StartMercInAnimation + m_beam.MercInAnimationDuration)
		{
            // In revive-only mode, the drawing offset is reset once when the return begins.
            if (m_disappeared)
            {
                m_disappeared = false;
                unit.DrawingOffset = unit.InitialDrawingOffset;
            }
			float percentage = (m_timer - m_beam.StartMercInAnimation)/m_beam.MercInAnimationDuration;
			
			unit.UnitSizeY = YDefaultSize * m_BeamInPart.CurveHeight.Curve.Evaluate(percentage);
			soldier.Sprite.SetSizeXY(unit.UnitSizeX, unit.UnitSizeY);
			m_alpha = m_BeamInPart.Alpha.Curve.Evaluate(percentage);
		}
		else if (m_timer > m_beam.StartMercInAnimation + m_beam.MercInAnimationDuration
		         && m_timer - Time.deltaTime < m_beam.StartMercInAnimation + m_beam.MercInAnimationDuration)
		{
			unit.UnitSizeY = YDefaultSize * m_BeamInPart.CurveHeight.Curve.Evaluate(1f);
			soldier.Sprite.SetSizeXY(unit.UnitSizeX, unit.UnitSizeY);
			m_alpha = m_BeamInPart.Alpha.Curve.Evaluate(1f);
		}
	}
}
