using System;
using UnityEngine;

/// <summary>
/// Stops a unit event started by PlayEvent on the first unit of the owning squad, on the child named
/// ChildName.
/// </summary>
[Serializable]
[CategorizeClass("Micro/Generic")]
public class StopEvent : BehaviorNode
{
	public string EventName;
	public string ChildName;

	public StopEvent()
	{
	}

	public StopEvent(string eventName, string childName)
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

		UnitEventsManager.Instance.CallStopEvent(EventName, unit.GameObject, ChildName, unit as GenericUnit);
		return NodeState.Success;
	}

	protected override BehaviorNode CopyInternal()
	{
		return new StopEvent(EventName, ChildName);
	}
}
