/*
 * Node that sends Text to the label object named Label in one of two ways. With StoreText set,
 * Text is queued as a page on the tutorial button under HandRoot, which is told to write to that
 * label. Otherwise Text is split on '|' and written straight to the label as lines.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[CategorizeClass("Micro/Gameplay")]
public class SetLabelText : BehaviorNode
{
    [XmlIgnore]
    public override Color Color
    {
        get
        {
            return Color.magenta;
        }
    }

    [XmlIgnore]
    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(280f, 220f);
        }
    }

    public string Label;
    public string Text;
    public bool StoreText;

    private string[] Lines;

    public SetLabelText()
    {
    }

    protected override NodeState UpdateInternal()
    {
        if (StoreText)
        {
            return UpdateStoreText();
        }
        return UpdateDirectText();
    }

    private NodeState UpdateStoreText()
    {
        GameObject HandRoot = GameObject.Find("HandRoot");
        // Needs HandRoot active and this exact child path present. Each run appends another page
        // to TutoTextPages, so running twice queues the text twice.
        PauseButtonValider validBut = HandRoot.transform.Find("Camera/Panel/bottom/container/button").GetComponent<PauseButtonValider>();
        validBut.LabelToWrite = GameObject.Find(Label).GetComponent<UILabel>();
        validBut.TutoTextPages.Add(Text);
        validBut.PauseMethod = validBut.TutoMicroDisableMethod;

        return NodeState.Success;
    }

    private NodeState UpdateDirectText()
    {
        UILabel label = GameObject.Find(Label).GetComponent<UILabel>();
        if (label != null)
        {

            // Lines is overwritten on every run. Example: "A|B|C" becomes "A\nB\nC" and "A||B"
            // becomes "A\n\nB".
            Lines = Text.Split('|');
            string pageToWrite = string.Empty;
            foreach (string currentLine in Lines)
            {
                // A page that is still empty is replaced rather than joined to, so leading empty
                // segments vanish: "|B" gives "B".
                if (pageToWrite == string.Empty)
                {
                    pageToWrite = currentLine;
                }
                else
                {
                    pageToWrite = pageToWrite + '\n' + currentLine;
                }


            }
            label.OriginalText = pageToWrite;
        }
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        var label = new SetLabelText();
        label.Text = Text;
        label.Label = Label;
        label.StoreText = StoreText;
        return label;
    }
}
