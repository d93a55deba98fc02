/*
 * Three-axis curves used for scale; Additive selects the second update pass.
 */
using UnityEngine;

[System.Serializable]
public class XYZPartCurve
{
    public bool Enabled;
    public bool Additive;

    public ObjectPartCurveOffset CurveX;
    public ObjectPartCurveOffset CurveY;
    public ObjectPartCurveOffset CurveZ;
}
