/*
 * Enables or locks a workshop button: the collider and the Lock object follow the flag, and the
 * first call also narrows the inventory area once.
 */
using UnityEngine;

public class BossWorkshopButton : MonoBehaviour 
{
    public GameObject Grid;
    public UIPanel InventoryPanel;
    public UISprite ToneSprite;
    public GameObject RightArrow;
    public GameObject Lock;

    private bool m_initialise;
    private bool m_enable;

    public void Enable(bool enable)
    {
        if (!m_initialise)
        {
            m_initialise = true;
            // Runs once. The panel moves right by 50 while the clip width drops by 100, so the
            // clip's right edge stays put and its left edge moves 100 inward.
            InventoryPanel.transform.localPosition += 50 * new Vector3(1,0,0);
            Vector4 range = InventoryPanel.clipRange;
            range.z -= 100;
            InventoryPanel.clipRange = range;
            
            ToneSprite.width -= (int)(100 / ToneSprite.transform.localScale.x);
            ToneSprite.transform.localPosition += 100 * new Vector3(1,0,0);
            
            RightArrow.transform.localPosition -= 200 * new Vector3(1,0,0);
        }

        m_enable = enable;

        collider.enabled = enable;
     
        if (enable)
        {
            Lock.SetActive(false);
        }
        else
        {
            Lock.SetActive(true);
        }
    }
}
