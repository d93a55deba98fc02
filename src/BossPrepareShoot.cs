/*
 * Sets which boss cannon handles the next shot, through SetCurrentShootHandler, and always
 * succeeds.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/BossAction")]
public class BossPrepareShoot : BehaviorNode
{
    public BossGeneric.BossPartType CannonType;

    public BossPrepareShoot()
    {
    }
    public BossPrepareShoot(BossGeneric.BossPartType cannonType)
    {
        CannonType = cannonType;
    }

    protected override NodeState UpdateInternal()
    {
        Squad owner = CurrentOwner as Squad;
        // Assumes the owner's first unit is a BossGeneric; there is no Fail path.
        BossGeneric boss = owner.FirstUnit as BossGeneric;
        boss.SetCurrentShootHandler(CannonType);
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new BossPrepareShoot(CannonType);
    }
}
