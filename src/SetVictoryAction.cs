using UnityEngine;

/// <summary>
/// Wins the level (ClassicGameplay.SetVictory) where ending a capture point gives no victory: after
/// the level's last point from level 5 on, or once a boss is beaten.
/// </summary>
[System.Serializable]
[CategorizeClass("Micro/Gameplay")]
public class SetVictoryAction : BehaviorNode
{
    /// <summary>
    /// How many capture points must have ended their defence (CapturePoint.CurrentPointIndex) for
    /// the level to be won here; 0 wins at once.
    /// </summary>
    public int CapturePoints;

    public SetVictoryAction()
    {
    }

    public SetVictoryAction(int capturePoints)
    {
        CapturePoints = capturePoints;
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
        if (CapturePoints == 0 || CapturePoint.CurrentPointIndex >= CapturePoints)
        {
            ClassicGameplay.Instance.SetVictory();
        }
        return NodeState.Success;
    }

    public override void Reset() { }

    protected override BehaviorNode CopyInternal()
    {
        return new SetVictoryAction(CapturePoints);
    }
}
