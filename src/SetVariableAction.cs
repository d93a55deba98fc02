/*
 * Writes a float into the AI manager's shared variables. Set overwrites the entry named Name with
 * Value, and Add stores the current value from GetVariable plus Value.
 */
using UnityEngine;

[System.Serializable]
[CategorizeClassAttribute("Common")]
public class SetVariableAction : BehaviorNode
{
	/// <summary>
	/// Chooses whether UpdateInternal overwrites or increments the variable.
	/// </summary>
	public enum SetVariableType
	{
		Set,
		Add
	};

	public string Name;
	public float Value;
	public SetVariableType Type;
	
	public SetVariableAction()
		: base()
	{
	}

	[System.Xml.Serialization.XmlIgnore()]
	public override Vector2 EditorSize
	{
		get { return new Vector2(220, 90); }
	}

	public override Color Color
	{
		get { return new Color(1.0f, 0.41f, 0); }
	}

	protected override NodeState UpdateInternal()
    {
		if (Type == SetVariableType.Set)
		{
			AIManager.Instance.Variables[Name] = Value;
		}
		else if (Type == SetVariableType.Add)
		{
			// Example: a stored 2 with Value 3 becomes 5; a negative Value subtracts.
			AIManager.Instance.Variables[Name] = AIManager.Instance.GetVariable(Name) + Value;
		}

        return NodeState.Success;
    }

	public override void Reset()
	{
	}

	protected override BehaviorNode CopyInternal()
	{
		SetVariableAction node = new SetVariableAction() { Name = this.Name, Value = this.Value, Type = this.Type };

        return node;
	}
}
