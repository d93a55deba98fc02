/*
 * Runs behavior trees every frame and holds a shared table of named float variables that tree
 * nodes read. Anonymous trees go straight into one running list. Named trees are first registered
 * in a store, then PlayBehaviorTree puts that same object into a second running list and
 * StopBehaviorTree takes it out. Update ticks both lists and drops any tree whose Done flag is
 * set. CheckVariableCondition is a node that compares one of these variables with a fixed value.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIManager : MonoBehaviour
{
	#region Static var
	private static AIManager s_instance;	
	
	public Dictionary<string, float> Variables;

	#endregion

	List<BehaviorTree>			m_behaviorTrees;
	List<BehaviorTree>			m_namedBehaviorTree;
	Dictionary<string, BehaviorTree>	m_storedBehaviorTree;

	#region Getter
	public static AIManager GetInstanceWithoutCreate
	{
		get
		{
			return s_instance;
		}
	}

	/// <summary>
	/// Lazily resolves the singleton: it first looks for an AIManager already in the scene, and
	/// otherwise creates a GameObject named AIManager with the component added.
	/// </summary>
	public static AIManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = FindObjectOfType(typeof(AIManager)) as AIManager;
				if (s_instance == null)
				{
					GameObject go = new GameObject("AIManager");
					s_instance = go.AddComponent<AIManager>();
				}
			}
			return s_instance;
		}
	}

	#endregion
	
	/// <summary>
	/// Clearing the static lets a later Instance call find or create a new manager rather than
	/// return a destroyed one.
	/// </summary>
	void OnDestroy()
	{
		s_instance = null;
	}
	
	/// <summary>
	/// Unknown names read as 0, so a check against 0 succeeds before the variable is ever set.
	/// </summary>
	public float GetVariable(string variableName)
	{
		if(Variables.ContainsKey(variableName))
			return Variables[variableName];
		return 0;
	}
	
	/// <summary>
	/// All collections are built here; Variables and every add, play and update path depend on them
	/// existing.
	/// </summary>
	void Awake()
	{
		m_behaviorTrees = new List<BehaviorTree>();
		m_namedBehaviorTree= new List<BehaviorTree>();
		m_storedBehaviorTree = new Dictionary<string, BehaviorTree>();
		Variables = new Dictionary<string, float>();
	}

	void Update()
	{
		// Both loops run backwards so that RemoveAt on a finished tree does not shift trees not
		// yet visited.
		for (int i = m_behaviorTrees.Count - 1; i >= 0; --i)
		{ 
			m_behaviorTrees[i].Update();
			if (m_behaviorTrees[i].Done == true)
			{ m_behaviorTrees.RemoveAt(i); }
		}

		for (int i = m_namedBehaviorTree.Count - 1; i >= 0; --i)
		{ 
			m_namedBehaviorTree[i].Update();
			if (m_namedBehaviorTree[i].Done == true)
			{ m_namedBehaviorTree.RemoveAt(i); }
		}


	}

	#region Behavior handling

	public void AddBehaviorTree(BehaviorTree behaviorTree)
	{
		m_behaviorTrees.Add(behaviorTree);
	}

	public void RemoveBehaviorTree(BehaviorTree behaviorTree)
	{
		m_behaviorTrees.Remove(behaviorTree);
	}

	/// <summary>
	/// Registers without running; Dictionary.Add throws when the name is already stored.
	/// </summary>
	public void AddNamedBehaviorTree(string behaviorTreeName, BehaviorTree behaviorTree)
	{
		m_storedBehaviorTree.Add(behaviorTreeName, behaviorTree);
	}

	/// <summary>
	/// While a tree of that name is running, a repeat call does nothing. A finished tree leaves
	/// only the running list, so it can be played again.
	/// </summary>
	public void PlayBehaviorTree(string behaviorTreeName)
	{
		if (m_storedBehaviorTree.ContainsKey(behaviorTreeName) == false)
		{
			Debug.LogError("there's no named behavior tree with this name : " + behaviorTreeName);
			return;
		}
		if (GetNamedBehaviorTree(behaviorTreeName) != null)
			return;

		BehaviorTree behevior = m_storedBehaviorTree[behaviorTreeName];
		behevior.Name = behaviorTreeName;
		m_namedBehaviorTree.Add(behevior);
	}

	/// <summary>
	/// With FullStop the stored entry is also dropped, so later play or stop calls for that name
	/// log an error.
	/// </summary>
	public void StopBehaviorTree(string behaviorTreeName, bool FullStop = false)
	{
		if (m_storedBehaviorTree.ContainsKey(behaviorTreeName) == false)
		{
			Debug.LogError("there's no named behavior tree with this name : " + behaviorTreeName);
			return;
		}
		RemoveNamedBehaviorTree(behaviorTreeName);

		//stop permanently when the behavior tree is delete from the stored BT
		if (FullStop == true)
		{
			m_storedBehaviorTree.Remove(behaviorTreeName);
		}
	}

	private BehaviorTree GetNamedBehaviorTree(string behaviorTreeName)
	{
		for (int i = 0; i < m_namedBehaviorTree.Count; i++)
		{
			BehaviorTree tree = m_namedBehaviorTree[i];
			if (tree.Name == behaviorTreeName)
				return tree;
		}

		return null;
	}

	private void RemoveNamedBehaviorTree(string behaviorTreeName)
	{
		// must be reverse because we can remove
		for (int i = m_namedBehaviorTree.Count -1; i >= 0; --i)
		{
			BehaviorTree tree = m_namedBehaviorTree[i];
			if (tree.Name == behaviorTreeName)
				m_namedBehaviorTree.RemoveAt(i);
		}
	}


	#endregion
}

[System.Serializable]
[CategorizeClass("Common")]
public class CheckVariableCondition : BehaviorNode
{
	public enum CompareType
	{ 
		Equal
	}
	#region var
	public string           Name;
	public CompareType 		TypeOfCompare;
	public float			Value;
	public bool 			IsBlocking;
	#endregion

	[System.Xml.Serialization.XmlIgnore]
	public override Vector2 EditorSize { get { return new Vector2(220, 120); } }

	public override Color Color
	{
		get 
		{
			return new Color(1f, 0.41f, 0.0f);
		}
	}

	/// <summary>
	/// Equal matches within 0.001, so a variable of 2.0004 with Value 2 succeeds. On a mismatch, a
	/// blocking node returns Running and keeps waiting, while a non-blocking node fails.
	/// </summary>
	protected override NodeState UpdateInternal()
	{
		if (TypeOfCompare == CompareType.Equal)
		{
			if (Mathf.Abs(AIManager.Instance.GetVariable(Name) - Value) < 0.001f)
				return NodeState.Success;
			if (IsBlocking == true)
				return NodeState.Running;
			return NodeState.Fail;
		}
		return NodeState.Fail;
	}

	public override void Reset()
	{ 
	}

	protected override BehaviorNode CopyInternal()
	{
		CheckVariableCondition condition = new CheckVariableCondition();
		condition.Name = Name;
		condition.Value = Value;
		condition.TypeOfCompare = TypeOfCompare;
		condition.IsBlocking = IsBlocking;

		return condition;
	}

}
