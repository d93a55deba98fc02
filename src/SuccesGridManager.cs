/*
 * Shows one achievement category: it marks the matching tab active, toggles each container's
 * visibility, then re-lays out the grid and resets the scroll panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class SuccesGridManager : MonoBehaviour {

    public List<SuccessUIContainer> Containers ;
    public SuccesCatergoryButton AttBtn, DefBtn,ProBtn;

    public void ShowCategory(SuccesCat category) {

        // Without a parent draggable panel the method returns before any tab or container changes.
        UIDraggablePanel drag_panel = gameObject.GetComponentInParent<UIDraggablePanel>();
        if (drag_panel == null) {
            return;
        }

        AttBtn.SetActive(category == SuccesCat.Attack);
        DefBtn.SetActive(category == SuccesCat.Defence);
        ProBtn.SetActive(category == SuccesCat.Progress);

        foreach (SuccessUIContainer container in Containers) {
            // Disabled entries stay hidden even within their own category.
            container.gameObject.SetActive(container.SuccesComponent.Category == category && !container.SuccesComponent.IsDisable);
        }
        // Asks UIGrid to lay out its children again after their visibility changed.
        GetComponent<UIGrid>().repositionNow = true;
        drag_panel.ResetPosition();
        
    }

    public void VerifyUnlockedAchievment() {
        AttBtn.VerifyUnlockedAchievments();
        DefBtn.VerifyUnlockedAchievments();
        ProBtn.VerifyUnlockedAchievments();
    }
}
