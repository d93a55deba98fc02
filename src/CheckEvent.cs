/*
 * Succeeds when UnitEventsManager's running state for EventName on the first unit's GameObject,
 * scoped by ChildName, equals the Running flag. This lets one node test either that an event is
 * running or that it is not.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class CheckEvent : BehaviorNode
{
	public string EventName;
	public string ChildName;
	public bool Running;

	public CheckEvent()
	{
	}

	public CheckEvent(string eventName, string childName, bool running)
	{
		EventName = eventName;
		ChildName = childName;
		Running = running;
	}

	static Color s_orangeColor = new Color(1.0f, 0.6f, 0.25f);

	public override Vector2 EditorSize
	{
		get { return new Vector2(310, 95); }
	}

	public override Color Color
	{
		// A 30% blend from the orange toward red.
		get { return Color.Lerp(s_orangeColor, Color.red, 0.3f); }
	}

	/// <summary>
	/// Calls UpdateInternal directly, outside the tree's own update; the returned NodeState is
	/// dropped.
	/// </summary>
	public void UpdateSelf()
	{
		UpdateInternal();
	}

	protected override NodeState UpdateInternal()
	{
		Squad owner = CurrentOwner as Squad;
		Unit unit = owner.FirstUnit;

		// With Running false, the node succeeds exactly when the event is not running.
		if (UnitEventsManager.Instance.CheckRunningEvent(EventName, unit.GameObject, ChildName) == Running)
		{
			return NodeState.Success;
		}

		return NodeState.Fail;
	}

	public override void Reset()
	{
	}

	protected override BehaviorNode CopyInternal()
	{
		return new CheckEvent(EventName, ChildName, Running);
	}
}
