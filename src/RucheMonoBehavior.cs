/*
 * Inspector configuration for a tower: CreateUnit builds the HeliTower, which reads these ranges,
 * spawn count, curve limits and the In, Out, Reload, Left, Right and smoke transforms through its
 * properties.
 */
using System;
using UnityEngine;

class RucheMonoBehavior : UnitMonoBehaviour
{
    #region Fields

    /// <summary>
    /// Squared by HeliTower before it is compared with player squad distances.
    /// </summary>
    public float DistanceMaxTargetingPlayer = 60f;
    public float DistanceMinimumRecomputing = 20f;
    /// <summary>
    /// Number of helicopters spawned; it also decides which one AddHelicopter flags last.
    /// </summary>
    public int HelicopterSpawnCount = 1;

    public float AmplitudeCurve = 1.0f;
    /// <summary>
    /// Cap on the length of the sideways offset of each curve corner.
    /// </summary>
    public float AmplitudeCurveMax = 50.0f;

    public float DelayBetweenHelicopters = 0.2f;
    public float DelayBetweenHelicoptersReloading = 0.2f;

    public float AnticipationCoefficient = 3f;

    public Transform Reload;
    public Transform In;
    public Transform Out;
    public Transform Right;
    public Transform Left;
    public Transform Smoke1;
    public Transform Smoke2;
    public Transform[] ExitPositions;
    public exSprite Visual;
    public exSprite VisualLow;

    [Header("Object References")]
    public float HeightMaxIn = 4.75f;
    /// <summary>
    /// The Reloading state lowers helicopters to 0.5 below this height.
    /// </summary>
    public float HeightMinIn = 3.53f;

    protected override Unit CreateUnit()
    {
        return new HeliTower();
    }

    #endregion
}
