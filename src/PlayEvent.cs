using System;
using UnityEngine;

/// <summary>
/// Plays a unit event (its animations and sounds, see UnitEventsManager) on the first unit of the
/// owning squad, on the child named ChildName. Squad nodes also make one and update it directly.
/// </summary>
[Serializable]
[CategorizeClass("Micro/Generic")]
public class PlayEvent : BehaviorNode
{
	public string EventName;
	public string ChildName;

	public PlayEvent()
	{
	}

	public PlayEvent(string eventName, string childName)
	{
		EventName = eventName;
		ChildName = childName;
	}

	public override Vector2 EditorSize
	{
		get { return new Vector2(310, 75); }
	}

	protected override NodeState UpdateInternal()
	{
		Squad owner = CurrentOwner as Squad;
		Unit unit = owner.FirstUnit;

		UnitEventsManager.Instance.CallEvent(EventName, unit.GameObject, ChildName, unit as GenericUnit);
		return NodeState.Success;
	}

	protected override BehaviorNode CopyInternal()
	{
		return new PlayEvent(EventName, ChildName);
	}
}
