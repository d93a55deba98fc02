/*
 * Drives a squad's lead truck along its current heading at MoveSpeed, or slows it by
 * SlowdownFactor each update, while turning it toward its target point by a bounded step. Each
 * update also publishes two out objects, the truck's transform and a random sign, which
 * SquadTruckDrift reads to pick a side. An obstacle within 4.5 units in the travel direction stops
 * the truck and its roll events. Every update returns Success.
 */
using UnityEngine;

[System.Serializable]
[CategorizeClassAttribute("Micro/SquadAction")]
public class SquadTruckManeuver : BehaviorNode
{
	public float TurnLimitSpeed = 0.1f;
	public float MoveSpeed = 10.0f;
	public float SlowdownFactor;
	public bool IsBlockingAction = false;

	private GenericUnit m_unit;
	private Squad m_squad;
	private bool m_isInitialized;
	private Vector3 m_direction;
	private Transform m_transformToRotate;
	private float m_angleDestination;

	public SquadTruckManeuver()
		: base()
	{
	}

	public override Vector2 EditorSize
	{
		get { return new Vector2(310, 120); }
	}

	protected override NodeState UpdateInternal()
	{
		if (!m_isInitialized)
		{
			Initialize();
		}

		Vector3 forward = m_unit.GameObject.transform.forward;

		// Clearing first keeps the out list at exactly the transform followed by the sign, the
		// indices SquadTruckDrift reads.
		ClearOutObject();
		AddOutable(forward);

		Vector3 currentDirection = m_unit.TargetPoint;
		m_unit.SetDestination(ref currentDirection);
		m_direction = m_unit.Destination - m_squad.CenterOfMass;
		// The angle uses the destination derived from TargetPoint, before Destination is replaced
		// by a point 10 units ahead.
		m_angleDestination = GenericTool.AngleSigned(m_direction, forward, Vector3.up);

		// Cap in degrees per update is deltaTime × 180 × TurnLimitSpeed, so 0.02 s and 0.1 allow
		// 0.36.
		float limitAngle = Time.deltaTime * Mathf.PI * Mathf.Rad2Deg * TurnLimitSpeed;

		currentDirection = m_squad.CenterOfMass + forward * 10f;
		m_unit.Destination = currentDirection;

		if (SlowdownFactor > 0)
		{
			m_unit.Speed -= SlowdownFactor;
			m_unit.Speed = Mathf.Max(m_unit.Speed, 0);
		}
		else
		{
			// "VanRunLow" plays only when driving at a nonzero MoveSpeed without slowdown.
			if (MoveSpeed != 0)
			{
				PlayEvent pe = new PlayEvent("VanRunLow", m_unit.AnimationRootName);
				pe.Update();
			}

			m_unit.Speed = MoveSpeed;
		}

		// Mathf.Sign(0) is 1, so a zero MoveSpeed still probes forward.
		if (ThrowRay(m_squad.CenterOfMass, forward * Mathf.Sign(MoveSpeed)))
		{
			m_unit.Speed = 0;
			StopEvent();
			return NodeState.Success;
		}

		// Rotating the truck
		if (Mathf.Abs(m_angleDestination) > limitAngle)
		{
			// Example: an angle of 10 with a 0.36 cap lowers local y by 0.36; an angle of 0.2 is
			// removed in full in the branch below.
			float y1 = m_unit.GameObject.transform.localEulerAngles.y - Mathf.Sign(m_angleDestination) * limitAngle;

			m_unit.GameObject.transform.localEulerAngles = new Vector3(m_unit.GameObject.transform.localEulerAngles.x,
																		   y1,
																		   m_unit.GameObject.transform.localEulerAngles.z);
		}
		else
		{
			float y2;
			y2 = m_unit.GameObject.transform.localEulerAngles.y - m_angleDestination;

			m_unit.GameObject.transform.localEulerAngles = new Vector3(m_unit.GameObject.transform.localEulerAngles.x,
																		   y2,
																		   m_unit.GameObject.transform.localEulerAngles.z);
		}

		if (TurnLimitSpeed > 0)
		{
			// A negative angle sign plays "VanRoulisLeft"; any other sign plays "VanRoulisRight".
			PlayTurnEvent(Mathf.Sign(m_angleDestination));
		}

		// With MoveSpeed 0, the roll events are stopped after the turn event above, so that event
		// is stopped again in the same update.
		if (MoveSpeed == 0)
		{
			StopEvent();
		}

		return NodeState.Success;
	}

	private void AddOutable(Vector3 currentDirection)
	{
		AddOutObject(m_unit.GameObject.transform);
		// Random.value lies between 0 and 1 and Sign returns 1 for zero, so values of 0.5 or more
		// give 1 and lower values give -1.
		AddOutObject(Mathf.Sign(UnityEngine.Random.value - 0.5f));
	}

	private void StopEvent()
	{
		StopEvent se = new StopEvent("VanRoulisLeft", m_unit.AnimationRootName);
		if (se != null)
		{
			se.Update();
		}

		se = new StopEvent("VanRoulisRight", m_unit.AnimationRootName);
		if (se != null)
		{
			se.Update();
		}
	}

	private void PlayTurnEvent(float f)
	{
		PlayEvent pe = null;
		if (f < 0)
		{
			pe = new PlayEvent("VanRoulisLeft", m_unit.AnimationRootName);
		}
		else
		{
			pe = new PlayEvent("VanRoulisRight", m_unit.AnimationRootName);
		}

		if (pe != null)
		{
			pe.Update();
		}
	}

	private bool ThrowRay(Vector3 position, Vector3 direction)
	{
		Vector3 dir = direction;
		dir.Normalize();

		RaycastHit raycast;
		float minDistance = 4.5f;
		Ray ray = new Ray(position, dir);
		Debug.DrawRay(ray.origin, minDistance * ray.direction, Color.green, 10);
		if (Physics.Raycast(ray, out raycast, minDistance, (1 << LayerMask.NameToLayer("Not Walkable"))))
		{
			return true;
		}

		return false;
	}

	private void ComputeAngle()
	{
		m_transformToRotate = m_unit.GameObject.transform;

		Vector3 direction = m_unit.WantedDestination - m_unit.Position;
		m_angleDestination = Mathf.Atan2(direction.z, direction.x);
		m_angleDestination *= Mathf.Rad2Deg;
		m_angleDestination = (180.0f - m_angleDestination) % 360.0f;
	}

	private void Initialize()
	{
		m_squad = BehaviorNode.CurrentOwner as Squad;
		m_unit = m_squad.FirstUnit as GenericUnit;
		m_direction = m_unit.TargetPoint;
		m_isInitialized = true;
	}

	public override void Reset()
	{
		m_isInitialized = false;
	}

	protected override BehaviorNode CopyInternal()
	{
		SquadTruckManeuver node = new SquadTruckManeuver() { IsBlockingAction = this.IsBlockingAction };
		node.MoveSpeed = MoveSpeed;
		node.TurnLimitSpeed = TurnLimitSpeed;
		node.SlowdownFactor = SlowdownFactor;

		return node;
	}
}
