using UnityEngine;

/// <summary>
/// Ends the defence of the capture point whose script this is (the tree's owner): the point's
/// EndCapture, which below level 5 also wins the level.
/// </summary>
[System.Serializable]
[CategorizeClass("Micro/Gameplay")]
public class EndCaptureAction : BehaviorNode
{
    public EndCaptureAction()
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
        CapturePoint point = BehaviorTree.CurrentTree.Owner as CapturePoint;
        point.EndCapture();
        return NodeState.Success;
    }

    public override void Reset() { }

    protected override BehaviorNode CopyInternal()
    {
        return new EndCaptureAction();
    }
}
