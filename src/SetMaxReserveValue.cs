/*
 * Node that sets the gameplay's maximum reserve percentage to MaxPercentValue and succeeds; copies
 * carry the value.
 */
using UnityEngine;

[System.Serializable]
[CategorizeClass("Micro")]
public class SetMaxReserveValue : BehaviorNode
{
    public float MaxPercentValue;

    public SetMaxReserveValue()
    {
    }
    
    protected override NodeState UpdateInternal()
    {
        ClassicGameplay.Instance.ReservePercentMaxValue = MaxPercentValue;
        return NodeState.Success;

    }

    public override void Reset() { }

    protected override BehaviorNode CopyInternal()
    {
        var action = new SetMaxReserveValue();
        action.MaxPercentValue = MaxPercentValue;
        return action;
    }
}
