/// <summary>
/// Stops the behavior tree whose name was given at construction, passing false where
/// KillScriptAction passes true. There is no parameterless constructor, so the name is fixed for
/// the node and its copies.
/// </summary>
[System.Serializable]
[CategorizeClassAttribute("Common")]
public class StopNamedBehaviorTree : BehaviorNode
{
	private readonly string m_behaviorTreeName;

	public StopNamedBehaviorTree(string behaviorTreeName)
		: base()
	{
		m_behaviorTreeName = behaviorTreeName;
	}

	protected override NodeState UpdateInternal()
	{
		AIManager.Instance.StopBehaviorTree(m_behaviorTreeName, false);

		return NodeState.Success;
	}

	protected override BehaviorNode CopyInternal()
	{
		StopNamedBehaviorTree node = new StopNamedBehaviorTree(m_behaviorTreeName);
		return node;
	}
}
