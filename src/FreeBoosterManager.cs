/*
 * Runs a free-booster button through a countdown, an available state and an activation.
 * SetTimeRemaining greys the sprites and starts UpdateTimer, which rewrites the label until under
 * one second is left and then calls SetAvailable to start looping tweens and Activate. Click uses
 * m_boosterActivated to choose: if it is set, it asks the server to activate the boost and stops
 * the tweens; if not, it opens the shop. The server callback BoosterActivated restores the active
 * state on error, or runs AnimationBooster. AnimationBooster may show a video ad, spawns the
 * booster in the tagged area, then restarts an 8-hour countdown.
 */
using System.Collections;
using SimpleJSON;
using UnityEngine;
using System;
using Logger = UnityEngine.Logger;

public class FreeBoosterManager : MonoBehaviour {
    public UISprite[] TextureBoosters;
    public UILabel LabelTime;
    public Color ColorDisable;
    public UIButton Button;
    public GameObject CircleInline;
    /// <summary>
    /// Set by AnimationBooster and cleared by AdEnd, AdFinished, or PlayAd when no ad is available;
    /// AnimationBooster waits by polling it.
    /// </summary>
    private bool m_showingAd ;
    /// <summary>
    /// Set only by Activate and cleared by Unactivate; it decides what Click does and ends the
    /// UpdateTimer loop.
    /// </summary>
    private bool m_boosterActivated ;
    private DateTime m_timeNextBooster;

    void Awake()
    {
        if (AdManager.Instance != null) {
            AdManager.Instance.PrepareAd(OnAdAvailable);
        }
    }
    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void SetTimeRemaining(int secondsRemaining)
    {
        // Unactivate comes first so that a click during the countdown opens the shop instead of
        // activating.
        Unactivate();
        LabelTime.text = string.Empty;
        LabelTime.transform.parent.gameObject.SetActive(true);
        foreach (var textureBooster in TextureBoosters)
        {
            textureBooster.color = ColorDisable;
        }

        // The fourth TimeSpan argument is seconds, so 28800 gives a target 8 hours from now.
        m_timeNextBooster = DateTime.Now + new TimeSpan(0,0 , 0, secondsRemaining);
        // Unity stops a coroutine with the behaviour that started it, so the timer runs on
        // NetworkWrapper and survives Hide; the loop checks for destruction itself.
        NetworkWrapper.Instance.StartCoroutine(UpdateTimer());
    }

    IEnumerator UpdateTimer()
    {
        // A destroyed Unity object compares equal to null, so destroying this object ends the
        // loop; a call to Activate also ends it.
        while (this != null && this.gameObject != null && m_boosterActivated == false)
        {
            var timeRemaining = m_timeNextBooster - DateTime.Now;
            var hour = timeRemaining.Hours;
            var minute= timeRemaining.Minutes;
            var second = timeRemaining.Seconds;

            yield return new WaitForSeconds(0.1f);
            // Once under one second is left, the label shows zeros and SetAvailable plays its
            // sound.
            if (timeRemaining.TotalSeconds < 1) {
                LabelTime.text = string.Format("{0:00}h{1:00}:{2:00}", 0, 0,0);
                SetAvailable(true);
                yield break;
            }
            // For example, 2h 5m 9s left shows "02h05:09"; each pass waits 0.2 s in total.
            LabelTime.text = string.Format("{0:00}h{1:00}:{2:00}", hour, minute,second);
            yield return new WaitForSeconds(0.1f);

        }
    }

    public void SetAvailable(bool isAnimated = false)
    {
        // The sound plays only when the countdown ends; the tweens start on every call.
        if (isAnimated) {
            AudioController.Play("Gui_Booster_Enable");
        }
        var duration = 0.8f;

        // On each tween, the first two curve keys are removed and three are added (0.5, then 1.2
        // at the midpoint, then 0.5), and the style is set to loop so the value pulses.
        var scale = TweenScale.Begin(this.CircleInline, duration, CircleInline.transform.localScale * 0.9f);
        scale.animationCurve.RemoveKey(0);
        scale.animationCurve.RemoveKey(0);
        scale.animationCurve.AddKey(0, 0.5f);
        scale.animationCurve.AddKey(0.5f,1.2f);
        scale.animationCurve.AddKey(1f,0.5f);
        scale.style = UITweener.Style.Loop;

        var scale1 = TweenScale.Begin(LabelTime.gameObject, duration, LabelTime.transform.localScale * 0.99f);
        scale1.animationCurve.RemoveKey(0);
        scale1.animationCurve.RemoveKey(0);
        scale1.animationCurve.AddKey(0, 0.5f);
        scale1.animationCurve.AddKey(0.5f,1.2f);
        scale1.animationCurve.AddKey(1f,0.5f);
        scale1.style = UITweener.Style.Loop;

        var alpha = TweenAlpha.Begin(LabelTime.gameObject, duration, 0.85f);
        alpha.animationCurve.RemoveKey(0);
        alpha.animationCurve.RemoveKey(0);
        alpha.animationCurve.AddKey(0f, 0.5f);
        alpha.animationCurve.AddKey(0.5f, 1.2f);
        alpha.animationCurve.AddKey(1f, 0.5f);
        alpha.style = UITweener.Style.Loop;

        // Setting the flag makes the next Click activate the booster.
        Activate();

        TextureBoosters[0].color = Color.white;
        LabelTime.text = "Free_Booster_2";
    }

    public void Click()
    {
        AudioController.Play("Gui_Click_Gen");
        if (m_boosterActivated)
        {
            // Clearing the flag before the request means clicks during the call open the shop
            // rather than send a second request.
            Unactivate();
            NetworkWrapper.Instance.ActivateBoost("900", this.BoosterActivated);

            // Stops the looping tweens from SetAvailable, restores full alpha and resets each
            // scale to its tween's from value.
            LabelTime.GetComponent<TweenAlpha>().enabled = false;
            LabelTime.alpha = 1;

            LabelTime.transform.localScale = LabelTime.GetComponent<TweenScale>().from;
            LabelTime.GetComponent<TweenScale>().enabled = false;

            CircleInline.transform.localScale = CircleInline.GetComponent<TweenScale>().from;
            CircleInline.GetComponent<TweenScale>().enabled = false;

        }
        else
        {
            GetComponentInChildren<OpenShopButton>().OnOpenShop();
        }
    }

    private void BoosterActivated(HttpServiceJSONCall.ConnectionState connectionState, SimpleJSON.JSONNode jsonNode)
    {
        // On error the button becomes active again so the player can retry.
        if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
        {
            Activate();     
            return;
        }

        StartCoroutine(AnimationBooster(jsonNode));
    }

    IEnumerator AnimationBooster(JSONNode jsonNode)
    {
        m_showingAd = true;
        // The ad is shown only to players who have not paid and only if one is ready; the loop
        // waits until the ad callbacks clear m_showingAd, then waits another 0.5 s.
        if (GameTools.HasPaid == false && AdManager.Instance != null && AdManager.Instance.IsAdAvailable())
        {
            OnVideoAd();
            while (m_showingAd)
            {
                yield return new WaitForSeconds(0.5f);
            }
            yield return new WaitForSeconds(0.5f);
        }
        var boosterMacroManager = GameObject.FindGameObjectWithTag("BoosterMacroManager");
        var boosterArea = boosterMacroManager.GetComponent<BoosterArea>();

        // The prefab instance is parented to the area at its local origin with zero scale.
        GameObject go = Instantiate(boosterArea.MacroBoosterPrefab) as GameObject;
        go.transform.parent = boosterArea.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.zero;

        boosterArea.CreateBoosterFromRewardHander(jsonNode, -1);

        yield return new WaitForSeconds(.1f);

        // Polls every 0.1 s until the area reports active, then restarts the countdown.
        while (boosterArea.IsActive == false)
        {
            yield return new WaitForSeconds(.1f);
        }
        SetTimeRemaining(28800);
    }

    public void OnVideoAd()
    {
        StartCoroutine(PlayAd());
    }

    void AdEnd()
    {
        m_showingAd = false;
    }

    void AdFinished(string partner)
    {
        m_showingAd = false;
    }
    IEnumerator PlayAd()
    {
        // AdEnd and AdFinished are both registered, so either one ends the wait in
        // AnimationBooster.
        AdManager.Instance.InitEvents(null, AdEnd, AdFinished);

        // When no ad is ready, clearing the flag lets AnimationBooster go on without waiting.
        if (!AdManager.Instance.IsAdAvailable())
        {
			Logger.LogError("Ad not available");
            AdManager.Instance.PrepareAd(OnAdAvailable);
            m_showingAd = false;
        }
        else
        {
            Analytics.Instance.WatchAdVIdeo();
            AdManager.Instance.ShowVideoAd();
            yield return new WaitForSeconds(.3f);
        }
    }

    void OnAdAvailable()
    {
    }

    void Unactivate()
    {
        // Only the first sprite tracks the active state; SetTimeRemaining sets the others to
        // ColorDisable.
        TextureBoosters[0].color = Color.grey;
        m_boosterActivated = false;
    }

    void Activate()
    {
        TextureBoosters[0].color = Color.white;
        m_boosterActivated = true;
    }
}
