/*
 * Finds a scene object by name and sets the active state of each of its direct children to
 * Activate. The parent itself is left unchanged, and a missing object still yields Success.
 */
using UnityEngine;

[System.Serializable]
[CategorizeClassAttribute("Micro/Gameplay")]
public class EnableGameObjectChildren : BehaviorNode
{
	public string GameObjectName;
	public bool Activate;

	public EnableGameObjectChildren()
		: base()
    {
    }

    protected override NodeState UpdateInternal()
	{
		// GameObject.Find only returns active objects, so an inactive parent is treated as
		// missing.
		GameObject go = GameObject.Find(GameObjectName);
		if (go != null)
		{
			for (int i = 0; i < go.transform.childCount; i++)
			{
				GameObject childGO = go.transform.GetChild(i).gameObject;
				childGO.SetActive(Activate);
			}
		}

		return NodeState.Success;
    }

	protected override BehaviorNode CopyInternal()
	{
		EnableGameObjectChildren node = new EnableGameObjectChildren();
		node.GameObjectName = this.GameObjectName;
		node.Activate = this.Activate;

        return node;
	}
}
