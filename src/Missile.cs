/*
 * Homing projectile that starts at zero speed facing InitialDirection and accelerates to MaxSpeed.
 * It flies straight until TimeBeforeTargeting runs out, then turns toward TargetGameObject each
 * frame. Within 2 units of the target it explodes, first dropping a shell field in MineMode; if
 * the target is gone it explodes where it is. Explode marks the state so Update stops moving it
 * and destroys the target. It then starts a coroutine that waits LifeTime seconds, drops to ground
 * level, damages squad-0 units in DamagingAreaRadius through DoDamage, spawns the blast effect and
 * destroys the missile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Missile : MonoBehaviour
{
	public GameObject TargetGameObject;
	public Vector3 InitialDirection;
	public int Damage;
	public float DamagingAreaRadius;
	public int LifeTime;

	public float TimeBeforeTargeting;
	public bool SmokeActivated;

	/// <summary>
	/// When set, reaching the target also spawns a ground shell field under the missile before it
	/// explodes.
	/// </summary>
	[NonSerialized] [HideInInspector] public bool MineMode;

	/// <summary>
	/// Only suppresses the antitank impact sound in Explode; the delayed burst sound still plays.
	/// </summary>
	[NonSerialized] [HideInInspector] public bool BossMode;

	/// <summary>
	/// Reset to 0 in Start and raised by Acceleration per second, capped at MaxSpeed.
	/// </summary>
	private float m_speed;
	private GameObject m_visual;
	public float Acceleration = 180.0f;
	public float MaxSpeed = 60.0f;
	public float RotationSpeed = 360.0f;

	private State m_currentState;
	private float m_timerSmoke;

	private float m_timerExplode;

	/// <summary>
	/// Integrated position, written back to the transform on every frame that moves.
	/// </summary>
	private Vector3 m_position;

	// Use this for initialization
	private void Start()
	{
		transform.rotation = Quaternion.LookRotation(InitialDirection);
		m_speed = 0.0f;

		m_position = transform.position;

		// Requires a child named Visual; smoke puffs spawn at its position.
		m_visual = transform.FindChild("Visual").gameObject;

		m_currentState = State.Targeting;
	}

	// Update is called once per frame
	private void Update()
	{
		// Counts up and explodes after 9 seconds or once EnemyAround reports a squad-0 kill;
		// EnemyAround deals damage while checking.
		if (m_currentState == State.Waiting)
		{
			m_timerExplode += Time.deltaTime;
			if (m_timerExplode > 9.0f || EnemyAround())
			{
				Explode();
			}
		}

		// After Explode the state is Explosing, so the missile holds still while the burst
		// coroutine waits.
		if (m_currentState != State.Targeting)
			return;

		if (SmokeActivated)
		{
			m_timerSmoke -= Time.deltaTime;

			if (m_timerSmoke < 0.0f)
			{
				// At most one puff per frame, spaced by a random 0.01 to 0.03 seconds.
				m_timerSmoke = Random.Range(0.01f, 0.03f);
				GameObject smoke = "Mercenaries/AntiTankSmoke".Instantiate(m_visual.transform.position, Quaternion.Euler(0.0f, 0.0f, 0.0f));
				smoke.transform.localScale = Vector3.one * Random.Range(0.8f, 1.3f);
			}
		}

		TimeBeforeTargeting -= Time.deltaTime;

		// Linear ramp: with the defaults of 180 per second and a cap of 60, full speed comes after
		// 1/3 second.
		m_speed += Time.deltaTime * Acceleration;

		if (m_speed > MaxSpeed)
			m_speed = MaxSpeed;

		// The target is not checked yet, so a destroyed target is noticed only once this delay
		// ends.
		if (TimeBeforeTargeting > 0)
		{
			m_position += Time.deltaTime * m_speed * (transform.rotation * Vector3.forward);
			transform.position = m_position;

			return;
		}

		// Unity's null check also catches a destroyed target object.
		if (TargetGameObject == null)
		{
			Explode();

			return;
		}

		Vector3 diff = TargetGameObject.transform.position - transform.position;

		Quaternion toRot = Quaternion.LookRotation(diff);

		float angle = Quaternion.Angle(transform.rotation, toRot);

		// Fraction of the remaining angle to turn this frame, so turning is capped at
		// RotationSpeed degrees per second. With 360 at 0.02 s and 90 degrees left, u = 0.08, a
		// 7.2 degree turn. When already aligned, angle 0 gives infinity (for positive
		// RotationSpeed), which is clamped to 1.
		float u = Math.Min(Time.deltaTime * RotationSpeed / angle, 1.0f);

		transform.rotation = Quaternion.Slerp(transform.rotation, toRot, u);

		m_position += Time.deltaTime * m_speed * (transform.rotation * Vector3.forward);
		transform.position = m_position;

		// diff was measured before this frame's move, so the 2-unit test uses the distance before
		// the move.
		if (diff.magnitude < 2.0f)
		{
			if (MineMode)
			{
				// The field sits at ground height, directly under the missile.
				Vector3 position = new Vector3(m_position.x, 0.0f, m_position.z);

				GameObject mineObject = "Soldiers/HeliShell".Instantiate(position, Quaternion.identity);
				ShellFieldBehavior mine = mineObject.GetComponent<ShellFieldBehavior>();

				mine.enabled = true;
				mine.Duration = 10;
				mine.EmitterMacroIndex = -1;

				mine.transform.position = position;
				mine.Damage = 300;
				mine.DamagingArea = 7.0f;
				mine.EnableAnimation(false);
			}

			Explode();
		}
	}

	private void Explode()
	{
		if (!BossMode)
		{
			AudioController.Play("Fight_Merc_Antitank_Impact_Rnd");
		}

		// LifeTime is passed as the burst delay, so the damage and blast come LifeTime seconds
		// after impact.
		StartCoroutine(Explode(this, Damage, DamagingAreaRadius, LifeTime, true));

		m_currentState = State.Explosing;

		Destroy(TargetGameObject);
	}

	private static IEnumerator Explode(MonoBehaviour behavior, int damage, float area, float burstDelay, bool destroyAfterBurst)
	{
		yield return new WaitForSeconds(burstDelay);

		// Drops to y = 0 so damage distances and the effect are measured at ground level.
		behavior.transform.position += new Vector3(0.0f, -behavior.transform.position.y, 0.0f);

		if (BossGeneric.IsBossFighting)
		{
			AudioController.Play("Fight_Boss_Gen_RocketLauncher_Impact_Rnd");
		}
		else
		{
			AudioController.Play("Fight_Veh_Gen_Target_Rnd");
		}

		// Damage comes before the missile is destroyed, while its MacroItemInformation can still
		// be read.
		DoDamage(behavior, damage, area, burstDelay, destroyAfterBurst);

		// explosions visuals
		Vector3 offset = new Vector3(-0.34f, -0.21f, -0.9f);
		"Feedbacks/TankExplosion".Instantiate(new Vector3(behavior.transform.position.x, 0.0f, behavior.transform.position.z) + offset, Quaternion.identity);

		// The only caller passes true, so the coroutine ends by destroying the missile.
		if (destroyAfterBurst)
			Destroy(behavior.gameObject);
	}

	private enum State
	{
		Targeting,
		Explosing,
		Waiting
	}

	private static void DoDamage(MonoBehaviour behavior, int damage, float area, float burstDelay, bool destroyAfterBurst)
	{
		// Stays -1 without MacroItemInformation, and then no loss history is recorded.
		var macroIndex = -1;
        // Under the Invincibility power-up no unit is hit at all.
        if (PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.Invincibility)
        {
            return;
        }

		if (behavior.GetComponent<MacroItemInformation>() != null)
		{
			macroIndex = behavior.GetComponent<MacroItemInformation>().MacroTileIndex;
		}

		// The flag is raised around the hits and lowered after the batch call below, which credits
		// the kills to this item.
		if (macroIndex != -1)
			GameHistoriesManager.Instance.DisableLoseSoldier = true;
		int nbLoseSoldier = 0;
		List<Squad> squads = SoldiersManager.Instance.GetSquads(0);

		foreach (Squad squad in squads)
		{
			foreach (Unit unit in squad.Units)
			{
				// Squared distances avoid a square root: with area 5, units hit are those with
				// sqrMagnitude below 25.
				if ((unit.Position - behavior.transform.position).sqrMagnitude < area * area)
				{
					unit.Hit(damage);
					// Also counts team-0 units that were already at or below zero life and get hit
					// again.
					if (unit.Team == 0 && unit.Life <= 0)
					{
						nbLoseSoldier++;
					}
				}
			}
		}
		if (macroIndex != -1)
		{
			GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(nbLoseSoldier, behavior.GetComponent<MacroItemInformation>());
			GameHistoriesManager.Instance.DisableLoseSoldier = false;
		}
	}

	private bool EnemyAround()
	{
		// Same radius test as DoDamage, but each unit in range is hit, and it returns at the first
		// team-0 kill, so later units are spared.
		List<Squad> squads = SoldiersManager.Instance.GetSquads(0);

		foreach (Squad squad in squads)
		{
			foreach (Unit unit in squad.Units)
			{
				if ((unit.Position - transform.position).sqrMagnitude < DamagingAreaRadius * DamagingAreaRadius)
				{
					unit.Hit(Damage);
					if (unit.Team == 0 && unit.Life <= 0)
					{
						return true;
					}
				}
			}
		}

		return false;
	}
}
