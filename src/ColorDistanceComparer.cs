using UnityEngine;

/// <summary>
/// Tells whether two colours are far enough apart to tell two players apart on screen.
/// </summary>
public static class ColorDistanceComparer
{
    /// <summary>
    /// Smallest distance in RGB space (alpha ignored) between two colours that can face each
    /// other. Any two palette colours are further apart.
    /// </summary>
    public const float MinDistance = 0.25f;

    public static bool IsColorDistanceValid(Color first, Color second)
    {
        float dr = first.r - second.r;
        float dg = first.g - second.g;
        float db = first.b - second.b;
        return Mathf.Sqrt(dr * dr + dg * dg + db * db) >= MinDistance;
    }
}
