using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Full-screen fades, kept in two layers over the scene: an overlay colour whose alpha covers the
/// screen (StartAlphaFade, SetBlackScreen, KillBlackScreen), and a tile transition that covers
/// (Fade types) or uncovers (UnFade types) the screen (ShowFade). Both run in real time, so a
/// paused game still fades. The instance is the scene's one, or made on first use; it goes with
/// the scene, and so does whatever it was showing. While it is disabled it shows nothing and its
/// alpha fade stands still.
/// </summary>
public class CameraFade : MonoBehaviour
{
    public enum AnimationType
    {
        /// <summary>
        /// Tiles cover the screen, which stays covered.
        /// </summary>
        Fade,
        /// <summary>
        /// Tiles covering the screen clear away.
        /// </summary>
        UnFade,
        /// <summary>
        /// Tiles clear away from the bottom of the screen upwards (start of a level).
        /// </summary>
        DefaultMicro,
        /// <summary>
        /// Tiles clear away in a ring spreading from the bottom left (start of a lava level).
        /// </summary>
        LavaMicro,
        /// <summary>
        /// Tiles clear away in a ring spreading from the bottom right (start of a rain level).
        /// </summary>
        RainMicro,
        /// <summary>
        /// Tiles cover the screen at the end of a level.
        /// </summary>
        UnFadeMicro,
    }

    /// <summary>
    /// Seconds a Fade, UnFade or UnFadeMicro transition lasts.
    /// </summary>
    public const float TransitionDuration = 0.5f;
    /// <summary>
    /// Seconds a level-start transition (DefaultMicro, LavaMicro, RainMicro) lasts.
    /// </summary>
    public const float MicroTransitionDuration = 1f;

    private static CameraFade s_instance;

    /// <summary>
    /// Colour over the screen; its alpha is how much it hides the scene.
    /// </summary>
    public Color ScreenOverlayColor = new Color(0f, 0f, 0f, 0f);
    /// <summary>
    /// Share of the screen the transition tiles cover, 0 to 1.
    /// </summary>
    public float TransitionCover;
    public AnimationType TransitionType = AnimationType.UnFade;

    private bool m_fading;
    private Color m_fadeFrom;
    private Color m_fadeTo;
    private float m_fadeDuration;
    private float m_fadeDelay;
    private float m_fadeElapsed;
    private Action m_onFadeFinish;
    private float m_lastRealTime;
    private int m_transitionId;

    public static CameraFade Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new GameObject("CameraFade").AddComponent<CameraFade>();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// Fades the overlay from where it is to color: clear when isFadeIn (the scene fades in), opaque
    /// otherwise (the scene fades out), over duration seconds after delay seconds, then calls
    /// onComplete. A new fade replaces the running one, whose onComplete is then not called. A
    /// duration of 0 or less sets the end colour at once.
    /// </summary>
    public static void StartAlphaFade(Color color, bool isFadeIn, float duration, float delay = 0f, Action onComplete = null)
    {
        CameraFade fade = Instance;
        Color target = new Color(color.r, color.g, color.b, isFadeIn ? 0f : 1f);
        fade.m_fadeFrom = new Color(color.r, color.g, color.b, fade.ScreenOverlayColor.a);
        fade.m_fadeTo = target;
        fade.m_fadeDuration = duration;
        fade.m_fadeDelay = delay;
        fade.m_fadeElapsed = 0f;
        fade.m_onFadeFinish = onComplete;
        fade.m_fading = true;
        if (duration <= 0f && delay <= 0f)
        {
            fade.StepFade(0f);
        }
    }

    /// <summary>
    /// Hides the scene at once behind an opaque black overlay, stopping any alpha fade.
    /// </summary>
    public static void SetBlackScreen()
    {
        CameraFade fade = Instance;
        fade.StopFade();
        fade.ScreenOverlayColor = Color.black;
    }

    /// <summary>
    /// Removes the overlay at once, stopping any alpha fade.
    /// </summary>
    public static void KillBlackScreen()
    {
        CameraFade fade = Instance;
        fade.StopFade();
        fade.ScreenOverlayColor = new Color(0f, 0f, 0f, 0f);
    }

    /// <summary>
    /// Starts the transition of type (see ShowFadeE) without waiting for it.
    /// </summary>
    public static void ShowFade(AnimationType type)
    {
        CameraFade fade = Instance;
        fade.StartCoroutine(ShowFadeE(type));
    }

    /// <summary>
    /// Plays the transition of type; yielding on it waits for its end. The uncovering types start
    /// with the tiles over the whole screen, which takes the overlay's place (the overlay is
    /// removed), and clear them away; Fade and UnFadeMicro cover the screen from where the tiles
    /// are. A newer transition takes over from this one.
    /// </summary>
    public static IEnumerator ShowFadeE(AnimationType type)
    {
        CameraFade fade = Instance;
        int id = ++fade.m_transitionId;
        bool cover = type == AnimationType.Fade || type == AnimationType.UnFadeMicro;
        float duration = TransitionDuration;
        if (type == AnimationType.DefaultMicro || type == AnimationType.LavaMicro || type == AnimationType.RainMicro)
        {
            duration = MicroTransitionDuration;
        }

        fade.TransitionType = type;
        float from = fade.TransitionCover;
        if (!cover)
        {
            from = 1f;
            fade.TransitionCover = 1f;
            KillBlackScreen();
        }
        float to = cover ? 1f : 0f;

        float elapsed = 0f;
        float lastTime = Time.realtimeSinceStartup;
        while (elapsed < duration)
        {
            yield return null;
            if (fade == null || fade.m_transitionId != id)
            {
                yield break;
            }
            float now = Time.realtimeSinceStartup;
            elapsed += now - lastTime;
            lastTime = now;
            fade.TransitionCover = Mathf.Lerp(from, to, elapsed / duration);
        }
    }

    private void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }
        m_lastRealTime = Time.realtimeSinceStartup;
    }

    private void OnEnable()
    {
        m_lastRealTime = Time.realtimeSinceStartup;
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    private void Update()
    {
        float now = Time.realtimeSinceStartup;
        float delta = now - m_lastRealTime;
        m_lastRealTime = now;
        if (m_fading)
        {
            StepFade(delta);
        }
    }

    private void StepFade(float delta)
    {
        if (m_fadeDelay > 0f)
        {
            m_fadeDelay -= delta;
            if (m_fadeDelay > 0f)
            {
                return;
            }
            delta = -m_fadeDelay;
            m_fadeDelay = 0f;
        }

        m_fadeElapsed += delta;
        float t = m_fadeDuration > 0f ? m_fadeElapsed / m_fadeDuration : 1f;
        ScreenOverlayColor = Color.Lerp(m_fadeFrom, m_fadeTo, t);
        if (t < 1f)
        {
            return;
        }

        Action onFinish = m_onFadeFinish;
        StopFade();
        if (onFinish != null)
        {
            onFinish();
        }
    }

    private void StopFade()
    {
        m_fading = false;
        m_onFadeFinish = null;
    }
}
