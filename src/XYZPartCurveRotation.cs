/*
 * Rotation curves; the Orthogonal flags switch to spinning about the stored direction axis or its
 * right vector.
 */
using UnityEngine;

[System.Serializable]
public class XYZPartCurveRotation
{
    public bool Enabled;
    public bool OrthogonalIsXAxis;
    public bool OrthogonalIsZAxis;
    public bool Additive;

    public ObjectPartCurveOffset CurveX;
    public ObjectPartCurveOffset CurveY;
    public ObjectPartCurveOffset CurveZ;
}
