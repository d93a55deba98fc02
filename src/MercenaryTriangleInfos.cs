using System;
using UnityEngine;

/// <summary>
/// Serialized tuning of the anti-infantry bomber (MercenaryTriangle) and its bombs.
/// </summary>
[Serializable]
public class MercenaryTriangleInfos : MercenaryBehaviorInfos
{
    public int Life = 200;
    public int BombDamage = 40;
    public float BombAOERange = 4f;
    public float BombSpeed = 20f;

    /// <summary>
    /// Seconds the bomb rides beside the mercenary before flying off.
    /// </summary>
    public float BombWaitTimer = 0.5f;

    public float BombCoolDown = 3f;
}
