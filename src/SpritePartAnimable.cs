/*
 * Drives one GameObject's animation from serializable curve settings. Initialize caches the
 * UIWidget components and the exSprite on that object. Update then evaluates each configured curve
 * at the given timer and writes rotation, local position, local scale, alpha and grey-level color.
 * UpdateFrame maps a time to a frame index and swaps the displayed sprite to the name stored in
 * the matching KeysImages entry. If Initialize is not called first, the cached components stay
 * null, so Update uses only the transform, exSprite-less and renderer paths, and UpdateFrame
 * changes nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Update and GetCurveEvaluation multiply the evaluated curve value by Amplitude.
/// </summary>
[Serializable]
public class SpritePartCurve
{
    public AnimationCurve Curve;
    public float Amplitude = 1f;
}

/// <summary>
/// ApplyOnChildren picks between writing only the first cached UIWidget or every one. OnMaterial
/// skips the exSprite branch so the renderer material is used instead. Update also uses this type
/// for Colors.
/// </summary>
[Serializable]
public class SpritePartCurveAlpha
{
    public AnimationCurve Curve;
    public float Amplitude = 1f;
    public bool ApplyOnChildren = true;
    public bool OnMaterial = false;
}

/// <summary>
/// The result is Offset + Amplitude * curve value. For example, Offset 1, Amplitude 0.5 and a curve
/// value of 0.4 give a scale of 1.2.
/// </summary>
[Serializable]
public class SpritePartCurveOffset
{
    public AnimationCurve Curve;
    public float Amplitude = 1f;
    public float Offset = 1f;
}

/// <summary>
/// FindKeyFrame matches FrameIndex by exact integer equality.
/// </summary>
[Serializable]
public class SpriteKeyFrame<T>
{
    public int FrameIndex;
    public T Info;
}
/// <summary>
/// Info holds the sprite name that UpdateFrame assigns.
/// </summary>
[Serializable]
public class SpriteKeyFrameString : SpriteKeyFrame<string>
{

}

[Serializable]
public class SpritePartAnimable
{
    public float AnimDelay;

    public SpritePartCurveAlpha Alpha;
    public SpritePartCurve Angle;
    public SpritePartCurveAlpha Colors;
    public SpritePartCurveOffset CurveHeight;
    public SpritePartCurveOffset CurveWidth;
    public SpritePartCurve CurveX;
    public SpritePartCurve CurveY;
    public GameObject GameObject;
    public List<SpriteKeyFrameString> KeysImages;
    /// <summary>
    /// Added to the Y curve result when setting local Y position.
    /// </summary>
    public float Offset;

    /// <summary>
    /// Used only when there is no UIWidget root. A non-zero axis makes the angle rotate around it,
    /// relative to the starting local rotation.
    /// </summary>
    public Vector3 RotationAxis;

    /// <summary>
    /// Frame rate used by UpdateFrame when SpriteCurve has fewer than two keys.
    /// </summary>
    public int FramesPerSecond = 10;

    public float AnimDurationOverride = -1f;

    /// <summary>
    /// Evaluated at normalized time (timer / length) and scaled by Amplitude to give a frame index.
    /// </summary>
    public SpritePartCurve SpriteCurve;

    private exSprite m_spriteEx2D;
    private Vector3 m_spriteInitialLocalRotation;
    /// <summary>
    /// Ensures the starting rotation is captured only once, so later angles are not stacked on
    /// already rotated values.
    /// </summary>
    private bool m_spriteInitialLocalRotationSet;
    private UIWidget[] m_sprites;
    private UIWidget m_spriteRoot;

    public void Initialize()
    {
        if(GameObject == null)
        {
            return;
        }

        // Searches the GameObject itself before its children, so m_spriteRoot is the first widget
        // found.
        m_spriteRoot = GameObject.GetComponentInChildren<UIWidget>();
        m_sprites = GameObject.GetComponentsInChildren<UIWidget>();
        m_spriteEx2D = GameObject.GetComponent<exSprite>();
    }

    public void Update(float currentTimer)
    {
        if (GameObject == null)
        {
            return;
        }

        // Only the sign of scale.x is used, and only by the X curve.
        var scale = GameObject.transform.localScale;

        if(m_spriteRoot != null)
        {
            // lossyScale includes parent scaling, so a mirrored parent also mirrors the X motion.
            scale = m_spriteRoot.transform.lossyScale;
        }

        //Rotación
        if (Angle != null && Angle.Curve.keys.Length > 1)
        {
            var angle = Angle.Amplitude * Angle.Curve.Evaluate(currentTimer);

            if(m_spriteRoot != null)
            {
                // Sets world rotation directly, which discards any X and Y rotation on the root
                // widget.
                m_spriteRoot.transform.rotation = Quaternion.Euler(0, 0, angle);
            }
            else if (RotationAxis != Vector3.zero)
            {
                if (!m_spriteInitialLocalRotationSet)
                {
                    m_spriteInitialLocalRotation = GameObject.transform.localRotation.eulerAngles;
                    m_spriteInitialLocalRotationSet = true;
                }

                // For example, an initial rotation of (0,90,0), axis (1,0,0) and angle 30 give
                // (30,90,0).
                GameObject.transform.localRotation = Quaternion.Euler(m_spriteInitialLocalRotation + (angle * RotationAxis));
            }
            else
            {
                // Keeps the current world X and Y Euler angles and replaces only Z.
                GameObject.transform.rotation = Quaternion.Euler(GameObject.transform.rotation.eulerAngles.x, GameObject.transform.rotation.eulerAngles.y, angle);
            }
        }

        if (CurveX.Curve != null && CurveX.Curve.keys.Length > 1)
        {
            // For example, scale.x -2, Amplitude 3 and a curve value of 0.5 place X at -1.5.
            GameObject.transform.localPosition =
                new Vector3(GetCurveEvaluation(currentTimer, CurveX, scale.x), GameObject.transform.localPosition.y, GameObject.transform.localPosition.z);
        }

        if (CurveY != null && CurveY.Curve != null && CurveY.Curve.keys.Length > 1)
        {
            GameObject.transform.localPosition = new Vector3(GameObject.transform.localPosition.x, CurveY.Amplitude * CurveY.Curve.Evaluate(currentTimer) + Offset, GameObject.transform.localPosition.z); ;
        }

        // Skips the width curve when both Amplitude and Offset are near zero, which would
        // otherwise collapse the scale to zero.
        bool curveWidthCanEvaluate = Mathf.Abs(CurveWidth.Amplitude) > 0.0001f || Math.Abs(CurveWidth.Offset) > 0.0001f;
        if (curveWidthCanEvaluate && CurveWidth.Curve != null && CurveWidth.Curve.keys.Length > 1)
        {
            GameObject.transform.localScale = new Vector3(GetCurveOffsetEvalutation(currentTimer, CurveWidth),
                GameObject.transform.localScale.y, GameObject.transform.localScale.z);
        }

        bool curveHeightCanEvaluate = Mathf.Abs(CurveHeight.Amplitude) > 0.0001f || Math.Abs(CurveHeight.Offset) > 0.0001f;
        if (curveHeightCanEvaluate && CurveHeight != null && CurveHeight.Curve.keys.Length > 1)
        {
            GameObject.transform.localScale = new Vector3(GameObject.transform.localScale.x,
                CurveHeight.Offset + CurveHeight.Amplitude * CurveHeight.Curve.Evaluate(currentTimer),
                GameObject.transform.localScale.z);
        }

        //Transparencia
        if (Mathf.Abs(Alpha.Amplitude) > 0.0001f && Alpha.Curve != null && Alpha.Curve.keys.Length > 1)
        {
            var alpha = Alpha.Curve.Evaluate(currentTimer) * Alpha.Amplitude;

            if (m_sprites != null && m_sprites.Length > 0)
            {
                // With ApplyOnChildren false, only m_sprites[0] changes.
                if (!Alpha.ApplyOnChildren)
                {
                    m_sprites[0].color = new Color(m_sprites[0].color.r, m_sprites[0].color.g, m_sprites[0].color.b, alpha);
                }
                else
                {
                    foreach (var sprite in m_sprites)
                    {
                        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
                    }
                }
            }
            else if (m_spriteEx2D != null && !Alpha.OnMaterial)
            {
                // Reached only when no UIWidgets were cached.
                m_spriteEx2D.color = new Color(m_spriteEx2D.color.r, m_spriteEx2D.color.g, m_spriteEx2D.color.b, alpha);
            }
            else if (GameObject.renderer != null && GameObject.renderer.material.HasProperty("_Color"))
            {
                GameObject.renderer.material.color = new Color(GameObject.renderer.material.color.r, GameObject.renderer.material.color.g, GameObject.renderer.material.color.b, Alpha.Curve.Evaluate(currentTimer));
            }
        }


        //Colores
        if (Mathf.Abs(Colors.Amplitude) > 0.0001f && Colors.Curve != null && Colors.Curve.keys.Length > 1)
        {
            // One curve value drives r, g and b equally. Alpha is kept, so the alpha written above
            // survives.
            var value = Colors.Curve.Evaluate(currentTimer);

            if (m_sprites != null && m_sprites.Length > 0)
            {
                if (!Colors.ApplyOnChildren)
                {
                    m_sprites[0].color = new Color(value, value, value, m_sprites[0].color.a);
                }
                else
                {
                    foreach (var sprite in m_sprites)
                    {
                        sprite.color = new Color(value, value, value, sprite.color.a);
                    }
                }
            }
            else if (m_spriteEx2D != null)
            {
                m_spriteEx2D.color = new Color(value, value, value, m_spriteEx2D.color.a);
            }
        }
    }

    public float GetCurveEvaluation(float timer, SpritePartCurve curve, float localScale)
    {
        // Mathf.Sign returns 1 for zero, so a zero scale does not cancel the motion.
        return Mathf.Sign(localScale) * curve.Amplitude * curve.Curve.Evaluate(timer);
    }

    public float GetCurveOffsetEvalutation(float timer, SpritePartCurveOffset curve)
    {
        return (curve.Offset + curve.Amplitude * curve.Curve.Evaluate(timer));
    }

    public void UpdateFrame(float currentTimer, float length)
    {
        var keyframe = 0;

        if (SpriteCurve.Curve != null && SpriteCurve.Curve.keys.Length > 1)
        {
            // For example, timer 0.5 and length 2 evaluate at 0.25. A curve value of 0.5 with
            // Amplitude 8 gives frame 4. The cast truncates toward zero.
            keyframe = ((int)(SpriteCurve.Curve.Evaluate(currentTimer / length) * SpriteCurve.Amplitude));
        }
        else
        {
            // For example, timer 0.35 at 10 fps gives 3.5, truncated to frame 3.
            keyframe = (int)(currentTimer * FramesPerSecond);
        }

        var kframe = FindKeyFrame(keyframe);

        // When no key matches, the current sprite stays as it is.
        if (kframe != null)
        {
            var uiSprite = m_spriteRoot as UISprite;

            if (uiSprite != null)
            {
                uiSprite.spriteName = kframe.Info;
            }
            else if(m_spriteEx2D != null)
            {
                // Resolves the atlas index from the stored sprite name.
                m_spriteEx2D.SetSprite(m_spriteEx2D.atlas, m_spriteEx2D.atlas.GetIndexByName(kframe.Info), false);
            }
        }
    }

    private SpriteKeyFrameString FindKeyFrame(int keyframe)
    {
        // Linear scan; with duplicate FrameIndex values, the first entry in the list wins.
        foreach (var key in KeysImages)
        {
            if (key.FrameIndex == keyframe)
            {
                return key;
            }
        }

        return null;
    }
}
