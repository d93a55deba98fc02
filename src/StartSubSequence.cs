/// <summary>
/// Runs a named sequence of the current tree as a step. It returns the sequence's state when
/// ReturnSequenceValue is set, and Success otherwise.
/// </summary>
[System.Serializable]
[CategorizeClassAttribute("Common")]
public class StartSubSequence : BehaviorNode
{
	public string SequenceName;
	public bool ReturnSequenceValue;
	
	private bool m_initialise = false;
	private Sequence m_sequence;

	public StartSubSequence()
		: base()
	{
	}

	protected override NodeState UpdateInternal()
    {
		if (!m_initialise)
		{
			// The flag is set before the lookup, so a name that is not found is never searched
			// again and every later update fails.
			m_initialise = true;
			m_sequence = BehaviorTree.CurrentTree.FindSequence(SequenceName);
		}

		if (m_sequence == null)
		{
			return NodeState.Fail;
		}

		NodeState ns = m_sequence.Update();
		if (ReturnSequenceValue)
		{
			return ns;
		}
		else
		{
			return NodeState.Success;
		}
    }

	protected override BehaviorNode CopyInternal()
	{
		StartSubSequence node = new StartSubSequence() { SequenceName = this.SequenceName, ReturnSequenceValue = this.ReturnSequenceValue };

        return node;
	}
}
