// Stand-in for NGUI (UI toolkit): UISlider, a progress bar / slider holding a value from 0 to 1.
using UnityEngine;

public class UISlider : MonoBehaviour
{
    float m_value = 1f;

    public float value
    {
        get { return m_value; }
        set { m_value = Mathf.Clamp01(value); }
    }
}
