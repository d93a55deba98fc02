/// <summary>
/// A sequence a tree starts from. The tree runs it once when it starts (it loops only through a
/// LoopFromRoot node), unless a PlayParalleleBehaviorNode links to it or a StartSubSequence names it:
/// then it waits to be started by them.
/// </summary>
[System.Serializable]
[CategorizeClass("Common")]
public class RootSequence : Sequence
{
	public RootSequence()
		: base()
	{
	}

	protected override BehaviorNode CopyInternal()
	{
		RootSequence root = new RootSequence();
		CopyTo(root);
		return root;
	}
}
