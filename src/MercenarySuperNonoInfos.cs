using System;
using UnityEngine;

/// <summary>
/// Serialized tuning of the anti-artillery robot (MercenarySuperNono) and its missile salvos.
/// </summary>
[Serializable]
public class MercenarySuperNonoInfos : MercenaryBehaviorInfos
{
    public int Life = 250;
    public int MissileDamage = 25;
    public int MissileCount = 3;

    /// <summary>
    /// Seconds between two missiles of a salvo.
    /// </summary>
    public float MissileDelay = 0.2f;

    public float SalvoCoolDown = 4f;
}
