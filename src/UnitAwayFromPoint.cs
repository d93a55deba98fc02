/*
 * Two-phase move. On the first update it sends every living unit, from the owner squad or from all
 * player squads when there is no owner, to a random point away from a named spawn point. Later
 * updates return Running until none of those squads is moving, then Success.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class UnitAwayFromPoint : BehaviorNode
{
	public string PointName;
	public float MinDistance;
	public float MaxDistance;

	public UnitAwayFromPoint()
	{
	}

	public override Vector2 EditorSize
	{
		get
		{
			return new Vector2(200, 80);
		}
	}

	private bool m_isInitialized = false;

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

		if (!m_isInitialized)
		{
			Vector3 destination = GameplayHelper.GetSpawnPoint(PointName).position;

			foreach (Squad s in squads)
			{
				foreach (Unit unit in s.Units)
				{
					if (!unit.IsDead)
					{
						// A unit standing exactly on the point gets a zero direction, so its
						// target is the point plus jitter.
						Vector3 dir = (unit.Position - destination).normalized;
						
						Vector2 r = UnityEngine.Random.insideUnitCircle;
						// With Min 10 and Max 20, the target center lies 15 units out along the
						// unit's direction, with up to 5 units of horizontal jitter.
						Vector3 randomVec = new Vector3(r.x, 0f, r.y) * 
							((MaxDistance - MinDistance) / 2f);
						
						Vector3 v = destination + dir * (MaxDistance + MinDistance) / 2f + randomVec;
						unit.SetDestination(ref v);
					}
				}
			}

			// Nothing in this class clears the flag, so later runs of the same instance only wait
			// for movement.
			m_isInitialized = true;
			return NodeState.Running;
		}

		foreach (Squad s in squads)
		{
			// Any non-zero CurrentlyMoving on any squad keeps the node Running.
			if (s.CurrentlyMoving != 0)
			{
				return NodeState.Running;
			}
		}

		return NodeState.Success; 
	}

	protected override BehaviorNode CopyInternal()
	{
		UnitAwayFromPoint node = new UnitAwayFromPoint();
		node.PointName = PointName;
		node.MinDistance = MinDistance;
		node.MaxDistance = MaxDistance;
		return node;
	}
}
