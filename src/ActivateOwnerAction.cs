/*
 * Behaviour-tree step that turns on the running tree's owner, setting it both enabled and paused,
 * and succeeds in a single update.
 */
using UnityEngine;

[System.Serializable]
[CategorizeClass("Unused")]
public class ActivateOwnerAction : BehaviorNode
{
	public ActivateOwnerAction()
	{
	}

	protected override NodeState UpdateInternal()
	{
		// Owners that don't implement IScriptOwner come out of the as-cast as null and are left
		// untouched.
		var owner = BehaviorTree.CurrentTree.Owner as IScriptOwner;
		if (owner != null)
		{
			owner.Enabled = true;
			owner.Paused = true;
		}
		return NodeState.Success;
	}

	public override void Reset()
	{
	}

	protected override BehaviorNode CopyInternal()
	{
		ActivateOwnerAction action = new ActivateOwnerAction();
		return action;
	}
}
