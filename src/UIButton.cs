/*
 * Tints its target for the enabled and disabled states and runs its onClick delegates on
 * press-down. A press can pass through two optional delays. With PressDelay, it fires only if the
 * pointer has barely moved. With Delay, a bump animation plays on a coroutine hosted by
 * NetworkWrapper before the click executes. Presses are dropped while a DisconnectionInactivity
 * instance exists, unless the object is tagged AlwaysOnButton.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[AddComponentMenu("NGUI/Interaction/Button")]
public class UIButton : UIButtonColor
{
    static public UIButton current;
    /// <summary>
    /// Shared by every button: while it is true, OnPress ignores all buttons. It is cleared after a
    /// delayed click's cool-down and by Reset.
    /// </summary>
    static bool s_alreadyUsed = false;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public Color disabledColor = Color.grey;
    public float Delay = 0f;
    public float PressDelay = 0f;
    public float BumpScaleMin = 0.9f;

    float m_disableTimer = 0f;
    bool m_isDelaying = false;
    bool m_disabled;
    float _pressTime;

    /// <summary>
    /// The collider is re-enabled first because isEnabled requires an enabled collider. Before
    /// Start has run, the enabled case applies no colour.
    /// </summary>
    protected override void OnEnable()
    {
        Collider c = collider;
        if (c != null) c.enabled = true;
        if (isEnabled)
        {
            if (mStarted)
            {
                if (mHighlighted)
                    base.OnEnable();
                else
                    UpdateColor(true, false);
            }
        }
        else UpdateColor(false, true);
    }


    protected override void OnDisable()
    {
        Collider c = collider;
        if (c != null) c.enabled = false;
        if (mStarted) UpdateColor(false, false);
    }

    public override void OnHover(bool isOver)
    {
        if (isEnabled) base.OnHover(isOver);
    }

    public override void OnPress(bool isPressed)
    {
        if (DisconnectionInactivity.Instance != null && gameObject.tag != "AlwaysOnButton")
            return;

        if (!enabled) return;

        if (s_alreadyUsed) return;

        // Only the press-down is deferred; a release goes straight through, so it can reach
        // Execute before the delayed press does.
        if (PressDelay > 0f && isPressed)
            StartCoroutine(CheckPress());
        else
            CheckClickDelay(isPressed);
    }

    void CheckClickDelay(bool isPressed)
    {
        if (Delay > 0f && isPressed)
        {
            if (!m_isDelaying && !m_disabled && NetworkWrapper.Instance != null)
            {
                // The coroutine runs on NetworkWrapper rather than on this button, so it continues
                // if this object is disabled. Without that instance, the press is dropped.
                NetworkWrapper.Instance.StartCoroutine(AnimationClick());
            }
        }
        else
            Execute(isPressed);
    }

    IEnumerator CheckPress()
    {
        Vector3 start = Input.mousePosition;
        yield return new WaitForSeconds(PressDelay);
        float curDist = (Input.mousePosition - start).magnitude;
        // The press fires only if the pointer moved less than 25 pixels during the wait, so a
        // press that turns into a drag is ignored.
        if (curDist < 25f)
        {
            CheckClickDelay(true);
        }
    }

    void Execute(bool isPressed)
    {
        if (isEnabled) base.OnPress(isPressed);
        // The base handler sees both press and release, but onClick fires only on press-down.
        if (!isPressed) return;

        if (isEnabled)
        {
            current = this;
            EventDelegate.Execute(onClick);
            current = null;
        }
    }

    IEnumerator AnimationClick()
    {
        m_isDelaying = true;
        TweenScale ts = gameObject.GetComponent<TweenScale>();
        if (ts != null)
            DestroyImmediate(ts);
        GenericTool.TweenBumpBounce(this.gameObject, 0.15f, 1f, BumpScaleMin, true);

        // When timeScale is near zero, a scaled wait would not finish, so the wait counts real
        // time frame by frame instead.
        if (Math.Abs(Time.timeScale) > 0.0001f)
            yield return new WaitForSeconds(Delay);
        else
        {
            float time = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - time < Delay)
                yield return new WaitForEndOfFrame();
        }

        // m_disabled stays set through the 0.3 second cool-down, so repeat delayed presses in that
        // span are ignored.
        m_disabled = true;
        Execute(true);
        m_isDelaying = false;
        if (Math.Abs(Time.timeScale) > 0.001f)
            yield return new WaitForSeconds(0.3f);
        else
        {
            float time = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - time < 0.3)
                yield return new WaitForEndOfFrame();
        }
        s_alreadyUsed = false;
        m_disabled = false;
    }

    /// <summary>
    /// Whether the button is currently active.
    /// </summary>

    public bool isEnabled
    {
        get
        {
            // A missing or disabled collider makes the button count as disabled.
            if (!enabled) return false;
            Collider c = collider;
            return (c && c.enabled);
        }
        set
        {
            enabled = value;
        }
    }

    public void UpdateColor(bool shouldBeEnabled, bool immediate)
    {
        if (DisableColor)
            return;

        if (tweenTarget)
        {
            if (!mStarted)
            {
                mStarted = true;
                Init();
            }

            Color c = shouldBeEnabled ? defaultColor : disabledColor;

            if (ApplyOnChildren)
            {
                UIWidget[] bs = tweenTarget.GetComponentsInChildren<UIWidget>();

                foreach (UIWidget widget in bs)
                {
                    TweenColor tc = TweenColor.Begin(widget.gameObject, 0.15f, c);

                    if (immediate)
                    {
                        tc.color = c;
                        tc.enabled = false;
                    }
                }
            }
            else
            {
                TweenColor tc = TweenColor.Begin(tweenTarget, 0.15f, c);

                if (immediate)
                {
                    tc.color = c;
                    tc.enabled = false;
                }
            }
        }
    }

    internal void Reset()
    {
        UIButton.s_alreadyUsed = false;
        m_disabled = false;
    }
}
