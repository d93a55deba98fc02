/*
 * Node drawn red under the type name "StopBehaviorTree". Its own update has no effect beyond
 * reporting Success, and a copy carries no settings.
 */
using UnityEngine;

[System.Serializable]
[CategorizeClassAttribute("Common")]
public class StopBehaviorTree : BehaviorNode
{
	public StopBehaviorTree()
		: base()
	{
	}

	[System.Xml.Serialization.XmlIgnore()]
	public override Color Color
	{
		get { return Color.red; }
	}

	public override string TypeName
	{
		get
		{
			return "StopBehaviorTree";
		}
	}

	protected override NodeState UpdateInternal()
	{
		return NodeState.Success;
    }

	public override void Reset()
	{
	}

	protected override BehaviorNode CopyInternal()
	{
		StopBehaviorTree node = new StopBehaviorTree();
		return node;
	}
}
