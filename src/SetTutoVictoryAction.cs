using UnityEngine;

/// <summary>
/// Wins a tutorial fight the tutorial's way (ClassicGameplay.SetTutoVictory): no scoring, the
/// tutorial's medals kept for the hub.
/// </summary>
[System.Serializable]
[CategorizeClass("Micro/Gameplay")]
public class SetTutoVictoryAction : BehaviorNode
{
    public SetTutoVictoryAction()
    {
    }

    public override Color Color
    {
        get
        {
            return Color.green;
        }
    }

    protected override NodeState UpdateInternal()
    {
        ClassicGameplay.Instance.SetTutoVictory();
        return NodeState.Success;
    }

    public override void Reset() { }

    protected override BehaviorNode CopyInternal()
    {
        return new SetTutoVictoryAction();
    }
}
