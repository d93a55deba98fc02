using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A node of a behaviour tree. Subclasses do their work in UpdateInternal and report Success, Fail
/// or Running; the tree or the sequence holding them decides what runs next. Scripts store nodes as
/// XML (public fields and read/write properties; the editor-only values are read-only or
/// [XmlIgnore]).
/// </summary>
[System.Serializable]
public abstract class BehaviorNode
{
	private string m_guid;
	private readonly List<object> m_outObjects = new List<object>();

	protected BehaviorNode()
	{
		m_guid = System.Guid.NewGuid().ToString();
	}

	/// <summary>
	/// The owner of the tree entry being updated (a Squad, a script's owner, or null); set by
	/// BehaviorTree.Update around each node update.
	/// </summary>
	public static object CurrentOwner { get; internal set; }

	/// <summary>
	/// Identifies the node inside its script; out-connections name their destination by it. Copy
	/// keeps it, so a copied script stays linked the same way.
	/// </summary>
	public string Guid
	{
		get { return m_guid; }
		set { m_guid = value; }
	}

	/// <summary>
	/// Title shown in the node editor.
	/// </summary>
	public virtual string TypeName
	{
		get { return GetType().Name; }
	}

	/// <summary>
	/// Size of the node's box in the node editor.
	/// </summary>
	public virtual Vector2 EditorSize
	{
		get { return new Vector2(200f, 60f); }
	}

	/// <summary>
	/// Colour of the node's box in the node editor.
	/// </summary>
	public virtual Color Color
	{
		get { return Color.white; }
	}

	/// <summary>
	/// The objects this node has put out; BehaviorTree.GetOutObject hands them to the node named by
	/// the out-connection.
	/// </summary>
	internal List<object> OutObjects
	{
		get { return m_outObjects; }
	}

	/// <summary>
	/// Called once when the node is added to a tree.
	/// </summary>
	public virtual void Initialize()
	{
	}

	/// <summary>
	/// Brings the node back to its state before its first update; called before a node runs again.
	/// </summary>
	public virtual void Reset()
	{
	}

	/// <summary>
	/// Runs the node once. Inside a tree update CurrentOwner and BehaviorTree.CurrentTree are set,
	/// so a node may also update a node it made itself.
	/// </summary>
	public NodeState Update()
	{
		return UpdateInternal();
	}

	/// <summary>
	/// A new node with the same settings and Guid and none of the running state (sequences copy
	/// their children too).
	/// </summary>
	public BehaviorNode Copy()
	{
		BehaviorNode node = CopyInternal();
		node.m_guid = m_guid;
		return node;
	}

	/// <summary>
	/// The owner at the root of the current update: through trees owning trees, and from a
	/// component to its GameObject.
	/// </summary>
	public object GetRootOwner()
	{
		object owner = CurrentOwner;
		while (owner is BehaviorTree)
		{
			owner = ((BehaviorTree)owner).Owner;
		}

		Component component = owner as Component;
		if (component != null)
		{
			return component.gameObject;
		}
		return owner;
	}

	protected abstract NodeState UpdateInternal();

	protected abstract BehaviorNode CopyInternal();

	protected void AddOutObject(object outObject)
	{
		m_outObjects.Add(outObject);
	}

	protected internal void ClearOutObject()
	{
		m_outObjects.Clear();
	}
}
