/*
 * Settings for one object animation: cycle length in seconds, start delay in cycles, looping
 * rules, and the curves for each channel.
 */
using UnityEngine;

[System.Serializable]
public class ObjectPartAnimable
{
    public bool Loop;
    public bool LoopAllowFinish;
    public float Duration;
    public float Delay;

    public XYZPartCurveTranslate Position;
    public XYZPartCurveRotation Rotation;
    public XYZPartCurve Scale;
    public UVPartCurve UVPosition;
}
