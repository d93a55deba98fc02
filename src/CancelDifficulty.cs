/*
 * Closes the difficulty picker for an area. If the displayed area is not the currently selected
 * difficulty, the selector is re-parented onto that difficulty's area. That area is activated and
 * passed to the selector, and the old area is destroyed. A coroutine then zooms the camera back,
 * fades and slides out the title, shows the costs, and restores the front UI, the attack button,
 * the camera and the selector collider. It also sets creation back to the Normal state.
 */
using UnityEngine;

public class CancelDifficulty : MonoBehaviour
{
    public ShowDifficultySelector DifficultySelector;

    void OnClick()
    {
        PillagingPieceMacro.LockCollecting = false;

        AudioController.Play("Gui_YesNo_Button_No");
        AudioController.Play("Gui_Macro_DiffiultyMap_Closing");

        collider.enabled = false;
        // Blocks difficulty clicks while the closing animation runs.
        TerritoryDifficultySelector.DisableClick = true;

        // The button's parent is the selector, and the selector's parent is the area object that
        // carries AreaBehavior.
        GameObject DifficultySelectorParent = transform.parent.gameObject;
        GameObject AreaParent = DifficultySelectorParent.transform.parent.gameObject;
        AreaBehavior baseArea = AreaParent.GetComponent<AreaBehavior>();

        if (baseArea.SubId != ShowDifficultySelector.CurrentDifficulty)
        {
            // The selector is first moved up to the area's parent, so destroying the old area does
            // not take it along.
            DifficultySelectorParent.transform.parent = DifficultySelectorParent.transform.parent.parent;

            AreaBehavior candidate = null;
            TerritoryInfos candidateInfos = TerritoriesManager.Instance.GetTerritoryInfos(baseArea.AreaId, ShowDifficultySelector.CurrentDifficulty);

            // CurrentEditedArea must hold an entry for CurrentDifficulty, because the candidate is
            // read from it by that key.
            candidate = TerritoryDifficultySelector.CurrentEditedArea[ShowDifficultySelector.CurrentDifficulty];

            candidate.gameObject.SetActive(true);
            DifficultySelector.OnChangeSelection(baseArea, candidate, candidateInfos, true);
            DifficultySelectorParent.transform.parent = candidate.transform;

            baseArea.gameObject.SetActive(false);
            Destroy(baseArea.gameObject);

            baseArea = candidate;
        }

        NetworkWrapper.Instance.StartCoroutine(Animation(baseArea));
    }

    private System.Collections.IEnumerator Animation(AreaBehavior area)
    {
        GenericTool.TweenBumpBounce(this.gameObject, 0.15f, 1f, 0.9f, true);
        yield return new WaitForSeconds(0.2f);

        CreationCameraUpdater.Instance.SetZoomDestination(1.4000001f);
        DifficultySelector.Reset();

        GameObject[] stars = DifficultySelector.CurrentDifficultyStars;
        for (int i = 0; i < stars.Length; i++)
        {
            GameObject star = stars[i];
            TweenAlpha.Begin(star, 0.2f, 1f);
        }

        yield return new WaitForSeconds(0.2f);

        Transform title = ShowDifficultySelector.LabelTitle.transform.GetChild(0);
        TweenAlpha.Begin(title.gameObject, 0.15f, 0f);
        TweenAlpha.Begin(title.GetChild(0).gameObject, 0.15f, 0f);
        TweenAlpha.Begin(title.GetChild(1).gameObject, 0.15f, 0f);

        title.GetComponent<TweenPosition>().enabled = true;
        title.GetComponent<TweenPosition>().Reset();
        // After Reset, swapping from and to makes the title's position tween run backwards,
        // sliding it out the way it came in.
        Vector3 temp = title.GetComponent<TweenPosition>().from;
        title.GetComponent<TweenPosition>().from = title.GetComponent<TweenPosition>().to;
        title.GetComponent<TweenPosition>().to = temp;
        title.GetComponent<TweenPosition>().Play(true);

        Destroy(ShowDifficultySelector.LabelTitle, 0.2f);

        LevelCreation.Instance.State = LevelCreation.LevelCreationState.Normal;

        area.CreateTraining();
        area.CreateCostSprite();
        ShowDifficultySelector.ShowAllCosts();

        GameObject frontUi = GameObject.Find("FrontUI");

        yield return new WaitForSeconds(0.2f);

        // Reactivates every direct child of FrontUI.
        for (int i = 0; i < frontUi.transform.childCount; i++)
        {
            frontUi.transform.GetChild(i).gameObject.SetActive(true);
        }

        DisabledManager.Instance.EnabledObject("ButtonAttack");

        CreationCameraUpdater.DisableCamera = false;
        transform.parent.GetComponentInChildren<ShowDifficultySelector>().collider.enabled = true;

        // Only while the current area is active is the AreaBehavior of each other entry in
        // CurrentEditedArea destroyed. The current one is kept.
        if (ShowDifficultySelector.CurrentArea.gameObject.activeSelf)
        {
            foreach (AreaBehavior ab in TerritoryDifficultySelector.CurrentEditedArea.Values)
            {
                if (ab != ShowDifficultySelector.CurrentArea)
                {
                    Destroy(ab);
                }
            }
        }
    }
}
