/*
 * Succeeds only when the first unit's WayPointCount() is exactly 1; a count of zero or more than
 * one fails.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class IsTargetMyDestination : BehaviorNode
{
    public IsTargetMyDestination()
    {
    }
    protected override NodeState UpdateInternal()
    {
        Squad squad = CurrentOwner as Squad;
        GenericUnit unit = squad.FirstUnit as GenericUnit;
        if (unit.WayPointCount() == 1)
        {
            return NodeState.Success;
        }

        return NodeState.Fail;
    }

    protected override BehaviorNode CopyInternal()
    {
        IsTargetMyDestination me = new IsTargetMyDestination();
        return me;
    }
}
