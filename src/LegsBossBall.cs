/*
 * Moves a rolling ball boss. UpdatePrepareMoving resets per-move state and picks a random turning
 * direction. UpdateMoving then runs each frame, moving the boss on the ground plane along
 * m_tempDirection, a heading that one of three MoveType routines steers by advancing an angle in
 * radians. Default turns one way, reverses after a second, then locks onto the destination
 * bearing. LineCircle turns faster when facing away from the destination. Circle slows its turn
 * over time. Near the destination the body tilts and the spikes' spin winds down. Reaching it
 * advances the waypoint index, and after the last waypoint the waypoints are set to null.
 */
using System;
using UnityEngine;

public class LegsBossBall : BossLegsMonoBehavior 
{
	public float Speed = 20f;

	/// <summary>
	/// Linear speed used instead of Speed when Type is Circle.
	/// </summary>
	public float SpeedCircle = 20f;

	public MoveType Type;
	/// <summary>
	/// Circle only: angular speed lost per second, floored at CircleMinimalAngularSpeed. With the
	/// defaults (4, 0.6 and 1) the floor is reached after 5 s.
	/// </summary>
	public float CircleDecelerationRate = 0.6f;
	
	public float CircleMinimalAngularSpeed = 1f;
	public float CircleStartAngularSpeed = 4f;
	
	/// <summary>
	/// Radians per second range for Default and LineCircle at start, and for Default's reversal.
	/// </summary>
	public float RandomAngularSpeedMin = 2f;
	public float RandomAngularSpeedMax = 5f;
	
	
	public GameObject Spikes;
	
	
	
	public override float DistanceMaxFromCenter
	{
		get
		{
			return 180f;
		}
	}
	
	public override string Name
	{
		get
		{
			return "Boss_name_5";
		}
	}
	
	
	float m_timer;
	float m_angle;
	bool m_isSlowing = false;
	
	/// <summary>
	/// Scales the spike spin: 1 while rolling, then falling by 1 per second to 0 once slowing
	/// starts.
	/// </summary>
	float m_slowFactor = 1f;
	
	/// <summary>
	/// Circle and LineCircle may overwrite this with the current position to end the move where the
	/// boss stands.
	/// </summary>
	Vector3 m_destination;
	/// <summary>
	/// Unit heading on the XZ plane, built as (cos, 0, sin) of m_currentAngle.
	/// </summary>
	Vector3 m_tempDirection;
	
	
	float m_destinationAngle;
	float m_currentAngle;
	float m_angleDirectionSign;
	/// <summary>
	/// Default's phase: 0 before the reversal, 1 after.
	/// </summary>
	int m_moveState;
	
	
	float m_angularSpeed;
	
	/// <summary>
	/// Circle and LineCircle measure distance travelled from this point.
	/// </summary>
	Vector3 m_initialPosition;

	public override void UpdatePrepareMoving(BossGeneric boss, Vector3 destination, Vector3 direction)
	{
		m_isSlowing = false;
		
		boss.RealRadius = 5f;
		boss.SetAnimation(BossGeneric.AnimationState.Moving);
        AudioController.Play("Fol_Boss_Ball_Run_Lp");
		
		
		// Tilts the body −10° about X, keeping yaw and roll. The curve's key at index 1 is
		// replaced with keys (0.3, 1) and (1, 0), so the tilt peaks at 30% of the tween and eases
		// back.
		Quaternion destinationRotation = Quaternion.Euler(-10, boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.y, boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.z);
		TweenRotation tween = TweenRotation.Begin(boss.BossMonoBehavior.Body.gameObject, 0.3f, destinationRotation);

		tween.animationCurve.RemoveKey(1);
		tween.animationCurve.AddKey(0.3f, 1f);
		tween.animationCurve.AddKey(1f, 0f);
		
		
		m_destination = destination;
		m_slowFactor = 1f;
		m_timer = 0f;
		m_moveState = 0;
		// Range(0,100) on ints yields 0–99, so each sign has even odds.
		m_angleDirectionSign = UnityEngine.Random.Range(0,100) >= 50 ? 1 : -1;
		
		if (Type == MoveType.Circle)
		{
			m_angularSpeed = CircleStartAngularSpeed;
		}
		else
		{
			m_angularSpeed = UnityEngine.Random.Range(RandomAngularSpeedMin, RandomAngularSpeedMax);
		}

		m_initialPosition = boss.Position;
	}
	
	public override bool UpdateMoving(BossGeneric boss, ref Vector3[] waypoints, ref int currentWaypoint)
	{
		// No movement within 1 s of DontMoveTimer, and none while the boss has a target.
		if (waypoints == null || Time.time - boss.DontMoveTimer < 1.0f)
		{
			return false;
		}
		
		if (boss.Target != null)
		{
			return false;
		}
		
		Vector3 directionToEnd = m_destination - boss.Position;
		float distanceToEnd = directionToEnd.magnitude;
		
		if (Type == MoveType.Default)
		{
			UpdateMoveDefault(directionToEnd);
		}
		else if (Type == MoveType.LineCircle)
		{
			UpdateMoveLineCircle(boss, directionToEnd);
		}
		else if (Type == MoveType.Circle)
		{
			UpdateMoveCircle(boss, directionToEnd);
		}
		
		
        boss.BossMonoBehavior.Body.transform.localRotation = Quaternion.RotateTowards(boss.BossMonoBehavior.Body.transform.localRotation, Quaternion.identity, Time.deltaTime * RotationSpeed);
        // The waypoints and timer checks already held above, so this block runs whenever no
        // BossPrepareMoveAnimation is active.
        if (waypoints != null && Time.time - boss.DontMoveTimer >= 1.0f && boss.GetAnimation<BossPrepareMoveAnimation>() == null)
        {
            boss.BossMonoBehavior.Body.transform.localRotation = Quaternion.RotateTowards(boss.BossMonoBehavior.Body.transform.localRotation, Quaternion.identity, Time.deltaTime * RotationSpeed);
            boss.GameObject.transform.rotation = Quaternion.RotateTowards(boss.GameObject.transform.rotation, Quaternion.LookRotation(m_tempDirection), Time.deltaTime * RotationSpeed);

            // Fires once per move, within 5 units: an end animation and an opposite +10° tilt,
            // then slowing starts.
            if (distanceToEnd < 5f && m_isSlowing == false)
            {
                boss.Animations.Add(new BossEndMoveAnimation());

                Quaternion destinationRotation = Quaternion.Euler(10, boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.y, boss.BossMonoBehavior.transform.localRotation.eulerAngles.z);
                TweenRotation tween = TweenRotation.Begin(boss.BossMonoBehavior.Body.gameObject, 0.3f, destinationRotation);
                tween.animationCurve.RemoveKey(1);
                tween.animationCurve.AddKey(0.3f, 1f);
                tween.animationCurve.AddKey(1f, 0f);

                m_isSlowing = true;
            }

            if (m_isSlowing)
            {
                m_slowFactor -= Time.deltaTime * 1f;
                if (m_slowFactor < 0f)
                {
                    m_slowFactor = 0f;
                }
            }
            UpdateMovingAnimation(boss);

            float speed = Speed;
            if (Type == MoveType.Circle)
            {
                speed = SpeedCircle;
            }
            float deltaMove = speed * Time.deltaTime;
            // Squared XZ distances avoid a square root. At speed 20 and a 0.02 s frame the step is
            // 0.4. The boss steps along its heading, not straight at the destination, and snaps
            // onto it (y 0) once within one step.
            if (GenericTool.GetDistanceWithoutYSq(m_destination, boss.Position) > deltaMove * deltaMove)
            {
                boss.Position = new Vector3(boss.Position.x + deltaMove * m_tempDirection.x, 0f, boss.Position.z + deltaMove * m_tempDirection.z);
            }
            else
            {
                boss.Position = new Vector3(m_destination.x, 0f, m_destination.z);

                // Null waypoints mark the end of the route.
                currentWaypoint++;
                if (currentWaypoint >= waypoints.Length)
                {
                    waypoints = null;
                    boss.SetAnimation(BossGeneric.AnimationState.None);
                    AudioController.Play("Fol_Boss_Ball_Run_Stop");
                }
            }
        }
		return true;
	}
	
	/// <summary>
	/// Turn speed decays to its floor. Once the boss is farther from the start than the destination
	/// is, or the floor is reached, the destination is moved onto the boss when both start-relative
	/// directions line up with a dot above 0.9.
	/// </summary>
	void UpdateMoveCircle(BossGeneric boss, Vector3 directionToEnd)
	{
		m_currentAngle += Time.deltaTime * m_angularSpeed * m_angleDirectionSign;
		m_tempDirection = new Vector3(Mathf.Cos(m_currentAngle), 0, Mathf.Sin(m_currentAngle));
		directionToEnd.Normalize();
		
		
		m_angularSpeed -= Time.deltaTime * CircleDecelerationRate;
		if (m_angularSpeed < CircleMinimalAngularSpeed)
		{
			m_angularSpeed = CircleMinimalAngularSpeed;
		}
		
		Vector3 currentlyDirection = m_initialPosition - boss.Position;
		Vector3 targetDirction = m_initialPosition - m_destination;
		
		
		if (currentlyDirection.magnitude > targetDirction.magnitude || Math.Abs(m_angularSpeed - CircleMinimalAngularSpeed) < 0.001f)
		{
			m_timer += Time.deltaTime;
			
			currentlyDirection.Normalize();
			targetDirction.Normalize();
			float dot = Vector2.Dot(new Vector2(currentlyDirection.x, currentlyDirection.z), new Vector2(targetDirction.x, targetDirction.z));
			if (dot > 0.9f)
			{
				m_destination = boss.Position;
			}
		}
		// Blue debug line from the boss to its destination, kept for 4 s.
		Debug.DrawLine(boss.Position, m_destination, Color.blue, 4f);
	}
	
	void UpdateMoveLineCircle(BossGeneric boss, Vector3 directionToEnd)
	{
		m_currentAngle += Time.deltaTime * m_angularSpeed * m_angleDirectionSign;
		m_tempDirection = new Vector3(Mathf.Cos(m_currentAngle), 0, Mathf.Sin(m_currentAngle));
		directionToEnd.Normalize();
		
		float dot = Vector2.Dot(new Vector2(m_tempDirection.x, m_tempDirection.z), new Vector2(directionToEnd.x, directionToEnd.z));
		// Maps the dot to a turn rate: facing the destination (1) gives 1.2 rad/s, perpendicular
		// (0) gives 3.2, and facing away (−1) gives 5.2.
		m_angularSpeed = (-dot / 2 + 0.5f) * 4 + 1.2f;
		
		Vector3 moveDirection = m_initialPosition - boss.Position;
		// Passing the destination's distance from the start ends the move at the boss's position.
		if (moveDirection.magnitude > (m_initialPosition - m_destination).magnitude)
		{
			m_destination = boss.Position;
		}
	}
	
	void UpdateMoveDefault(Vector3 directionToEnd)
	{
		m_currentAngle += Time.deltaTime * m_angularSpeed * m_angleDirectionSign;
		m_tempDirection = new Vector3(Mathf.Cos(m_currentAngle), 0, Mathf.Sin(m_currentAngle));
		
		m_timer += Time.deltaTime;
		// After 1 s the turn reverses at a new random speed. After 2 s the speed is fixed at 3.
		if (m_moveState == 0 && m_timer > 1.0f)
		{
			m_angleDirectionSign = - m_angleDirectionSign;
			m_moveState = 1;
			m_angularSpeed = UnityEngine.Random.Range(RandomAngularSpeedMin, RandomAngularSpeedMax);
		}
		
		if (m_moveState == 1 && m_timer > 2.0f)
		{
			m_angularSpeed = 3f;
			// Atan2(z, x) matches the (cos, sin) heading. Within 0.15 rad the heading snaps onto
			// the destination bearing, and the snap repeats each frame, so it stays locked.
			float angle2 = Mathf.Atan2(directionToEnd.z, directionToEnd.x);
			if (Mathf.Abs(GenericTool.GetDistanceAngle(angle2, m_currentAngle)) < 0.15f)
			{
				m_currentAngle = angle2;
				m_tempDirection = new Vector3(Mathf.Cos(angle2), 0, Mathf.Sin(angle2));
			}
		}
	}
	
	void UpdateMovingAnimation(BossGeneric boss)
	{
		// 360° per second on X and a tenth of that on Z, both scaled by the slow factor.
		m_angle += Time.deltaTime * 360f * m_slowFactor;
		Spikes.transform.localRotation = Quaternion.Euler(m_angle, 0f, m_angle * 0.1f);
	}
	
	
	public enum MoveType
	{
		Default,
		LineCircle,
		Circle,
	}
}
