/*
 * Volley action that runs for TotalShootingTime seconds. Whenever more than ShootingDelay seconds
 * have built up, it fires a ThrowBullet from each reference named CutRef plus an entry of the
 * unit's RepetitiveIndexes, and optionally plays EventName at each. It then starts one explosive
 * path check. Elapsed time comes from its own last-time stamp, so long gaps between runs are not
 * counted.
 */
using UnityEngine;
using System;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class ThrowBulletFromCannons : BehaviorNode
{
	public float BulletSpeedMin = 50;
	public int Damage = 5;
	public float DamageRadius = 2;
	public float Distance;

	public int CannonCount;
	public float ShootingDelay;
	public float TotalShootingTime = 3;
	public string EventName;
	public string CutRef;

	private float m_timer;
	private GenericUnit m_unit;
	private float m_lastTime;

	public ThrowBulletFromCannons()
	{
	}

	public override Vector2 EditorSize
	{
		get
		{
			return new Vector2(410, 195);
		}
	}

	public override Color Color
	{
		get
		{
			return Color.Lerp(Color.white, Color.red, 0.25f);
		}
	}

	#region Protected methods

	private bool m_initialized;

	private void Initialise()
	{
		m_initialized = true;
		m_unit = (CurrentOwner as Squad).FirstUnit as GenericUnit;
	}

	protected override NodeState UpdateInternal()
	{
		if (!m_initialized)
		{
			Initialise();
		}

		// Gaps above one second, such as the first update after a long idle, count as 0.001 s so
		// idle time does not use up shooting time.
		float delta = Time.time - m_lastTime;
		if (delta > 1f)
		{
			delta = 0.001f;
		}
		m_lastTime = Time.time;

		m_timer += delta;
		UpdateShoot(delta);

		// Only m_timer is zeroed here; m_shootingTimer and m_lastTime carry over to the next run.
		if (m_timer > TotalShootingTime)
		{
			m_timer = 0;
			return NodeState.Success;
		}
		
		return NodeState.Running;
	}
	
	private float m_shootingTimer;

	private void UpdateShoot(float delta)
	{
		m_shootingTimer += delta;
		// With ShootingDelay 0.5 at 60 fps, the volley fires on the frame where the sum first
		// passes 0.5; the counter then restarts at 0 and drops the excess.
		if (m_shootingTimer > ShootingDelay)
		{
			AudioController.Play("Fight_Veh_Rototank_Shoot_Rnd");
			for (int i = 0; i < m_unit.RepetitiveIndexes.Count; i++)
			{
				string repetitiveString = m_unit.RepetitiveIndexes[i];
				
				// No offset, no extra direction and no sound per bullet, since the volley's single
				// sound is played above.
				ThrowBullet bullet = new ThrowBullet(BulletSpeedMin, Damage, DamageRadius, Distance, Vector3.zero, CutRef + repetitiveString, Vector3.zero, false);
				bullet.Update();

				if (!String.IsNullOrEmpty(EventName))
				{
					PlayEvent playEvent = new PlayEvent(EventName, CutRef + repetitiveString);
					playEvent.Update();
				}
			}

			// One path check per volley, run as a coroutine on ClassicGameplay from the unit's
			// position.
			ClassicGameplay.Instance.StartCoroutine(ShootManager.Instance.CheckExplosiveShootPath(m_unit.Position));

			m_shootingTimer = 0;
		}
	}

	/// <summary>
	/// The unit is reloaded on the next update; m_lastTime and m_shootingTimer are left as they
	/// are.
	/// </summary>
	public override void Reset()
	{
		m_initialized = false;
		m_timer = 0;
	}

	protected override BehaviorNode CopyInternal()
	{
		ThrowBulletFromCannons node = new ThrowBulletFromCannons();
		node.CannonCount = CannonCount;
		node.ShootingDelay = ShootingDelay;
		node.TotalShootingTime = TotalShootingTime;
		node.EventName = EventName;
		node.CutRef = CutRef;
		node.BulletSpeedMin = BulletSpeedMin;
		node.Damage = Damage;
		node.DamageRadius = DamageRadius;
		node.Distance = Distance;
		return node;
	}

	#endregion
}
