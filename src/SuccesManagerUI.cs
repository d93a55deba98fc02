/*
 * Builds the achievements list: for each success in SuccesManager it instantiates a board prefab
 * under the grid found at "chgt/PanelDiary", binds the success to the board's SuccessUIContainer,
 * initialises it and registers it with the panel's SuccesGridManager. Meta successes get their own
 * prefab and init path. Each frame, the back button is forwarded to the close button.
 */
using UnityEngine;
using System.Collections.Generic;

public class SuccesManagerUI : MonoBehaviour
{
    public GameObject SuccesBoard;
    public GameObject MetaSuccesBoard;
    public UIButton CloseButton;
    private GameObject m_panelContainer;
    private UIGrid m_grid;

    public void PopulatePanel(UIPanel succesPanel)
    {
        m_panelContainer = succesPanel.transform.Find("chgt/PanelDiary").gameObject;
        SuccesGridManager manager = succesPanel.GetComponentInChildren<SuccesGridManager>();
        m_grid = m_panelContainer.GetComponentInChildren<UIGrid>();
        // The container list is replaced on every call, so the grid manager only tracks boards
        // from the latest population.
        manager.Containers = new List<SuccessUIContainer>();
        // List.Sort works in place on the manager's own list, using Success.CompareTo, which
        // orders by ID descending.
        SuccesManager.Instance.Successes.Sort();//necessary to get same order between android and ios without modifying the file
        foreach (Success succes in SuccesManager.Instance.Successes)
        {
            GameObject container;
            if (succes.IsMetaSucces())
            {
                container = (GameObject)Instantiate(MetaSuccesBoard);
            }
            else container = (GameObject)Instantiate(SuccesBoard);
            GenericTool.SetParentNGUI(container, m_grid.gameObject);
            container.transform.localPosition = Vector3.zero;
            SuccessUIContainer currentSucces = container.GetComponentInChildren<SuccessUIContainer>();
            // This must be set before Initialise, because both init paths read every value from
            // SuccesComponent.
            currentSucces.SuccesComponent = succes;
            if (succes.IsMetaSucces())
            {
                currentSucces.InitialiseAsMetaSucces();
            }
            else
                currentSucces.Initialise();
            manager.Containers.Add(currentSucces);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (BackButtonHelper.IsBackDown(false))
        {
            // The back key reuses the close button's press handling instead of closing the panel
            // separately.
            CloseButton.OnPress(true);
            return;
        }

    }
}
