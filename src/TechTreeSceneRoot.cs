/*
 * Drives the tech tree screen. Initialize allows dragging and the close button only after tutorial
 * step 5, then refreshes level, money and every child branch. After 0.1 seconds it calls
 * DesactivateTree(false) on MenuDisableOtherTask. Each frame, a back press is forwarded as a close
 * button press.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TechTreeSpace;

public class TechTreeSceneRoot : MonoBehaviour
{
    public UILabel LevelLabel;
    public UILabel MoneyLabel;
    public UIButton CloseButton;
    public UIDraggablePanel DragPanel;

    /// <summary>
    /// Needs a player, since unlike UpdatePlayerInfo it reads GameTools.Player without a null
    /// check.
    /// </summary>
    public IEnumerator Initialize()
    {
        DragPanel.enabled = GameTools.Player.TutorialStep > 5;

        CloseButton.gameObject.SetActive(GameTools.Player.TutorialStep > 5); //Remove close button if player is too basic to have the 1st available upgrade

        UpdatePlayerInfo();
        // The started coroutine runs on its own, independent of this coroutine's 0.1-second wait.
        StartCoroutine(CloseTreeAfterLoading());
        yield return new WaitForSeconds(0.1f);
    }

    public void EnableQuitButton(bool enable)
    {
        this.CloseButton.gameObject.SetActive(enable);
    }

    private void Update()
    {
        if (BackButtonHelper.IsBackDown(false))
        {
            CloseButton.OnPress(true);
            return;
        }
    }

    IEnumerator CloseTreeAfterLoading()
    {
        yield return new WaitForSeconds(.1f);
        this.GetComponent<MenuDisableOtherTask>().DesactivateTree(false);
    }

    public void UpdatePlayerInfo()
    {
        if (GameTools.Player == null)
            return;
        LevelLabel.text = GameTools.Player.Level.ToString();
        MoneyLabel.text = GameTools.Player.Money.ToString();

        foreach (var branch in this.GetComponentsInChildren<TechTreeBranch>())
        {
            branch.RefreshBranch();
        }
    }
}
