using System;
using UnityEngine;

/// <summary>
/// Serialized tuning of the decoy that draws the sniper's fire (MercenaryTarget).
/// </summary>
[Serializable]
public class MercenaryTargetInfos : MercenaryBehaviorInfos
{
    public int Life = 300;

    /// <summary>
    /// Life lost when the sniper hits the decoy itself.
    /// </summary>
    public int DirectShootDamage = 60;

    /// <summary>
    /// Life lost when the sniper's shot lands next to the decoy.
    /// </summary>
    public int CollateralShootDamage = 20;

    public float BumpDuration = 0.3f;
    public float BumpValue = 0.3f;
}
