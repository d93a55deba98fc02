/*
 * Base behaviour for one tech tree node, linked to its neighbours in a chain through Parent and
 * Son. TechTree.ReadTechTree rebuilds the Sons lists that effect application walks. Subclasses
 * supply ApplyEffect. The required level can be replaced for listed player colors. Unlocking sets
 * Unlocked and grants any TechTreeNodeReward component on the same object.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using TechTreeSpace;

public abstract class TechTreeNode : MonoBehaviour
{
    public TechTreeNode Parent;
    public TechTreeNode Son;
    public int RequestLevel;
    [HideInInspector]
    public List<TechTreeNode> Sons = new List<TechTreeNode>();
    public int RequestCost;
    public List<int> OverrideLevelForColor;
    public int RequestLevelOverride = -1;

    [System.NonSerialized]
    [HideInInspector]
    public bool Unlocked = false;
    [HideInInspector]
    public TechTreeGraphicNode GraphicNode;
    public bool DefensiveNode;
    public bool AutoUnlock;
    public string description;
    public string Title;

    public List<SpriteIconPart> IconSprites;
    public List<LabelIconPart> IconLabel;

    [System.NonSerialized]
    public bool EffectApplyed = false;
    private TechTreeNodeReward m_Reward;
    private bool m_RewardChecked = false;

    public abstract void ApplyEffect();
    public virtual void UnApplyEffect()
    {
    }

    /// <summary>
    /// Returns RequestLevelOverride (default -1) when the player's ColorID is in
    /// OverrideLevelForColor, e.g. ColorID 3 with a list holding 3. With a player present, the list
    /// must not be null.
    /// </summary>
    public int GetRequestLevel()
    {
        if (GameTools.Player == null)
            return RequestLevel;

        if (OverrideLevelForColor.Contains(GameTools.Player.ColorID))
        {
            return RequestLevelOverride;
        }
        return RequestLevel;
    }

    /// <summary>
    /// Only locked AutoUnlock nodes whose level requirement the player meets are unlocked. The null
    /// branch keeps GetGift from posting to a menu. tree.Save makes TechTree.Update save on its
    /// next frame, so tree must not be null when a node unlocks.
    /// </summary>
    public void CheckAutoUnlock(TechTree tree)
    {
        if (GameTools.Player == null)
            return;

        if (!Unlocked && GameTools.Player.Level >= GetRequestLevel() && AutoUnlock)
        {
            UnlockNode(null);
            tree.Save = true;
        }
    }

    /// <summary>
    /// Each call hands out the reward again, even when the node was already unlocked.
    /// </summary>
    public void UnlockNode(TechTreeBranch branch)
    {
        Unlocked = true;
        if (HasReward())
            m_Reward.GetGift(branch);
    }

    public bool HasReward()
    {
        if (!m_RewardChecked)
            m_Reward = this.GetComponent<TechTreeNodeReward>();
        return m_Reward != null;
    }

    public int GetRewardCount()
    {
        if (!m_RewardChecked)
            m_Reward = this.GetComponent<TechTreeNodeReward>();
        // A node without a reward component counts 0.
        return m_Reward != null ? m_Reward.Amount : 0;
    }

    public virtual void UnlockFirstTime() { }
}
