using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loader of a battle (micro) scene: what the attack brings from the macro map (the items of the
/// attacked area, the pieces to pillage), the scene's settings (difficulty, start direction,
/// transitions, scripts to precache), and a host for the coroutines of units that outlive their
/// own object.
/// </summary>
public class CommonLoader : MonoBehaviour
{
    /// <summary>
    /// What a map item is in battle.
    /// </summary>
    public enum SpecialItem
    {
        None,
        Soldiers,
        Tank,
        Turret,
        Canon,
        Bunker,
        Bomb,
        Geyser,
        DalleTrap,
        Tesla,
        Turtle,
        Van,
        RotoTank,
        Sniper,
        Ruche
    }

    /// <summary>
    /// The booster category of the shop that upgrades an item.
    /// </summary>
    public class UpgradeCategoryInfo
    {
        public string CategoryName;
        /// <summary>
        /// Branch of the booster page (0 attack units, 1 defense units, 2 traps).
        /// </summary>
        public int Branch;
        /// <summary>
        /// Position of the category in its branch.
        /// </summary>
        public int Index;

        public UpgradeCategoryInfo(string categoryName, int branch, int index)
        {
            CategoryName = categoryName;
            Branch = branch;
            Index = index;
        }
    }

    private static CommonLoader s_instance;

    /// <summary>
    /// Items of the attacked area, by tile index; null for an empty tile.
    /// </summary>
    public static ItemInfos[] ItemInfos;
    /// <summary>
    /// Pieces to pillage in the small and the big circle of the attacked area.
    /// </summary>
    public static int PiecesCircle1;
    public static int PiecesCircle2;
    /// <summary>
    /// Id of the attacked area.
    /// </summary>
    public static int TerritoryID;

    /// <summary>
    /// Difficulty of the attacked area (1 to 4).
    /// </summary>
    public int DifficultyIndex = 1;
    public GoAction.Direction InitialDirection;
    public CameraFade.AnimationType TransitionType = CameraFade.AnimationType.DefaultMicro;
    public CameraFade.AnimationType EndTransitionType = CameraFade.AnimationType.UnFadeMicro;
    public List<string> ScriptsToPrecache = new List<string>();

    private FireWorksManager m_fireworks;

    public static CommonLoader Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("CommonLoader");
                s_instance = go.AddComponent<CommonLoader>();
            }
            return s_instance;
        }
    }

    private void Awake()
    {
        s_instance = this;
        if (LevelAttack.OpponentMapDescription != null)
        {
            AreaDescription area = LevelAttack.OpponentMapDescription.GetArea(TerritoryID);
            if (area != null)
            {
                DifficultyIndex = area.Difficulty;
            }
        }
    }

    /// <summary>
    /// Starts the battle: its fireworks (stopped when the scoring opens, won or lost), the player's
    /// squad, then the defence of each item of the attacked area.
    /// </summary>
    private void Start()
    {
        m_fireworks = new FireWorksManager();
        m_fireworks.Initialize();
        ClassicGameplay.Instance.Initialize();
        CreateItems();
        ClassicGameplay.Instance.StartCoroutine(ClassicGameplay.Instance.PostInitialize());
    }

    /// <summary>
    /// Creates each item of ItemInfos at its place, the scene object "Tile" + tile index (a canon
    /// defends the column of that index), tied to its tile.
    /// </summary>
    private void CreateItems()
    {
        if (ItemInfos == null)
        {
            return;
        }
        for (int i = 0; i < ItemInfos.Length; i++)
        {
            if (ItemInfos[i] == null)
            {
                continue;
            }
            string place = "Tile" + i;
            Squad squad = CreateSquadFromSpecialItem(ItemInfos[i].MicroItem, ItemInfos[i].UpgradeIndex, i, 0, place, GameObject.Find(place));
            if (squad != null)
            {
                squad.MacroItemInformations.MacroTileIndex = i;
            }
        }
    }

    private void Update()
    {
        if (m_fireworks != null)
        {
            m_fireworks.Update();
        }
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    /// <summary>
    /// Fireworks of a victory, until the scoring opens.
    /// </summary>
    public void PlayFireworks()
    {
        m_fireworks.Play();
    }

    /// <summary>
    /// The battle is over: the transition becomes the one that leaves the scene.
    /// </summary>
    public void SetEndFade()
    {
        TransitionType = EndTransitionType;
    }

    /// <summary>
    /// Spawns the defense unit of a map item at the scene marker worldTagName (the spawn object's
    /// place when the marker is missing). Traps (Bomb, Geyser, DalleTrap, Tesla) and None are not
    /// units and give null.
    /// </summary>
    public Squad CreateSquadFromSpecialItem(SpecialItem item, int upgrade, int column, int line, string worldTagName, GameObject spawn)
    {
        GameObject marker = string.IsNullOrEmpty(worldTagName) ? null : GameObject.Find(worldTagName);
        Vector3 position = marker != null ? marker.transform.position : (spawn != null ? spawn.transform.position : Vector3.zero);

        switch (item)
        {
            case SpecialItem.Soldiers:
                return OnMapSoldierCircularUnit.Create(position, upgrade);
            case SpecialItem.Turret:
                return Turret.Create(position, upgrade);
            case SpecialItem.Canon:
                return Canon.Create(position, upgrade, column, line);
            case SpecialItem.Bunker:
                return Bunker.Create(position, upgrade);
            case SpecialItem.Sniper:
                return Sniper.Create(position, upgrade);
            case SpecialItem.Turtle:
                return Turtle.Create(worldTagName, upgrade);
            case SpecialItem.Ruche:
                return HeliTower.Create(worldTagName, upgrade);
            case SpecialItem.Tank:
            case SpecialItem.Van:
            case SpecialItem.RotoTank:
                return GenericUnit.Create(item.ToString(), upgrade, worldTagName);
        }
        return null;
    }

    private static readonly Dictionary<SpecialItem, UpgradeCategoryInfo> s_upgradeCategories = new Dictionary<SpecialItem, UpgradeCategoryInfo>
    {
        { SpecialItem.Soldiers, new UpgradeCategoryInfo("soldiers", 0, 0) },
        { SpecialItem.Tank, new UpgradeCategoryInfo("tank", 0, 1) },
        { SpecialItem.Van, new UpgradeCategoryInfo("van", 0, 2) },
        { SpecialItem.RotoTank, new UpgradeCategoryInfo("rototank", 0, 3) },
        { SpecialItem.Turtle, new UpgradeCategoryInfo("turtle", 0, 4) },
        { SpecialItem.Turret, new UpgradeCategoryInfo("turret", 1, 0) },
        { SpecialItem.Canon, new UpgradeCategoryInfo("canon", 1, 1) },
        { SpecialItem.Bunker, new UpgradeCategoryInfo("bunker", 1, 2) },
        { SpecialItem.Sniper, new UpgradeCategoryInfo("sniper", 1, 3) },
        { SpecialItem.Ruche, new UpgradeCategoryInfo("ruche", 1, 4) },
        { SpecialItem.Bomb, new UpgradeCategoryInfo("bomb", 2, 0) },
        { SpecialItem.Geyser, new UpgradeCategoryInfo("geyser", 2, 1) },
        { SpecialItem.DalleTrap, new UpgradeCategoryInfo("dalletrap", 2, 2) },
        { SpecialItem.Tesla, new UpgradeCategoryInfo("tesla", 2, 3) },
    };

    /// <summary>
    /// The shop category that upgrades the item; None has none.
    /// </summary>
    public static UpgradeCategoryInfo GetUpgradeCategory(SpecialItem item)
    {
        UpgradeCategoryInfo info;
        return s_upgradeCategories.TryGetValue(item, out info) ? info : new UpgradeCategoryInfo(string.Empty, 0, 0);
    }
}
