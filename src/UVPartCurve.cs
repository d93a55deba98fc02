/*
 * X and Y UV curves, with Enabled and Additive flags.
 */
using UnityEngine;

[System.Serializable]
public class UVPartCurve
{
    public bool Enabled;
    public bool Additive;

    public ObjectPartCurveOffset CurveX;
    public ObjectPartCurveOffset CurveY;
}
