/*
 * Condition node that succeeds only when the AI variable VariableName is greater than the variable
 * named VariableName plus "Count", the pair RandomMultipleTimes writes. A missing VariableName
 * fails.
 */
using UnityEngine;

[System.Serializable]
[CategorizeClassAttribute("Common")]
public class IsMultipleTimesDone : BehaviorNode
{
	public string VariableName;

	private int m_randomTimes;

	public IsMultipleTimesDone()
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
			return NodeState.Fail;
		}

		// Example: with VariableName "Hits", values Hits 4 and HitsCount 3 give Success, while 3
		// and 3 give Fail.
		if (AIManager.Instance.Variables[VariableName] > AIManager.Instance.Variables[VariableName + "Count"])
		{
			return NodeState.Success;
		}

        return NodeState.Fail;
    }

	protected override BehaviorNode CopyInternal()
	{
		IsMultipleTimesDone node = new IsMultipleTimesDone();
		node.VariableName = this.VariableName;

        return node;
	}
}
