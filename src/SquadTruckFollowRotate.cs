/*
 * Moves a squad toward its lead truck's target point in the last formation, then rotates the truck
 * toward its destination by a bounded step per update. It returns Fail while an obstacle lies
 * ahead or the truck is still turning. It returns Success on the update whose remaining angle fits
 * within the step. On each update that passes the obstacle check, roll events are stopped and
 * "VanTangage" is played.
 */
using UnityEngine;

[System.Serializable]
[CategorizeClassAttribute("Micro/SquadAction")]
public class SquadTruckFollowRotate : BehaviorNode
{
	public float TurnLimitSpeed = 0.1f;
	public float MoveSpeed = 10.0f;
	public bool IsBlockingAction = false;

	private GenericUnit m_unit;
	private Squad m_squad;
	private bool m_isInitialized;
	private Vector3 m_direction;
	private Transform m_transformToRotate;
	private float m_angleDestination;

	public SquadTruckFollowRotate()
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

		// Speed is reset to MoveSpeed on every update, not eased.
		m_unit.Speed = MoveSpeed;

		Vector3 forward = m_unit.GameObject.transform.forward;
		Vector3 targetPoint = m_unit.TargetPoint;

		SoldiersManager.Instance.MoveSquadLastFormation(m_squad, targetPoint);

		m_direction = m_unit.Destination - m_squad.CenterOfMass;
		m_angleDestination = GenericTool.AngleSigned(m_direction, forward, Vector3.up);

		// Cap in degrees is deltaTime × 180 × TurnLimitSpeed, e.g. 0.36 at 0.02 s and 0.1.
		float limitAngle = Time.deltaTime * Mathf.PI * Mathf.Rad2Deg * TurnLimitSpeed;

		// The ray follows the direction to the destination rather than the heading and reaches 5
		// units on the "Not Walkable" layer.
		if (ThrowRay(m_squad.CenterOfMass, m_direction))
		{
			return NodeState.Fail;
		}

		PlayEvents();
        
		// Rotating the truck
		if (Mathf.Abs(m_angleDestination) > limitAngle)
		{
			float y1 = m_unit.GameObject.transform.localEulerAngles.y - Mathf.Sign(m_angleDestination) * limitAngle;

			m_unit.GameObject.transform.localEulerAngles = new Vector3(m_unit.GameObject.transform.localEulerAngles.x,
																		   y1,
																		   m_unit.GameObject.transform.localEulerAngles.z);

			// Fail marks that the heading is not reached yet. Once the leftover angle is within
			// the cap, it is removed in one step below.
			return NodeState.Fail;
		}

		float y2;
		y2 = m_unit.GameObject.transform.localEulerAngles.y - m_angleDestination;

		m_unit.GameObject.transform.localEulerAngles = new Vector3(m_unit.GameObject.transform.localEulerAngles.x,
																	   y2,
																	   m_unit.GameObject.transform.localEulerAngles.z);

		return NodeState.Success;
	}

	private void PlayEvents()
	{
		StopEvent se = new StopEvent("VanRoulisLeft", m_unit.AnimationRootName);
		se.Update();
		se = new StopEvent("VanRoulisRight", m_unit.AnimationRootName);
		se.Update();

		PlayEvent pe = new PlayEvent("VanTangage", m_unit.AnimationRootName);
		pe.Update();
	}

	private bool ThrowRay(Vector3 position, Vector3 direction)
	{
		Vector3 dir = direction;
		dir.Normalize();

		RaycastHit raycast;
		Ray ray = new Ray(position, dir);
		float minDistance = 5.0f;
		if (Physics.Raycast(ray, out raycast, minDistance, (1 << LayerMask.NameToLayer("Not Walkable"))))
		{
			Debug.Log("BING follow");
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
		// Squad and first unit are cached once; Reset clears the flag so the next update fetches
		// them again.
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
		SquadTruckFollowRotate node = new SquadTruckFollowRotate() { IsBlockingAction = this.IsBlockingAction };
		node.MoveSpeed = MoveSpeed;
		node.TurnLimitSpeed = TurnLimitSpeed;

		return node;
	}
}
