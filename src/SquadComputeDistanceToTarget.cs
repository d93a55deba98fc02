/*
 * Behavior-tree action that finds the player squad owning the unit closest to the owner squad's
 * first unit, using GenericTool.GetDistanceWithoutYSq. It stores that smallest value and that
 * squad as tree globals under DistanceName and SquadName, then always succeeds.
 * SquadIsTargetInDistanceRange can read both globals back instead of scanning again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.ComponentModel;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadComputeDistanceToTarget : BehaviorNode
{
	public string DistanceName;
	public string SquadName;

	public SquadComputeDistanceToTarget()
	{
	}

	protected override NodeState UpdateInternal()
	{
		Squad squad = CurrentOwner as Squad;

		List<Squad> squads = SoldiersManager.Instance.GetSquads(BehaviorAreaFilter.EntityTeam.Player);

		// Seeded with int.MaxValue so any real distance replaces it; with no player units the
		// stored distance keeps that seed and the stored squad is null.
		float min = int.MaxValue;
		Squad targetSquad = null;
		foreach (Squad s in squads)
		{
			foreach (Unit unit in s.Units)
			{
				float dist = GenericTool.GetDistanceWithoutYSq(unit.Position, squad.FirstUnit.Position);
				if (dist < min)
				{
					min = dist;
					targetSquad = s;
				}
			}
		}

		BehaviorTree.CurrentTree.AddGlobalVar(DistanceName, min);
		BehaviorTree.CurrentTree.AddGlobalVar(SquadName, targetSquad);

		return NodeState.Success;
	}

	protected override BehaviorNode CopyInternal()
	{
		SquadComputeDistanceToTarget node = new SquadComputeDistanceToTarget();
		node.DistanceName = DistanceName;
		node.SquadName = SquadName;
		return node;
	}

	[Browsable(false)]
	public string NodeDestinationGuid { get; set; }
}
