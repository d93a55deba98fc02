/*
 * Runs a boss laser-cannon attack. After Initialize, the first UpdateInternal call spawns
 * LaserCount beams. Each later frame turns the cannon toward the beams' average position until a
 * beam leaves range or TimeActive seconds pass; the beams are then killed, the state resets and
 * the call returns true. Without Initialize, UpdateInternal logs an error and returns true at
 * once. The upgrade coroutines swap the Cannon0 and Cannon1 models with scale tweens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CannonLaser : BossCannonMonoBehavior
{
	private enum CannonSniperState
	{
		Preparing,
		Shooting
	}

	public int LaserCount = 2;

	public float TimeActive = 10f;

	public int DirectDamage = 1000;

	private List<BossLaserBeam> m_lasers = new List<BossLaserBeam>();

	private Queue<GameObject> m_geysers = new Queue<GameObject>();

	public Transform CannonHole;

	[Header("Gameplay")]
	public GameObject BeamPrefab;

	[Header("Animation")]
	public GameObject AnimationRoot;

	public AnimationCurve ShootCurve;

	public GameObject FX;

	[Header("Upgrade")]
	public GameObject Cannon0;

	public GameObject Cannon1;

	private CannonSniperState m_state;

	/// <summary>
	/// Seconds since the beams were spawned, compared against TimeActive.
	/// </summary>
	private float m_timer;

	private bool m_initialized;

	private BossGenericMonoBehavior m_bossMonoBehavior;

	private Unit m_unit;

	private Unit m_unitTarget;

	public override string Name
	{
		get
		{
			return "Boss_initiale_9";
		}
	}

	public override Unit ShootTarget
	{
		set
		{
			m_unitTarget = value;
		}
	}

	public override void UpdateIdle()
	{
	}

	public override void Initialize(Unit unit, BossGenericMonoBehavior bossMonoBehavior)
	{
		m_timer = 0f;
		m_unit = unit;
		m_bossMonoBehavior = bossMonoBehavior;
		m_initialized = true;
		m_state = CannonSniperState.Preparing;
	}

	public override bool UpdateInternal()
	{
		if (!m_initialized)
		{
			Logger.LogError("Bombard not initialized", LogLevel.Error, "NONE");
			return true;
		}
		switch (m_state)
		{
		case CannonSniperState.Preparing:
		{
			AudioController.Play("Fol_Boss_Gen_Body_Turn_Stop");
			AudioController.Stop("Fol_Boss_Gen_Body_Turn");
			m_state = CannonSniperState.Shooting;
			AudioController.Play("Fight_Boss_Laser_Shoot_Start");
			AudioController.Play("Fight_Boss_Laser_Shoot_Lp");
			m_timer = 0f;
			// Beam j starts 5 + 2.5*j units below the hole (j=0 at 5, j=1 at 7.5); LookAtPlayer
			// reapplies the same offset each frame as the cannon turns.
			for (int j = 0; j < LaserCount; j++)
			{
				GameObject beam = Object.Instantiate(BeamPrefab, CannonHole.transform.position - new Vector3(0f, 5f + 2.5f * (float)j, 0f), Quaternion.identity) as GameObject;
				BossLaserBeam component = beam.GetComponent<BossLaserBeam>();
				component.DirectDamage = DirectDamage;
				// Beams reach from 10 units inside the cannon's minimum range out to twice its
				// range.
				component.LaserMinRange = base.MinRange - 10f;
				component.LaserMaxRange = base.Range * 2f;
				component.InitTowardsPlayer = true;
				component.UpgradeType = base.CannonType;
				component.TowerPosition = CannonHole.transform.position - new Vector3(0f, 5f + 2.5f * (float)j, 0f);
				component.LazerIndex = j;
				m_lasers.Add(component);
			}
			break;
		}
		}
		// Preparing falls through to the checks below, so the range test also runs in the frame
		// the beams are spawned.
		m_timer += Time.deltaTime;
		// One beam out of range is enough to end the attack for all of them.
		bool allInRange = true;
		foreach (BossLaserBeam laser in m_lasers)
		{
			allInRange &= laser.IsInRange();
		}
		// Returning true tells the caller the attack is over; returning false keeps it running
		// next frame.
		if (!allInRange || m_timer > TimeActive)
		{
			AudioController.Stop("Fight_Boss_Laser_Shoot_Lp");
			foreach (BossLaserBeam laser2 in m_lasers)
			{
				laser2.Kill();
			}
			m_lasers.Clear();
			m_timer = 0f;
			m_state = CannonSniperState.Preparing;
			// Turns the cannon back to its rest rotation over 0.3 seconds.
			TweenRotation.Begin(AnimationRoot.gameObject, 0.3f, Quaternion.identity);
			return true;
		}
		LookAtPlayer();
		return false;
	}

	public override void PlayUpgradeSound()
	{
		AudioController.Play("Fol_Boss_Laser_Upgrade");
	}

	public override IEnumerator UpgradeCannon(bool isInGame)
	{
		if (!isInGame)
		{
			AudioController.Play("Gui_Boss_Menu_Upgrade_Laser_OUT");
		}
		float delayTime = 0.4f;
		// Squashes Cannon0 to zero height over 0.4 s, then grows Cannon1 in 0.2 s. The added curve
		// keys make it overshoot to 1.2 and settle back through 0.95.
		TweenScale tween = TweenScale.Begin(Cannon0, delayTime, new Vector3(1f, 0f, 1f));
		yield return new WaitForSeconds(delayTime);
		TweenScale tween2 = TweenScale.Begin(Cannon1, 0.2f, new Vector3(1f, 1f, 1f));
		tween2.animationCurve.AddKey(0.6f, 1.2f);
		tween2.animationCurve.AddKey(0.9f, 0.95f);
		yield return new WaitForSeconds(delayTime);
	}

	public override IEnumerator UpgradeCannonReversed()
	{
		AudioController.Play("Gui_Boss_Menu_Upgrade_Laser_IN");
		float delayTime = 0.4f;
		float tweenTime = 0.3f;
		TweenScale tween = TweenScale.Begin(Cannon1, delayTime, new Vector3(1f, 0f, 1f));
		yield return new WaitForSeconds(delayTime);
		TweenScale tween2 = TweenScale.Begin(Cannon0, tweenTime, new Vector3(1f, 1f, 1f));
		tween2.animationCurve.AddKey(0.6f, 1.2f);
		tween2.animationCurve.AddKey(0.9f, 0.95f);
		yield return new WaitForSeconds(delayTime);
	}

	private void LookAtPlayer()
	{
		Vector3 zero = Vector3.zero;
		for (int i = 0; i < m_lasers.Count; i++)
		{
			zero += m_lasers[i].transform.position;
		}
		zero /= (float)m_lasers.Count;
		// Flattening the aim point to the boss's height keeps the cannon turning only
		// horizontally.
		zero.y = base.transform.position.y;
		// Each frame moves the facing 1% of the way toward the target, so the turn speed depends
		// on frame rate.
		AnimationRoot.transform.forward = Vector3.Lerp(AnimationRoot.transform.forward, zero - AnimationRoot.transform.position, 0.01f);
		for (int j = 0; j < m_lasers.Count; j++)
		{
			BossLaserBeam bossLaserBeam = m_lasers[j];
			bossLaserBeam.TowerPosition = CannonHole.transform.position - new Vector3(0f, 5f + 2.5f * (float)j, 0f);
		}
	}

	/// <summary>
	/// Kills any active beams but leaves the list as it is.
	/// </summary>
	public override void BossDestroyed()
	{
		foreach (BossLaserBeam laser in m_lasers)
		{
			laser.Kill();
		}
	}
}
