/*
 * Builds and updates the on-screen look of one tech tree node. PrepareNode fills the level and
 * cost labels, sets the lock, and creates one widget under the "Logo" child for each icon part of
 * Node. It records every part-to-widget pair in Icon, which SetUnLockView, FindIconPart and
 * OnSelec later read, so PrepareNode has to run first. SetUnLockView recolors and rescales the
 * node from Node.Unlocked, and OnSelec reorders depths and plays tweens. The m_Selected flag
 * written by OnSelec decides which logo scale SetUnLockView applies.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using TechTreeSpace;

public class TechTreeGraphicNode : MonoBehaviour
{
    public TechTreeNode Node;

    public UILabel LevelLabel;
    public UILabel MedalLabel;
    public UIAtlas IconAtlas;
    public Color BranchColor;
    public UISprite HexaSelectorColor;
    public GameObject HexaSelector;
    public GameObject NewPastille;

    public UISprite Exlam;

    /// <summary>
    /// Cached "Lock" child, found lazily by SetNodeLock or by PrepareNode.
    /// </summary>
    private Transform m_lock;

    /// <summary>
    /// Last state passed to OnSelec; SetUnLockView uses it to choose between the tween's start and
    /// end scale.
    /// </summary>
    private bool m_Selected = false;

    /// <summary>
    /// Each icon part mapped to the widget PrepareNode made for it; stays null until PrepareNode
    /// runs.
    /// </summary>
    private Dictionary<IconPartBase, UIWidget> Icon;

    void OnDestroy()
    {
        IconAtlas = null;
    }

    public void PrepareNode()
    {
        LevelLabel.text = Node.GetRequestLevel().ToString();
        MedalLabel.text = Node.RequestCost.ToString();
        // SetNodeLock looks up the Lock child itself when m_lock is still null, so it can run
        // before the assignment below.
        SetNodeLock();
        m_lock = transform.FindChild("Lock");
        // Depth 87 keeps the lock under the hexa sprite (89 or 101 from OnSelec) and under icon
        // sprites drawn at 90 plus their part Depth.
        m_lock.GetComponent<UISprite>().depth = 87;

        Transform logo = transform.FindChild("Logo");
        Icon = new Dictionary<IconPartBase, UIWidget>();

        HexaSelectorColor.color = BranchColor;
        HexaSelector.SetActive(false);
        // Dictionary.Add throws if the same part instance is listed twice, here or in IconLabel.
        foreach (SpriteIconPart item in Node.IconSprites)
        {
            // The sprite is created on this object and then reparented under Logo, so Position,
            // Scale and Rotation are local to Logo.
            UISprite CurrentSprite = NGUITools.AddSprite(this.gameObject, IconAtlas, item.SpriteName);
            CurrentSprite.width = (int)item.Size.x;
            CurrentSprite.height = (int)item.Size.y;
            CurrentSprite.transform.parent = logo;
            CurrentSprite.gameObject.name = item.SpriteName;
            CurrentSprite.transform.localPosition = item.Position;
            CurrentSprite.transform.localScale = new Vector3(item.Scale.x, item.Scale.y, 1);
            CurrentSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, item.Rotation));
            // For example, a part Depth of 2 gives 92; OnSelec recomputes this with the same 90
            // base when the node is unselected and 300 when selected.
            CurrentSprite.depth = 90 + item.Depth;
            Icon.Add(item, CurrentSprite);
        }

        foreach (LabelIconPart item in Node.IconLabel)
        {
            UILabel CurrentLabel = NGUITools.AddWidget<UILabel>(this.gameObject);
            CurrentLabel.font = item.font;
            CurrentLabel.text = item.text;
            CurrentLabel.transform.parent = logo;
            CurrentLabel.gameObject.name = item.text + "Label";
            CurrentLabel.transform.localPosition = item.Position;
            CurrentLabel.transform.localScale = new Vector3(item.Scale.x, item.Scale.y, 1);
            CurrentLabel.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, item.Rotation));
            // The extra 1000 keeps labels above every sprite, e.g. Depth 2 gives 1092; OnSelec
            // adds the same 1000 for UILabel widgets.
            CurrentLabel.depth = 1090 + item.Depth;
            // Only labels take the part tint here; SetUnLockView later caps it by the lock grey.
            CurrentLabel.color = item.Tint;
            Icon.Add(item, CurrentLabel);
        }
    }

    /// <summary>
    /// Shows the lock while the player's level is below the node's required level, e.g. level 4
    /// against 5; does nothing without a player.
    /// </summary>
    public void SetNodeLock()
    {
        if (GameTools.Player != null)
        {
            if (m_lock == null)
            {
                m_lock = transform.FindChild("Lock");
            }
            m_lock.gameObject.SetActive(GameTools.Player.Level < Node.GetRequestLevel());
        }
    }

    /// <summary>
    /// Decides whether the "new" marker shows and returns that decision. It starts from Active,
    /// then when a tree is given also needs tree.PastilleVisible and a player level exactly equal
    /// to the required level. It returns false without a player.
    /// </summary>
    public bool SetNewNodePastille(TechTree tree, bool Active)
    {
        if (GameTools.Player != null)
        {
            bool bIsActive = Active;
            if (tree != null)
            {
                bIsActive = bIsActive && tree.PastilleVisible && (GameTools.Player.Level == Node.GetRequestLevel());
            }
            // Same as AutoUnlock || !Unlocked: unlocked nodes keep the marker only when they
            // auto-unlock.
            bIsActive = bIsActive && (Node.AutoUnlock ? true : !Node.Unlocked);
            NewPastille.SetActive(bIsActive);
            Exlam.color = GameTools.PlayerColor;
            GameObject spriteColor = transform.FindChild("Bg/Sprite").gameObject;
            TweenColor BGTweener = spriteColor.GetComponent<TweenColor>();
            UISprite BGSprite = spriteColor.GetComponent<UISprite>();
            // Activating stores the current background color as the tween start; deactivating puts
            // that stored color back, undoing any color the tween left mid-way.
            if (Active)
            {
                BGTweener.from = BGSprite.color;
            }
            else
            {
                BGSprite.color = BGTweener.from;
            }
            // The background color tween runs only while the marker is shown.
            BGTweener.enabled = bIsActive;
            return bIsActive;
        }
        return false;
    }

    public void AutoUnlockNode(TechTree tree)
    {
        Node.CheckAutoUnlock(tree);
    }

    /// <summary>
    /// Runs the auto-unlock check first so Node.Unlocked is current before any color or scale is
    /// picked.
    /// </summary>
    public void SetUnLockView(TechTree tree)
    {
        AutoUnlockNode(tree);
        Transform logo = transform.FindChild("Logo");
        UISprite BranchSprite = transform.FindChild("Bg").FindChild("Sprite").GetComponent<UISprite>();
        BranchSprite.color = Node.Unlocked ? BranchColor : new Color(0.81f, 0.81f, 0.81f, 1);
        // The tween start follows the new color, so SetNewNodePastille restores this color when
        // the marker is cleared.
        BranchSprite.GetComponent<TweenColor>().from = BranchSprite.color;

        TweenScale logoTweener = logo.GetComponent<TweenScale>();
        // Unlocked logos pulse from 0.85 to 0.9 and locked ones from 0.75 to 0.8; a selected node
        // is set straight to the end scale.
        logoTweener.from = Node.Unlocked ? new Vector3(0.85f, 0.85f, 0.85f) : new Vector3(0.75f, 0.75f, 0.75f);
        logoTweener.to = Node.Unlocked ? new Vector3(0.9f, 0.9f, 0.9f) : new Vector3(0.8f, 0.8f, 0.8f);
        logo.localScale = !m_Selected ? logoTweener.from : logoTweener.to;

        // Every Logo child is tinted: sprites become white or 0.66 grey, while labels take the
        // per-channel minimum of their part tint and that value.
        for (int i = 0; i < logo.childCount; i++)
        {
            Transform child = logo.GetChild(i);
            UISprite childSprite = child.GetComponent<UISprite>();
            if (childSprite != null)
                childSprite.color = Node.Unlocked ? Color.white : new Color(0.66f, 0.66f, 0.66f, 1);

            UILabel childLabel = child.GetComponent<UILabel>();
            if (childLabel != null)
            {
                // Each label under Logo has to be one registered in Icon, since source.Tint is
                // read without a null check.
                IconPartBase source = FindIconPart(childLabel);
                Color result = Node.Unlocked ? Color.white : new Color(0.66f, 0.66f, 0.66f, 1);
                // Example: tint (1, 0.5, 0.2) on a locked node gives (0.66, 0.5, 0.2) with alpha
                // forced to 1, so locking darkens labels but never brightens them.
                childLabel.color = new Color(Mathf.Min(source.Tint.r, result.r), Mathf.Min(source.Tint.g, result.g), Mathf.Min(source.Tint.b, result.b), 1);
            }
        }

        GameObject sprite = transform.FindChild("HexaSprite").gameObject;
        if (Node.Unlocked)
        {
            sprite.GetComponent<UISprite>().spriteName = "Tech_Tree_0001";
        }
        else
        {
            sprite.GetComponent<UISprite>().spriteName = "Tech_Tree_0003";
            // Only the locked state resets the hexa color; an unlocked hexa keeps whatever color
            // it already had.
            sprite.GetComponent<UISprite>().color = Color.white;
        }
    }

    /// <summary>
    /// Reverse lookup by reference over the Icon pairs; returns null when the widget was not
    /// created by PrepareNode.
    /// </summary>
    private IconPartBase FindIconPart(UIWidget widget)
    {
        foreach (IconPartBase part in Icon.Keys)
        {
            UIWidget sprite = Icon[part];
            if (sprite == widget)
            {
                return part;
            }
        }
        return null;
    }

    /// <summary>
    /// Clearing the marker first also restores the background color from the tween start. Selecting
    /// rewinds the logo and hexa scale tweens before playing them forward.
    /// </summary>
    public void OnSelec(bool selected)
    {
        SetNewNodePastille(null, false);
        HexaSelector.SetActive(selected);
        GameObject sprite = transform.FindChild("HexaSprite").gameObject;
        if (selected)
        {
            Transform logo = transform.FindChild("Logo");
            logo.GetComponent<TweenScale>().Reset();
            sprite.GetComponent<TweenScale>().Reset();
            GetComponent<UIPlayTween>().Play(selected);
        }

        sprite.GetComponent<UISprite>().depth = selected ? 101 : 89;
        foreach (var item in Icon)
        {
            int DepthValue = 0;
            DepthValue = item.Value is UILabel ? 1000 : 0;
            // Depth is the label offset (1000 or 0), plus the part Depth, plus 300 when selected
            // or 90 otherwise; a label with Depth 2 goes to 1302 when selected and back to 1092
            // when not.
            item.Value.depth = DepthValue + item.Key.Depth + (selected ? 300 : 90);
        }
        m_Selected = selected;
    }

}
