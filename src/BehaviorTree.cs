using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A running behaviour tree, updated every frame by AIManager or by the squad that owns it.
/// Its nodes tick at most once per Frequency seconds (0: every update). The nodes added with
/// AddChild and the root sequences run side by side, each until it reports Success or Fail (a
/// LoopFromRoot node starts its root again instead); the tree is Done once none is left running,
/// or when it is stopped. While a tree updates, CurrentTree is that tree and BehaviorNode.CurrentOwner
/// the owner of the node being updated.
/// </summary>
public class BehaviorTree
{
	/// <summary>
	/// A node the tree is running, with the owner and update period it runs with.
	/// </summary>
	private class RunningNode
	{
		public BehaviorNode Node;
		public object Owner;
		public float Frequency;
		public float NextUpdateTime;
	}

	private readonly object m_owner;
	private readonly float m_frequency;

	private readonly List<BehaviorNode> m_children = new List<BehaviorNode>();
	private readonly List<RootSequence> m_rootSequences = new List<RootSequence>();
	private readonly List<RunningNode> m_running = new List<RunningNode>();
	private readonly Dictionary<string, object> m_globalVars = new Dictionary<string, object>();

	private bool m_started;
	private bool m_done;
	private bool m_updating;
	private bool m_loopRequested;
	private bool m_restarted;

	public BehaviorTree()
		: this(null, 0f)
	{
	}

	/// <param name="owner">What the nodes run for (a Squad, a script's owner), or null.</param>
	/// <param name="step">Seconds between two ticks of the nodes.</param>
	public BehaviorTree(object owner, float step)
	{
		m_owner = owner;
		m_frequency = step;
	}

	/// <summary>
	/// The tree being updated, null outside an update.
	/// </summary>
	public static BehaviorTree CurrentTree { get; private set; }

	/// <summary>
	/// The name AIManager plays and stops a named tree by.
	/// </summary>
	public string Name { get; set; }

	public object Owner
	{
		get { return m_owner; }
	}

	public float Frequency
	{
		get { return m_frequency; }
	}

	/// <summary>
	/// True once the tree has nothing left to run or has been stopped; AIManager then drops it.
	/// </summary>
	public bool Done
	{
		get { return m_done; }
	}

	/// <summary>
	/// True when the node just updated stopped, reset or looped the tree, so the sequence running it
	/// must not go on.
	/// </summary>
	internal bool Interrupted
	{
		get { return m_done || m_loopRequested || m_restarted; }
	}

	public void AddChild(BehaviorNode node)
	{
		m_children.Add(node);
		node.Initialize();
		if (m_started)
		{
			Run(node, m_owner, m_frequency);
			m_done = false;
		}
	}

	public void AddRootSequence(RootSequence root)
	{
		m_rootSequences.Add(root);
		root.Initialize();
		if (m_started && !WaitsToBeStarted(root))
		{
			Run(root, m_owner, m_frequency);
			m_done = false;
		}
	}

	public void Update()
	{
		if (m_done)
		{
			return;
		}

		BehaviorTree previousTree = CurrentTree;
		object previousOwner = BehaviorNode.CurrentOwner;
		bool wasUpdating = m_updating;
		CurrentTree = this;
		m_updating = true;
		try
		{
			if (!m_started)
			{
				Start();
			}

			float now = Time.time;
			foreach (RunningNode running in m_running.ToArray())
			{
				if (now < running.NextUpdateTime)
				{
					continue;
				}
				running.NextUpdateTime = now + running.Frequency;

				BehaviorNode.CurrentOwner = running.Owner;
				m_loopRequested = false;
				NodeState state = running.Node.Update();

				if (state == NodeState.Success && running.Node is StopBehaviorTree)
				{
					Stop();
				}
				if (m_done || m_restarted)
				{
					break;
				}

				if (m_loopRequested)
				{
					running.Node.Reset();
				}
				else if (state != NodeState.Running)
				{
					m_running.Remove(running);
					running.Node.Reset();
				}
			}

			if (m_started && m_running.Count == 0)
			{
				m_done = true;
			}
		}
		finally
		{
			m_loopRequested = false;
			m_restarted = false;
			m_updating = wasUpdating;
			CurrentTree = previousTree;
			BehaviorNode.CurrentOwner = previousOwner;
		}
	}

	/// <summary>
	/// Ends the tree: nothing in it runs any more and Done becomes true.
	/// </summary>
	public void Stop()
	{
		m_done = true;
	}

	/// <summary>
	/// Puts the whole tree back to its start: every node is reset and loses what it has put out, and
	/// the tree starts again on its next update (also when a node of the tree asks for it).
	/// </summary>
	public void Reset()
	{
		foreach (BehaviorNode node in m_children)
		{
			node.Reset();
		}
		foreach (RootSequence root in m_rootSequences)
		{
			root.Reset();
		}
		foreach (BehaviorNode node in AllNodes())
		{
			node.ClearOutObject();
		}

		m_running.Clear();
		m_started = false;
		m_done = false;
		if (m_updating)
		{
			m_restarted = true;
		}
	}

	/// <summary>
	/// Called by a LoopFromRoot node: the root sequence (or added node) being updated starts again
	/// from its beginning on its next tick.
	/// </summary>
	public void LoopFromRoot()
	{
		if (m_updating)
		{
			m_loopRequested = true;
		}
	}

	/// <summary>
	/// The first sequence of the tree with that name (root sequences and the sequences inside them),
	/// or null.
	/// </summary>
	public Sequence FindSequence(string sequenceName)
	{
		foreach (BehaviorNode node in AllNodes())
		{
			Sequence sequence = node as Sequence;
			if (sequence != null && sequence.Name == sequenceName)
			{
				return sequence;
			}
		}
		return null;
	}

	/// <summary>
	/// Starts the root sequence with that Guid beside what is running, ticking every deltaTime
	/// seconds for owner; a root sequence already running is left as it is.
	/// </summary>
	public void PlayParalleleRootSequence(string rootGuid, float deltaTime, object owner)
	{
		foreach (RootSequence root in m_rootSequences)
		{
			if (root.Guid != rootGuid)
			{
				continue;
			}

			foreach (RunningNode running in m_running)
			{
				if (running.Node == root)
				{
					return;
				}
			}
			Run(root, owner, deltaTime);
			return;
		}

		Debug.LogError("there's no root sequence with this guid : " + rootGuid);
	}

	/// <summary>
	/// A value a node stored for the other nodes of this tree, or null if none was stored.
	/// </summary>
	public object GetGlobalVar(string variableName)
	{
		object value;
		m_globalVars.TryGetValue(variableName, out value);
		return value;
	}

	/// <summary>
	/// Stores (or replaces) a value for the other nodes of this tree.
	/// </summary>
	public void AddGlobalVar(string variableName, object value)
	{
		m_globalVars[variableName] = value;
	}

	/// <summary>
	/// What the nodes whose out-connection leads to the node with that Guid have put out, in tree
	/// order; null when there is nothing.
	/// </summary>
	public List<object> GetOutObject(string nodeGuid)
	{
		List<object> result = null;
		foreach (BehaviorNode node in AllNodes())
		{
			IOutableBehavior outable = node as IOutableBehavior;
			if (outable == null || node.OutObjects.Count == 0 || nodeGuid == null || outable.NodeDestinationGuid != nodeGuid)
			{
				continue;
			}

			if (result == null)
			{
				result = new List<object>();
			}
			result.AddRange(node.OutObjects);
		}
		return result;
	}

	private void Start()
	{
		m_started = true;
		foreach (BehaviorNode node in m_children)
		{
			Run(node, m_owner, m_frequency);
		}
		foreach (RootSequence root in m_rootSequences)
		{
			if (!WaitsToBeStarted(root))
			{
				Run(root, m_owner, m_frequency);
			}
		}
	}

	private void Run(BehaviorNode node, object owner, float frequency)
	{
		RunningNode running = new RunningNode();
		running.Node = node;
		running.Owner = owner;
		running.Frequency = frequency;
		m_running.Add(running);
	}

	/// <summary>
	/// A root sequence that a PlayParalleleBehaviorNode links to, or that a StartSubSequence names,
	/// is run by them and not started with the tree.
	/// </summary>
	private bool WaitsToBeStarted(RootSequence root)
	{
		foreach (BehaviorNode node in AllNodes())
		{
			PlayParalleleBehaviorNode parallele = node as PlayParalleleBehaviorNode;
			if (parallele != null && parallele.NodeDestinationGuid == root.Guid)
			{
				return true;
			}

			StartSubSequence subSequence = node as StartSubSequence;
			if (subSequence != null && !string.IsNullOrEmpty(root.Name) && subSequence.SequenceName == root.Name)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Every node of the tree: the added nodes, the root sequences and everything inside sequences.
	/// </summary>
	private IEnumerable<BehaviorNode> AllNodes()
	{
		Stack<BehaviorNode> pending = new Stack<BehaviorNode>();
		for (int i = m_rootSequences.Count - 1; i >= 0; --i)
		{
			pending.Push(m_rootSequences[i]);
		}
		for (int i = m_children.Count - 1; i >= 0; --i)
		{
			pending.Push(m_children[i]);
		}

		while (pending.Count > 0)
		{
			BehaviorNode node = pending.Pop();
			yield return node;

			Sequence sequence = node as Sequence;
			if (sequence != null)
			{
				for (int i = sequence.Children.Count - 1; i >= 0; --i)
				{
					pending.Push(sequence.Children[i]);
				}
			}
		}
	}
}
