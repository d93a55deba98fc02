/*
 * Shows the current colour-war bonus as a tappable card. Initialize fills the timer, description
 * and sprites from ColorWarState, and resets the bonus to None when the player's colour did not
 * win it. PlayRollAnimation steps a highlight over six colour outlines until it lands on the
 * winning colour. OnClick toggles between a centred, enlarged view with a live countdown and the
 * card's original place. m_playingAnimation blocks clicks while the open, close or roll coroutines
 * run. Initialize must run before OnClick, because it records the position and scale the close
 * animation returns to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ColorWarBonusRoll : MonoBehaviour
{
    #region Public
    public Transform ScreenCenter;
    public GameObject WindowText;
    public GameObject Counter;

    public GameObject[] ColorOutlines;

    public UISprite SpriteGift;
    public UISprite SpriteGiftColor;

    public UILabel LabelDescription;
    public UILabel LabelTimer;

    public UISprite BackgroundGrey;

    public GameObject RollQuaters;

    public List<ColorWarBonusInformations> BonusInformations;
    public List<ColorWarBonusSupportInformations> SupportBonusInformations;

    #endregion
    #region Private
    private static int m_currentDebugBonusIndex = 0;
    /// <summary>
    /// True while the card is shown enlarged at screen centre; OnClick flips it, and OnEnable
    /// restarts the countdown only when it is set.
    /// </summary>
    private bool m_hasFocus = false;
    private Vector3 m_startScale = Vector3.one;
    private Vector3 m_startPosition = Vector3.zero;

    /// <summary>
    /// Set while PlayAnimation, PlayBackAnimation or a full roll runs; OnClick ignores clicks while
    /// it is true, so open and close tweens never overlap.
    /// </summary>
    private bool m_playingAnimation = false;
    /// <summary>
    /// Bonus end time copied from ColorWarState in Initialize; UpdateTimer counts down to it.
    /// </summary>
    private DateTime m_dateTime;

    /// <summary>
    /// Static, so it is shared by all instances: the colour the roll last animated to. A later card
    /// for the same colour shows the outline at once instead of rolling again.
    /// </summary>
    private static int? s_lastAnimationColor = null;
    #endregion

    private bool m_first = true;
    private void Awake() 
    {
    }
    /// <summary>
    /// Coroutines stop when the object is disabled, so the countdown is restarted on re-enable if
    /// the card was left open.
    /// </summary>
    private void OnEnable()
    {
        if (m_hasFocus)
        {
            StopCoroutine("UpdateTimer");
            StartCoroutine("UpdateTimer");
        }
    }
    internal void Initialize()
    {
        m_dateTime = ColorWarState.BonusTimeEnd;
        TimeSpan delta = m_dateTime - DateTime.Now;
        // Negative remainders clamp to zero, so an expired bonus shows 00:00. Only the Hours and
        // Minutes components are printed, so 1 day 2 h 5 min displays 02:05.
        if (delta < new TimeSpan(0))
        {
            delta = new TimeSpan(0);
        }
        LabelTimer.text = string.Format("{0:00}:{1:00}", delta.Hours, delta.Minutes);
        // Recorded for PlayBackAnimation to return to; before this runs, the fields hold the
        // origin and unit scale.
        m_startPosition = this.transform.position;
        m_startScale = this.transform.localScale;

        ColorWarBonusInformations bonusInfo = ColorWarState.CurrentBonus;
        if (bonusInfo != null)
        {
            LabelDescription.text = bonusInfo.Description;
            SpriteGift.spriteName = bonusInfo.SpriteName;
            if (bonusInfo.HasColorSprite)
            {
                SpriteGiftColor.spriteName = bonusInfo.SpriteName + "_Color";
                SpriteGiftColor.gameObject.SetActive(true);
                SpriteGiftColor.color = ColorTool.GetColorFromIndex(ColorWarState.CurrentColorBonus);
            }
        }
        
        // The retry start index defaults to 1 and drops to 0 only when the player's own colour
        // holds the CheapRetry bonus.
        GlobalsVariables.RetryArtcleStartIndex = 1;
        if (GameTools.Player != null && ColorWarState.CurrentColorBonus == GameTools.Player.ColorID && bonusInfo != null)
        {
            if (bonusInfo.BonusType == ColorWarState.ColorWarBonus.CheapRetry)
            {
                GlobalsVariables.RetryArtcleStartIndex = 0;
            }
        }
        else
        {
            // A missing player, a colour mismatch or no bonus replaces the current bonus with the
            // None entry from BonusInformations, or with a fresh default record if the list has
            // none.
            ColorWarState.CurrentBonus = GetBonusInformations(ColorWarState.ColorWarBonus.None);
        }
        // Enemy didn't have access to the bonus we assigned him.
        if (ColorWarState.CurrentBonus.BonusType == ColorWarState.ColorWarBonus.AddGatling)
        {
            // Unless item 2 is owned and at least one mercenary is unlocked, the Gatling bonus is
            // changed to None on the current bonus record itself.
            if (!CollectionManager.HasItem(2, true) || CollectionManager.MercenaryUnlockedCount() < 1)
            {
                ColorWarState.CurrentBonus.BonusType = ColorWarState.ColorWarBonus.None;
            }

        }
    }

    public void PlayRollAnimation()
    {
        StartCoroutine(AnimationRoll());
    }

    private IEnumerator AnimationRoll()
    {
        // Maps a step position to an outline and colour index, swapping 3 and 4. Because the map
        // is its own inverse, dico[target] is the step at which the target colour lights.
        // CurrentColorBonus must be 0–5, or the lookup throws.
        Dictionary<int, int> dico = new Dictionary<int, int>() {
            { 0 , 0 },
            { 1 , 1 },
            { 2 , 2 },
            { 3 , 4 },
            { 4 , 3 },
            { 5 , 5 }
        };

        // The same winning colour was already rolled, by this or another instance: its outline and
        // tint are shown at once and the roll is skipped, without setting m_playingAnimation.
        if (s_lastAnimationColor != null && s_lastAnimationColor == ColorWarState.CurrentColorBonus)
        {
            ColorOutlines[ColorWarState.CurrentColorBonus].SetActive(true);
            SpriteGiftColor.color = ColorTool.GetColorFromIndex(ColorWarState.CurrentColorBonus);
            yield break;
        }
        m_playingAnimation = true;
        s_lastAnimationColor = ColorWarState.CurrentColorBonus;

        int counter = 0;
        int red = 0;
        int lastIndex = -1;
        float time = 0.01f;

        // Each pass lights step red and advances it by one, modulo 6. The counter rises each time
        // the target's step comes up, and the loop exits after the sixth hit, so the target is the
        // last outline lit. From the fifth hit, each target step adds 0.1 s, and every step adds
        // 0.005 s, both capped at 0.6 s, so the wheel slows down.
        while (counter < (6 * 1))
        {
            if (dico[ColorWarState.CurrentColorBonus] == red)
            {
                counter++;
                if (counter >= 5)
                {
                    time = Mathf.Min(time + 0.1f, 0.6f);
                }
            }
            if (lastIndex != -1)
            {
                // Only the previous step's outline is turned off; any outline lit before the
                // coroutine stays on.
                ColorOutlines[dico[lastIndex]].SetActive(false);
            }
            ColorOutlines[dico[red]].SetActive(true);
            SpriteGiftColor.color = ColorTool.GetColorFromIndex(dico[red]);
            lastIndex = red;
            AudioController.Play("Gui_Bonus_Wheel_Step_Rnd");
            red = (red + 1) % 6;
            yield return new WaitForSeconds(time);
            time = Mathf.Min(time + 0.005f, 0.6f);
        }

        
        yield return new WaitForSeconds(0.1f);
        GenericTool.TweenBumpBounce(gameObject, 0.3f, 1f, 1.05f, true);
        AudioController.Play("Gui_Bonus_Wheel_Stop");
        m_playingAnimation = false;

    }

    private void CheatBonus()
    {
    }

    /// <summary>
    /// Linear search that returns the first entry of the given type. It never returns null: when
    /// nothing matches, it returns a new blank record whose fields callers can still read.
    /// </summary>
    public ColorWarBonusInformations GetBonusInformations(ColorWarState.ColorWarBonus bonus)
    {
        foreach(ColorWarBonusInformations info in BonusInformations)
        {
            if (info.BonusType == bonus)
            {
                return info;
            }
        }
        return new ColorWarBonusInformations();
    }

    /// <summary>
    /// Matches on the enum value's name, so bonusName must equal ToString() of a
    /// ColorWarBonusSupport value exactly, including case; otherwise it returns a new blank record.
    /// </summary>
    public ColorWarBonusSupportInformations GetBonusSupportInformations(string bonusName)
    {
        foreach (ColorWarBonusSupportInformations info in SupportBonusInformations)
        {
            if (info.BonusType.ToString() == bonusName)
            {
                return info;
            }
        }
        return new ColorWarBonusSupportInformations();
    }

    private IEnumerator UpdateTimer()
    {
        bool first = true;
        while(true)
        {
            // The remainder is computed before the half-second wait, so the label can lag real
            // time by up to 0.5 s.
            TimeSpan delta = (m_dateTime - DateTime.Now);
            if (delta < new TimeSpan(0))
            {
                delta = new TimeSpan(0);
            }
            yield return new WaitForSeconds(0.5f);
            LabelTimer.text = string.Format("{0:00}:{1:00}", delta.Hours, delta.Minutes);
            first = !first;
        }
    }

    /// <summary>
    /// Clicks during an animation are dropped; otherwise focus flips and the matching open or close
    /// animation starts.
    /// </summary>
    public void OnClick()
    {
        if (m_playingAnimation)
        {
            return;
        }
        m_hasFocus = !m_hasFocus;
        if (m_hasFocus)
        {
            StartCoroutine(this.PlayAnimation());
        }
        else
        {
            StartCoroutine(this.PlayBackAnimation());
        }
    }

    private IEnumerator PlayBackAnimation()
    {
        m_playingAnimation = true;
        TweenAlpha.Begin(this.BackgroundGrey.gameObject, 0.3f, 0f);
        // Returns to the recorded position while overshooting to 1.1 times the start scale. The
        // added curve key changes the easing at 40% of the 0.2 s tween.
        TweenGlobalPosition twp = TweenGlobalPosition.Begin(this.gameObject, 0.2f, m_startPosition);
        twp.animationCurve.AddKey(0.4f, 0.6f);
        TweenScale.Begin(this.gameObject, 0.2f, m_startScale * 1.1f);

        WindowText.SetActive(false);
        Counter.SetActive(false);

        yield return new WaitForSeconds(0.25f);

        // After 0.25 s the scale settles to its start value, and the collider shrinks back to
        // 250×250, so it stops covering the screen.
        TweenScale.Begin(this.gameObject, 0.1f, m_startScale);

        ((BoxCollider)this.collider).size = new Vector3(250, 250, 1);

        yield return new WaitForSeconds(0.1f);
        m_playingAnimation = false;
    }

    private IEnumerator PlayAnimation()
    {
        // The backdrop is activated and set to alpha 0 before its fade, so it starts transparent
        // on every open.
        BackgroundGrey.gameObject.SetActive(true);
        BackgroundGrey.alpha = 0f;
        TweenAlpha.Begin(this.BackgroundGrey.gameObject, 0.3f, 1f);
        m_playingAnimation = true; 
        
        ((BoxCollider)this.collider).size = new Vector3(2000, 2000, 4);
        // The collider has just been enlarged to 2000×2000, so a tap almost anywhere around the
        // centred card hits this object and toggles it closed.
        TweenGlobalPosition.Begin(this.gameObject, 0.2f, ScreenCenter.position);

        yield return new WaitForSeconds(0.2f);

        // The card bumps to 1.25 times its size once the 0.2 s move ends; WindowText and Counter
        // appear 0.2 s later with their own bumps.
        GenericTool.TweenScaleBump2(
            this.gameObject, 
            Vector3.one * 1.25f, 
            0.3f, 
            Vector3.zero, 
            1.22f);

        yield return new WaitForSeconds(0.2f);

        WindowText.SetActive(true);
        Counter.SetActive(true);

        GenericTool.TweenScaleBump2(
            WindowText, 
            WindowText.transform.localScale, 
            0.3f, 
            Vector3.zero, 
            1.22f);

        GenericTool.TweenScaleBump2(
            Counter, 
            Counter.transform.localScale, 
            0.3f, 
            Vector3.zero, 
            1.22f);

        // Runs on this component, so it ends with this object; only one timer runs at a time.
        StopCoroutine("UpdateTimer");
        StartCoroutine("UpdateTimer");

        yield return new WaitForSeconds(0.3f);

        // Cleared 0.7 s after opening (0.2 + 0.2 + 0.3 s of waits), which lets OnClick act again.
        m_playingAnimation = false;
    }
}
