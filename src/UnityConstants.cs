using UnityEngine;

/// <summary>
/// Math constants not found in Mathf.
/// </summary>
public static class UnityConstants
{
    public const float HalfPI = Mathf.PI / 2f;
}
