/*
 * Boss condition node that succeeds, and sets the owner squad's TargetSquad, when a target is
 * inside the range of the boss cannon picked by PartType. When DistanceName and SquadName are both
 * set, it uses a distance and a squad stored as tree globals. Otherwise it searches the squads
 * from SoldiersManager.GetSquads(0) itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/BossAction")]
public class BossIsTargetInDistanceRange : BehaviorNode, IOutableBehavior
{
    public string DistanceName;
    public string SquadName;
    public BossGeneric.BossPartType PartType;

    private string m_nodeDestinationGuid = null;

    public BossIsTargetInDistanceRange()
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
        // the node fails before any target search.
        BossCannonMonoBehavior cannonMono = boss.GetBossCanon(PartType);
        if (cannonMono == null)
            return NodeState.Fail;

        List<Squad> squads = SoldiersManager.Instance.GetSquads(0);

        if (!string.IsNullOrEmpty(DistanceName) && !string.IsNullOrEmpty(SquadName))
        {
            // The global is unboxed as a float and compared with Range squared, so it must hold a
            // squared distance. With Range 10 the limit is 100: a stored 81 (9 units) passes and
            // 121 fails.
            float distance = (float)BehaviorTree.CurrentTree.GetGlobalVar(DistanceName);
            Squad target = BehaviorTree.CurrentTree.GetGlobalVar(SquadName) as Squad;
            if (distance < cannonMono.Range * cannonMono.Range && target != null)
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
                    // Compares squared lengths, so no square root is needed. The first squad with
                    // any unit strictly inside Range becomes the target, so the order of
                    // GetSquads(0) decides which squad wins.
                    if ((unit.Position - owner.FirstUnit.Position).sqrMagnitude < cannonMono.Range * cannonMono.Range)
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
        return new BossIsTargetInDistanceRange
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
