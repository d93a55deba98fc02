using UnityEngine;

/// <summary>
/// Script to manage target instance
/// </summary>
public class TargetScript : MonoBehaviour
{
    #region properties

    // sprite used to represent the arrow point
    public GameObject Arrow;

    // sprite used to represent the target circle
    public GameObject Circle;

    /// <summary>
    /// Seconds after the last ResetTimer before the arrow and the circle each hide.
    /// </summary>
    public float TimerMaxArrow = .1f;
    public float TimerMaxCircle = .1f;
    #endregion

    #region private properties

    // target arrow instance
    private GameObject m_arrow;

    // target circle instance
    private GameObject m_circle;

    // tell if the display is enabled
    private bool m_enabled;

    // timer to manage display
    private float m_timer;

    #endregion

    /// <summary>
    /// Instantiate sprite that build the target
    /// </summary>
    private void Awake()
    {
        m_arrow = Instantiate(Arrow) as GameObject;
        m_circle = Instantiate(Circle) as GameObject;

        // Parented so both pieces follow and are destroyed with the target.
        m_arrow.transform.parent = transform;
        m_circle.transform.parent = transform;

        m_enabled = true;

        Enable();
    }

    /// <summary>
    /// Reset the display timer
    /// </summary>
    public void ResetTimer()
    {
        m_timer = 0f;
    }

    public void Update()
    {

        // The timer keeps counting while hidden; only ResetTimer restarts it, and the pieces are
        // hidden again every frame once it is past the limit.
        m_timer += Time.deltaTime;

        if (m_enabled && m_timer > TimerMaxArrow)
        {
            m_arrow.SetActive(false);
        }

        if (m_enabled && m_timer > TimerMaxCircle)
        {
            m_circle.SetActive(false);
        }
    }

    /// <summary>
    /// m_enabled is not touched, so Update keeps hiding the pieces after an Enable once the timer
    /// is past the limit.
    /// </summary>
    public void Disable()
    {
        m_circle.SetActive(false);
        m_arrow.SetActive(false);
    }

    public void Enable()
    {
        m_circle.SetActive(true);
        m_arrow.SetActive(true);
    }
}
