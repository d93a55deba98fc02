using System.Collections;
using UnityEngine;

/// <summary>
/// Training button of an area on the map: the player attacks his own area, with the traps he laid
/// on it, against a copy of himself in the training colour.
/// </summary>
public class AttackMyselfButton : MonoBehaviour
{
    /// <summary>
    /// Colour the alerted decorations blink to.
    /// </summary>
    private static readonly Color s_alertColor = new Color(1f, 0.6f, 0.6f, 1f);

    public AreaBehavior Area;

    private bool m_launched;

    /// <summary>
    /// Makes every widget under decorations blink red, for as long as they exist.
    /// </summary>
    public static void DecorationAlert(Transform decorations)
    {
        foreach (UIWidget widget in decorations.GetComponentsInChildren<UIWidget>())
        {
            TweenColor tween = TweenColor.Begin(widget.gameObject, 0.2f, s_alertColor);
            tween.style = UITweener.Style.PingPong;
        }
    }

    /// <summary>
    /// Sets the attack up as AssaultMicro does for a real one (the area's items by tile index, no
    /// pieces to pillage), then fades out and loads the area's level; the level returns to this
    /// scene.
    /// </summary>
    private void OnClick()
    {
        if (m_launched || Area == null || GameTools.Player == null)
        {
            return;
        }
        m_launched = true;
        AudioController.Play("Gui_Button_Fight");
        if (LevelCreation.Instance != null)
        {
            LevelCreation.Instance.State = LevelCreation.LevelCreationState.Animation;
        }

        NetworkPlayer self = new NetworkPlayer(GameTools.Player.Name);
        self.ID = GameTools.Player.ID;
        self.Level = GameTools.Player.Level;
        self.TechTree = GameTools.Player.TechTree;
        self.ColorID = GameTools.Player.ColorID;
        self.Color = ColorTool.GetColorForTraining(GameTools.Player.ColorID);
        GameTools.EnemyColor = self.Color;

        LevelAttack.PlayerToAttack = self;
        LevelAttack.StartNewAttack();
        LevelAttack.CurrentMapToAttackSelected = MacroLevelCommon.Instance.Areas.IndexOf(Area);

        CommonLoader.PiecesCircle1 = 0;
        CommonLoader.PiecesCircle2 = 0;
        CommonLoader.TerritoryID = Area.AreaId;
        CommonLoader.ItemInfos = new ItemInfos[Area.PointsParent.transform.childCount];
        foreach (TileMacro tile in Area.Tiles)
        {
            CommonLoader.ItemInfos[tile.Index] = null;
            foreach (TileItem item in tile.GetItems())
            {
                if (!item.TechTreeDisable)
                {
                    CommonLoader.ItemInfos[tile.Index] = item.ItemInfos;
                }
            }
        }

        TerritoryInfos infos = TerritoriesManager.Instance.GetTerritoryInfos(Area.AreaId, Area.SubId);
        CameraFade.ShowFade(CameraFade.AnimationType.Fade);
        NetworkWrapper.Instance.StartCoroutine(LoadLevel(infos.MapName));
    }

    private static IEnumerator LoadLevel(string levelName)
    {
        yield return new WaitForSeconds(CameraFade.TransitionDuration);
        SceneManager.ForcedAwake = true;
        ScenesManager.LoadMicroLevel(levelName);
    }
}
