/*
 * On click, asks the panel manager to run UI tweens on the assigned viewer object.
 */
using UnityEngine;

public class CallBackHideTweens : MonoBehaviour 
{
    public UIPanelManager	m_panelManager;
    public GameObject		panelViewer;

    public void OnClick()
    {
        m_panelManager.CallUITweens(panelViewer);
    }
}
