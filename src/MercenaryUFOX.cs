/*
 * Runs a flying mercenary that hovers with a bobbing height offset and, when a mine field or
 * active tesla field comes within detection range, drops normal targeting to fire beams that
 * destroy those traps. UpdateInternal drives everything: it initializes lazily, checks ranges to
 * fill the to-destroy queues, and starts a pass with StartDemining. Two shooter coroutines then
 * walk the queues and launch per-trap beam coroutines, which schedule DestroyMine. The shooters
 * share m_shootersRunning and m_state with the update loop, which ends the pass once ShootDone is
 * set. Squared detection radii scale with the camera's orthographic size over m_zoomInit, so at
 * size 30 they double.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MercenaryUFOX : Mercenary
{
	/// <summary>
	/// Pass phases: None until shooting starts, Shooting while the shooter coroutines run,
	/// ShootDone once the last one finishes.
	/// </summary>
	private enum AntiMineState
	{
		None,
		Shooting,
		ShootDone
	}

	public MercenaryUFOXInfos Infos;

	/// <summary>
	/// Traps already given a beam; the range scans and shooter loops skip them, and m_targetedBombs
	/// is not cleared after a pass.
	/// </summary>
	private List<MineFieldBehavior> m_targetedBombs = new List<MineFieldBehavior>();
	private List<TeslaFieldBehavior> m_targetedTeslas = new List<TeslaFieldBehavior>();

	/// <summary>
	/// Cursor into the to-destroy queue, reset to 0 whenever a shooter coroutine starts.
	/// </summary>
	private int m_bombIndex;
	private int m_teslaIndex;
	private Camera m_MainCamera;
	private float m_zoomInit;
	private bool m_initialized;
	private Vector3 m_offsetFromCenter;

	private List<MineFieldBehavior> m_bombs;
	private List<MineFieldBehavior> m_bombsToDestroy = new List<MineFieldBehavior>();
	private List<TeslaFieldBehavior> m_teslas;
	private List<TeslaFieldBehavior> m_teslaToDestroy = new List<TeslaFieldBehavior>();
	private bool m_isDemining;
	/// <summary>
	/// While demining this counts up from 0 to gate shooting past 0.5 and shape the height arc;
	/// afterwards it is set to 0.5 and decays at 0.25 per second, taking 2 seconds to clear.
	/// </summary>
	private float m_deminingTimer;
	private float m_teslaRemovingTimer;
	private AntiMineState m_state;
	/// <summary>
	/// Number of shooter coroutines still running; whichever decrements it to 0 ends the pass.
	/// </summary>
	private int m_shootersRunning;

	private float m_flyingTimer;

	private GameObject m_shadow;

	private float m_targetY = 0;
	private float m_currentY = 0;
	private float m_ySpeed = 5;

	public override int GetInitialLife()
	{
		return Infos.Life;
	}

	/// <summary>
	/// Retried every update until "terrainsParent" exists; the trap lists are snapshots taken at
	/// that moment.
	/// </summary>
	void InitializeMercenary()
	{
		m_moveAnimationEnabled = false;

		GameObject terrainParent = GameObject.Find("terrainsParent");
		if (terrainParent == null)
			return;

		m_initialized = true;

		m_MainCamera = GameObject.Find("Main Camera").camera;

		m_zoomInit = 15;

		m_bombs = new List<MineFieldBehavior>();
		m_bombs.AddRange(terrainParent.GetComponentsInChildren<MineFieldBehavior>());

		m_teslas = new List<TeslaFieldBehavior>();
		m_teslas.AddRange(terrainParent.GetComponentsInChildren<TeslaFieldBehavior>());

		m_shadow = GameObjectExtension.Instantiate("ShadowCircle", Position, Quaternion.Euler(30, 45, 0));
	}

	/// <summary>
	/// While demining, the unit neither picks targets nor fires its normal shots.
	/// </summary>
	public override void FindTarget(List<Squad> squadsInRange)
	{
		if (m_isDemining)
			return;

		base.FindTarget(squadsInRange);
	}

	public override void Shoot()
	{
		if (m_isDemining)
			return;

		base.Shoot();
	}

	void StartDemining()
	{
		m_offsetFromCenter = Destination - Squad.ComputeCenterOfDestination();
		m_isDemining = true;
		m_deminingTimer = 0;
		m_flyingTimer = 0;
		m_state = AntiMineState.None;
		// The unit stays invulnerable for the whole pass until EndDemining clears it.
		Invulnerable = true;
	}

	/// <summary>
	/// Called right after EndDemining with the same steps, so its removals find nothing left to
	/// remove.
	/// </summary>
	void EndBlockingTesla()
	{
		Invulnerable = false;
		m_deminingTimer = 0.5f;
		// Removing targeted bombs from m_bombs keeps BombInRange from starting a new pass for
		// them.
		foreach (MineFieldBehavior b in m_targetedBombs)
			m_bombs.Remove(b);
		m_isDemining = false;
	}

	void EndDemining()
	{
		Invulnerable = false;
		m_deminingTimer = 0.5f;
		foreach (MineFieldBehavior b in m_targetedBombs)
			m_bombs.Remove(b);
		m_isDemining = false;
	}

	public override bool UpdateInternal(bool stopMove)
	{
		// Until initialization succeeds, each frame only retries it and runs the base update.
		if (!m_initialized)
		{
			InitializeMercenary();

			return base.UpdateInternal(stopMove);
		}

		if (IsDead)
			return base.UpdateInternal(stopMove);

		m_flyingTimer += Time.deltaTime;

		if (!m_isDemining)
		{
			if (m_deminingTimer > 0)
			{
				m_deminingTimer -= Time.deltaTime * 0.5f;
			}
			if (m_teslaRemovingTimer > 0)
			{
				m_teslaRemovingTimer -= Time.deltaTime * 0.5f;
			}

			// Idle height: a 0 to 1 bob with a 2 second period plus a lift from the decaying
			// timer; right after a pass 3*0.5/0.5 gives 3, matching the peak of the demining arc.
			m_targetY = Mathf.Sin(m_flyingTimer * 3.1415927f) * 0.5f + 0.5f + 3 * m_deminingTimer / 0.5f;
			UpdateY();

			// If both checks pass in one frame, StartDemining runs twice; the second call only
			// resets the same fields, and both calls fade the shadow to 0.33 alpha over 0.23
			// seconds.
			if (BombInRange())
			{
				GetBombsInRange();
				StartDemining();
				TweenAlpha.Begin(m_shadow, 0.23f, 0.33f);
			}

			if (TeslaInRange())
			{
				GetTeslaInRange();
				StartDemining();
				TweenAlpha.Begin(m_shadow, 0.23f, 0.33f);
			}

			return base.UpdateInternal(stopMove);
		}

		// Bombs that enter range during a pass join the current queue; teslas are only queued when
		// the pass starts.
		GetBombsInRange();
		
		// The arc sin(π·t)·3 peaks at 3 when t is 0.5, and t stops advancing during Shooting, so
		// the unit hovers near the top while firing.
		m_targetY = Mathf.Sin(m_deminingTimer * 3.1415927f) * 3 + 0.5f + Mathf.Sin(m_flyingTimer * 3.1415927f) * 0.5f;
		UpdateY();

		Vector3 blockingTeslaPosition = Vector3.zero;
		// This extra bob and the second m_flyingTimer step apply only when both timers exceed 0.5.
		if (m_deminingTimer > 0.5f && m_teslaRemovingTimer > 0.5f)
		{
			m_flyingTimer += Time.deltaTime;
			blockingTeslaPosition.y = Mathf.Sin(m_flyingTimer * 3.1415927f) * 0.5f;
		}

		Sprite.SetPosition(Position + DrawingOffset + blockingTeslaPosition, false);

		// Both coroutines start together, and ShootDone is set only once both have finished.
		if (m_deminingTimer > 0.5f && m_state == AntiMineState.None)
		{
			m_state = AntiMineState.Shooting;
			m_shootersRunning = 2;
			CommonLoader.Instance.StartCoroutine(ShootEnumerator());
			CommonLoader.Instance.StartCoroutine(ShootTeslaEnumerator());

			return base.UpdateInternal(stopMove);
		}
		else if (m_state == AntiMineState.Shooting)
		{
			return base.UpdateInternal(stopMove);
		}

		// The timer advances only in the None and ShootDone phases, because the Shooting branch
		// returns before this point.
		m_deminingTimer += Time.deltaTime;

		if (m_state == AntiMineState.ShootDone)
		{
			EndDemining();
			EndBlockingTesla();
		}

		return base.UpdateInternal(stopMove);
	}

	/// <summary>
	/// Eases m_currentY toward m_targetY at ten times the gap, clamped to 5–15 per second, and
	/// snaps once a step would overshoot; for example, a gap of 0.2 gives speed 5.
	/// </summary>
	void UpdateY()
	{
		float distance = m_targetY - m_currentY;

		m_ySpeed = Mathf.Clamp(Mathf.Abs(distance * 10), 5, 15);
		float offset = m_ySpeed * Time.deltaTime;

		if (Mathf.Abs(distance) > Mathf.Abs(offset))
		{
			m_currentY += Mathf.Sign(distance) * offset;
		}
		else
		{
			m_currentY = m_targetY;
		}
		DrawingOffset = new Vector3(DrawingOffset.x, m_currentY, DrawingOffset.z);
	}
	
	/// <summary>
	/// Keeps the shadow under the unit at a fixed height of 0.5, without calling the base method.
	/// </summary>
	public override void LateUpdate()
	{
		if (m_shadow != null)
		{
			m_shadow.transform.position = new Vector3(Position.x, 0.5f, Position.z);
		}
	}

	/// <summary>
	/// Returns the entry at index, or null once index is past the end, which stops the shooter
	/// loop; destroyed entries compare equal to null under Unity's equality, so they are removed
	/// and the search restarts at 0.
	/// </summary>
	MineFieldBehavior GetBombToDestroy(int index = 0)
	{
		if (m_bombsToDestroy.Count > index)
		{
			if (m_bombsToDestroy[index] != null)
			{
				return m_bombsToDestroy[index];
			}
			m_bombsToDestroy.RemoveAt(index);

			return GetBombToDestroy(0);
		}
		
		return null;
	}

	TeslaFieldBehavior GetTeslaToDestroy(int index = 0)
	{
		if (m_teslaToDestroy.Count > index)
		{
			if (m_teslaToDestroy[index] != null)
			{
				return m_teslaToDestroy[index];
			}
			m_teslaToDestroy.RemoveAt(index);

			return GetTeslaToDestroy(0);
		}
		
		return null;
	}

	private IEnumerator ShootEnumerator()
	{
		m_bombIndex = 0;
		yield return new WaitForSeconds(0.5f);
		
		AudioController.Play("Fight_Merc_UFO_X_Beam_Lp");

		MineFieldBehavior bomb = GetBombToDestroy();
		while (bomb != null)
		{
			Vector3 tmpBombPosition = bomb.transform.position;
			// Firing uses the wider MineDetectionRangeUp; a bomb that moved out of it is dropped
			// from the queue.
			if ((tmpBombPosition - Position).sqrMagnitude < Infos.MineDetectionRangeUp * Infos.MineDetectionRangeUp * m_MainCamera.orthographicSize / m_zoomInit)
			{
				CommonLoader.Instance.StartCoroutine(ShootEnumeratorOne(bomb));
				m_targetedBombs.Add(bomb);
				
				yield return new WaitForSeconds(0.2f);
			}
			else
			{
				m_bombsToDestroy.Remove(bomb);
				bomb = null;
				bomb = GetBombToDestroy(m_bombIndex++);
			}
			
			// Advances the cursor past bombs already targeted until it reaches an untargeted one
			// or runs off the queue.
			while (m_targetedBombs.IndexOf(bomb) != -1 && bomb != null)
			{
				bomb = GetBombToDestroy(m_bombIndex++);;
			}
		}
		
		yield return new WaitForSeconds(0.5f);
		if (--m_shootersRunning == 0)
		{
			AudioController.Stop("Fight_Merc_UFO_X_Beam_Lp");

			m_state = AntiMineState.ShootDone;
			TweenAlpha.Begin(m_shadow, 0.3f, 1);
		}
	}

	/// <summary>
	/// Tesla counterpart of ShootEnumerator, with its own queue, cursor and targeted list.
	/// </summary>
	private IEnumerator ShootTeslaEnumerator()
	{
		m_teslaIndex = 0;
		yield return new WaitForSeconds(0.5f);
		
		AudioController.Play("Fight_Merc_UFO_X_Beam_Lp");

		TeslaFieldBehavior tesla = GetTeslaToDestroy();
		while (tesla != null)
		{
			Vector3 tmpBombPosition = tesla.transform.position;
			if ((tmpBombPosition - Position).sqrMagnitude < Infos.MineDetectionRangeUp * Infos.MineDetectionRangeUp * m_MainCamera.orthographicSize / m_zoomInit)
			{
				CommonLoader.Instance.StartCoroutine(ShootEnumeratorOne(tesla));
				m_targetedTeslas.Add(tesla);
				
				yield return new WaitForSeconds(0.2f);
			}
			else
			{
				m_teslaToDestroy.Remove(tesla);
				tesla = null;
				tesla = GetTeslaToDestroy(m_teslaIndex++);
			}
			
			while (m_targetedTeslas.IndexOf(tesla) != -1 && tesla != null)
			{
				tesla = GetTeslaToDestroy(m_teslaIndex++);;
			}
		}
		
		yield return new WaitForSeconds(0.5f);
		if (--m_shootersRunning == 0)
		{
			AudioController.Stop("Fight_Merc_UFO_X_Beam_Lp");

			m_state = AntiMineState.ShootDone;
			TweenAlpha.Begin(m_shadow, 0.3f, 1);
		}
	}
	
	/// <summary>
	/// Draws one beam as a series of segments; the loop bound is recomputed as the unit moves, and
	/// only the first segment schedules DestroyMine, timed to that segment's lifetime.
	/// </summary>
	IEnumerator ShootEnumeratorOne(Component bombToDestroy)
	{
		ITrapDestroyabe trapDestroy = bombToDestroy as ITrapDestroyabe;
		if (bombToDestroy != null && trapDestroy != null)
		{
			Vector3 bombPosition = trapDestroy.GetTargetPoint();
			Vector3 yourPosition = Position + DrawingOffset + Vector3.up * 1;
			
			float distance = Vector3.Distance(bombPosition, yourPosition);
			for (int i = 0; i < distance; ++i)
			{
				yourPosition = Position + DrawingOffset + Vector3.up * 1 + new Vector3(0, 0, -1);
				
				Vector3 v3Direction = bombPosition - yourPosition;
				
				distance = Vector3.Distance(bombPosition, yourPosition);
				// When the beam is nearly perpendicular to camera-right, the distance is divided
				// by (int)(1+(0.5-|dot|)*2.5); this gives 2 below 0.1 (dot 0 gives 2.25, then 2)
				// and 1 otherwise, so fewer, slower segments are drawn.
				float angle = Mathf.Abs(Vector3.Dot(Camera.main.transform.right.normalized,  v3Direction.normalized));
				if (angle < 0.5f)
				{
					distance = distance / (int)(1 + (0.5f - angle) * 2.5f);
				}
				
				ShootSpecial sp =  ShootManager.Instance.AddSpecialShoot(yourPosition, "Shoot_0006_0002", null, 0, 0, v3Direction.magnitude, v3Direction,  50, 0, 3, 2, false);
				
				Vector3 shadowShootOrigin = yourPosition;
				shadowShootOrigin.y = -0.5f;
				
				// The target is lowered to the shadow plane at -0.5, then set to 0.5, so from the
				// second segment onward the target height is 0.5 instead of the GetTargetPoint
				// height.
				bombPosition.y = -0.5f;
				Vector3 shadowShootVector = bombPosition - shadowShootOrigin;
				
				ShootManager.Instance.AddShadow(shadowShootOrigin, shadowShootVector.magnitude, shadowShootVector, 50, 2, 0.1f, 4);
				bombPosition.y = 0.5f;

				if (i == 0)
					CommonLoader.Instance.StartCoroutine(DestroyMine(sp.LifeTime, bombToDestroy));
				
				// Shorter beams draw faster; at distance 9 each segment waits 0.05 seconds.
				yield return new WaitForSeconds(0.45f / distance);
			}
		}
	}
	
	/// <summary>
	/// Waits out the beam, then skips traps whose TriggerBehavior is disabled; otherwise it records
	/// the quest event and destroys the trap.
	/// </summary>
	private IEnumerator DestroyMine(float timer, Component bombToDestroy)
	{
		yield return new WaitForSeconds(timer);
		
		if (m_bombsToDestroy != null && bombToDestroy != null)
		{
			if (bombToDestroy.GetComponent<TriggerBehavior>() != null)
			{
				if (!bombToDestroy.GetComponent<TriggerBehavior>().Enabled)
				{
					yield break;
				}
			}
			DailyQuestSingleton.Instance.PushDailyQuest("M3024");
			ITrapDestroyabe trapDestroy = bombToDestroy as ITrapDestroyabe;
			if (trapDestroy != null)
			{
				trapDestroy.DestroyTrap();
			}
		}
	}

	/// <summary>
	/// Starting a pass uses the tighter MineDetectionRange, while queueing and firing use
	/// MineDetectionRangeUp.
	/// </summary>
	bool BombInRange()
	{
		foreach (MineFieldBehavior tmpB in m_bombs)
		{
			if (tmpB == null) continue;
			Vector3 tmpBombPosition = tmpB.transform.position;
			if ((tmpBombPosition - Position).sqrMagnitude < Infos.MineDetectionRange * Infos.MineDetectionRange * m_MainCamera.orthographicSize / m_zoomInit)
			{
				return true;
			}
		}

		return false;
	}
	
	bool TeslaInRange()
	{
		foreach (TeslaFieldBehavior tmpB in m_teslas)
		{
			if (tmpB == null || !tmpB.IsActive() ) continue;
			Vector3 tmpBombPosition = tmpB.transform.position;
			if ((tmpBombPosition - Position).sqrMagnitude < Infos.MineDetectionRange * Infos.MineDetectionRange * m_MainCamera.orthographicSize / m_zoomInit)
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Queues every live bomb within MineDetectionRangeUp that is not already queued or targeted.
	/// </summary>
	void GetBombsInRange()
	{
		foreach (MineFieldBehavior tmpB in m_bombs)
		{
			if (tmpB == null || m_bombsToDestroy.IndexOf(tmpB) != -1 || m_targetedBombs.IndexOf(tmpB) != -1) continue;
			Vector3 tmpBombPosition = tmpB.transform.position;
			if ((tmpBombPosition - Position).sqrMagnitude < Infos.MineDetectionRangeUp * Infos.MineDetectionRangeUp * m_MainCamera.orthographicSize / m_zoomInit)
			{
				m_bombsToDestroy.Add(tmpB);
			}
		}
	}
	
	/// <summary>
	/// Same as GetBombsInRange, but inactive teslas are also skipped.
	/// </summary>
	void GetTeslaInRange()
	{
		foreach (TeslaFieldBehavior tmpB in m_teslas)
		{
			if (tmpB == null || !tmpB.IsActive() || m_teslaToDestroy.IndexOf(tmpB) != -1 || m_targetedTeslas.IndexOf(tmpB) != -1) continue;
			Vector3 tmpBombPosition = tmpB.transform.position;
			if ((tmpBombPosition - Position).sqrMagnitude < Infos.MineDetectionRangeUp * Infos.MineDetectionRangeUp * m_MainCamera.orthographicSize / m_zoomInit)
			{
				m_teslaToDestroy.Add(tmpB);
			}
		}
	}

	/// <summary>
	/// The shadow is hidden on death and shown again by ReviveCallBack.
	/// </summary>
	protected override void InternalKill()
	{
		m_shadow.SetActive(false);

		base.InternalKill();
	}

	public override void ReviveCallBack()
	{
		m_shadow.SetActive(true);
		base.ReviveCallBack();
	}
}
