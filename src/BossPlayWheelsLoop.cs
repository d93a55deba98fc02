/*
 * Starts the looping animation or sound of the boss legs; it fails when the owner's first unit is
 * not a BossGeneric or the boss has no legs behavior.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/BossAction")]
public class BossPlayWheelsLoop : BehaviorNode
{
	public string SoundName;

	public BossPlayWheelsLoop()
	{
	}

	public override Vector2 EditorSize
	{
		get { return new Vector2(250, 80); }
	}

	protected override NodeState UpdateInternal()
	{
		Squad owner = CurrentOwner as Squad;
		BossGeneric boss = owner.FirstUnit as BossGeneric;
		if (boss == null)
			return NodeState.Fail;
		BossLegsMonoBehavior legMono = boss.BossMonoBehavior.Legs;
		if (legMono == null)
			return NodeState.Fail;

		// On success it calls PlayLoop on every update that reaches this node.
		legMono.PlayLoop();
		return NodeState.Success;
	}

	public override void Reset()
	{
	}

	protected override BehaviorNode CopyInternal()
	{
		BossPlayWheelsLoop bpwl = new BossPlayWheelsLoop();
		bpwl.SoundName = this.SoundName;
		return bpwl;
	}
}
