using System;
using UnityEngine;

/// <summary>
/// Serialized tuning of the medal-collecting saucer (MercenaryUFOA).
/// </summary>
[Serializable]
public class MercenaryUFOAInfos : MercenaryBehaviorInfos
{
    public int Life = 200;

    /// <summary>
    /// Height the saucer hovers at, in world units.
    /// </summary>
    public float HoverHeight = 2f;

    /// <summary>
    /// Width of the collecting ray under the saucer.
    /// </summary>
    public float RayWidth = 2f;

    /// <summary>
    /// Seconds between two bumps of the saucer while it pulls medals in.
    /// </summary>
    public float BumpCooldown = 1f;
}
