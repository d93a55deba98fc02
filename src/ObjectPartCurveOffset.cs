/*
 * One curve channel, sampled as the curve value times the caller's amplitude times Amplitude, plus
 * Offset.
 */
using UnityEngine;

[System.Serializable]
public class ObjectPartCurveOffset
{
    public AnimationCurve Curve;
    public float Offset;
    public float Amplitude = 1;
}
