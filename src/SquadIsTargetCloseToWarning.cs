/*
 * Condition that succeeds when the target of the owner squad's first unit is under 10 units from
 * that unit's warning object, and fails otherwise. Precondition: the first unit is a Turret with a
 * target set.
 */
using UnityEngine;
using System;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadIsTargetCloseToWarning : BehaviorNode
{
	public SquadIsTargetCloseToWarning()
	{
	}

	protected override NodeState UpdateInternal()
	{
		Squad squad = CurrentOwner as Squad;
		var turret = (squad.FirstUnit as Turret);

        if (Vector3.Distance(squad.FirstUnit.Target.Position, turret.WarningObject.transform.position) < 10f)
            return NodeState.Success;

        return NodeState.Fail;
    }

	public override void Reset()
	{
	}

	protected override BehaviorNode CopyInternal()
	{
		SquadIsTargetCloseToWarning node = new SquadIsTargetCloseToWarning();
		return node;
	}
}
