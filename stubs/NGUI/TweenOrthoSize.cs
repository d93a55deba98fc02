// Stand-in for NGUI (UI toolkit): TweenOrthoSize, tweens the orthographic size of the object's camera.
using UnityEngine;

public class TweenOrthoSize : UITweener
{
    public float from = 1f;
    public float to = 1f;

    Camera m_camera;

    Camera CachedCamera
    {
        get
        {
            if (m_camera == null)
                m_camera = GetComponent<Camera>();
            return m_camera;
        }
    }

    public float orthoSize
    {
        get { return CachedCamera != null ? CachedCamera.orthographicSize : 0f; }
        set
        {
            if (CachedCamera != null)
                CachedCamera.orthographicSize = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        orthoSize = from + (to - from) * factor;
    }

    /// <summary>
    /// Tweens from the camera's current size to the given one; a duration of 0 or less sets it
    /// at once.
    /// </summary>
    public static TweenOrthoSize Begin(GameObject go, float duration, float to)
    {
        TweenOrthoSize comp = Begin<TweenOrthoSize>(go, duration);
        comp.from = comp.orthoSize;
        comp.to = to;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
