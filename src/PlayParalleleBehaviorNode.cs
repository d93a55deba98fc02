/*
 * Starts a parallel root sequence, identified by NodeDestinationGuid, in the current tree for the
 * current owner. It runs at this node's Frequency or, when that is near zero, at the tree's own
 * frequency.
 */
using System;

[System.Serializable]
[CategorizeClassAttribute("Common")]
public class PlayParalleleBehaviorNode : BehaviorNode, IOutableBehavior
{
	public float Frequency;
	private string m_nodeDestinationGuid;

	public PlayParalleleBehaviorNode()
		: base()
	{
	}

	[System.ComponentModel.Browsable(false)]
	public string NodeDestinationGuid
	{
		get { return m_nodeDestinationGuid; }
		set { m_nodeDestinationGuid = value; }
	}

	protected override NodeState UpdateInternal()
	{
		float deltaTime = Frequency;
		// Values within 0.001 of zero fall back: Frequency 0 uses the tree's frequency, while 0.5
		// or -0.5 is passed through.
		if (Math.Abs(deltaTime) < 0.001f)
		{
			deltaTime = BehaviorTree.CurrentTree.Frequency;
		}

		BehaviorTree.CurrentTree.PlayParalleleRootSequence(NodeDestinationGuid, deltaTime, BehaviorNode.CurrentOwner);

		return NodeState.Success;
    }

	protected override BehaviorNode CopyInternal()
	{
		PlayParalleleBehaviorNode node = new PlayParalleleBehaviorNode() { NodeDestinationGuid = NodeDestinationGuid, Frequency = this.Frequency };

        return node;
	}
}
