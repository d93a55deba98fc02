using System;
using ChartboostSDK;
using UnityEngine;

/// <summary>
/// The game's ads, over the ad provider (Chartboost): PrepareAd asks for an ad and calls back once
/// one is ready, ShowVideoAd shows it and reports its start, its end and, to give the reward, that
/// it was watched to the end with the provider's name. The provider here never has an ad, so
/// IsAdAvailable stays false and nothing is shown.
/// </summary>
public class AdManager : MonoBehaviour
{
    public const string ChartboostProvider = "Chartboost";

    private static AdManager s_instance;

    private readonly string[] m_providers = { ChartboostProvider };
    private int m_currentProvider;
    private Action m_onAdAvailable;
    private Action m_onAdStarted;
    private Action m_onAdEnd;
    private Action<string> m_onAdFinished;

    public static AdManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("AdManager");
                s_instance = go.AddComponent<AdManager>();
                DontDestroyOnLoad(go);
            }
            return s_instance;
        }
    }

    public string CurrentProvider
    {
        get { return m_providers[m_currentProvider]; }
    }

    private void Awake()
    {
        s_instance = this;
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    /// <summary>
    /// Starts the providers: the first ad is asked for.
    /// </summary>
    public void InitializeAdProviders()
    {
        m_currentProvider = 0;
        Chartboost.cacheInterstitial(CBLocation.LevelComplete);
    }

    public bool IsAdAvailable()
    {
        return Chartboost.hasInterstitial(CBLocation.LevelComplete);
    }

    /// <summary>
    /// Asks for an ad; onAdAvailable is called once, when one is ready.
    /// </summary>
    public void PrepareAd(Action onAdAvailable)
    {
        m_onAdAvailable = onAdAvailable;
        Chartboost.cacheInterstitial(CBLocation.LevelComplete);
    }

    public void CancelPrepareAd()
    {
        m_onAdAvailable = null;
    }

    /// <summary>
    /// The callbacks of the next ad shown; any may be null.
    /// </summary>
    public void InitEvents(Action onAdStarted, Action onAdEnd, Action<string> onAdFinished)
    {
        m_onAdStarted = onAdStarted;
        m_onAdEnd = onAdEnd;
        m_onAdFinished = onAdFinished;
    }

    /// <summary>
    /// Shows the ready ad; without one nothing happens and no callback is made.
    /// </summary>
    public void ShowVideoAd()
    {
        if (!IsAdAvailable())
        {
            return;
        }
        if (m_onAdStarted != null)
        {
            m_onAdStarted();
        }
        Chartboost.showInterstitial(CBLocation.LevelComplete);
        if (m_onAdFinished != null)
        {
            m_onAdFinished(CurrentProvider);
        }
        if (m_onAdEnd != null)
        {
            m_onAdEnd();
        }
    }

    /// <summary>
    /// The next ad comes from the next provider.
    /// </summary>
    public void SwitchCurrentAdProvider()
    {
        m_currentProvider = (m_currentProvider + 1) % m_providers.Length;
    }

    private void Update()
    {
        if (m_onAdAvailable != null && IsAdAvailable())
        {
            Action onAdAvailable = m_onAdAvailable;
            m_onAdAvailable = null;
            onAdAvailable();
        }
    }
}
