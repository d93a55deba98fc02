/*
 * Position curves; UseLocalAxis maps values onto the object's own right, up and forward axes.
 */
using UnityEngine;

[System.Serializable]
public class XYZPartCurveTranslate
{
    public bool Enabled;
    public bool UseLocalAxis;
    public bool Additive;

    public ObjectPartCurveOffset CurveX;
    public ObjectPartCurveOffset CurveY;
    public ObjectPartCurveOffset CurveZ;
}
