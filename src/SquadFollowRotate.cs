/*
 * Turns the owner squad's container about the vertical axis toward a direction captured on the
 * first update: from the squad's center of mass to the first unit of squad 0. Each update turns by
 * at most π radians per second and succeeds once the remaining angle fits in one step. When
 * IsBlockingAction is false, even a partial step returns Success, so only a blocking node keeps
 * running until aligned.
 */
using UnityEngine;
using System;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadFollowRotate : BehaviorNode
{
	/// <summary>
	/// True makes the node return Running until the turn completes.
	/// </summary>
	public bool IsBlockingAction = false;

	public SquadFollowRotate()
	{
	}

	bool m_isInitialized = false;
	Vector3 m_direction;

	protected override NodeState UpdateInternal()
	{
		Squad squad = CurrentOwner as Squad;

		if (!m_isInitialized)
		{
			// The direction is captured once and kept while the node runs; Reset clears the flag
			// so it is captured again.
			Unit leader = SoldiersManager.Instance.GetSquad(0).FirstUnit;
			m_direction = leader.Position - squad.CenterOfMass;
			
			m_isInitialized = true;

			foreach (Unit unit in squad.Units)
			{
				unit.ChangeUnitMonoBehaviorUpdatePosition(false);
			}
		}
		
		var forward = squad.SquadContainer.transform.forward;

		var angleSigned = GenericTool.AngleSigned(m_direction, forward, Vector3.up);

        // calcule of the angle that we will do or the percentage of the full angle for this frame
        float rotationSpeedInRadian = Time.deltaTime * Mathf.PI; // This mean it takes 2 seconds to make a 360 ° rotation (just a reminder : (Math.PI*2) rad is a 360° rotation)
        // At 60 fps the step is π/60 rad, about 3 degrees per frame.
        float rotationSpeedInDegreeByFrame = rotationSpeedInRadian * Mathf.Rad2Deg;
		if (Mathf.Abs(angleSigned) > rotationSpeedInDegreeByFrame)
		{
			var rotation = squad.SquadContainer.transform.localEulerAngles;
			// The yaw shrinks by one step when the signed angle is positive and grows when it is
			// negative.
			var newRotation = rotation.y - Mathf.Sign(angleSigned) * rotationSpeedInDegreeByFrame;
			squad.SquadContainer.transform.localEulerAngles = new Vector3(
				squad.SquadContainer.transform.localEulerAngles.x,
				newRotation,
				squad.SquadContainer.transform.localEulerAngles.z);
		}
		else
		{
			var rotation = squad.SquadContainer.transform.localEulerAngles;
			// Within one step: apply the whole remaining angle so the squad lands exactly on the
			// direction, then finish.
			var newRotation = rotation.y - angleSigned;
			squad.SquadContainer.transform.localEulerAngles = new Vector3(
				squad.SquadContainer.transform.localEulerAngles.x,
				newRotation,
				squad.SquadContainer.transform.localEulerAngles.z);

			return NodeState.Success;
		}

		if (!IsBlockingAction)
		{
		    return NodeState.Success;
        }

		return NodeState.Running;
    }

	public override void Reset()
	{
		m_isInitialized = false;
	}

	protected override BehaviorNode CopyInternal()
	{
		SquadFollowRotate node = new SquadFollowRotate()
		{
			IsBlockingAction = this.IsBlockingAction,
		};

		return node;
	}
}
