using System;
using UnityEngine;

/// <summary>
/// Serialized tuning of the mine-clearing saucer (MercenaryUFOX); ranges are in world units at the
/// reference camera zoom.
/// </summary>
[Serializable]
public class MercenaryUFOXInfos : MercenaryBehaviorInfos
{
    public int Life = 200;

    /// <summary>
    /// A trap this close makes the saucer stop and rise to clear it.
    /// </summary>
    public float MineDetectionRange = 10;

    /// <summary>
    /// Once risen, traps this close are beamed.
    /// </summary>
    public float MineDetectionRangeUp = 15;
}
