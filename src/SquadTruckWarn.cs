/*
 * Publishes the lead truck's transform and a random side sign as out objects on every update. It
 * then either clears the children under the four "cligno_" reference points or attaches two
 * "clignotant" instances on the side the sign picks. The squad and unit are fetched from the
 * current owner each update, with no caching. When SquadTruckDrift reads these objects, its side
 * comes from the same sign.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CategorizeClassAttribute("Micro/SquadAction")]
public class SquadTruckWarn : BehaviorNode, IOutableBehavior
{
	public bool EnableWarning;

	private GenericUnit m_unit;
	private Squad m_squad;
	private string m_nodeDestinationGuid;

	public SquadTruckWarn()
		: base()
	{
	}

	public override Vector2 EditorSize
	{
		get { return new Vector2(310, 90); }
	}

	protected override NodeState UpdateInternal()
	{
		m_squad = BehaviorNode.CurrentOwner as Squad;
		m_unit = m_squad.FirstUnit as GenericUnit;

		ClearOutObject();

		Transform root = m_unit.GameObject.transform;
		AddOutObject(root);
		float sign = Mathf.Sign(UnityEngine.Random.value - 0.5f);
		AddOutObject(sign);

		if (!EnableWarning)
		{
			DeleteWarning();
			return NodeState.Success;
		}

		// Sign 1 picks "cligno_leftback" and "cligno_leftfront"; -1 picks the right-hand pair.
		bool isLeft = sign > 0;

		Transform back = null;
		Transform front = null;
		if (isLeft)
		{
			back = m_unit.ReferencePositions["cligno_leftback"];
			front = m_unit.ReferencePositions["cligno_leftfront"];
		}
		else
		{
			back = m_unit.ReferencePositions["cligno_rightback"];
			front = m_unit.ReferencePositions["cligno_rightfront"];
		}
        
		// Each update with EnableWarning set creates two new instances. None are removed until an
		// update runs with it cleared.
		GameObject left = GameObjectExtension.Instantiate("clignotant", Vector3.zero, Quaternion.identity);
		GameObject right = GameObjectExtension.Instantiate("clignotant", Vector3.zero, Quaternion.identity);

		left.transform.parent = front;
		right.transform.parent = back;

		// Zeroing local rotation and position after parenting places each instance exactly on its
		// reference point.
		left.transform.localRotation = Quaternion.identity;
		left.transform.localPosition = Vector3.zero;

		right.transform.localRotation = Quaternion.identity;
		right.transform.localPosition = Vector3.zero;

		return NodeState.Success;
	}

	/// <summary>
	/// Destroys every child under all four reference points, whether or not this node created it,
	/// iterating each from the last index down.
	/// </summary>
	private void DeleteWarning()
	{
		Transform back1 = m_unit.ReferencePositions["cligno_leftback"];
		Transform front1 = m_unit.ReferencePositions["cligno_leftfront"];
		Transform back2 = m_unit.ReferencePositions["cligno_rightback"];
		Transform front2 = m_unit.ReferencePositions["cligno_rightfront"];

		List<Transform> cligno = new List<Transform>();
		cligno.Add(back1);
		cligno.Add(front1);
		cligno.Add(back2);
		cligno.Add(front2);

		for (int j = 0; j < cligno.Count; j++)
		{
			for (int i = cligno[j].childCount - 1; i >= 0; i--)
			{
				GameObject.Destroy(cligno[j].GetChild(i).gameObject);
			}
		}
	}

	public override void Reset()
	{
	}

	[System.ComponentModel.Browsable(false)]
	public string NodeDestinationGuid
	{
		get { return m_nodeDestinationGuid; }
		set { m_nodeDestinationGuid = value; }
	}

	protected override BehaviorNode CopyInternal()
	{
		SquadTruckWarn node = new SquadTruckWarn() { EnableWarning = this.EnableWarning, NodeDestinationGuid = this.NodeDestinationGuid };

		return node;
	}
}
