/*
 * Shows an inactivity screen with a countdown. On Awake it hides the main camera, fills the label
 * parameters with the player pseudo, and then counts down whole seconds on a label. When the
 * player taps, TryWakeUp either restores the camera and removes the screen, or tears down the
 * network object and loads the Splash scene. Which of the two happens depends on the real time
 * elapsed since Awake. The static Instance lets other code reach the live screen, and OnDestroy
 * clears it.
 */
using UnityEngine;

public class DisconnectionInactivity : MonoBehaviour
{
    public static DisconnectionInactivity Instance;

    public UILabel                          Description;
    public UILabel                          Counter;
    public UILabelParameters                LabelParameters;
    public float                            TimeBeforeSplash = 30.0f;
    GameObject                              m_mainCamera;
    float                                   m_startingTime;
    float                                   m_lastTime;
    int                                     m_currentTimer;

    
    void                                    OnDestroy()
    {
        Instance = null;
    }

    
    void                                    Awake()
    {
        Instance = this;
        if (Camera.main != null)
        {
            m_mainCamera = Camera.main.gameObject;
            m_mainCamera.SetActive(false);
        }
        m_startingTime = Time.realtimeSinceStartup;
        m_lastTime = Time.realtimeSinceStartup;
        m_currentTimer = (int)TimeBeforeSplash;
        Counter.text = m_currentTimer.ToString();

        LabelParameters.Parameters.Add(GameTools.GetPlayerPseudo());
    }

    public  void                            SetTimer(float timer)
    {
        // This resets the shown count and the wake-up threshold, but not m_startingTime or the
        // label text, so the new threshold is still measured from Awake.
        TimeBeforeSplash = timer;
        m_currentTimer = (int)TimeBeforeSplash;
    }

    
    void                                    Update()
    {
        if (Time.realtimeSinceStartup - m_lastTime > 1 && Counter != null)
        {
            // Elapsed time is cut down to whole seconds, and the fraction is not carried over:
            // after 1.7 s the counter drops by 1 and m_lastTime jumps to now.
            m_currentTimer -= (int)(Time.realtimeSinceStartup - m_lastTime);
            Counter.text = m_currentTimer.ToString();
            m_lastTime = Time.realtimeSinceStartup;

            // Once the count falls below 1 the label object is destroyed; Counter then compares
            // equal to null in Unity, so the check above stops further updates.
            if (m_currentTimer < 1)
                Destroy(Counter.gameObject);
        }
    }
    
    public void                             ChangeLabel(string txt)
    {
        Description.text = txt;
    }

    
    public void                             BackToSplash()
    {
        if (m_mainCamera != null)
            Destroy(m_mainCamera);

        // DestroyImmediate removes the network object at once rather than at the end of the frame,
        // so it is already gone before the Splash load starts.
        DestroyImmediate(NetworkWrapper.Instance.gameObject);
        Logger.LogError("GoToSplash", LogLevel.Error, "NONE");
        AudioController.Play("Gui_Warning_No");

        var button = GetComponentInChildren<UIButton>();

        if (button != null)
            button.Reset();

        Application.LoadLevel("Splash");
    }

    public void                             TryWakeUp()
    {
        AudioController.Play("Gui_Click_Gen");
        // The decision uses real time since Awake, not the displayed counter, so frame hitches
        // that slowed the label do not change the outcome.
        if (Time.realtimeSinceStartup - m_startingTime > TimeBeforeSplash)
            BackToSplash();
        else
        {
            if (m_mainCamera != null)
                m_mainCamera.SetActive(true);
            Destroy(this.gameObject);
        }
    }
}
