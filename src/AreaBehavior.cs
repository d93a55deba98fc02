/*
 * Sets up the interface for one map area. On wake it collects the TileMacro components under its
 * Points child into a sorted Tiles list and may show a cost sprite. On start it adds training and
 * attack-viewer widgets, depending on LevelCreation and LevelAttack state. Widgets are built from
 * prefab paths, parented with GenericTool.SetParentNGUI and popped in with a scale tween.
 * ComputeMapCost recomputes the area's cost from its tile items, and UpdateCost shows it through
 * the CostSpriteArea child, which it finds by name. Tile unlocking goes through MacroLevelCommon
 * and records each unlocked index in UnlockedTiles.
 */
using UnityEngine;
using System.Collections.Generic;

public class AreaBehavior : MonoBehaviour
{
    public int AreaId;
    public int OrderId;
    public int SubId;

    [HideInInspector]
    public List<TileMacro> Tiles;
	[HideInInspector]
    public GameObject TrainingButton;
	[HideInInspector]
    public GameObject CostSprite;
	[HideInInspector]
    public GameObject DifficultySelector;

    public GameObject TrainingStartPoint;
    public GameObject CostPoint;
    public GameObject DifficultyPoint;

    private Transform m_locksParent;
    
    private GameObject m_pointsParent;
    /// <summary>
    /// Indices recorded by UnlockTiles, each one added only once.
    /// </summary>
    private List<int> m_unlockedTiles;
    private GameObject m_trainingButton;

    /// <summary>
    /// Set by ComputeMapCost and compared against LevelCreation.Instance.CostMax by UpdateCost and
    /// IsCostValid.
    /// </summary>
    public int CurrentCost { get; set; }
    
    public List<int> UnlockedTiles { get { return m_unlockedTiles; } }
    public GameObject LocksParent { get { return m_locksParent.gameObject; } }

    public GameObject PointsParent { get { return m_pointsParent; } }

    private void Awake()
    {
        // Both children must exist: Points is used right away, and LocksParent reads
        // m_locksParent.
        m_locksParent = transform.FindChild("Locks");
        m_pointsParent = transform.FindChild("Points").gameObject;
        m_unlockedTiles = new List<int>();

        for (int i = 0; i < m_pointsParent.transform.childCount; i++)
        {
            var go = m_pointsParent.transform.GetChild(i).gameObject;
            if (go.GetComponent<TileMacro>() != null)
            {
                Tiles.Add(go.GetComponent<TileMacro>());
            }
        }

        // The order comes from TileMacro's own comparison, not from the order of the children.
        Tiles.Sort();

        // No cost sprite is made during the ChooseDifficulty step, or when no LevelCreation
        // instance exists.
        if (LevelCreation.Instance != null && LevelCreation.Instance.State != LevelCreation.LevelCreationState.ChooseDifficulty)
        {
            CreateCostSprite();
        }
    }

    private void Start()
    {
        // During level creation the training button appears, except in the ValidateTerritory and
        // ChooseDifficulty steps.
        if (LevelCreation.Instance != null && LevelCreation.Instance.State != LevelCreation.LevelCreationState.ValidateTerritory && LevelCreation.Instance.State != LevelCreation.LevelCreationState.ChooseDifficulty)
        {
            CreateTraining();
        }
        if (LevelAttack.Instance != null && !LevelAttack.ReplayMode && !LevelAttack.Instance.IsViewOnlyMode)
        {
            // During a live attack, viewers go on areas not yet in AttackedMapIDs and on the
            // currently selected target area, even if that area was already attacked.
            if (!LevelAttack.AttackedMapIDs.Contains(AreaId) || MacroLevelCommon.Instance.Areas[LevelAttack.CurrentMapToAttackSelected].AreaId == AreaId)
            {
                CreateAttackViewers();
            }
        }
        // In view-only mode a viewer is added whatever the attack history.
        if (LevelAttack.Instance != null && LevelAttack.ViewOnlyMode)
        {
            CreateAttackViewers();
        }
    }

    public void CreateAttackViewers()
    {
        var difficultySelector = GameObjectExtension.Instantiate("Territories/DifficultySelector");
        difficultySelector.name = "DifficultyViewer";
        GenericTool.SetParentNGUI(difficultySelector, gameObject);
        difficultySelector.transform.position = DifficultyPoint.transform.position;
        difficultySelector.GetComponentInChildren<ShowDifficultySelector>().Reset();
    }

    public void CreateCostSprite()
    {
        // Reusing a child named CostSpriteArea keeps one sprite per area. A new sprite gets that
        // same name, so later calls and UpdateCost find it.
        var child = transform.Find("CostSpriteArea");
        if (child != null)
        {
            child.gameObject.SetActive(true);
            CostSprite = child.gameObject;
        }
        else
        {
            CostSprite = GameObjectExtension.Instantiate("Macro3/CostSprite");
            CostSprite.name = "CostSpriteArea";
            CostSprite.transform.position = CostPoint.transform.position;
            GenericTool.SetParentNGUI(CostSprite, gameObject);
            CostSprite.SetActive(true);
        }
        // Y scale starts at 0 and is tweened to 1.75 over 0.3 s. The added keys make the curve
        // overshoot to 1.5 at 0.6 and dip to 0.9 at 0.9, giving a bounce.
        CostSprite.transform.localScale = new Vector3(1.75f, 0, 1);

        var tween = TweenScale.Begin(CostSprite, 0.3f, Vector3.one * 1.75f);
        tween.animationCurve.AddKey(0.6f, 1.5f);
        tween.animationCurve.AddKey(0.9f, 0.9f);
    }

    public void CreateTerritoryButtons(bool popAnimation = false)
    {
        // With difficulty change disabled, nothing is created or animated.
        if (!GlobalsVariables.EnableDifficultyChange)
        {
            return;
        }

        // The selector is created only once; later calls only replay the pop when popAnimation is
        // true.
        if (DifficultySelector == null)
        {
            DifficultySelector = GameObjectExtension.Instantiate("Territories/DifficultySelector");
            DifficultySelector.name = "DifficultySelector";
            // Without a DifficultyPoint, the selector is placed at CostPoint.
            if (DifficultyPoint != null)
            {
                DifficultySelector.transform.position = DifficultyPoint.transform.position;
            }
            else
            {
                DifficultySelector.transform.position = CostPoint.transform.position;
            }
            GenericTool.SetParentNGUI(DifficultySelector, gameObject);
        }

        if (popAnimation)
        {
            DifficultySelector.transform.localScale = new Vector3(1, 0, 1);

            var tween = TweenScale.Begin(DifficultySelector, 0.3f, Vector3.one);
            tween.animationCurve.AddKey(0.6f, 1.5f);
            tween.animationCurve.AddKey(0.9f, 0.9f);
        }
    }

    public void CreateTraining()
    {
        // The button is created once and linked to this area through AttackMyselfButton; later
        // calls only reactivate it and replay the pop.
        if (TrainingButton == null)
        {
            TrainingButton = GameObjectExtension.Instantiate("Macro3/TrainingButton");
            TrainingButton.name = "TrainingButton";
            GenericTool.SetParentNGUI(TrainingButton, gameObject);
            TrainingButton.transform.position = TrainingStartPoint.transform.position;
            TrainingButton.GetComponent<AttackMyselfButton>().Area = this;
        }
        else
        {
            TrainingButton.SetActive(true);
        }

        // Same bounce as the cost sprite, with a target scale of 0.75.
        TrainingButton.transform.localScale = new Vector3(0.75f, 0, 1);
        var tween = TweenScale.Begin(TrainingButton, 0.3f, Vector3.one * 0.75f);
        tween.animationCurve.AddKey(0.6f, 1.5f);
        tween.animationCurve.AddKey(0.9f, 0.9f);
    }
    public void HideButtons()
    {
        // Both TrainingButton and CostSprite must already exist, since neither is null-checked.
        TrainingButton.SetActive(false);
        CostSprite.SetActive(false);
    }
    public TileMacro GetTileMacro(int index)
    {
        // Linear search by TileMacro.Index; returns null when no tile has that index.
        foreach (var item in Tiles)
        {
            if (item.Index == index)
            {
                return item;
            }
        }
        return null;
    }

    public void UnlockTiles(IEnumerable<int> tileUnlocked)
    {
        foreach (var index in tileUnlocked)
        {
            // Tiles are looked up through MacroLevelCommon by AreaId, not in the local Tiles list.
            // An index with no tile is skipped and not recorded.
            TileMacro tile = MacroLevelCommon.Instance.GetTile(AreaId, index);

            if (tile == null)
            {
                continue;
            }

            tile.Unlock();
            // An index that is unlocked again calls Unlock again but is not listed twice.
            if (!UnlockedTiles.Contains(index))
            {
                UnlockedTiles.Add(index);
            }
        }
    }


    public void ComputeMapCost(int costToAdd)
    {
        // The result is costToAdd plus the cost of every tile's item. Example: costToAdd 5 and two
        // items costing 3 and 4 give 12; null tiles and tiles without an item add nothing.
        CurrentCost = costToAdd;

        foreach (var tile in Tiles)
        {
            if (tile == null)
            {
                continue;
            }

            GameObject tileItem = tile.GetTileItem();
            TileItem item = null;

            if (tileItem != null)
            {
                item = tileItem.GetComponent<TileItem>();
                CurrentCost += item.ItemInfos.GetCost();
            }
        }
    }


    public void UpdateCost(int costToAdd = 0)
    {
        ComputeMapCost(costToAdd);

        var child = transform.Find("CostSpriteArea");

        // Without the CostSpriteArea child, only CurrentCost is updated.
        if (child == null)
        {
            return;
        }

        CostSprite spriteCost = child.GetComponent<CostSprite>();

        var tmp = spriteCost.transform.Find("LabelCost").GetComponent<UILabel>();

        tmp.text = CurrentCost.ToString();

        var costMax = spriteCost.transform.Find("LabelCostMax").GetComponent<UILabel>();

        costMax.text = LevelCreation.Instance.CostMax.ToString();

        // Example: with CostMax 10, a cost of 12 shows red and a cost of 10 shows white.
        if (CurrentCost > LevelCreation.Instance.CostMax)
        {
            tmp.color = Color.red;
        }
        else
        {
            tmp.color = Color.white;
        }
    }

    public bool IsCostValid()
    {
        // A cost equal to CostMax counts as valid.
        return CurrentCost <= LevelCreation.Instance.CostMax;
    }

    public Vector3 GetCenterArea()
    {
        // Needs a child named Center.
        return transform.Find("Center").position;
    }

    public Vector3 GetCenterAreaLocal()
    {
        return transform.Find("Center").localPosition;
    }

    public GameObject GetStartPoint()
    {
        // Falls back to the Points object, or to the area itself, and logs an error when Points or
        // Point_Start is missing.
        var parent = transform.Find("Points");
        if (parent == null)
        {
            Logger.LogError("Can't find Points on area : " + name, LogLevel.Error, "NONE");
            return gameObject;
        }

        var child = parent.Find("Point_Start");
        if (child == null)
        {
            Logger.LogError("Can't find Point_Start on area : " + name, LogLevel.Error, "NONE");
            return parent.gameObject;
        }
        return child.gameObject;
    }

    public float GetDirection()
    {
        // Compares the tiles with Index 0 and Index 9. Returns -1 when tile 0 lies to the right of
        // tile 9 on x, and 1 otherwise, including when they are level. Both tiles must exist.
        var areaStartTile = GetTileMacro(9).gameObject;
        var currentPosition = GetTileMacro(0).transform.position;

        var neighborPosition = areaStartTile.transform.position;

        if (currentPosition.x > neighborPosition.x)
        {
            return -1f;
        }

        return 1f;
    }
}
