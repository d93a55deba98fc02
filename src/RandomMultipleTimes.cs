/*
 * Counts successes against a randomly drawn limit kept in shared AI variables. The counter lives
 * under VariableName and the drawn limit under VariableName plus "Count", which
 * IsMultipleTimesDone reads.
 */
using UnityEngine;

[System.Serializable]
[CategorizeClassAttribute("Common")]
public class RandomMultipleTimes : BehaviorNode
{
	public string VariableName;
	public int MinCount;
	public int MaxCount;

	private int m_randomTimes;

	public RandomMultipleTimes()
		: base()
	{
	}

	[System.Xml.Serialization.XmlIgnore()]
	public override Vector2 EditorSize
	{
		get { return new Vector2(220, 90); }
	}

	public override Color Color
	{
		get { return new Color(1.0f, 0.41f, 0.0f); }
	}

	protected override NodeState UpdateInternal()
    {
		if (!AIManager.Instance.Variables.ContainsKey(VariableName))
		{
			AIManager.Instance.Variables[VariableName] = 0.0f;
		}

		int currentValue = (int)AIManager.Instance.Variables[VariableName];
		if (currentValue == 0)
		{
			// Unity's integer Range excludes the max, so MinCount 2 and MaxCount 5 draw 2, 3 or 4.
			// With a draw of 3, this update and the next two succeed, pushing the counter to 3,
			// and later updates fail.
			m_randomTimes = UnityEngine.Random.Range(MinCount, MaxCount);
			AIManager.Instance.Variables[VariableName + "Count"] = m_randomTimes;
		}

		if (currentValue < m_randomTimes)
		{
			currentValue++;
			AIManager.Instance.Variables[VariableName] = currentValue;
			return NodeState.Success;
		}

        return NodeState.Fail;
    }

	protected override BehaviorNode CopyInternal()
	{
		RandomMultipleTimes node = new RandomMultipleTimes();
		node.VariableName = this.VariableName;
		node.MinCount = this.MinCount;
		node.MaxCount = this.MaxCount;

        return node;
	}
}
