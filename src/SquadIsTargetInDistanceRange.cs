/*
 * Condition that succeeds and sets the owner's TargetSquad when a player squad is within Distance.
 * With both DistanceName and SquadName set, it reads the squared distance and squad stored as tree
 * globals by an earlier node. Otherwise it scans player units from the owner's first unit. It also
 * carries a destination GUID through IOutableBehavior.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.ComponentModel;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadIsTargetInDistanceRange : BehaviorNode, IOutableBehavior
{
    public string DistanceName;
    public string SquadName;
    public float Distance;

    private string m_nodeDestinationGuid;

    public SquadIsTargetInDistanceRange()
	{
	}

    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(250, 80);
        }
    }

    protected override NodeState UpdateInternal()
    {
        Squad squad = CurrentOwner as Squad;

        List<Squad> squads = SoldiersManager.Instance.GetSquads(BehaviorAreaFilter.EntityTeam.Player);

        // Use variable computed in the cutscene instead of recomputing
        if (!String.IsNullOrEmpty(DistanceName) && !String.IsNullOrEmpty(SquadName))
        {
            // The unboxing cast needs the global to hold a float, and it is compared to Distance
            // squared: with Distance 20 the threshold is 400, so a stored 350 passes.
            float realDistance = (float)BehaviorTree.CurrentTree.GetGlobalVar(DistanceName);
            Squad realSquad = BehaviorTree.CurrentTree.GetGlobalVar(SquadName) as Squad;
            if (realDistance < Distance * Distance && realSquad != null)
            {
                squad.TargetSquad = realSquad;
                return NodeState.Success;
            }
        }
        else
        {
            // Here dead units are skipped, and the first unit found in range wins rather than the
            // nearest.
            foreach (Squad s in squads)
            {
                foreach (Unit unit in s.Units)
                {
                    if (!unit.IsDead && (unit.Position - squad.FirstUnit.Position).sqrMagnitude < Distance * Distance)
                    {
                        squad.TargetSquad = s;
                        return NodeState.Success;
                    }
                }
            }
        }

        return NodeState.Fail;
    }

	public override void Reset()
	{
	}

	protected override BehaviorNode CopyInternal()
	{
		SquadIsTargetInDistanceRange node = new SquadIsTargetInDistanceRange()
		{
	        Distance = this.Distance,
            DistanceName = this.DistanceName,
            SquadName = this.SquadName,
        };

        return node;
	}

    /// <summary>
    /// Browsable(false) hides it from the property grid, and CopyInternal does not copy it.
    /// </summary>
    [Browsable(false)]
    public string NodeDestinationGuid
    {
        get
        {
            return m_nodeDestinationGuid;
        }

        set
        {
            m_nodeDestinationGuid = value;
        }
    }
}
