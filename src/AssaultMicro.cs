/*
 * Plays the attack sequence, from the plane drop and paratrooper landing to loading the versus
 * scene. OnPress locks the button and camera, then runs LoadLevel on LevelAttack.Instance.
 * LoadLevel moves the camera to the selected area and waits for AnimationMapAlert, which shakes
 * the area and bounces the soldier. It then fades to black, fills the static CommonLoader and
 * VersusScene fields and loads "VersusScene". AnimationAttack, started through LaunchLevel,
 * creates that soldier, names it "Paratrooper" and lands it on the area's start point;
 * AnimationMapAlert finds it by that name, so it must run first. Every routine picks its area by
 * indexing MacroLevelCommon.Instance.Areas with LevelAttack.CurrentMapToAttackSelected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

public class AssaultMicro : MonoBehaviour
{
    public void OnPress(bool isPressed)
    {
        // Only the press-down event acts; the release event returns here, so one click starts the
        // sequence once.
        if (!isPressed)
        {
            return;
        }
        MercenaryWindowClose.CloseWindow();
        LevelAttack.Instance.Attacking = true;
        CreationCameraUpdater.DisableCamera = true;
        AudioController.Play("Gui_Button_Fight");
        AudioController.Stop("Amb_Wind01_Lp");
        // With its collider off, the button no longer receives presses, so a second LoadLevel
        // can't be started while one is running.
        this.collider.enabled = false;
        GenericTool.TweenBumpButton(gameObject);

        if (TutoMacroManagerLevelAttack.Instance != null)
        {
            TutoMacroManagerLevelAttack.Instance.NextStep = true;
        }
        // The coroutine runs on LevelAttack.Instance, so Unity keeps it going even if this
        // button's GameObject is deactivated.
        LevelAttack.Instance.StartCoroutine(LoadLevel());
    }

    public static void LaunchLevel()
    {
        LevelAttack.Instance.StartCoroutine(AnimationAttack());
    }

    public static IEnumerator AnimationAttack()
    {
        // This is +1 when tile 9 lies right of the area's start point and -1 otherwise. It mirrors
        // the soldier's sprite and its landing hop.
        float direction = 1.0f;

        GameObject parentUi = GameObject.Find("UIContent");
        DisabledManager.Instance.DisableObject("ButtonAttack");
        CreationCameraUpdater.DisableCamera = true;
        CreationCameraUpdater.DontBlockCamera = true;
        GameObject animPlane = GameObject.Find("Level2");

        // The plane starts at a fixed local offset from "Level2" and later flies from this point
        // along a 30° line.
        Vector3 destination = animPlane.transform.localPosition + new Vector3(-2750.0f, -1750.0f, 0.0f);
        ResourceRequest req = Resources.LoadAsync("Scenes/LevelAttack/Plane");
        // Yielding a ResourceRequest resumes the coroutine once the asset has finished loading.
        yield return req;
        AudioController.Play("Misc_PlaneDrop");
        GameObject planeInstance = Instantiate(req.asset, destination, Quaternion.Euler(0, 0, -60)) as GameObject;
        GenericTool.SetParentNGUI(planeInstance, animPlane.transform.parent.gameObject);
        // Instantiate treated destination as a world position. It is set again here as a local
        // position under the new parent, matching the later TweenPosition start.
        planeInstance.transform.localPosition = destination;

        yield return new WaitForSeconds(0.3f);

        CameraFade.StartAlphaFade(Color.black, true, 3.0f, 0, null);

        AreaBehavior areaToAttack = MacroLevelCommon.Instance.Areas[LevelAttack.CurrentMapToAttackSelected];
        // Example: tile 9 at x = 3.2 and start point at x = 4.0 give distance -0.8, so direction
        // becomes -1.
        float distance = areaToAttack.GetTileMacro(9).transform.position.x - areaToAttack.GetStartPoint().transform.position.x;
        if (distance < 0)
        {
            direction = -1.0f;
        }

        CreationCameraUpdater.DontBlockCamera = true;
        CreationCameraUpdater.DisableCamera = true;
        CreationCameraUpdater.Instance.ForceZoom(2.1f);
        Vector3 target = areaToAttack.GetCenterArea() + new Vector3(-1.5f, -0.6f, 0f);
        CreationCameraUpdater.Instance.SetPosition(target);


        // These checks clamp the camera's local position to y in [-550, 200] and x at most -100.
        // After each clamp the world position is read back and passed to SetPosition, so the
        // controller holds the clamped spot.
        if (Camera.main.transform.localPosition.y < -550)
        {
            GenericTool.SetYLocal(Camera.main.transform, -550);
            target = Camera.main.transform.position;
            CreationCameraUpdater.Instance.SetPosition(target);
        }
        if (Camera.main.transform.localPosition.y > 200)
        {
            GenericTool.SetYLocal(Camera.main.transform, 200);
            target = Camera.main.transform.position;
            CreationCameraUpdater.Instance.SetPosition(target);
        }
        if (Camera.main.transform.localPosition.x > -100)
        {
            GenericTool.SetXLocal(Camera.main.transform, -100);
            target = Camera.main.transform.position;
            CreationCameraUpdater.Instance.SetPosition(target);
        }

        // The low speed cap makes the drift to the offset destination slow. The cap is set back to
        // 17.5 at the end of the routine.
        CreationCameraUpdater.Instance.MoveSpeedMax = 0.45f;
        CreationCameraUpdater.Instance.SetDestination(target + new Vector3(10.0f, 5.0f, 0.0f));
    
        yield return new WaitForSeconds(0.5f);
        // Example: cos 30° × 8000 ≈ 6928 and sin 30° × 8000 = 4000, so the plane tweens 6928 right
        // and 4000 up from its start over 4 seconds.
        Vector3 destination2 = new Vector3(Mathf.Cos(Mathf.PI / 6) * 8000, Mathf.Sin(Mathf.PI / 6) * 8000, 0);
        destination2 = destination + destination2;
        
        
        TweenPosition.Begin(planeInstance, 4.0f, destination2);
        yield return new WaitForSeconds(2.0f);

        // Every paratrooper timing below is multiplied by this factor. For example, 0.21 × 1.55
        // gives a swing of about 0.33 s.
        float warningCamZoom = 1.55f;
        req = Resources.LoadAsync("Scenes/LevelAttack/Paratrooper");
        yield return req;

        // Positions come from viewport coordinates, so the drop path is relative to the screen,
        // starting near the top-right corner (0.85, 0.95).
        destination = Camera.main.ViewportToWorldPoint(new Vector3(0.85f, 0.95f, 0.0f));
        destination2 = Camera.main.ViewportToWorldPoint(new Vector3(0.65f, 0.3f, 0.0f));
        AudioController.Play("Bark_Ply_PlaneDrop");
        GameObject soldier = Instantiate(req.asset, destination, Quaternion.Euler(0, 0, 40)) as GameObject;
        GenericTool.SetParentNGUI(soldier, animPlane.transform.parent.gameObject);
        soldier.name = "Paratrooper";
        if (LevelAttack.Instance != null)
        {
            LevelAttack.Instance.Soldier = soldier;
        }
        // The negative x scale mirrors the soldier horizontally while it grows.
        TweenScale tween = TweenScale.Begin(soldier, (1.01f) * warningCamZoom, new Vector3(-2.0f, 2.0f, 2.0f));
        TweenGlobalPosition.Begin(soldier, (0.15f) * warningCamZoom, destination2);
        yield return new WaitForSeconds(0.05f * warningCamZoom);
        TweenScale.Begin(soldier.transform.Find("Parachute").gameObject, (0.15f) * warningCamZoom, Vector3.one * 1.2f);
        yield return new WaitForSeconds(0.1f * warningCamZoom);
        UIWidget[] allWidgets = soldier.GetComponentsInChildren<UIWidget>();
        for (int i = 0; i < allWidgets.Length; i++)
        {
            UIWidget item = allWidgets[i];
            // Every child widget is tinted to white over 0.6 × 1.55 = 0.93 s.
            TweenColor.Begin(item.gameObject, 0.6f * warningCamZoom, Color.white);
        }
        destination2 = Camera.main.ViewportToWorldPoint(new Vector3(0.15f, 0.55f, 0.0f));
        TweenRotation tweenRot = TweenRotation.Begin(soldier, 0.21f*warningCamZoom, Quaternion.Euler(0, 0, -80));
        // The extra curve key at time 0.6 with value 0.8 means 80% of the swing is done at 60% of
        // its duration. The following swings use the same shape.
        tweenRot.animationCurve.AddKey(0.6f, 0.8f);
        TweenRotation.Begin(soldier.transform.Find("Parachute").gameObject, 0.21f*warningCamZoom, Quaternion.Euler(0, 0, -25)); 
        TweenGlobalPosition tweenPos = TweenGlobalPosition.Begin(soldier, (0.21f) * warningCamZoom, destination2);
        tweenPos.animationCurve.AddKey(0.6f, 0.8f);
        yield return new WaitForSeconds(0.21f * warningCamZoom);

        destination2 = Camera.main.ViewportToWorldPoint(new Vector3(0.55f, 0.5f, 0.0f));
        float dur = 0.35f * warningCamZoom;
        tweenPos = TweenGlobalPosition.Begin(soldier, dur, destination2);
        tweenPos.animationCurve.AddKey(0.6f, 0.8f);
        tweenRot = TweenRotation.Begin(soldier, dur, Quaternion.Euler(0, 0, 60));
        tweenRot.animationCurve.AddKey(0.6f, 0.8f);
        TweenRotation.Begin(soldier.transform.Find("Parachute").gameObject, dur, Quaternion.Euler(0, 0, 20));
        yield return new WaitForSeconds(dur);
        
        destination2 = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.45f, 0.0f));
        tweenPos = TweenGlobalPosition.Begin(soldier, (0.3f) * warningCamZoom, destination2);
        tweenPos.animationCurve.AddKey(0.6f, 0.8f);
        tweenRot = TweenRotation.Begin(soldier, (0.3f) * warningCamZoom, Quaternion.Euler(0, 0, -35));
        tweenRot.animationCurve.AddKey(0.6f, 0.8f);
        TweenRotation.Begin(soldier.transform.Find("Parachute").gameObject, (0.3f) * warningCamZoom, Quaternion.Euler(0, 0, -20));

        yield return new WaitForSeconds(0.2f * warningCamZoom);
        // Zero-duration tweens snap the soldier and parachute back to upright at once.
        TweenRotation.Begin(soldier, 0, Quaternion.Euler(0, 0, 0));
        TweenRotation.Begin(soldier.transform.Find("Parachute").gameObject, 0.0f, Quaternion.Euler(0, 0, 0));
        Destroy(planeInstance);
        CreationCameraUpdater.Instance.ForceZoom(1.36f);
        CreationCameraUpdater.Instance.SetPosition(areaToAttack.GetCenterArea());
        
        if (parentUi != null)
        {
            parentUi.SetActive(true);
        }
        // Soldier and parachute are made fully transparent while the soldier is moved off-screen;
        // they fade back in during the descent.
        soldier.transform.Find("Parachute").GetComponent<UITexture>().color = new Color(1, 1, 1, 0);
        soldier.transform.Find("Soldier").GetComponent<UITexture>().color = new Color(1, 1, 1, 0);
        yield return new WaitForSeconds(0.45f);


        destination = Camera.main.ViewportToWorldPoint(new Vector3(0.2f, 1.1f, 0.0f));
        // The x is the start point's x, offset 0.1 against direction. The y is just above the top
        // of the screen (viewport y 1.1).
        destination = new Vector3(areaToAttack.GetStartPoint().transform.position.x - 0.1f * direction, destination.y, destination.z);
        // The mirror factor is shared through a static on MercenaryWindowValidate and is the
        // opposite of this routine's direction.
        MercenaryWindowValidate.mirrorFactor = -direction;
        soldier.transform.localScale = new Vector3(-1, 1, 1);
        soldier.transform.Find("Soldier").localScale = new Vector3(-1 * direction, 1, 1);
        soldier.transform.position = destination;
        

        destination2 = new Vector3(destination.x, areaToAttack.GetStartPoint().transform.position.y + 0.3f, destination.z);
        // The soldier is reparented under the tiles' container so the landing plays in the area's
        // own space.
        GenericTool.SetParentNGUI(soldier, areaToAttack.GetTileMacro(0).transform.parent.gameObject);
        TweenRotation.Begin(soldier, 0, Quaternion.Euler(0, 0, 0));
        TweenGlobalPosition.Begin(soldier, 1f, destination2);

        //ombre
        GameObject shadow = GameObjectExtension.Instantiate("Scenes/LevelAttack/ParatrooperShadow", destination2 + new Vector3(0.0f, -0.3f, 0.0f), Quaternion.identity) as GameObject;
        GenericTool.SetParentNGUI(shadow, areaToAttack.GetStartPoint().transform.parent.gameObject);
        shadow.transform.localScale = Vector3.zero;
        TweenScale.Begin(shadow, 1.0f, Vector3.one * 0.6f);
        yield return new WaitForSeconds(0.6f);
        TweenAlpha.Begin(soldier.transform.Find("Parachute").gameObject, 0.3f, 1.0f);
        TweenAlpha.Begin(soldier.transform.Find("Soldier").gameObject, 0.3f, 1.0f);
        yield return new WaitForSeconds(0.4f);

        float duration = 0.15f;
        // The parachute shrinks to nothing slightly slower (0.2 s) than the soldier drops the last
        // 0.3 units (0.15 s).
        TweenScale.Begin(soldier.transform.Find("Parachute").gameObject, duration + 0.05f, Vector3.zero);
        TweenGlobalPosition.Begin(soldier, duration, destination2 + new Vector3(0.0f, -0.3f, 0.0f));

        TweenScale.Begin(shadow, duration, Vector3.one);

        yield return new WaitForSeconds(duration);

        TweenAlpha.Begin(shadow, 0.1f, 1.0f);

        // From here the moves use TweenPosition, so the start point's local position is used
        // instead of a world one.
        destination2 = areaToAttack.GetStartPoint().transform.localPosition;
        duration = 0.05f;
        // A quick squash to 0.8 height and back gives the landing bounce. A 30-unit hop against
        // direction then settles soldier and shadow exactly on the start point.
        TweenScale.Begin(soldier, 0.05f, new Vector3(-1.0f, 0.8f, 1));
        yield return new WaitForSeconds(0.05f);
        TweenScale.Begin(soldier, duration, new Vector3(-1.0f, 1, 1));
        TweenPosition.Begin(soldier, duration, destination2 + new Vector3(-30.0f * direction, 30.0f, 0));
        TweenPosition.Begin(shadow, duration, destination2 + new Vector3(-30.0f * direction, 0, 0));
        yield return new WaitForSeconds(duration);
        TweenPosition.Begin(soldier, duration, destination2 + new Vector3(0.0f, 0.0f, 0));
        TweenPosition.Begin(shadow, duration, destination2 + new Vector3(0.0f, 0.0f, 0));
        yield return new WaitForSeconds(duration);

        TweenScale.Begin(soldier, 0.05f, new Vector3(-1.0f, 0.8f, 1));
        yield return new WaitForSeconds(0.05f);
        TweenScale.Begin(soldier, duration, new Vector3(-1.0f, 1, 1));

        yield return new WaitForSeconds(0.1f);

        MenusManager.Instance.IsUsed = false;
        // hasTuto is true for every tutorial step except 16 and 12. Only then is the camera
        // unlocked; in those two steps it stays locked after the landing.
        bool hasTuto = GameTools.Player.TutorialStep != 16 && GameTools.Player.TutorialStep != 12;

        if (hasTuto)
        {
            CreationCameraUpdater.DisableCamera = false;
            CreationCameraUpdater.DontBlockCamera = false;
        }
        CreationCameraUpdater.Instance.MoveSpeedMax = 17.5f;
    }

	public static IEnumerator ShowButton()
	{
		// EnabledObject returns the re-enabled button. Its colour is refreshed before the bump
		// tween plays.
		GameObject button = DisabledManager.Instance.EnabledObject("ButtonAttack");
        button.GetComponent<UIButton>().UpdateColor(true, true);
        GenericTool.TweenScaleBump2(button, Vector3.one * 0.6f, 0.3f, default(Vector3), 1.22f);
        yield return new WaitForSeconds(0.3f);
        TweenScale tween = TweenScale.Begin(button, 0.5f, Vector3.one * 0.6f);
        // The first two keys are removed and replaced by a curve that starts and ends at 1, with a
        // small dip and overshoot between.
        tween.animationCurve.RemoveKey(0);
        tween.animationCurve.RemoveKey(0);
        tween.animationCurve.AddKey(0.0f, 1.0f);
        tween.animationCurve.AddKey(0.3042f, 0.9882f);
        tween.animationCurve.AddKey(0.6968f, 1.0085f);
        tween.animationCurve.AddKey(1, 1.0f);
        // With from at zero and to at 0.6, the looping curve pulses the scale between about 0.6 ×
        // 0.9882 ≈ 0.593 and 0.6 × 1.0085 ≈ 0.605.
        tween.style = UITweener.Style.Loop;
        tween.from = Vector3.zero;
    }

    private static IEnumerator AnimationMapAlert()
    {
        // The soldier is found by the name AnimationAttack gave it, so that routine must already
        // have created it.
        GameObject soldier = GameObject.Find("Paratrooper");
        AreaBehavior areaToAttack = MacroLevelCommon.Instance.Areas[LevelAttack.CurrentMapToAttackSelected];
        GameObject decorations = areaToAttack.transform.FindChild("Decorations").gameObject;
        AttackMyselfButton.DecorationAlert(decorations.transform);
        // Each tile item's first child and each pillaging piece's sprites get a reddish ping-pong
        // tint. They also get a ping-pong vertical stretch of +0.3 that loops until replaced.
        foreach (TileMacro tiles in areaToAttack.Tiles)
        {
            GameObject itemGo = tiles.GetTileItem();
            if (itemGo != null)
            {
                GameObject item = itemGo.gameObject;
                // GetChild(0) requires every tile item to have at least one child.
                GameObject particle = item.transform.GetChild(0).gameObject;
                TweenColor tweenColor = TweenColor.Begin(particle, 0.2f, new Color(1, 0.6f, 0.6f, 1.0f));
                tweenColor.style = UITweener.Style.PingPong;
                TweenScale tweenScale = TweenScale.Begin(particle, 0.2f, new Vector3(particle.transform.localScale.x, particle.transform.localScale.y + 0.3f, particle.transform.localScale.z));
                tweenScale.style = UITweener.Style.PingPong;
            }

            if (tiles.PillagingPiece != null)
            {
                GameObject itemPillage = tiles.PillagingPiece.gameObject;
                UISprite[] widgets = itemPillage.GetComponentsInChildren<UISprite>();
                for (int i = 0; i < widgets.Length; i++)
                {
                    UISprite currentWidget = widgets[i];
                    TweenColor tweenColor = TweenColor.Begin(currentWidget.gameObject, 0.2f, new Color(1, 0.6f, 0.6f, 1.0f));
                    tweenColor.style = UITweener.Style.PingPong;
                }
                TweenScale tweenScale = TweenScale.Begin(itemPillage, 0.2f, new Vector3(itemPillage.transform.localScale.x, itemPillage.transform.localScale.y + 0.3f, itemPillage.transform.localScale.z));
                tweenScale.style = UITweener.Style.PingPong;
            }
        }
        AudioController.Play("Gui_Macro_Alarme_Lp_01");
        GameObject alert = GameObjectExtension.Instantiate("Macro3/Feedbacks/Alert", Vector3.zero, Quaternion.identity) as GameObject;
        alert.transform.parent = areaToAttack.transform;
        // The alert is parented to the area and placed at its local centre plus (200, 150).
        alert.transform.localPosition = areaToAttack.GetCenterAreaLocal() + new Vector3(200, 150, 0);
        float duration = 0.1f;
        // Three hops, each a 0.1 s squash, then 30 units up and back down, about 0.3 s per hop.
        for(int i = 0; i < 3; i++)
        {
            Vector3 posOri = soldier.transform.localPosition;
            TweenScale.Begin(soldier, duration, new Vector3(soldier.transform.localScale.x, 0.8f, 1));
            yield return new WaitForSeconds(0.1f);
            TweenScale.Begin(soldier, duration, new Vector3(soldier.transform.localScale.x, 1, 1));
            TweenPosition.Begin(soldier, duration, posOri + new Vector3(0.0f, 30.0f, 0));
            yield return new WaitForSeconds(duration);
            TweenPosition.Begin(soldier, duration, posOri);
            yield return new WaitForSeconds(duration);
        }
    }

    private static IEnumerator LoadLevel()
    {
        // The camera locks set during the press are cleared so the destination and zoom below can
        // move the camera.
        CreationCameraUpdater.DisableCamera = false;
        CreationCameraUpdater.DontBlockCamera = false;

        AreaBehavior areaToAttack = MacroLevelCommon.Instance.Areas[LevelAttack.CurrentMapToAttackSelected];
        CreationCameraUpdater.Instance.SetDestination(areaToAttack.GetCenterArea());
        CreationCameraUpdater.Instance.SetZoomDestination(1.06f);
        yield return new WaitForSeconds(0.5f);
        
        // Yielding the nested coroutine waits until the whole alert animation has finished.
        yield return LevelAttack.Instance.StartCoroutine(AnimationMapAlert());
        yield return new WaitForSeconds(1.0f);
        CameraFade.StartAlphaFade(Color.black, false, 1.0f, 0, null);
        yield return new WaitForSeconds(1.0f);

        GameObject points = areaToAttack.PointsParent;
        int nbPoints = points.transform.childCount;

        // Pillage piece counts are looked up by area id only when the target player is pillaging;
        // otherwise both circles are zero.
        if (LevelAttack.PlayerToAttack.Pillaging)
        {
            CommonLoader.PiecesCircle1 = LevelAttack.PlayerToAttack.PillagingPieces1[areaToAttack.AreaId];
            CommonLoader.PiecesCircle2 = LevelAttack.PlayerToAttack.PillagingPieces2[areaToAttack.AreaId];
        }
        else
        {
            CommonLoader.PiecesCircle1 = 0;
            CommonLoader.PiecesCircle2 = 0;
        }

        CommonLoader.TerritoryID = areaToAttack.AreaId;
        // The array has one slot per child of PointsParent and is indexed by tile Index, so each
        // Index must be below nbPoints.
        CommonLoader.ItemInfos = new ItemInfos[nbPoints];

        foreach (TileMacro tileMacro in areaToAttack.Tiles)
        {
            List<TileItem> items = tileMacro.GetItems();
            // Each slot starts at null and ends with the last item that isn't TechTreeDisable. For
            // example, items [A, B(disabled), C] store C, and [A, B(disabled)] store A.
            CommonLoader.ItemInfos[tileMacro.Index] = null;

            foreach (TileItem tileItem in items)
            {
                if (tileItem.TechTreeDisable)
                {
                    continue;
                }

                CommonLoader.ItemInfos[tileMacro.Index] = tileItem.ItemInfos;
            }
        }

        TerritoryInfos infos = TerritoriesManager.Instance.GetTerritoryInfos(areaToAttack.AreaId, areaToAttack.SubId);
        Analytics.Instance.StartLoadingScreen(Analytics.LoadingScreenType.Versus);
        // The versus index is one less than SubId; for example, SubId 3 loads versus 2.
        VersusScene.VersusToLoad = areaToAttack.SubId - 1;
        VersusScene.SceneToLoad = infos.MapName;
        Application.LoadLevel("VersusScene");
    }
}
