/*
 * Holds a height curve offset and a width curve offset, set in the inspector.
 */
using UnityEngine;


public class MercenaryExplosionCurves : MonoBehaviour
{
    public SpritePartCurveOffset CurveHeight;
    public SpritePartCurveOffset CurveWidth;
}
