using UnityEngine;

/// <summary>
/// Tech-tree node that makes an item available: the item counts as enabled once the node is
/// unlocked, which the tree saves. It has no effect on the gameplay values.
/// </summary>
public class EnableNode : TechTreeNode
{
    public CommonLoader.SpecialItem ItemTarget = CommonLoader.SpecialItem.None;

    public override void ApplyEffect()
    {
    }
}
