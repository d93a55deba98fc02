/*
 * Condition that checks whether a living player unit is within Distance of the point the owner's
 * first unit defends, and if so records that unit's squad as the owner's target. The point is
 * looked up by spawn point name, then by GameObject name, and cached until Reset.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadIsTargetInArea : BehaviorNode
{
	public float Distance;
	
	private Vector3 m_destination;
	private bool m_isInitialized = false;
	private Transform m_destinationGo;

	public SquadIsTargetInArea()
	{
	}

	protected override NodeState UpdateInternal()
	{
		Squad squad = CurrentOwner as Squad;
		if (!m_isInitialized)
		{
			// The transform stays cached across Reset; only its position is re-read, so a moved
			// point is picked up only after Reset.
			if (m_destinationGo == null)
			{
				m_destinationGo = GameplayHelper.GetSpawnPoint(squad.FirstUnit.AreaToDefend);
				if (m_destinationGo == null)
				{
					GameObject go = GameObject.Find(squad.FirstUnit.AreaToDefend);
					if (go != null)
					{
						m_destinationGo = go.transform;
					}
					else
					{
						// Without a point the node fails and tries the lookup again on the next
						// update.
						return NodeState.Fail;
					}
				}
			}
			
			m_destination = m_destinationGo.position;
			m_isInitialized = true;
		}

		List<Squad> squads = SoldiersManager.Instance.GetSquads(BehaviorAreaFilter.EntityTeam.Player);
		foreach (Squad s in squads)
		{
			foreach (Unit unit in s.Units)
			{
				// Success is returned for the first living player unit strictly inside Distance of
				// the defended point; later squads aren't checked.
				if (!unit.IsDead && (unit.Position - m_destination).sqrMagnitude < Distance * Distance)
				{
					squad.TargetSquad = s;
					// The wanted destination is the target squad's first unit's position, not the
					// position of the unit that triggered the match.
					if (squad.FirstUnit is GenericUnit)
					{
						(squad.FirstUnit as GenericUnit).WantedDestination = squad.TargetSquad.FirstUnit.Position;
					}
					return NodeState.Success;
				}
			}
		}

		return NodeState.Fail;
    }

	public override void Reset()
	{
		m_isInitialized = false;
	}

	protected override BehaviorNode CopyInternal()
	{
		// Only Distance is copied; the copy resolves the defended point itself.
		SquadIsTargetInArea node = new SquadIsTargetInArea()
		{
		    Distance = this.Distance,
        };
		
		return node;
	}
}
