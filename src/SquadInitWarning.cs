/*
 * Copies ShootParameter onto the owner squad's first unit and calls InitWarning on it as a Canon.
 * It then returns Running until ClassicGameplay reports the first move done. InitWarning runs
 * again on every update while the node waits.
 */
using UnityEngine;
using System;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadInitWarning : BehaviorNode
{
	public int ShootParameter = 0;

	public SquadInitWarning()
	{
	}

    protected override NodeState UpdateInternal()
    {
        Squad squad = CurrentOwner as Squad;
        squad.FirstUnit.ShootParameter = ShootParameter;
        // Precondition: the first unit must be a Canon, since this direct cast throws otherwise.
        var canon = (Canon)squad.FirstUnit;
        canon.InitWarning();
        bool firstMoveDone = ClassicGameplay.Instance.FirstMoveDone;
        return firstMoveDone ? NodeState.Success : NodeState.Running;
    }

	public override void Reset()
	{
	}

	protected override BehaviorNode CopyInternal()
	{
		SquadInitWarning node = new SquadInitWarning();
		node.ShootParameter = ShootParameter;
		return node;
	}
}
