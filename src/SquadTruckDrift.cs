/*
 * Drives a squad's lead truck toward a point beside a reference transform, turning it by a bounded
 * amount each update and stopping when an obstacle lies ahead. It reads a Transform and then a
 * float sign from the out objects the tree returns for this node's Guid, the shape
 * SquadTruckManeuver and SquadTruckWarn publish. The squad and its first unit are cached on the
 * first update and fetched again after Reset. Every update returns Success, including the one that
 * stops for an obstacle.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CategorizeClassAttribute("Micro/SquadAction")]
public class SquadTruckDrift : BehaviorNode, IInableBehavior
{
	public float TurnSpeed = 0.1f;
	public float MoveSpeed = 10.0f;
	public float SlowdownFactor;

	private GenericUnit m_unit;
	private Squad m_squad;
	private bool m_isInitialized;
	private Vector3 m_direction;
	private Transform m_transformToRotate;
	private float m_angleDestination;

	public SquadTruckDrift()
		: base()
	{
	}

	public override Vector2 EditorSize
	{
		get { return new Vector2(310, 90); }
	}

	protected override NodeState UpdateInternal()
	{
		if (!m_isInitialized)
		{
			Initialize();
		}

		List<object> inObjects = BehaviorTree.CurrentTree.GetOutObject(Guid);

		Vector3 forward = m_unit.GameObject.transform.forward;

		Transform relativeTransform = inObjects[0] as Transform;
		float sign = (float)inObjects[1];
		// The sign picks the side: with sign 1 the target is 3 units ahead of the reference and 2
		// to its left; with -1 it is 2 to its right.
		m_unit.TargetPoint = relativeTransform.position + relativeTransform.forward * 3f - relativeTransform.right * 2 * sign;
		Vector3 currentDirection = m_unit.TargetPoint;
		m_unit.SetDestination(ref currentDirection);

		// The turn angle is measured from the destination set just above, before Destination is
		// overwritten below.
		m_direction = m_unit.Destination - m_squad.CenterOfMass;
		m_angleDestination = GenericTool.AngleSigned(m_direction, forward, Vector3.up);

		// Per-update turn cap in degrees is deltaTime × 180 × TurnSpeed, so 0.02 s and 0.1 give
		// 0.36 degrees.
		float limitAngle = Time.deltaTime * Mathf.PI * Mathf.Rad2Deg * TurnSpeed;

		Vector3 lastDestination = m_squad.CenterOfMass + forward * 10f;
		// Destination now points 10 units straight along the current forward, so movement follows
		// the heading while the rotation below steers it.
		m_unit.Destination = lastDestination;

		if (SlowdownFactor > 0)
		{
			// Speed drops by SlowdownFactor each update and is clamped at zero.
			m_unit.Speed -= SlowdownFactor;
			m_unit.Speed = Mathf.Max(m_unit.Speed, 0);
		}
		else
		{
			m_unit.Speed = MoveSpeed;
		}

		// Casting along forward times the sign of MoveSpeed looks behind the truck when MoveSpeed
		// is negative.
		if (ThrowRay(m_squad.CenterOfMass, forward * Mathf.Sign(MoveSpeed)))
		{
			m_unit.Speed = 0;

			StopEvent se = new StopEvent("VanRoulisLeft", m_unit.AnimationRootName);
			se.Update();
			se = new StopEvent("VanRoulisRight", m_unit.AnimationRootName);
			se.Update();
			return NodeState.Success;
		}

		// Rotating the truck
		if (Mathf.Abs(m_angleDestination) > limitAngle)
		{
			// Turns against the sign of the angle by at most the cap: an angle of 10 with a 0.36
			// cap lowers local y by 0.36.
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

		if (TurnSpeed > 0)
		{
			PlayTurnEvent(Mathf.Sign(m_angleDestination));
		}

		return NodeState.Success;
	}

	private bool ThrowRay(Vector3 position, Vector3 direction)
	{
		Vector3 dir = direction;
		dir.Normalize();

		RaycastHit rayCast;
		float minDistance = 4.5f;
		Ray ray = new Ray(position, dir);
        Debug.DrawRay(ray.origin, minDistance * ray.direction, Color.green, 10);
		if (Physics.Raycast(ray, out rayCast, minDistance, (1 << LayerMask.NameToLayer("Not Walkable"))))
		{
			return true;
		}

		return false;
	}

	private void PlayTurnEvent(float f)
	{
		if (f > 0)
		{
			PlayEvent pe = new PlayEvent("VanRoulisLeft", m_unit.AnimationRootName);
			pe.Update();
		}
		else
		{
			PlayEvent pe = new PlayEvent("VanRoulisRight", m_unit.AnimationRootName);
			pe.Update();
		}
	}

	private void Initialize()
	{
		m_squad = BehaviorNode.CurrentOwner as Squad;
		m_unit = m_squad.FirstUnit as GenericUnit;
		if (SoldiersManager.Instance.GetSquad(0) != null && SoldiersManager.Instance.GetSquad(0).FirstUnit != null)
		{
			m_direction = SoldiersManager.Instance.GetSquad(0).FirstUnit.Position - m_squad.CenterOfMass;
		}
		m_isInitialized = true;
	}

	public override void Reset()
	{
		m_isInitialized = false;
	}

	protected override BehaviorNode CopyInternal()
	{
		SquadTruckDrift node = new SquadTruckDrift();
		node.MoveSpeed = MoveSpeed;
		node.TurnSpeed = TurnSpeed;
		node.SlowdownFactor = SlowdownFactor;

		return node;
	}
}
