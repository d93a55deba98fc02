/*
 * Slides the info panel in and out when toggled. Opening sets success variable AP030 to 1 and
 * hides the container's items. It then tweens the panel right by half the screen width plus
 * PanelWidth and fades in a grey overlay; after 0.5 s it asks the info panel to show itself once.
 * Closing tweens the panel back, restores the items and fades the overlay out. The arrow is
 * mirrored to match IsOpen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ColorWarPanelButton : MonoBehaviour
{
    public GameObject Grey;
    public GameObject Arrow;

    public GameObject InfoPanel;
    public ColorwarContainer Container;
    public AnimationCurve OutCurve;

    [System.NonSerialized]
    [HideInInspector]
    public bool IsOpen = false;
    public int PanelWidth = 722;

    private bool m_panelShown;

    private void Start()
    {
        InfoPanel.SetActive(false);
        // Starts hidden, 80 units left of the point that closing later tweens it to (x 0).
        InfoPanel.transform.localPosition = new Vector3(-80, 0, 0);
    }
    
    private void Update()
    {

    }

    public void TooglePanel()
    {
        if (IsOpen)
        {
            TweenPosition tween = TweenPosition.Begin(InfoPanel, 0.5f, new Vector3(0, 0, -1));
            tween.animationCurve = OutCurve;
                       
            AudioController.Play ("Gui_Macro_ColorSelect_SwichTab_Closing") ;

            if (Container != null)
            {
                Container.NeedShowContainerItem(true);
            }

            StartCoroutine(HideGreyPanel());


        }
        else
        {
            SuccesManager.Instance.SetVarData("AP030", 1);

            AudioController.Play ("Gui_Macro_ColorSelect_SwichTab_Opening") ;
            // Screen width in UI units: with manualHeight 720 and a 16:9 camera the width is 1280,
            // so the target x is (1280 + 722) / 2 = 1001.
            int width = (int)(GetComponentInParent<UIRoot>().manualHeight * Camera.main.aspect);
            TweenPosition tween = TweenPosition.Begin(InfoPanel, 0.5f, new Vector3((width + PanelWidth) / 2f, 0, -1));
            tween.animationCurve = OutCurve;
            // tween

            if (Container != null)
            {
                Container.NeedShowContainerItem(false);
            }

            StartCoroutine(ShowPanel());
         

        }

        // Both branches read the old value, so it flips only here; an open panel gets a negative x
        // arrow scale.
        IsOpen = !IsOpen;
        Arrow.transform.localScale = new Vector3((IsOpen) ? -1 : 1, 1, 1);
    }

    
    IEnumerator HideGreyPanel()
    {
        TweenAlpha.Begin(Grey, 0.2f, 0);
        yield return new WaitForSeconds(0.5f);
        Grey.SetActive(false);
    }

    IEnumerator ShowPanel()
    {
        Grey.SetActive(true);
        // A fully opaque overlay is left as is; otherwise it restarts from transparent white and
        // fades in over 0.2 s.
        if (Grey.GetComponent<UISprite>().alpha < 1)
        {
            Grey.GetComponent<UISprite>().color = new Color(1, 1, 1, 0);
            TweenAlpha.Begin(Grey, 0.2f, 1);
        }
        
        yield return new WaitForSeconds(0.5f);
        // wait for tween
        if (m_panelShown == false)
        {
            // m_panelShown limits the info panel's ShowPanel call to the first opening.
            m_panelShown = true;
            InfoPanel.GetComponent<ColorWarGlobalInfo>().ShowPanel();
        }

    }
   

}
