using System.Collections.Generic;

/// <summary>
/// Runs its children one after the other. A child that reports Running is updated again on the
/// next update, so the sequence resumes where it stopped; the first Fail ends the sequence with Fail;
/// once every child has succeeded the sequence succeeds. Either way it then starts again from its
/// first child, with the children reset. StartSubSequence finds a sequence by Name.
/// </summary>
[System.Serializable]
[CategorizeClass("Common")]
public class Sequence : BehaviorNode
{
	public string Name;
	public List<BehaviorNode> Children = new List<BehaviorNode>();

	private int m_currentChild;

	public Sequence()
		: base()
	{
	}

	public override void Initialize()
	{
		foreach (BehaviorNode child in Children)
		{
			child.Initialize();
		}
	}

	public override void Reset()
	{
		m_currentChild = 0;
		foreach (BehaviorNode child in Children)
		{
			child.Reset();
		}
	}

	protected override NodeState UpdateInternal()
	{
		BehaviorTree tree = BehaviorTree.CurrentTree;
		while (m_currentChild < Children.Count)
		{
			BehaviorNode child = Children[m_currentChild];
			NodeState state = child.Update();

			if (state == NodeState.Success && child is StopBehaviorTree && tree != null)
			{
				tree.Stop();
			}

			// The tree was stopped, reset or asked to loop by this child: nothing after it runs now.
			if (tree != null && tree.Interrupted)
			{
				return NodeState.Running;
			}

			if (state == NodeState.Running)
			{
				return NodeState.Running;
			}

			if (state == NodeState.Fail)
			{
				Reset();
				return NodeState.Fail;
			}

			++m_currentChild;
		}

		Reset();
		return NodeState.Success;
	}

	protected override BehaviorNode CopyInternal()
	{
		Sequence sequence = new Sequence();
		CopyTo(sequence);
		return sequence;
	}

	/// <summary>
	/// Gives the copy this sequence's name and a copy of each child.
	/// </summary>
	protected void CopyTo(Sequence sequence)
	{
		sequence.Name = Name;
		foreach (BehaviorNode child in Children)
		{
			sequence.Children.Add(child.Copy());
		}
	}
}
