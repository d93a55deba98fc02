using UnityEngine;

/// <summary>
/// Elo arithmetic of the attacks.
/// </summary>
public static class Matchmaking
{
    /// <summary>
    /// K factor for the weakest result (D); each rank above it adds KStep.
    /// </summary>
    public const int BaseK = 16;
    public const int KStep = 4;

    /// <summary>
    /// Elo offsets when player A beats player B with the given result: A gains, B loses the same
    /// amount. The gain follows the Elo formula, K * (1 - expected score of A), with a K that grows
    /// with the result rank (D 16 ... S 32), and is at least 1. For example, equal ratings and an S
    /// give +16 / -16.
    /// </summary>
    public static void GetEloWinnerA(ScoringLevel.DefenderScore score, int eloA, int eloB, out int offsetA, out int offsetB)
    {
        float k = BaseK + KStep * (int)score;
        float expectedA = 1f / (1f + Mathf.Pow(10f, (eloB - eloA) / 400f));
        int gain = Mathf.Max(1, Mathf.RoundToInt(k * (1f - expectedA)));
        offsetA = gain;
        offsetB = -gain;
    }
}
