/*
 * Succeeds when the first unit's State string equals StateName, or, with StateIsEqual false, when
 * it differs.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class CheckState : BehaviorNode
{
	public string StateName;
	public bool StateIsEqual = true;

	public CheckState()
	{
	}
	static Color s_color = new Color(0.0f, 0.5f, 0.0f);
	public override Color Color
	{
		get
		{
			return s_color;
		}
	}

	public override Vector2 EditorSize
	{
		get { return new Vector2(310, 60); }
	}

	protected override NodeState UpdateInternal()
	{
		Squad owner = CurrentOwner as Squad;
		Unit unit = owner.FirstUnit;

		// The static string.Equals accepts nulls, so a null State matches a null StateName. The
		// comparison is ordinal and case-sensitive.
		if (string.Equals(unit.State, StateName) == StateIsEqual)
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
		CheckState checkState = new CheckState();
		checkState.StateName = StateName;
		checkState.StateIsEqual = StateIsEqual;

		return checkState;
	}
}
