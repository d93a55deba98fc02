/*
 * Node that clears the current line drawing and then applies three input permissions to the UI's
 * gameplay inputs. All three default to true; copies carry each flag.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[CategorizeClass("Micro/Gameplay")]
public class SetInputState : BehaviorNode
{
    /// <summary>
    /// XmlIgnore keeps these editor-only properties out of the XML form of the node.
    /// </summary>
    [XmlIgnore]
    public override string TypeName
    {
        get
        {
            return "SetInputState";
        }
    }

    [XmlIgnore]
    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(200f, 90f);
        }
    }

    public bool CanMove = true;
    public bool CanDrawLines = true;
    public bool CanDivide = true;

    public SetInputState()
    {
    }

    protected override NodeState UpdateInternal()
    {
        // The line is reset before the flags change, so a line in progress is dropped even when
        // drawing stays allowed.
        UI.Instance.ResetLine();

        UI.Instance.InputsGameplay.CanMove = CanMove;
        UI.Instance.InputsGameplay.CanDivide = CanDivide;
        UI.Instance.InputsGameplay.CanDrawLines = CanDrawLines;
        return NodeState.Success;
    }

    public override void Reset() { }

    protected override BehaviorNode CopyInternal()
    {
        var obj = new SetInputState();
        obj.CanDivide = CanDivide;
        obj.CanDrawLines = CanDrawLines;
        obj.CanMove = CanMove;
        return obj;
    }
}
