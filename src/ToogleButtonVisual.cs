using UnityEngine;

/// <summary>
/// On/off look of a toggle button: OnVisual is shown while it is on, OffVisual while it is off.
/// With a VolumeKey it starts as that saved volume says (on above 0, the default being on).
/// </summary>
public class ToogleButtonVisual : MonoBehaviour
{
    public GameObject OnVisual;
    public GameObject OffVisual;
    /// <summary>
    /// PlayerPrefs volume the button shows ("FXVolume", "MusicVolume"); none when empty.
    /// </summary>
    public string VolumeKey;

    private bool m_on = true;

    public void Toogle()
    {
        m_on = !m_on;
        Refresh();
    }

    public bool IsOn()
    {
        return m_on;
    }

    private void Awake()
    {
        if (!string.IsNullOrEmpty(VolumeKey))
        {
            m_on = PlayerPrefs.GetFloat(VolumeKey, 1f) > 0f;
        }
        Refresh();
    }

    private void Refresh()
    {
        if (OnVisual != null)
        {
            OnVisual.SetActive(m_on);
        }
        if (OffVisual != null)
        {
            OffVisual.SetActive(!m_on);
        }
    }
}
