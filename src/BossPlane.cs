/*
 * Runs one boss plane through a timed state machine: it slides from its spawn point to the launch
 * point, flies toward a target, drops shells and then flies away until it is destroyed. Planes
 * form a chain in which each follower steers at the plane ahead of it, and only the lead plane
 * (index 0) tracks the squad and decides when the drop happens, through the owning CannonAirstrip.
 * The airstrip then calls IsOverTarget on every plane, and each plane that drops reports back
 * through NotifyDeath. A single m_curentTimer is restarted at each phase change and also times the
 * shells' fall.
 */
using UnityEngine;
using System.Collections;

public class BossPlane : MonoBehaviour
{
	enum PlaneState
	{
		LANDED = 0,
		FLYING,
		FLEEING,
		OUT,
	};

	[Header("Gameplay")] 
	public float LandedTime = 1;
	public float FlyingMaxTime = 5;
	public float FlySpeed = 2;
	/// <summary>
	/// Largest yaw change Move applies in one frame, in localEulerAngles degrees; it also scales
	/// the visual bank angle.
	/// </summary>
	public float TurnLimite = .1f;
	public float LootBossDelay = 0.5f;
	public float LaunchDistance = 20;
	public float LockDistance = 30;
	/// <summary>
	/// Set by CannonAirstrip after Initialise; staggers when each plane leaves the ground.
	/// </summary>
	[HideInInspector]
	public float DelayBetweenPlanes = 0.5f;

	[Header("Visual")]
	public AnimationCurve FallCurve;
	public GameObject Visual;
	public GameObject Propoller;
	[HideInInspector]
	public int PlaneIndex;
	[HideInInspector]
	public BossPlane FollowTarget;
	[HideInInspector]
	public BossMonoBehavior.BossPartCannonType CannonType;
	public MeshRenderer Renderer;

	/// <summary>
	/// Restarted at takeoff and again at the drop, so it means "time in the current phase".
	/// </summary>
	private float m_curentTimer = 0;
	private PlaneState m_state = PlaneState.LANDED;
	private CannonAirstrip m_airStripe;
	private Vector3 m_lauchePosition; 
	private Vector3 m_spawnPosition;
	private Vector3 m_TargetPosition;
	
	private bool m_isLocked = false;
	private bool m_skipped = false;

	private GameObject m_bullet;
	private ShellFieldBehavior m_shell;

	/// <summary>
	/// Shared by all planes so the engine loop starts only when the first plane of a wave
	/// initialises.
	/// </summary>
	private static int s_soundCount = 0;
	private bool m_isFlying = false;

	public void Initialise(CannonAirstrip airstripe, Vector3 launchPosition)
	{
		m_lauchePosition = launchPosition;
		m_spawnPosition = transform.position;
		m_airStripe = airstripe;

		// sharedMaterial changes the material asset itself, so every renderer using it gets the
		// enemy colour.
		Renderer.sharedMaterial.SetColor("_TheirColor", GameTools.EnemyColor);

		if (s_soundCount == 0)
			AudioController.Play("Fol_Boss_AirStrip_Plane_Run_Lp");

		s_soundCount++;
	}

	void Update()
	{
		// Spins the propeller 1800 degrees per second about the world z axis through its own
		// position.
		Propoller.transform.RotateAround(Propoller.transform.position, new Vector3(0, 0, 1), Time.deltaTime * 1800);

		if (FollowTarget != null)
		{
			// Followers re-aim at the plane ahead every frame; once that plane is destroyed,
			// Unity's null check fails and the last position is kept.
			m_TargetPosition = FollowTarget.transform.position;
		}

		m_curentTimer += Time.deltaTime;
		if (m_state == PlaneState.LANDED)
		{
			// Timer stays negative until this plane's turn, and Lerp clamps it, so the plane waits
			// at spawn; with index 2 and delay 0.5 it waits 1 s, then slides for LandedTime.
			float timer = m_curentTimer - DelayBetweenPlanes * PlaneIndex;
			transform.position = Vector3.Lerp(m_spawnPosition, m_lauchePosition, timer / LandedTime);
			if (timer > LandedTime)
			{
				if (!m_isFlying)
				{
					m_isFlying = true;
					AudioController.Play("Fol_Boss_AirStrip_Plane_TakeOff");
				}

				m_curentTimer = 0;
				if (PlaneIndex == 0)
				{
					m_TargetPosition = SoldiersManager.Instance.GetSquad(0).CenterOfMass;
					m_airStripe.SetTargetPoint(m_TargetPosition);
				}

				TweenScale killeffect = TweenScale.Begin(Visual, 0.2f, Vector3.one * 2f);
				killeffect.animationCurve.AddKey(0.7f, 1.6f);
				killeffect.animationCurve.AddKey(0.9f, 0.8f);
				killeffect.delay = 0.1f;

				m_state = PlaneState.FLYING;
				// A plane still landed when the drop was called never attacks and flies straight
				// off.
				if (m_skipped)
				{
					m_state = PlaneState.FLEEING;
					m_airStripe.NotifyDeath(this);
				}
			}
		}


		if (m_state == PlaneState.FLYING)
		{
			UpdateFlying();
		}

		if (m_state == PlaneState.FLEEING)
		{
			Move();

			// Fleeing planes are destroyed 10 s after the drop or after takeoff.
			if (m_curentTimer > 10)
				Destroy(gameObject);
		}
	}

	private void UpdateFlying()
    {
		Vector3 direction = Move();

		// Distance from a point 10 units ahead of the nose to the target, ignoring height.
		Vector3 direct = transform.position + transform.forward * 10 - m_TargetPosition;
		direct.y = 0;

		// Go towards target
		if (PlaneIndex == 0 && !m_isLocked)
		{
			m_TargetPosition = SoldiersManager.Instance.GetSquad(0).CenterOfMass;
			m_airStripe.SetTargetPoint(m_TargetPosition);

			// Once locked, the lead plane stops retargeting the moving squad and keeps its last
			// point.
			if (direct.magnitude < LockDistance)
				m_isLocked = true;
		}
		
		// Shot
		if (m_curentTimer > FlyingMaxTime || direct.magnitude < LaunchDistance)
		{
			// Only the lead plane triggers the drop, and the airstrip relays it to all planes.
			if (PlaneIndex == 0)
            {
				m_airStripe.IsOverTarget();
			}
		}
	}

	private Vector3 Move()
	{
		Vector3 targetDirection = m_TargetPosition - transform.position;
		targetDirection.y = 0;
		Vector3 forward = transform.forward;

		float turnValueTarget = GenericTool.AngleSigned(targetDirection, forward, Vector3.up);
		// Steps the yaw by TurnLimite toward the target while off course, otherwise snaps the
		// remaining angle.
		if (Mathf.Abs(turnValueTarget) > TurnLimite)
		{
			float oldValue = transform.localEulerAngles.y;
			float newValue = oldValue - Mathf.Sign(turnValueTarget) * TurnLimite;
			transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, newValue, transform.localEulerAngles.z);
			TweenRotation.Begin(Visual, 0.1f, Quaternion.Euler(-Mathf.Sign(turnValueTarget) * 30, 90, 0));
		}
		else
		{
			float oldValue = transform.localEulerAngles.y;
			float newValue = oldValue - turnValueTarget;
			transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, newValue, transform.localEulerAngles.z);
			// Bank scales with the remaining angle, e.g. angle 0.05 with limit 0.1 gives a 15
			// degree roll.
			TweenRotation.Begin(Visual, 0.1f, Quaternion.Euler(-turnValueTarget / TurnLimite * 30, 90, 0));
		}

		transform.position += transform.forward.normalized * FlySpeed * Time.deltaTime;

		return targetDirection;
	}

	public void IsOverTarget()
	{
		if (m_state == PlaneState.LANDED)
		{
			
			// Only marks the plane; Update makes it flee once its takeoff finishes.
			m_skipped = true;
		}

		if(m_state == PlaneState.FLYING)
		{
			m_curentTimer = 0;
			StartCoroutine(ThrowBomb());
			m_state = PlaneState.FLEEING;
			// Sends the fleeing plane 1000 units straight ahead.
			m_TargetPosition = transform.position + transform.forward * 1000;
			m_airStripe.NotifyDeath(this);
		}
	}

	public void SetTargetPoint(Vector3 point)
	{
		
	}

	public IEnumerator ThrowBomb()
	{
		// Later planes in the chain drop later, e.g. index 3 with delay 0.5 waits 1.5 s.
		yield return new WaitForSeconds(PlaneIndex * LootBossDelay);

		if (CannonType == BossMonoBehavior.BossPartCannonType.UpgradeB)
		{
			var pos = transform.position;
			var shellGO1 = GameObjectExtension.Instantiate("Soldiers/HeliShell_Maxi", pos, Quaternion.identity);

			ShellFieldBehavior shell1 = shellGO1.GetComponent<ShellFieldBehavior>();
			shell1.enabled = true;
			shell1.EmitterMacroIndex = -1;
			shell1.Damage = 300;
			shell1.DamagingArea = 6;
			shell1.EnableAnimation(false);

			StartCoroutine(FallCoroutine(shell1, 0));
		}
		else
		{
			for (int i = 0; i < 2; ++i)
			{
				var pos = transform.position;
				// Offsets of (i - 0.5) * 3 put the two shells 1.5 units left and right of the
				// plane.
				var shellGO = GameObjectExtension.Instantiate("Soldiers/HeliShell", pos + transform.right * (i - 0.5f) * 3, Quaternion.identity);

				ShellFieldBehavior shell = shellGO.GetComponent<ShellFieldBehavior>();
				shell.enabled = true;
				shell.Duration = 5;
				shell.EmitterMacroIndex = -1;
				shell.Damage = 300;
				shell.DamagingArea = 4;
				shell.EnableAnimation(false);

				StartCoroutine(FallCoroutine(shell, i));
			}
		}

		yield return new WaitForSeconds(4 * LootBossDelay);
		// After four delays, turns the plane away diagonally to its right.
		m_TargetPosition = transform.position + (transform.right + transform.forward) * 1000;
	}

	IEnumerator FallCoroutine(ShellFieldBehavior shell, int shellIndex)
	{
		float initialHeight = shell.transform.position.y;
		float heightRatio = 2f;

		Vector3 position = transform.position + transform.forward * FlySpeed;
		while (shell != null)
		{
			// m_curentTimer was restarted at the drop, so this measures the time since this
			// plane's shells left; with ratio 2 the fall lasts 0.5 s.
			float timer = m_curentTimer - PlaneIndex * LootBossDelay;
			if (timer * heightRatio >= 1)
				break;
			position = shell.transform.position + transform.forward * FlySpeed * Time.deltaTime;
			position.y = Mathf.Lerp(initialHeight, 0, FallCurve.Evaluate(timer * heightRatio));
			shell.transform.position = position;
			yield return new WaitForEndOfFrame();
		}

		// Shells destroyed while falling get no impact.
		if (shell == null)
			yield break;

		position = shell.transform.position;
		position.y = 0;
		shell.transform.position = position;
		
		shell.ExecuteTrigger();
		// With the UpgradeC cannon, a shell that did not explode on impact spawns a walking bomb
		// and is then exploded.
		if ( !shell.Exploded() && CannonType == BossMonoBehavior.BossPartCannonType.UpgradeC)
		{
			TrySpawnWalkingBomb(shell, shellIndex);
			Shell.ShellExplosion(shell, 0, 0, 0, true);
		}
	}

	void TrySpawnWalkingBomb(ShellFieldBehavior shell, int shellindex)
	{
		Squad squad = WalkingBombUnit.Create(shell.transform.position);
		WalkingBombUnit bomb = squad.FirstUnit as WalkingBombUnit;
		// The product with zero cancels, so SpawnIndex equals the shell index.
		bomb.SpawnIndex = PlaneIndex * 0 + shellindex;
	}

	public bool isOver()
	{
		return m_state == PlaneState.FLEEING;
	}

	void OnDestroy()
	{
		// When every plane of a wave is destroyed, the count returns to zero, so the next wave
		// restarts the loop sound.
		s_soundCount--;

		AudioController.Stop("Fol_Boss_AirStrip_Plane_Run_Lp");
	}
}
