/*
 * Node that shows the life gauge for the first unit of the squad most recently spawned by any
 * SpawnAction.
 */
using UnityEngine;

[System.Serializable]
[CategorizeClass("Micro/Gameplay")]
public class ShowGauge : BehaviorNode
{
    public ShowGauge()
    {
    }

    public override void Initialize() { }

    protected override NodeState UpdateInternal()
    {
        // LastCreatedSquad is static and set by SpawnAction, so a SpawnAction must have run before
        // this.
        LifeGauge.Instance.SetUnitToDisplay(SpawnAction.LastCreatedSquad.FirstUnit);
        return NodeState.Success;
    }

    public override void Reset() { }

    protected override BehaviorNode CopyInternal()
    {
        BehaviorNode action = new ShowGauge();
        return action;
    }
}
