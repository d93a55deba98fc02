/*
 * Node that sets the classic gameplay state, with one exception: while the player is on tutorial
 * step 8, a request for Playing is ignored. Both paths succeed.
 */
using UnityEngine;

[System.Serializable]
[CategorizeClass("Micro/Gameplay")]
public class SetGameState : BehaviorNode
{
    public ClassicGameplay.GameState State;

    public SetGameState()
    {
    }

    public SetGameState(ClassicGameplay.GameState state)
    {
        State = state;
    }

    public override Color Color
    {
        get
        {
            return Color.green;
        }
    }

    public override string TypeName
    {
        get
        {
            // No separator is added, so Playing gives "Set Game StatePlaying".
            return "Set Game State"+State;
        }
    }

    protected override NodeState UpdateInternal()
    {
        if (GameTools.Player != null && GameTools.Player.TutorialStep == 8 && State == ClassicGameplay.GameState.Playing)
        {
            return NodeState.Success;
        }
        ClassicGameplay.Instance.State = State;
        return NodeState.Success;
    }

    public override void Reset() { }

    protected override BehaviorNode CopyInternal()
    {
        var set = new SetGameState(State);
        return set;
    }
}
