/// <summary>
/// Stops the behavior tree named ScriptName through the AI manager and reports Success. It passes
/// true as the second argument, where StopNamedBehaviorTree passes false.
/// </summary>
[System.Serializable]
[CategorizeClassAttribute("Common")]
public class KillScriptAction : BehaviorNode
{
	public string ScriptName;

	public KillScriptAction()
		: base()
	{
	}

	protected override NodeState UpdateInternal()
	{
		AIManager.Instance.StopBehaviorTree(ScriptName, true);

		return NodeState.Success;
    }

	protected override BehaviorNode CopyInternal()
	{
		KillScriptAction node = new KillScriptAction();
		node.ScriptName = this.ScriptName;

		return node;
	}
}
