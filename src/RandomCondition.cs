/// <summary>
/// Succeeds with roughly Percent percent probability by drawing a float from 0 to 100. Percent 30
/// passes about three draws in ten, and 0 or less always fails.
/// </summary>
[System.Serializable]
[CategorizeClassAttribute("Common")]
public class RandomCondition : BehaviorNode
{
	public float Percent;

	public RandomCondition()
		: base()
	{
	}

	protected override NodeState UpdateInternal()
    {
		if (UnityEngine.Random.Range(0.0f, 100.0f) < Percent)
		{
			return NodeState.Success;
		}
		else
		{
			return NodeState.Fail;
		}
    }

	protected override BehaviorNode CopyInternal()
	{
		RandomCondition node = new RandomCondition() { Percent = this.Percent };

        return node;
	}
}
