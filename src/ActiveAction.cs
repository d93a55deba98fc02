/*
 * Behaviour-tree step that shows or hides the one game object given to its constructor and
 * succeeds at once; copies point at the same object.
 */
using UnityEngine;
using System;

[System.Serializable]
[CategorizeClass("Unused")]
public class ActiveAction : BehaviorNode
{
	public bool m_active;

	private readonly GameObject m_gameObject;

	public ActiveAction()
	{
	}

	public ActiveAction(GameObject obj, bool active)
	{
		m_gameObject = obj;
		m_active = active;
	}

	public override string TypeName
	{
		get
		{
			// The editor label adds the flag to the base name, such as the name followed by
			// "True".
			return base.TypeName + " " + m_active;
		}
	}

	protected override NodeState UpdateInternal()
	{
		m_gameObject.SetActive(m_active);
		return NodeState.Success;
	}

	public override void Reset()
	{
	}

	protected override BehaviorNode CopyInternal()
	{
		ActiveAction action = new ActiveAction(m_gameObject, m_active);
		return action;
	}
}
