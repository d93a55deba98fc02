using UnityEngine;

/// <summary>
/// NGUI-style tween of the object's local position, laid out for a 16:9 screen: the x of from
/// and to are scaled by the screen's ratio to 16:9 (setScreenRatio), so a slide keeps to the edge
/// of narrower screens.
/// </summary>
public class TweenPositionUnit : UITweener
{
    public Vector3 from;
    public Vector3 to;

    private float m_screenRatio = 1f;

    /// <summary>
    /// The screen's aspect ratio divided by 16:9 (0.75 on a 4:3 screen).
    /// </summary>
    public void setScreenRatio(float ratio)
    {
        m_screenRatio = ratio;
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        Vector3 position = from * (1f - factor) + to * factor;
        position.x *= m_screenRatio;
        transform.localPosition = position;
    }
}
