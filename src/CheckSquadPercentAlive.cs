/*
 * Behaviour-tree condition that succeeds once the watched squads have dropped to or below Percent.
 * It measures either the unit count of each squad or the total life across all squads. Squads are
 * resolved on the first update and kept until Reset.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

[System.Serializable]
[CategorizeClass("Micro")]
public class CheckSquadPercentAlive : BehaviorNode, IInableBehavior
{
	[Order(1)]
	public float Percent;
	[Order(2)]
	public bool CheckOnLifePoint;
	[Order(3)]
	public bool ApplyOnOwner;
	[Order(4)]
	public bool ValidOnlyOnce;
	
	private bool m_isInitialized = false;

	private List<Squad> m_squads; 
	
	private bool m_alreadyValidOnce = false;
	
	public CheckSquadPercentAlive()
	{
	}
	
    public CheckSquadPercentAlive(float percent, bool checkOnLifePoint = false, bool applyOnOwner = false, bool validOnlyOnce = false)
	{
		Percent = percent;
		CheckOnLifePoint = checkOnLifePoint;
		ApplyOnOwner = applyOnOwner;
		ValidOnlyOnce = validOnlyOnce;
	}

	[System.Xml.Serialization.XmlIgnore]
	public override Color Color
	{
		get { return new Color(1, 0.65f, 0.15f); }
	}
	
	[System.Xml.Serialization.XmlIgnore]
	public override Vector2 EditorSize
	{
		get { return new Vector2(200, 100); }
	}

	protected override NodeState UpdateInternal()
	{
		// Reset does not clear m_alreadyValidOnce, so with ValidOnlyOnce every update after the
		// first success fails until the node is copied afresh.
		if (ValidOnlyOnce && m_alreadyValidOnce)
			return NodeState.Fail;
		
		if (!m_isInitialized)
		{
			m_squads = new List<Squad>();
			// Squads come from the tree's objects for this node's Guid, then from the owner when
			// ApplyOnOwner is set, and otherwise from the last squad SpawnAction created.
			List<object> squads = BehaviorTree.CurrentTree.GetOutObject(Guid);
			
			if (squads != null)
			{
				
				foreach (Squad squad in squads)
				{
					m_squads.Add(squad);
				}
			}
			else if (ApplyOnOwner)
			{
                var squad = CurrentOwner as Squad;
				
				m_squads.Add(squad);
			}
			else
			{
                m_squads.Add(SpawnAction.LastCreatedSquad);
			}
			
			m_isInitialized = true;	
		}		
	
		if (!CheckOnLifePoint)
		{	
			foreach (Squad squad in m_squads)
			{
				// Every squad must be at or below Percent. For example, 3 of 10 units gives 30, so
				// Percent 50 succeeds but Percent 25 fails; an empty list succeeds.
				float percentOfLife = (float)squad.Count / (float)squad.InitialCount;
				
				if (percentOfLife * 100 > Percent)
				{
					return NodeState.Fail;
				}
			}
		}
		else
		{
			// Life is summed over every unit of every squad; for example, 40 of 200 life gives 20,
			// which passes Percent 25.
			float life = 0;
			float initialLife = 0;
			
			foreach (Squad squad in m_squads)
			{
				foreach (Unit unit in squad.Units) 
				{
					life += unit.Life;
					initialLife += unit.InitialLife;
				}
			}
			
			if (life / initialLife * 100 > Percent)
			{
				return NodeState.Fail;
			}
		}

		m_alreadyValidOnce = true;
		
		return NodeState.Success;
	}
	
	public override void Reset()
	{
		m_isInitialized = false;
	}
	
	protected override BehaviorNode CopyInternal()
	{
        var newCondition = new CheckSquadPercentAlive(Percent, CheckOnLifePoint, ApplyOnOwner, ValidOnlyOnce);
		
		return newCondition;
	}
}
