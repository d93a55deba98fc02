/*
 * Places units at once on a square grid at a named spawn point and succeeds. It uses the owner
 * squad when there is one, else every player squad, and all units across those squads share one
 * grid.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadInstantRegroup : BehaviorNode
{
	public string Destinationstr;
	
	public SquadInstantRegroup()
	{
	}

	protected override NodeState UpdateInternal()
	{
		List<Squad> squads = new List<Squad>();
		Squad squad = CurrentOwner as Squad;
		if (squad != null)
		{
			squads.Add(squad);
		}
		else
		{
			// Get Player Squads
			squads = SoldiersManager.Instance.GetSquads(BehaviorAreaFilter.EntityTeam.Player);
		}

		Vector3 destination = GameplayHelper.GetSpawnPoint(Destinationstr).position;

		int totalCount = 0;
		foreach (Squad s in squads)
		{
			totalCount += s.Units.Count;
		}

		int i = 0;
		foreach (Squad s in squads)
		{
			// Instant the squad center on the dest point
			foreach (Unit unit in s.Units)
			{
				if (!unit.IsDead)
				{
					unit.InitializePosition(destination + GetSquareFormationPosition(i, totalCount));
				}
				// The index also advances for dead units, so their cells stay empty instead of
				// shifting the living units.
				++i;
			}
		}

		return NodeState.Success; 
	}

	protected override BehaviorNode CopyInternal()
	{
		SquadInstantRegroup node = new SquadInstantRegroup();
		node.Destinationstr = Destinationstr;
		return node;
	}

	/// <summary>
	/// Rows hold floor(sqrt(n)) + 1 cells spaced 2 apart, with the row offset on x and the column
	/// on z. For n = 9 there are 4 per row, so index 5 gives row 1, column 1, which is (2, 0, 2).
	/// </summary>
	public static Vector3 GetSquareFormationPosition(int index, int totalUnitCount)
	{
		int lineTotalCount = (int)(Math.Floor(Mathf.Sqrt(totalUnitCount)) + 1);

		int z = (index / lineTotalCount) * 2;
		int x = (index % lineTotalCount) * 2;

		return new Vector3(z, 0, x);
	}
}
