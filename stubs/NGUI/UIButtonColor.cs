// Stand-in for NGUI (UI toolkit): UIButtonColor, tints a button's target on hover and press (base of the game's UIButton).
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    /// <summary>
    /// The object whose widget is tinted; this object when not set.
    /// </summary>
    public GameObject tweenTarget;
    public Color hover = new Color(0.88f, 0.78f, 0.59f, 1f);
    public Color pressed = new Color(0.72f, 0.64f, 0.48f, 1f);
    /// <summary>
    /// Seconds of each colour change.
    /// </summary>
    public float duration = 0.2f;
    /// <summary>
    /// While true the button never changes colours.
    /// </summary>
    public bool DisableColor = false;
    /// <summary>
    /// Tints every widget under the target instead of the target alone.
    /// </summary>
    public bool ApplyOnChildren = false;

    protected Color mColor = Color.white;
    protected bool mStarted = false;
    protected bool mHighlighted = false;

    /// <summary>
    /// The colour of the target at rest, read from it when the button starts.
    /// </summary>
    public Color defaultColor
    {
        get
        {
            StartOnce();
            return mColor;
        }
        set
        {
            StartOnce();
            mColor = value;
        }
    }

    /// <summary>
    /// Takes this object as target when none is set and reads the target widget's colour as
    /// the default one.
    /// </summary>
    protected void Init()
    {
        if (tweenTarget == null)
            tweenTarget = gameObject;
        UIWidget widget = tweenTarget.GetComponentInChildren<UIWidget>();
        if (widget != null)
            mColor = widget.color;
    }

    void StartOnce()
    {
        if (!mStarted)
        {
            mStarted = true;
            Init();
        }
    }

    protected virtual void Start()
    {
        StartOnce();
    }

    /// <summary>
    /// Comes back from hover to the default colour (nothing is hovered here).
    /// </summary>
    protected virtual void OnEnable()
    {
        if (mStarted && mHighlighted)
            OnHover(false);
    }

    /// <summary>
    /// Stops a running colour tween and leaves the target at its default colour.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (!mStarted || tweenTarget == null || DisableColor)
            return;
        if (!ApplyOnChildren)
        {
            StopTween(tweenTarget);
            return;
        }
        foreach (UIWidget widget in tweenTarget.GetComponentsInChildren<UIWidget>())
            StopTween(widget.gameObject);
    }

    void StopTween(GameObject go)
    {
        TweenColor tc = go.GetComponent<TweenColor>();
        if (tc != null)
        {
            tc.color = mColor;
            tc.enabled = false;
        }
    }

    public virtual void OnHover(bool isOver)
    {
        if (!enabled)
            return;
        StartOnce();
        TintTo(isOver ? hover : mColor);
        mHighlighted = isOver;
    }

    public virtual void OnPress(bool isPressed)
    {
        if (!enabled)
            return;
        StartOnce();
        TintTo(isPressed ? pressed : (mHighlighted ? hover : mColor));
    }

    void TintTo(Color color)
    {
        if (DisableColor || tweenTarget == null)
            return;
        if (!ApplyOnChildren)
        {
            TweenColor.Begin(tweenTarget, duration, color);
            return;
        }
        foreach (UIWidget widget in tweenTarget.GetComponentsInChildren<UIWidget>())
            TweenColor.Begin(widget.gameObject, duration, color);
    }
}
