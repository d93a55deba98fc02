/*
 * Resets the UI line on start; ActivateLineDrawing sets m_drawLine after a 0.1-second delay, and
 * Update checks that flag before returning.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class TutorialHand : MonoBehaviour
{

    private bool m_drawLine;

    void Start()
    {
        UI.Instance.ResetLine();
    }


    void Update()
    {
        if (!m_drawLine)
            return;
    }




    void ActivateLineDrawing()
    {
        StartCoroutine(WaitToDraw());
    }

    IEnumerator WaitToDraw()
    {
        yield return new WaitForSeconds (0.1f);
        m_drawLine = true;
    }

}
