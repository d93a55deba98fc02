using UnityEngine;

/// <summary>
/// Runs a script on its GameObject: Execute builds a behaviour tree from copies of the script's
/// nodes and hands it to AIManager, under BehaviorTreeName when one is set (so that KillScriptAction
/// and StopNamedBehaviorTree can reach it).
/// </summary>
public class ScriptBehavior : MonoBehaviour
{
	public ScriptAsset ScriptAsset;
	public string BehaviorTreeName;

	/// <summary>
	/// Seconds between two ticks of the script's nodes.
	/// </summary>
	public float Frequency = 0.2f;

	private BehaviorTree m_behaviorTree;

	public void Initialize(ScriptAsset scriptAsset, float frequency)
	{
		ScriptAsset = scriptAsset;
		Frequency = frequency;
	}

	/// <summary>
	/// Starts the script for owner; with no owner the script runs for this component (nodes reach
	/// its GameObject through the tree's Owner).
	/// </summary>
	public void Execute(IScriptOwner owner)
	{
		if (ScriptAsset == null)
		{
			Debug.LogError("there's no script to execute on " + name);
			return;
		}

		object treeOwner = owner;
		if (treeOwner == null)
		{
			treeOwner = this;
		}

		m_behaviorTree = new BehaviorTree(treeOwner, Frequency);
		foreach (BehaviorNode action in ScriptAsset.Actions)
		{
			m_behaviorTree.AddChild(action.Copy());
		}
		foreach (RootSequence root in ScriptAsset.RootSequences)
		{
			m_behaviorTree.AddRootSequence(root.Copy() as RootSequence);
		}

		if (string.IsNullOrEmpty(BehaviorTreeName))
		{
			AIManager.Instance.AddBehaviorTree(m_behaviorTree);
		}
		else
		{
			AIManager.Instance.AddNamedBehaviorTree(BehaviorTreeName, m_behaviorTree);
			AIManager.Instance.PlayBehaviorTree(BehaviorTreeName);
		}
	}

	/// <summary>
	/// Ends the running script and disables this component.
	/// </summary>
	public void Stop()
	{
		enabled = false;
		if (m_behaviorTree != null)
		{
			m_behaviorTree.Stop();
		}
	}

	private void OnDestroy()
	{
		// The tree would otherwise go on acting for an object that no longer exists.
		if (m_behaviorTree != null)
		{
			m_behaviorTree.Stop();
		}
	}
}
