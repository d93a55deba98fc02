/// <summary>
/// Asks the tree that is currently running to loop from its root, then reports Success to that same
/// tree.
/// </summary>
[System.Serializable]
[CategorizeClassAttribute("Common")]
public class LoopFromRoot : BehaviorNode
{
	public LoopFromRoot()
		: base()
	{
	}

	protected override NodeState UpdateInternal()
    {
		BehaviorTree.CurrentTree.LoopFromRoot();

        return NodeState.Success;
    }

	protected override BehaviorNode CopyInternal()
	{
		LoopFromRoot node = new LoopFromRoot();

        return node;
	}
}
