/*
 * Behaviour-tree node that keeps a game object and an animation obtained through Copy; its update
 * only returns success.
 */
using UnityEngine;
using System;

[System.Serializable]
[CategorizeClass("Unused")]
public class AddAnimation : BehaviorNode
{
	private readonly AnimationBase m_animation;

	private readonly GameObject m_gameObject;
	
	public AddAnimation(GameObject obj, AnimationBase animation)
	{
		m_gameObject = obj;
		// CopyInternal sends the stored animation back through this constructor, so each clone
		// calls Copy again.
		m_animation = animation.Copy();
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
		AddAnimation action = new AddAnimation(m_gameObject, m_animation);
		return action;
	}

}
