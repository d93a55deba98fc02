/*
 * Tab button for one achievement category: a press on an inactive tab plays a sound and asks the
 * grid to show its category, and the grid then calls SetActive on every tab. OnEnable refreshes
 * the unlocked indicator, skipped while no achievement manager instance exists.
 */
using UnityEngine;

public class SuccesCatergoryButton : MonoBehaviour {

    public SuccesCat Category;
    public SuccesGridManager Grid;

    public UISprite IconSprite;
    public UISprite IconSpriteBorder;
    public UISprite Thumbnail;
    public UISprite Outline;
    public UISprite ProgressBar_BG;
    public UISprite ProgressBar_FG;

    public SuccesCatergoryButton other_1;
    public SuccesCatergoryButton other_2;

    public GameObject UnlockedItemIndicator;
    bool m_isActive = false;

    public void OnEnable() {
        VerifyUnlockedAchievments();
    }

    public void VerifyUnlockedAchievments() {
        if (SuccesManager.Instance != null) {
            UnlockedItemIndicator.SetActive(SuccesManager.Instance.HasUnlockedInCategory(Category));
        }
    }

    public void OnPress(bool pressed) {
        // A false pressed value is the release, and a tab that is already active ignores presses,
        // so neither replays the sound.
        if (!pressed || m_isActive) {
            return;
        }
        AudioController.Play("Gui_TechTree_Slot_Focus");
        Grid.ShowCategory(Category);
    }
    public void SetActive(bool active) {
        m_isActive = active;
        // Inactive depths run 94 to 999 and active ones 1002 to 1021, and NGUI draws higher depths
        // on top, so the active tab overlays its neighbours.
        IconSprite.depth = !active ? 998 : 1020;
        IconSpriteBorder.depth = !active ? 999 : 1021;
        Thumbnail.depth = !active ? 96 : 1003;
        Outline.depth = !active ? 94 : 1002;
        ProgressBar_BG.depth = !active ? 150 : 1010;
        ProgressBar_FG.depth = !active ? 153 : 1012;
    }
}
