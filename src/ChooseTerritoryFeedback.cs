/*
 * Runs the territory-extension sequence of the level map. ChooseNewTerritory zooms out, shows a
 * label and a spinning lock on every available wild area, then polls until WaitingAreaExtension is
 * cleared. TerritoryUnlockedAnimation focuses the camera on the picked area, pops its decorations
 * and adds OK and Cancel buttons. Validate commits the area and ends the wait, and Cancel removes
 * it and restores the choice. Coroutines run on LevelCreation.Instance, and the chosen area, wild
 * area and label are static fields shared between these steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChooseTerritoryFeedback
{
    private MacroTutoHand m_handTuto;

    /// <summary>
    /// Bump curve built lazily by DecorationBumpScale; the same instance is handed to every tween
    /// that is not given its own curve.
    /// </summary>
    private static AnimationCurve s_curveAnimation;
    /// <summary>
    /// Label created in ChooseNewTerritory under "ExtendZonePosition"; faded out on selection,
    /// faded back in by Cancel and destroyed by Validate.
    /// </summary>
    private static GameObject s_labelTerritory;
    private List<Vector3> m_lineFeedbackPoints;
    private bool m_cancel;
    private bool m_validate;

    /// <summary>
    /// Wild area the current pick came from, which Cancel reactivates; it is only replaced by a
    /// non-null value.
    /// </summary>
    private static WildArea s_wildArea;
    /// <summary>
    /// Area under confirmation, read by Validate, Cancel and FinishTerritorySelection.
    /// </summary>
    private static AreaBehavior s_areaChoosed;
    private static AreaBehavior m_LastAreaFeedBack;

    /// <summary>
    /// The class is not a MonoBehaviour, so this must be called explicitly before
    /// ResetfeedbackPoint, which would otherwise hit a null list.
    /// </summary>
    public void Start()
    {
        m_lineFeedbackPoints = new List<Vector3>();
    }

    public void ResetfeedbackPoint()
    {
        m_lineFeedbackPoints.Clear();
    }

    /// <summary>
    /// Started through LevelCreation.Instance because this plain class cannot run coroutines by
    /// itself.
    /// </summary>
    internal IEnumerator ChooseArea()
    {
        yield return LevelCreation.Instance.StartCoroutine(ChooseNewTerritory());
    }

    private IEnumerator ChooseNewTerritory()
    {
        // Blocks other level animations and camera input until the locks are shown.
        LevelCreation.Instance.AnimationPlaying = true;
        CreationCameraUpdater.DisableCamera = true;

        // Hides every child of "CameraUI" for the whole selection; FinishTerritorySelection
        // reactivates them.
        GameObject CameraUI = GameObject.Find("CameraUI");
        for (int i = 0; i < CameraUI.transform.childCount; ++i)
            CameraUI.transform.GetChild(i).gameObject.SetActive(false);
        
        CreationCameraUpdater.DisableCamera = true;

        yield return new WaitForSeconds(1.0f);
        AudioController.Play("Mus_Jingle_Macro_ExtendedZone");
        GameObject labelTerritoryPosition = GameObject.Find("ExtendZonePosition");
        s_labelTerritory = GameObjectExtension.Instantiate("Macro3/Feedbacks/LabelExtendZone", Vector3.zero, Quaternion.identity) as GameObject;
        s_labelTerritory.transform.parent = labelTerritoryPosition.transform;
        s_labelTerritory.transform.localPosition = Vector3.zero;
        ZoomOut();
        // Cleared only by Validate, which ends the polling loop below.
        LevelCreation.Instance.WaitingAreaExtension = true;

        List<WildArea> wildArea = TerritoriesManager.Instance.GetAreasAvailable();

        foreach (WildArea wild in wildArea)
        {
            // A lock is created once per wild area and reused on later selections, so only its
            // rotation tween is restarted.
            if (wild.LockTerritoryObj == null)
            {
                GameObject lockTerritory = GameObjectExtension.Instantiate("Macro3/LockTerritory", wild.transform.Find("Center").position, Quaternion.identity) as GameObject;
                lockTerritory.name = "LockTerritory";
                GenericTool.SetParentNGUI(lockTerritory, wild.gameObject);

                wild.LockTerritoryObj = lockTerritory;
                lockTerritory.GetComponent<LockTerritoryButton>().Wild = wild;
            }
            wild.LockTerritoryObj.GetComponent<TweenRotation>().enabled = true;
        }

        yield return new WaitForSeconds(1.0f);

        LevelCreation.Instance.AnimationPlaying = false;

        // Touch is enabled only while waiting, so the player can tap a lock or the OK and Cancel
        // buttons.
        UICamera.DisableTouch = false;

        // Checked every 0.25 s; Cancel leaves the flag set, so a cancelled pick keeps this loop
        // waiting for another one.
        while (LevelCreation.Instance.WaitingAreaExtension)
        {
            yield return new WaitForSeconds(0.25f);
        }

        UICamera.DisableTouch = true;

        yield return LevelCreation.Instance.StartCoroutine(FinishTerritorySelection());
    }

    /// <summary>
    /// Called when a lock is picked. A null wildArea keeps the previous s_wildArea, which Cancel
    /// will reactivate.
    /// </summary>
    public IEnumerator TerritoryUnlockedAnimation(WildArea wildArea, AreaBehavior area)
    {
        LevelCreation.Instance.AnimationPlaying = true;

        if (wildArea != null)
            s_wildArea = wildArea;
        s_areaChoosed = area;
        m_LastAreaFeedBack = area;

        // Zoom 1.3 focuses on the area, against 2.5 for the map view in ZoomOut.
        CreationCameraUpdater.Instance.SetDestination(area.GetCenterArea());
        CreationCameraUpdater.Instance.SetZoomDestination(1.3f);

        if (s_labelTerritory != null)
        {
            // Fades the label and its first two children out in 0.15 s, then swaps its position
            // tween's from and to and plays it; Cancel does the same swap, so each call sends the
            // label the opposite way.
            Transform labelMove = s_labelTerritory.transform.GetChild(0);
            TweenAlpha.Begin(labelMove.gameObject, 0.15f, 0.0f);
            TweenAlpha.Begin(labelMove.GetChild(0).gameObject, 0.15f, 0.0f);
            TweenAlpha.Begin(labelMove.GetChild(1).gameObject, 0.15f, 0.0f);

            labelMove.GetComponent<TweenPosition>().enabled = true;
            labelMove.GetComponent<TweenPosition>().Reset();
            Vector3 labelpos = labelMove.GetComponent<TweenPosition>().from;
            labelMove.GetComponent<TweenPosition>().from = labelMove.GetComponent<TweenPosition>().to;
            labelMove.GetComponent<TweenPosition>().to = labelpos;
            labelMove.GetComponent<TweenPosition>().Play(true);
        }

        // Sprites are zeroed first so PopAllDeco can fade them in from nothing.
        HideAll(area);

        yield return LevelCreation.Instance.StartCoroutine(PopAllDeco(area));

        // Both buttons start at zero scale and sit below and right of the area centre, OK at x+260
        // and Cancel at x+140 local units.
        GameObject okButton = GameObjectExtension.Instantiate("Macro3/ButtonValidate", area.GetCenterArea(), Quaternion.identity) as GameObject;
        GenericTool.SetParentNGUI(okButton, area.gameObject);
        okButton.transform.localPosition = area.GetCenterAreaLocal() + new Vector3(260, -160, 0);
        okButton.transform.localScale = Vector3.zero;
        okButton.GetComponent<ButtonValidate>().Validate = Validate;

        GameObject cancelButton = GameObjectExtension.Instantiate("Macro3/ButtonCancel", area.GetCenterArea(), Quaternion.identity) as GameObject;
        GenericTool.SetParentNGUI(cancelButton, area.gameObject);
        cancelButton.transform.localScale = Vector3.zero;
        cancelButton.transform.localPosition = area.GetCenterAreaLocal() + new Vector3(140, -160, 0);
        cancelButton.GetComponent<ButtonCancel>().Action = Cancel;

        // Each button keeps a reference to its partner.
        okButton.GetComponent<ButtonValidate>().CancelButton = cancelButton;
        cancelButton.GetComponent<ButtonCancel>().ValidateButton = okButton;

    }

    public IEnumerator OnDifficultyUnlockSwitch(AreaBehavior area, TerritoryInfos infos, bool pop = true)
    {
		// Selector clicks are blocked until the new selection is applied.
		TerritoryDifficultySelector.DisableClick = true;
        if (pop) {
            // PopAllDeco is not awaited; the fixed 1 s wait covers its 0.5 s fade, but the
            // staggered decoration bumps after it may still be running when the selection changes.
            LevelCreation.Instance.StartCoroutine(PopAllDeco(area));
            yield return new WaitForSeconds(1);
        }
		area.GetComponentInChildren<ShowDifficultySelector>().OnChangeSelection(area, area, infos, false);
		TerritoryDifficultySelector.DisableClick = false;
    }

    /// <summary>
    /// Starts a looping scale pulse: x stays fixed while y and z follow the curve, starting at the
    /// current scale and swinging to 1.1 and 0.9 of the way between a flat scale and the current
    /// one.
    /// </summary>
    private void ShowScaleTerritoryAnim(GameObject animable)
    {
        Vector3 originalScale = animable.transform.localScale;
        TweenScale tween = TweenScale.Begin(animable, 0.5f, originalScale);
        tween.from = new Vector3(originalScale.x, 0, 0);
        tween.to = originalScale;
        tween.animationCurve.RemoveKey(0);
        tween.animationCurve.AddKey(.25f, 1.1f);
        tween.animationCurve.AddKey(.75f, .9f);
        tween.animationCurve.AddKey(0.0f, 1.0f);
        tween.style = UITweener.Style.Loop;
    }

    /// <summary>
    /// The scale is read before the tween is disabled, so the object freezes at whatever pulse
    /// value it had reached, not at its scale before the pulse.
    /// </summary>
    private void StopScaleAnimation(GameObject animable)
    {
        Vector3 originalScale = animable.transform.localScale;
        TweenScale tween = animable.GetComponent<TweenScale>();
        tween.enabled = false;
        animable.transform.localScale = originalScale;
    }

    /// <summary>
    /// Pulses every decoration for 3.5 s, then stops them. A child of "Decorations" without its own
    /// UISprite is treated as a group, and its children are animated instead.
    /// </summary>
    public IEnumerator ShowTerritoryAnimation(AreaBehavior area)
    {
        Transform decoParent = area.transform.FindChild("Decorations");
        for (int i = 0; i < decoParent.childCount; ++i)
        {
            GameObject deco = decoParent.GetChild(i).gameObject;
            if (deco.GetComponent<UISprite>() == null)
            {
                for (int j = 0; j < deco.transform.childCount; j++)
                {
                    GameObject subdeco = deco.transform.GetChild(j).gameObject;
                    ShowScaleTerritoryAnim(subdeco);
                }
            }
            else
            {
                ShowScaleTerritoryAnim(deco);
            }
        }

        yield return new WaitForSeconds(3.5f);

        for (int i = 0; i < decoParent.childCount; ++i)
        {
            GameObject deco = decoParent.GetChild(i).gameObject;
            if (deco.GetComponent<UISprite>() == null)
            {
                for (int j = 0; j < deco.transform.childCount; j++)
                {
                    GameObject subdeco = deco.transform.GetChild(j).gameObject;
                    StopScaleAnimation(subdeco);
                }
            }
            else
            {
                StopScaleAnimation(deco);
            }
        }
    }

    /// <summary>
    /// Fades in the sprites of "Decorations_fix" (optional) and "Locks", and the area's points,
    /// over 0.5 s. Then it makes each "Decorations" child visible and bumps it up from a flat
    /// scale, waiting 0 to 0.06 s between decorations. "Locks" and "Decorations" must exist, and
    /// every point needs a UISprite.
    /// </summary>
    public IEnumerator PopAllDeco(AreaBehavior area)
    {
        Transform lockGo = area.transform.FindChild("Locks");
        Transform decorationGo = area.transform.FindChild("Decorations");
        Transform fixedDecoParent = area.transform.FindChild("Decorations_fix");
        List<GameObject> decorationPop = new List<GameObject>();

        // Only "Decorations_fix" is checked for null.
        if (fixedDecoParent != null)
            for (int j = 0; j < fixedDecoParent.childCount; ++j)
                decorationPop.Add(fixedDecoParent.GetChild(j).gameObject);
        for (int j = 0; j < lockGo.childCount; ++j)
            decorationPop.Add(lockGo.GetChild(j).gameObject);

        float duration = 0.5f;

        foreach (GameObject decoSelectedObject in decorationPop)
        {
            UISprite[] decoSelectedSprites = decoSelectedObject.GetComponentsInChildren<UISprite>();
            foreach (UISprite decoSelectedsprite in decoSelectedSprites)
            {
                decoSelectedsprite.alpha = 0f;
		        TweenAlpha.Begin(decoSelectedsprite.gameObject, duration, 1.0f);
            }
        }

		foreach (Transform pointTransform in area.PointsParent.transform)
		{
			GameObject pointObject = pointTransform.gameObject;
			pointObject.GetComponent<UISprite>().alpha = 0f;
			TweenAlpha.Begin(pointObject, duration, 1.0f);
		}


        yield return new WaitForSeconds(duration);

        for (int i = 0; i < decorationGo.childCount; ++i)
        {
            GameObject deco = decorationGo.GetChild(i).gameObject;

            UISprite realSprite = deco.GetComponent<UISprite>();
            if (realSprite != null)
				realSprite.alpha = 1.0f;
			else
			{
				UISprite[] decoSprites = deco.GetComponentsInChildren<UISprite>();
				foreach(UISprite decoSprite in decoSprites)
					decoSprite.alpha = 1.0f;
			}

            // Height 0 starts each decoration flat along y before it grows back; group objects
            // bump their children instead.
            DecorationBumpScale(deco, 0.5f, 0.0f, realSprite != null);

			yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 0.06f));
        }
    }

    /// <summary>
    /// Faster variant of PopAllDeco that hides everything itself. It waits only 0.25 s, bumps all
    /// decorations at once in 0.25 s, and skips the alpha reset on points without a UISprite.
    /// </summary>
    public IEnumerator NewDifficultyDraw(AreaBehavior area)
    {
        Transform lockGo = area.transform.FindChild("Locks");
        Transform decorationGo = area.transform.FindChild("Decorations");
        Transform fixedDecoParent = area.transform.FindChild("Decorations_fix");
        List<GameObject> decorationPop = new List<GameObject>();
		HideAll(area);

		if (fixedDecoParent != null)
			for (int j = 0; j < fixedDecoParent.childCount; ++j)
				decorationPop.Add(fixedDecoParent.GetChild(j).gameObject);
		for (int j = 0; j < lockGo.childCount; ++j)
			decorationPop.Add(lockGo.GetChild(j).gameObject);

        float duration = 0.5f;

        foreach (GameObject decoSelectedObject in decorationPop)
        {
            UISprite[] decoSelectedSprites = decoSelectedObject.GetComponentsInChildren<UISprite>();
            foreach (UISprite decoSelectedsprite in decoSelectedSprites)
            {
                decoSelectedsprite.alpha = 0.0f;
		        TweenAlpha.Begin(decoSelectedsprite.gameObject, duration, 1.0f);
            }
        }

		foreach (Transform pointTransform in area.PointsParent.transform)
		{
			GameObject pointObject = pointTransform.gameObject;
			UISprite pointObjectProps = pointObject.GetComponent<UISprite>();
			if (pointObjectProps != null)
				pointObjectProps.alpha = 0.0f;
			TweenAlpha.Begin(pointObject, duration, 1.0f);
		}

        yield return new WaitForSeconds(duration / 2.0f);

        for (int i = 0; i < decorationGo.childCount; ++i)
        {
            GameObject deco = decorationGo.GetChild(i).gameObject;

            UISprite realSprite = deco.GetComponent<UISprite>();
            if (realSprite != null)
                realSprite.alpha = 1.0f;
            else
            {
                UISprite[] decoSprites = deco.GetComponentsInChildren<UISprite>();
                foreach (UISprite decoSprite in decoSprites)
                    decoSprite.alpha = 1.0f;
            }

            DecorationBumpScale(deco, (0.25f), 0.0f, realSprite != null);
        }
    }

    /// <summary>
    /// Flattens y to height and tweens back to the scale captured here, so the call must happen
    /// while the object is at its resting scale. With the default curve and height 0, the y scale
    /// rises to 1.5 times its goal at 60% of the duration, dips to 0.9 at 90% and settles at the
    /// goal.
    /// </summary>
    public static void DecorationBumpScale(GameObject deco, float duration, float height = 0f, bool hasSprite = true, AnimationCurve scaleCurve = null)
    {
        if (scaleCurve == null)
        {
            // The default curve is built once and shared, so editing it through one tween would
            // change every later bump that uses it.
            if (s_curveAnimation == null)
            {
                s_curveAnimation = new AnimationCurve(new Keyframe[] { new Keyframe(0f, 0f), new Keyframe(1f, 1f) });
                s_curveAnimation.AddKey(0.6f, 1.5f);
                s_curveAnimation.AddKey(0.9f, 0.9f);
            }
            scaleCurve = s_curveAnimation;
        }
        
		if (hasSprite)
        {
            Vector3 goalscale = deco.transform.localScale;
            deco.transform.localScale = new Vector3(deco.transform.localScale.x, height, deco.transform.localScale.z);

            TweenScale tweenScale = TweenScale.Begin(deco, duration, goalscale);
			tweenScale.animationCurve = scaleCurve;
		}
		else
			for (int i = 0; i < deco.transform.childCount; i++)
			{
				Transform child = deco.transform.GetChild(i);
				Vector3 goalscale = child.transform.localScale;
				child.transform.localScale = new Vector3(child.transform.localScale.x, height, child.transform.localScale.z);
				TweenScale tweenScale = TweenScale.Begin(child.gameObject, duration, goalscale);
				tweenScale.animationCurve = scaleCurve;
			}
    }

    /// <summary>
    /// Sets alpha 0 on all sprites under "Decorations", "Decorations_fix" and "Locks"; the area's
    /// points are left untouched.
    /// </summary>
    public void HideAll(AreaBehavior area)
    {      
        Transform decorationGo = area.transform.FindChild("Decorations");
		for (int i = 0; i < decorationGo.childCount; ++i)
		{
			GameObject deco = decorationGo.GetChild(i).gameObject;
			UISprite[] sprites = deco.GetComponentsInChildren<UISprite>();
			foreach (UISprite sprite in sprites)
				sprite.alpha = 0.0f;
		}
		Transform lockGo = area.transform.FindChild("Locks");
		Transform fixedDecoParent = area.transform.FindChild("Decorations_fix");
		List<GameObject> decorationPop = new List<GameObject>();

		if (fixedDecoParent != null)
			for (int j = 0; j < fixedDecoParent.childCount; ++j)
				decorationPop.Add(fixedDecoParent.GetChild(j).gameObject);
		for (int j = 0; j < lockGo.childCount; ++j)
			decorationPop.Add(lockGo.GetChild(j).gameObject);

		foreach (GameObject deco in decorationPop)
		{
			UISprite[] sprites = deco.GetComponentsInChildren<UISprite>();
			foreach (UISprite sprite in sprites)
				sprite.alpha = 0.0f;
		}
       
    }

    /// <summary>
    /// Wired to the OK button. It commits the chosen area, saves the level and reports XP, then
    /// clears WaitingAreaExtension so ChooseNewTerritory can move on to FinishTerritorySelection.
    /// </summary>
    public void Validate()
    {
		AudioController.Play("Gui_YesNo_Button_Yes");
        s_areaChoosed.CreateTerritoryButtons(true);
        s_areaChoosed.CreateTraining();

        LevelCreation.Instance.SetPillagingPieces(s_areaChoosed);
        CreationCameraUpdater.DisableCamera = false;
        // The label is destroyed here, so later Cancel or TerritoryUnlockedAnimation calls skip or
        // fail on it until ChooseNewTerritory creates a new one.
        Object.Destroy(s_labelTerritory);
        MacroLevelCommon.Instance.SaveLevel();
        NetworkWrapper.Instance.UpdatePlayerXP(GameTools.Player.Level, GameTools.Player.Xp, null);

        LevelCreation.Instance.WaitingAreaExtension = false;
        SuccesManager.Instance.SetVarData("AP013", GameTools.Player.GetTeritoryCount());
    }

    /// <summary>
    /// Squashes each decoration to 75% height and springs it back over 0.8 s. Then it stops every
    /// lock spinner and restores the map UI with a fade, returns to the Normal state and runs the
    /// level-up check.
    /// </summary>
    public IEnumerator FinishTerritorySelection()
    {
        Transform CameraUI = GameObject.Find("CameraUI").transform;

        for (int i = 0; i < CameraUI.childCount; ++i)
            CameraUI.GetChild(i).gameObject.SetActive(false);

        Transform Decoparent = s_areaChoosed.transform.FindChild("Decorations");
        for (int i = 0; i < Decoparent.childCount; ++i)
        {
            GameObject objectToDeco = Decoparent.GetChild(i).gameObject;
            Vector3 originalScale2 = objectToDeco.transform.localScale;
            objectToDeco.transform.localScale = new Vector3(objectToDeco.transform.localScale.x, objectToDeco.transform.localScale.y * 0.75f, objectToDeco.transform.localScale.z);
            TweenScale tweenScale = TweenScale.Begin(objectToDeco, 0.8f, originalScale2);

            // The keys make the scale overshoot to 1.5, dip to 0.9, rise to 1.25 and settle, all
            // within the 0.8 s tween.
            tweenScale.animationCurve.AddKey(0.3f, 1.5f);
            tweenScale.animationCurve.AddKey(0.5f, 0.9f);
            tweenScale.animationCurve.AddKey(0.7f, 1.25f);
            tweenScale.animationCurve.AddKey(0.9f, 0.95f);
        }
        yield return new WaitForSeconds(0.8f);

        // Looks up "Level1" to "Level9"; each must exist, since the component lookup has no null
        // check on the found object.
        for (int i = 1; i < 10; i++)
        {
            GameObject levelBorder = GameObject.Find("Level" + i);

            WildArea wild = levelBorder.GetComponent<WildArea>();
            if (wild != null && wild.LockTerritoryObj != null)
            {
                wild.LockTerritoryObj.GetComponent<TweenRotation>().enabled = false;
                wild.LockTerritoryObj.transform.localRotation = Quaternion.identity;
            }
        }

        // The panel is faded to 0 instantly, so the UI stays invisible while the camera zooms out
        // and the children reactivate, then fades back in.
        LevelCreation.Instance.FadeUIPanel(0f, 0f);
        ZoomOut();
        yield return new WaitForSeconds(0.1f);

        Transform CameraUIReactive = GameObject.Find("CameraUI").transform;

        for (int i = 0; i < CameraUIReactive.childCount; ++i)
            CameraUIReactive.GetChild(i).gameObject.SetActive(true);

        LevelCreation.Instance.FadeUIPanel(0f, 1f);
        yield return new WaitForSeconds(1.0f);

        LevelCreation.Instance.State = LevelCreation.LevelCreationState.Normal;
        yield return LevelCreation.Instance.StartCoroutine(LevelCreation.Instance.CheckLevelUp(0.0f));
    }

    /// <summary>
    /// Wired to the Cancel button. It undoes the pick: it hides the area's border HUD, unregisters
    /// and destroys the area, reactivates its wild area and lock collider, and returns to
    /// ChooseTerritory. WaitingAreaExtension stays true, so the selection loop keeps waiting.
    /// </summary>
    public void Cancel()
    {
		m_cancel = true;
		AudioController.Play("Gui_YesNo_Button_No");
        GameObject hudBorder = GameObject.Find("LevelBorders" + s_areaChoosed.AreaId);
        if (hudBorder != null)
        {
            hudBorder.gameObject.SetActive(false);
        }
        MacroLevelCommon.Instance.Areas.Remove(s_areaChoosed);
		s_wildArea.gameObject.SetActive(true);
        // The lock's collider is enabled again so the same territory can be picked a second time.
        s_wildArea.LockTerritoryObj.collider.enabled = true;
        Object.Destroy(s_areaChoosed.gameObject);

        LevelCreation.Instance.State = LevelCreation.LevelCreationState.ChooseTerritory;
        ZoomOut();

        // Mirrors the hide in TerritoryUnlockedAnimation: it fades the label back in over 0.1 s
        // and reverses its position tween again.
        Transform labelMove = s_labelTerritory.transform.GetChild(0);
        TweenAlpha.Begin(labelMove.gameObject, 0.1f, 1.0f);
        TweenAlpha.Begin(labelMove.GetChild(0).gameObject, 0.1f, 1.0f);
        TweenAlpha.Begin(labelMove.GetChild(1).gameObject, 0.1f, 1.0f);

        labelMove.GetComponent<TweenPosition>().enabled = true;
        labelMove.GetComponent<TweenPosition>().Reset();
        Vector3 labelpos = labelMove.GetComponent<TweenPosition>().from;
        labelMove.GetComponent<TweenPosition>().from = labelMove.GetComponent<TweenPosition>().to;
        labelMove.GetComponent<TweenPosition>().to = labelpos;
        labelMove.GetComponent<TweenPosition>().Play(true);
    }

    /// <summary>
    /// Map-wide view used before, during and after selection, centred on the "Level2" object at
    /// zoom 2.5.
    /// </summary>
    private void ZoomOut()
    {
        GameObject levelBorderCenter = GameObject.Find("Level2");
        CreationCameraUpdater.Instance.SetDestination(levelBorderCenter.transform.position);
        CreationCameraUpdater.Instance.SetZoomDestination(2.5f);
    }
}
