using UnityEngine;

/// <summary>
/// "i" button of a shop article: a press shows the panel listing what the pack holds, or hides it
/// again.
/// </summary>
public class ShopInfoPackButton : MonoBehaviour
{
    public GameObject InfoPanel;

    private bool m_showInfo;

    public bool ShowInfo
    {
        get { return m_showInfo; }
    }

    /// <summary>
    /// NGUI press message; the panel toggles on release.
    /// </summary>
    public void OnPress(bool isPressed)
    {
        if (!isPressed)
        {
            SetInfoVisible(!m_showInfo);
        }
    }

    public void SetInfoVisible(bool visible)
    {
        m_showInfo = visible;
        if (InfoPanel != null)
        {
            InfoPanel.SetActive(visible);
        }
    }
}
