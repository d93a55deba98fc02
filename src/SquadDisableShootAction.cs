/*
 * Sets DisableShoot on a chosen set of squads to the Disable field and always succeeds. It targets
 * the squads among the objects the tree has output for this node; if there are none, the owner
 * squad when ApplyOnOwner is set; and if that still leaves nothing, every player squad.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadDisableShootAction : BehaviorNode
{
	public bool Disable;
	public bool ApplyOnOwner;

	public SquadDisableShootAction()
	{
	}

    protected override NodeState UpdateInternal()
    {
        List<Squad> squads = new List<Squad>();

        // ApplyOnOwner is only consulted when GetOutObject returns null; a non-null list holding
        // no squads skips the owner and falls through to the player squads.
        List<object> outObjects = BehaviorTree.CurrentTree.GetOutObject(Guid);
        if (outObjects != null)
        {
            foreach (object o in outObjects)
            {
                if (o is Squad)
                {
                    squads.Add((Squad)o);
                }
            }
        }
        else if (ApplyOnOwner)
        {
            Squad owner = CurrentOwner as Squad;
            if (owner != null)
            {
                squads.Add(owner);
            }
        }

        if (squads.Count == 0)
        {
            // Get Player Squads
            squads = SoldiersManager.Instance.GetSquads(BehaviorAreaFilter.EntityTeam.Player);
        }

        // squads can only be null here if GetSquads returned null.
        if (squads != null)
        {
            foreach (Squad s in squads)
            {
                s.DisableShoot = Disable;
            }
        }

        return NodeState.Success;
    }

	protected override BehaviorNode CopyInternal()
	{
		SquadDisableShootAction node = new SquadDisableShootAction();
		node.ApplyOnOwner = ApplyOnOwner;
		node.Disable = Disable;
		return node;
	}
}
