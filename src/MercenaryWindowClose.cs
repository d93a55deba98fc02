/*
 * Closes the mercenary detail window. A click releases the tutorial wait at the soldier-selection
 * step and clears the menu input flag, then CloseWindow fades and shrinks the window and clears
 * its selector.
 */
using UnityEngine;

public class MercenaryWindowClose : MonoBehaviour
{
    private void OnClick()
    {
        if (GameTools.Player != null
            && GameTools.Player.TutorialStep == (int)TutoMacroManagerLevelAttack.LevelAttackTutorialStep.SOLDIER_SELECTION)
        {
            TutoMacroManager.WaitPlayerInput = false;
        }
        AudioController.Play("Gui_Click_Gen");
        MenusManager.Instance.IsUsed = false;
        CloseWindow();
    }

    public static void CloseWindow()
    {
        TweenAlpha.Begin(LevelAttack.Instance.MercenaryRoot.gameObject, 0.15f, 0.0f);
        TweenScale.Begin(LevelAttack.Instance.MercenaryRoot.MercsWindow, 0.15f, Vector3.one * 0.75f);
        LevelAttack.Instance.MercenaryRoot.CurrentSelector = null;
    }
}
