/*
 * Condition that waits until the owner squad's first unit has a target, returning Success when it
 * does and Running otherwise. For a Turret it also sets the looping sound on or off to match, on
 * every update.
 */
using UnityEngine;
using System;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadHasTarget : BehaviorNode
{
	public SquadHasTarget()
	{
	}

	protected override NodeState UpdateInternal()
	{
		Squad squad = CurrentOwner as Squad;

		bool hasTarget = squad.FirstUnit.Target != null;
		if (squad.FirstUnit is Turret)
		{
			(squad.FirstUnit as Turret).PlayingLoopingSound = hasTarget;
		}
		return hasTarget == true ? NodeState.Success : NodeState.Running;
	}

	public override void Reset()
	{
	}

	protected override BehaviorNode CopyInternal()
	{
		SquadHasTarget node = new SquadHasTarget();
		return node;
	}
}
