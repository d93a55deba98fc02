/*
 * Builds the level-up panel; Initialize must run before Start, which uses the stored level and
 * tech tree. Start shows level + 1 in both labels and takes at most seven nodes new at the
 * player's current level. It resizes the panel animation to fit, then draws each node's hexagon,
 * icon sprites and labels into consecutive slots under NewNodesParent, then NewNodesParent2.
 * PlayTurnEvent and PlayVanishEvent play level-up jingles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelUpFeedbackManager : MonoBehaviour
{
    public Transform NewNodesParent;
    public Transform NewNodesParent2;
    public UISprite NewNodesParentSprite;
    public UILabel[] LevelLabelsArray;

    private Transform m_rootFront;
    private TechTreeSpace.TechTree m_tree;
    private int m_level;

    // Parameters
    public float AddingDelayPerNewNode = 0.1f;
    public float TimeToWait = 5.5f;

    public void Initialize(int level, TechTreeSpace.TechTree tree, Transform root)
    {
        m_rootFront = root;
        m_tree = tree;
        m_level = level;
    }

    void Start()
    {   
        // The object ends up under AnchorLeft at x 550, not under the root given to Initialize.
        transform.parent = m_rootFront;
        transform.parent = GameObject.Find("AnchorLeft").transform;
        transform.localPosition = new Vector3(550f, 0f, 0f);
        transform.localScale = new Vector3(1f,1f,1f);

        LevelLabelsArray[0].text = string.Empty + (m_level + 1);
        LevelLabelsArray[1].text = string.Empty + (m_level + 1);

        name = "LevelUpFeedback";
        List<TechTreeNode> newNodes = m_tree.GetNewNodesAtLevel(GameTools.Player.Level);

        if (newNodes.Count > 7)
        {
            newNodes = newNodes.GetRange(0, 7);
        }

        // With no new nodes, animation 3 chains straight to Leaving and the wait drops from the
        // default 5.5 s to 3.25 s.
        if (newNodes.Count <= 0)
        {
            GetComponent<SpriteAnimable>().Animations[3].NextAnimationName = "Leaving";
            TimeToWait -= 2.25f;
        }

        // Animation 4 grows by 0.1 s for each node after the first, so 4 nodes add 0.3 s.
        if (newNodes.Count > 1)
            GetComponent<SpriteAnimable>().Animations[4].AnimDuration += (newNodes.Count - 1) * AddingDelayPerNewNode;

        Transform parent = NewNodesParent;
        // toRemove is the offset from node index to slot index. It drops by one for each red node,
        // so the next node reuses that slot, and by the first parent's child count when slots
        // spill into NewNodesParent2. Example: with 4 slots in the first parent and node 1 red,
        // nodes 2–4 take slots 1–3 and node 5 gets slot 0 of the second parent.
        int toRemove = 0;

        for (int i = 0; i < newNodes.Count; i++)
        {
            if (parent == NewNodesParent && i + toRemove == parent.childCount)
            {
                toRemove -= parent.childCount;
                parent = NewNodesParent2;
            }

            Transform anchor = parent.GetChild(i + toRemove);
            // An anchor without a UISprite drops this node, and its slot stays empty.
            if (anchor.GetComponent<UISprite>() == null) continue;

            Transform nodeParent = anchor.GetChild(0);

            TechTreeNode node = newNodes[i];
            Color color = m_tree.GetNodeColor(node);

            if (color.Equals(Color.red))
            {
                --toRemove;
                continue;
            }

            // Sprites are created on the anchor and moved under its first child. The outer frame
            // sits at depth 10200, the tinted inner hexagon at 10201, and icon parts at 10200 plus
            // their own depth.
            UISprite back = NGUITools.AddSprite(anchor.gameObject, NewNodesParentSprite.atlas, "Hexa_Select_0001");
            back.width = 122;
            back.height = 106;
            back.transform.parent = nodeParent;
            back.name = "Hexa_Select_0001";
            back.transform.localPosition = Vector3.zero;
            back.transform.localScale = Vector3.one;
            back.transform.localRotation = Quaternion.identity;
            back.depth = 10200;

            back = NGUITools.AddSprite(anchor.gameObject, NewNodesParentSprite.atlas, "Hexa_Select_0002");
            back.width = 118;
            back.height = 102;
            back.color = color;
            back.transform.parent = nodeParent;
            back.name = "Hexa_Select_0002";
            back.transform.localPosition = Vector3.zero;
            back.transform.localScale = Vector3.one;
            back.transform.localRotation = Quaternion.identity;
            back.depth = 10201;

            foreach (SpriteIconPart s in node.IconSprites)
            {
                back = NGUITools.AddSprite(anchor.gameObject, NewNodesParentSprite.atlas, s.SpriteName);
                back.width = (int) s.Size.x;
                back.height = (int) s.Size.y;
                back.transform.parent = nodeParent;
                back.name = s.SpriteName;
                back.transform.localPosition = s.Position;
                back.transform.localScale = new Vector3(s.Scale.x, s.Scale.y, 1f);
                back.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, s.Rotation));
                back.depth = 10200 + s.Depth;
            }

            foreach (LabelIconPart label in node.IconLabel)
            {
                // Labels are created on this object, moved under the node, and drawn from depth
                // 10210 up.
                UILabel newLabel = NGUITools.AddWidget<UILabel>(gameObject);
                newLabel.font = label.font;
                newLabel.text = label.text;
                newLabel.transform.parent = nodeParent;
                newLabel.name = label.text + "Label";
                newLabel.transform.localPosition = label.Position;
                newLabel.transform.localScale = new Vector3(label.Scale.x, label.Scale.y, 1f);
                newLabel.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, label.Rotation));
                newLabel.depth = 10210 + label.Depth;
                newLabel.color = label.Tint;
            }
        }
    }

    public void PlayTurnEvent()
    {
        AudioController.Play("Mus_Jingle_Macro_LevelUp_B");
    }

    public void PlayVanishEvent()
    {
        AudioController.Play("Mus_Jingle_Macro_LevelUp_C");
    }
}
