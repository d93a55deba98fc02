/// <summary>
/// Resets the tree that is currently running and reports Success back to it; the node itself keeps
/// no state.
/// </summary>
[System.Serializable]
[CategorizeClassAttribute("Common")]
public class ResetTreeAction : BehaviorNode
{
	public ResetTreeAction()
		: base()
	{
	}

	protected override NodeState UpdateInternal()
    {
		BehaviorTree.CurrentTree.Reset();

        return NodeState.Success;
    }

	protected override BehaviorNode CopyInternal()
	{
		ResetTreeAction node = new ResetTreeAction();

        return node;
	}
}
