/*
 * Counterpart of BossIsTargetInDistanceRange that tests a cannon's MinRange from below. It
 * succeeds, and sets the owner squad's TargetSquad, when a target is at or beyond that minimum
 * distance. It uses tree globals when both names are set and otherwise scans GetSquads(0).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/BossAction")]
public class BossIsTargetOutDistanceRange : BehaviorNode, IOutableBehavior
{
    public string DistanceName;
    public string SquadName;
    public BossGeneric.BossPartType PartType;

    private string m_nodeDestinationGuid = null;

    public BossIsTargetOutDistanceRange()
    {
    }

    public override Vector2 EditorSize
    {
        get { return new Vector2(250, 80); }
    }

    protected override NodeState UpdateInternal()
    {
        Squad owner = CurrentOwner as Squad;
        BossGeneric boss = owner.FirstUnit as BossGeneric;
        // Assumes the owner's first unit is a BossGeneric; if the boss has no cannon for PartType,
        // the node fails at once.
        BossCannonMonoBehavior cannonMono = boss.GetBossCanon(PartType);
        if (cannonMono == null)
            return NodeState.Fail;

        List<Squad> squads = SoldiersManager.Instance.GetSquads(0);

        if (!string.IsNullOrEmpty(DistanceName) && !string.IsNullOrEmpty(SquadName))
        {
            // The global must hold a squared distance, because it is compared with MinRange
            // squared. With MinRange 5 the limit is 25, and a stored 25 passes because the test is
            // >=.
            float distance = (float)BehaviorTree.CurrentTree.GetGlobalVar(DistanceName);
            Squad target = BehaviorTree.CurrentTree.GetGlobalVar(SquadName) as Squad;
            if (distance >= cannonMono.MinRange * cannonMono.MinRange && target != null)
            {
                owner.TargetSquad = target;
                return NodeState.Success;
            }
        }
        else
        {
            foreach (Squad squad in squads)
            {
                foreach (Unit unit in squad.Units)
                {
                    // The first squad with any single unit at or beyond MinRange becomes the
                    // target, even if other units of that squad are closer.
                    if ((unit.Position - owner.FirstUnit.Position).sqrMagnitude >= cannonMono.MinRange * cannonMono.MinRange)
                    {
                        owner.TargetSquad = squad;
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

    /// <summary>
    /// The copy carries only the three public settings; its destination guid starts null.
    /// </summary>
    protected override BehaviorNode CopyInternal()
    {
        return new BossIsTargetOutDistanceRange
        {
            DistanceName = DistanceName,
            SquadName = SquadName,
            PartType = PartType
        };
    }

    [Browsable(false)]
    public string NodeDestinationGuid
    {
        get { return m_nodeDestinationGuid; }
        set { m_nodeDestinationGuid = value; }
    }
}
