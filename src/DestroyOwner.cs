/*
 * Destroys the game object that owns the running behavior tree. If that owner is not a GameObject,
 * nothing happens, and Success is returned either way.
 */
using UnityEngine;

[System.Serializable]
[CategorizeClassAttribute("Common")]
public class DestroyOwner : BehaviorNode
{
	public DestroyOwner()
		: base()
	{
	}

	[System.Xml.Serialization.XmlIgnore()]
	public override Color Color
	{
		get { return Color.yellow; }
	}

	public override string TypeName
	{
		get
		{
			return "DestroyOwner";
		}
	}

	protected override NodeState UpdateInternal()
	{
		BehaviorTree behaviorTree = BehaviorNode.CurrentOwner as BehaviorTree;
		GameObject gameObject = behaviorTree.Owner as GameObject;
		if (gameObject != null)
		{
			// Unity defers the destroy to the end of the frame, so the rest of this update still
			// runs.
			UnityEngine.Object.Destroy(gameObject);
		}

		return NodeState.Success;
	}

	public override void Reset()
	{
	}

	protected override BehaviorNode CopyInternal()
	{
		DestroyOwner node = new DestroyOwner();
		return node;
	}
}
