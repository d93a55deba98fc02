using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// A player's profile as the server sends it (Player/Pull, Player/Get, Player/GetRandoms): the
/// local player (GameTools.Player) or an opponent (LevelAttack.PlayerToAttack). Several fields
/// arrive as JSON text inside a string (map_informations, success, items, techtree, collection...)
/// and are parsed a second time. Changes of the local player that the server must keep are sent
/// through NetworkWrapper; an opponent's profile is never sent.
/// </summary>
public class NetworkPlayer
{
    /// <summary>
    /// State of the player's boss, in the order of the server's "boss_state" number.
    /// </summary>
    public enum BossState
    {
        NeverUsed,
        Inactive,
        Active,
        Destroyed
    }

    /// <summary>
    /// Tooltips whose index in ToolTipsNeeded is fixed by the code.
    /// </summary>
    public enum ToolTips
    {
        BossSkillButton = 9,
        BossUltimateButton = 10
    }

    public const int DefaultElo = 500;
    public const string DefaultSoldierSkin = "SoldierSkin_000";
    public const int MaxPinnedMedals = 3;
    /// <summary>
    /// Area ids index the pillaging piece tables, so they must stay below this.
    /// </summary>
    public const int MaxAreaCount = 16;

    /// <summary>
    /// Lowest Elo of the silver, gold and platinum leagues.
    /// </summary>
    private static readonly int[] s_leagueElo = { 800, 1200, 2000 };

    public string Name = string.Empty;
    public int ID;
    public int Elo = DefaultElo;
    public int Level = 1;
    public int Xp;
    /// <summary>
    /// Soft currency (medals); a field, so that Money.AddValue changes the player's own value.
    /// </summary>
    public SafeInt Money;
    public int HardCurrency;
    public int Keys;
    public int ColorID;
    public Color Color;
    public int CurrentTitle;
    public string GameVersion = string.Empty;
    public bool IsWarFighter;
    public int InviteRemaining;
    public int InviteFriendsPrice;
    public int RankOnTick;
    public int GlobalRankOnTick;

    /// <summary>
    /// Flags of the tooltips still to show, bit i of the saved "ToolTipsId" being flag i.
    /// </summary>
    public List<bool> ToolTipsNeeded;

    /// <summary>
    /// The base map as JSON text (see MapDescription).
    /// </summary>
    public string LevelDescription;
    public string UnlockedSuccesDescription;
    public string CollectionRawData;
    public CollectionManager Collection;
    public JSONNode Inventory;
    public JSONNode TechTree;
    /// <summary>
    /// The defenses played while the player was away (an array), for DefenderScore.
    /// </summary>
    public JSONNode UnviewedGame;
    public DailyQuestManager DailyQuestManager = new DailyQuestManager();

    public BossState BossStatus = BossState.NeverUsed;
    /// <summary>
    /// The saved boss, null when the player has none.
    /// </summary>
    public BossSaveData SaveBossData;
    public int BossOfTheDayState;
    /// <summary>
    /// When the boss of the day changes state again.
    /// </summary>
    public DateTime BossOfTheDayRemainingTime;

    /// <summary>
    /// Pieces to pillage in the small and big circle of each area, indexed by area id; null when
    /// the player has none.
    /// </summary>
    public int[] PillagingPieces1;
    public int[] PillagingPieces2;
    public bool Pillaging;

    /// <summary>
    /// The server's clock when the profile was read, and Time.realtimeSinceStartup at that moment.
    /// </summary>
    public DateTime ServerTime = DateTime.Now;
    public float TimeGetServerTime;
    public DateTime CreateAccountTime = DateTime.Now;

    /// <summary>
    /// Real time at which the last boost was started.
    /// </summary>
    public float TimerBoostStart;

    private int m_tutorialStep;
    private int m_bossTutoStep;
    private string m_unlockedExtension = string.Empty;
    private Dictionary<int, List<int>> m_unlockedTiles = new Dictionary<int, List<int>>();
    private Dictionary<int, List<int>> m_territories = new Dictionary<int, List<int>>();
    private List<int> m_pinnedMedals = new List<int>();
    private int m_skinId;
    private HiddenCollectionManager m_hiddenCollection = new HiddenCollectionManager(null);
    private List<int> m_revengesDone = new List<int>();
    private List<int> m_mercenaries = new List<int>();
    private bool m_needGDCTutorial = true;
    private int m_boosterFreeTime;
    private float m_boosterFreeStart;
    private int m_boostXPTime;
    private float m_boostXPStart;
    private int m_boostGoldTime;
    private float m_boostGoldStart;
    private int m_boostChanceTime;
    private float m_boostChanceStart;

    #region construction

    /// <summary>
    /// A profile with only a name and default values (a training or temporary opponent).
    /// </summary>
    public NetworkPlayer(string name) : this(name, null)
    {
    }

    public NetworkPlayer(JSONNode node) : this(null, node)
    {
    }

    /// <summary>
    /// Reads the profile from the server's node, or from JSON text given as a string (a node
    /// holding the text, as a string converts to). The name, when given, replaces the node's.
    /// </summary>
    public NetworkPlayer(string name, JSONNode node)
    {
        Money = new SafeInt(0);
        TimeGetServerTime = Time.realtimeSinceStartup;
        TimerBoostStart = TimeGetServerTime;
        ToolTipsNeeded = GameTools.GetListFromConcatID(0, 2);

        node = ParseEmbedded(node);
        if (node != null)
        {
            Read(node);
        }
        if (!string.IsNullOrEmpty(name))
        {
            Name = name;
        }
        Color = ColorTool.GetColorFromIndex(ColorID);
    }

    private void Read(JSONNode node)
    {
        if (Has(node, "name"))
        {
            Name = node["name"].Value;
        }
        ID = ReadInt(node, "id", 0);
        Level = Math.Max(1, ReadInt(node, "level", 1));
        Xp = ReadInt(node, "xp", 0);
        Money = new SafeInt(ReadInt(node, "money", 0));
        HardCurrency = ReadInt(node, "hard_currency", 0);
        Elo = ReadInt(node, "elo", DefaultElo);
        ColorID = ReadInt(node, "color", 0);
        m_tutorialStep = ReadInt(node, "tutorial_step", 0);
        CurrentTitle = ReadInt(node, "current_title", 0);
        GameVersion = ReadString(node, "game_version");
        IsWarFighter = ReadInt(node, "war_fighter", 0) != 0;
        InviteRemaining = ReadInt(node, "invite_remaining", 0);
        InviteFriendsPrice = ReadInt(node, "invite_friends_price", 0);

        JSONNode data = ParseEmbedded(node["data"]);
        if (data != null)
        {
            ToolTipsNeeded = GameTools.GetListFromConcatID(ReadInt(data, "ToolTipsId", 0), 2);
            Keys = ReadInt(data, "Keys", 0);
            m_bossTutoStep = ReadInt(data, "BossTutoStep", 0);
            m_needGDCTutorial = ReadInt(data, "TutoGDC", 0) == 0;
        }

        JSONNode rank = ParseEmbedded(node["rank"]);
        if (rank != null)
        {
            RankOnTick = ReadInt(rank, "league", 0);
            GlobalRankOnTick = ReadInt(rank, "global", 0);
        }

        JSONNode map = ParseEmbedded(node["map_informations"]);
        LevelDescription = map == null ? null : map.ToString();
        UnlockedExtension = ReadString(node, "map_unlocked");
        UnlockedSuccesDescription = EmbeddedText(node["success"]);
        Inventory = ParseEmbedded(node["items"]);
        TechTree = ParseEmbedded(node["techtree"]);
        CollectionRawData = EmbeddedText(node["collection"]);
        m_hiddenCollection = new HiddenCollectionManager(EmbeddedText(node["hidden_collection"]));
        m_pinnedMedals = ReadInts(ReadString(node, "current_grade_medals"));
        m_mercenaries = ReadInts(ReadString(node, "mercenaries"));
        m_skinId = ReadInt(node, "clothing", 0);
        ReadPillagingPieces(ReadString(node, "pillaging_pieces"));
        ReadTerritories(ParseEmbedded(node["territories"]));
        UnviewedGame = ParseEmbedded(node["unviewed"]);

        JSONNode revenges = ParseEmbedded(node["revenge_done"]);
        if (revenges != null)
        {
            foreach (JSONNode revenge in revenges.Childs)
            {
                m_revengesDone.Add(revenge.AsInt);
            }
        }

        JSONNode time = ParseEmbedded(node["time_server"]);
        if (time != null && Has(time, "date"))
        {
            ServerTime = GameTools.ParseDate(time["date"].Value);
        }
        CreateAccountTime = ServerTime;
        if (Has(node, "create_date"))
        {
            CreateAccountTime = GameTools.ParseDate(node["create_date"].Value);
        }

        BossStatus = (BossState)ReadInt(node, "boss_state", (int)BossState.NeverUsed);
        JSONNode boss = ParseEmbedded(node["boss"]);
        if (boss != null)
        {
            SaveBossData = new BossSaveData();
            SaveBossData.Load(boss);
        }
        JSONNode bossOfTheDay = ParseEmbedded(node["boss_of_the_day"]);
        BossOfTheDayRemainingTime = DateTime.Now;
        if (bossOfTheDay != null)
        {
            BossOfTheDayState = ReadInt(bossOfTheDay, "state", 0);
            BossOfTheDayRemainingTime = DateTime.Now.AddSeconds(ReadInt(bossOfTheDay, "remaining_time", 0));
            JSONNode bossOfTheDayBoss = ParseEmbedded(bossOfTheDay["boss"]);
            if (bossOfTheDayBoss != null)
            {
                BossGeneric.BossChallengeData = new BossSaveData();
                BossGeneric.BossChallengeData.Load(bossOfTheDayBoss);
            }
        }

        m_boosterFreeTime = ReadInt(node, "free_booster_remaining_time", 0);
        m_boosterFreeStart = TimeGetServerTime;
        ReadBoosts(ParseEmbedded(node["current_boost"]));
        ReadDailyQuests(node);
    }

    #endregion

    #region values saved by the server

    public int TutorialStep
    {
        get { return m_tutorialStep; }
        set
        {
            if (m_tutorialStep == value)
            {
                return;
            }
            m_tutorialStep = value;
            if (IsLocalPlayer)
            {
                NetworkWrapper.Instance.SetTutorialStep(Name, GameTools.GetPlayerHash(), value);
            }
        }
    }

    public int BossTutoStep
    {
        get { return m_bossTutoStep; }
        set
        {
            if (m_bossTutoStep == value)
            {
                return;
            }
            m_bossTutoStep = value;
            if (IsLocalPlayer)
            {
                NetworkWrapper.Instance.SetPlayerData(Name, GameTools.GetPlayerHash(), "BossTutoStep", value);
            }
        }
    }

    /// <summary>
    /// The unlocked map tiles as saved ("count areaId tileCount tile... areaId ..."); setting it
    /// reads CurrentUnlockedTiles again.
    /// </summary>
    public string UnlockedExtension
    {
        get { return m_unlockedExtension; }
        set
        {
            m_unlockedExtension = value ?? string.Empty;
            m_unlockedTiles = ReadUnlockedTiles(m_unlockedExtension);
        }
    }

    /// <summary>
    /// The unlocked tile indices of each area, by area id.
    /// </summary>
    public Dictionary<int, List<int>> CurrentUnlockedTiles
    {
        get { return m_unlockedTiles; }
    }

    /// <summary>
    /// The league (0 bronze, 1 silver, 2 gold, 3 platinum) of the player's Elo.
    /// </summary>
    public int PlayerLeagueID
    {
        get { return LeagueFromElo(Elo); }
    }

    /// <summary>
    /// Skin folder of the player's soldiers; the default one while no skin is worn.
    /// </summary>
    public string SoldierSkinName
    {
        get { return m_skinId > 0 ? "SoldierSkin_" + m_skinId : DefaultSoldierSkin; }
    }

    public bool NeedGDCTutorial()
    {
        return m_needGDCTutorial;
    }

    /// <summary>
    /// Asks the server for the gift of the player's gift code and adds the currencies it gives.
    /// </summary>
    public void CheckGiftCode()
    {
        NetworkWrapper.Instance.GetGiftCode(GiftCodeReceived, Name, GameTools.GetPlayerHash());
    }

    private void GiftCodeReceived(HttpServiceJSONCall.ConnectionState state, JSONNode node)
    {
        if (state.Status != HttpServiceJSONCall.ConnectionStateStatus.Success || node == null)
        {
            return;
        }
        Money.AddValue(ReadInt(node, "money", 0));
        HardCurrency += ReadInt(node, "hard_currency", 0);
        Keys += ReadInt(node, "keys", 0);
    }

    /// <summary>
    /// Marks a tooltip as still to show, and saves the tooltip flags.
    /// </summary>
    public void AddTooltip(int tipID)
    {
        if (ToolTipsNeeded == null)
        {
            ToolTipsNeeded = new List<bool>();
        }
        while (ToolTipsNeeded.Count <= tipID)
        {
            ToolTipsNeeded.Add(false);
        }
        ToolTipsNeeded[tipID] = true;

        int toolTipsId = 0;
        for (int i = 0; i < ToolTipsNeeded.Count; i++)
        {
            if (ToolTipsNeeded[i])
            {
                toolTipsId += 1 << i;
            }
        }
        if (IsLocalPlayer)
        {
            NetworkWrapper.Instance.SetPlayerData(Name, GameTools.GetPlayerHash(), "ToolTipsId", toolTipsId);
        }
    }

    public void UnlockMercenary(int mercenaryID)
    {
        if (m_mercenaries.Contains(mercenaryID))
        {
            return;
        }
        m_mercenaries.Add(mercenaryID);
        if (IsLocalPlayer)
        {
            NetworkWrapper.Instance.UpdatePlayer(null, new KeyValuePair<string, object>("mercenaries", WriteInts(m_mercenaries)));
        }
    }

    /// <summary>
    /// Forgets the saved boss, and the boss goes back to never used.
    /// </summary>
    public void ClearBossData()
    {
        SaveBossData = null;
        BossStatus = BossState.NeverUsed;
    }

    #endregion

    #region medals, title, skin and hidden items

    public List<int> GetAllMedals()
    {
        return new List<int>(m_pinnedMedals);
    }

    public bool IsMedalPinned(int medalID)
    {
        return m_pinnedMedals.Contains(medalID);
    }

    /// <summary>
    /// Pins the medal, or unpins it when it is pinned. Only MaxPinnedMedals are shown: pinning one
    /// more unpins the oldest.
    /// </summary>
    public void SwitchPinMedal(int medalID)
    {
        if (!m_pinnedMedals.Remove(medalID))
        {
            m_pinnedMedals.Add(medalID);
            if (m_pinnedMedals.Count > MaxPinnedMedals)
            {
                m_pinnedMedals.RemoveAt(0);
            }
        }
        SaveMedals();
    }

    public void DepinMedal(int medalID)
    {
        if (m_pinnedMedals.Remove(medalID))
        {
            SaveMedals();
        }
    }

    public bool IsTitlePinned(int titleID)
    {
        return CurrentTitle == titleID;
    }

    /// <summary>
    /// Shows the title, or takes it off (title 0) when it is the one shown.
    /// </summary>
    public void SwitchPinTitle(int titleID)
    {
        CurrentTitle = CurrentTitle == titleID ? 0 : titleID;
        if (IsLocalPlayer)
        {
            NetworkWrapper.Instance.UpdatePlayer(null, new KeyValuePair<string, object>("current_title", CurrentTitle));
        }
    }

    public bool IsSkinPinned(int skinID)
    {
        return m_skinId == skinID;
    }

    /// <summary>
    /// Wears the skin, or goes back to the default one when it is worn; save sends it to the server.
    /// The skin folder is also kept in the "SoldierSkin" PlayerPrefs key.
    /// </summary>
    public void SwitchSkin(int skinID, bool save)
    {
        m_skinId = m_skinId == skinID ? 0 : skinID;
        PlayerPrefs.SetString("SoldierSkin", SoldierSkinName);
        if (save && IsLocalPlayer)
        {
            NetworkWrapper.Instance.SetSkin(m_skinId);
        }
    }

    public bool HasHiddenItem(string itemID)
    {
        return m_hiddenCollection.HasItem(itemID);
    }

    private void SaveMedals()
    {
        if (IsLocalPlayer)
        {
            NetworkWrapper.Instance.UpdatePlayer(null, new KeyValuePair<string, object>("current_grade_medals", WriteInts(m_pinnedMedals)));
        }
    }

    #endregion

    #region boosts

    public int BoostXPInitialTime
    {
        get { return m_boostXPTime; }
        set
        {
            m_boostXPTime = value;
            m_boostXPStart = Time.realtimeSinceStartup;
        }
    }

    public int BoostGoldInitialTime
    {
        get { return m_boostGoldTime; }
        set
        {
            m_boostGoldTime = value;
            m_boostGoldStart = Time.realtimeSinceStartup;
        }
    }

    public int BoostChanceInitialTime
    {
        get { return m_boostChanceTime; }
        set
        {
            m_boostChanceTime = value;
            m_boostChanceStart = Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// Seconds left to the boost; 0 once it is over.
    /// </summary>
    public int BoostXPRemainingTime
    {
        get { return Remaining(m_boostXPTime, m_boostXPStart); }
    }

    public int BoostGoldRemainingTime
    {
        get { return Remaining(m_boostGoldTime, m_boostGoldStart); }
    }

    public int BoostChanceRemainingTime
    {
        get { return Remaining(m_boostChanceTime, m_boostChanceStart); }
    }

    /// <summary>
    /// Seconds before the next free booster; 0 when it is available.
    /// </summary>
    public int BoosterFreeRemainingTime
    {
        get { return Remaining(m_boosterFreeTime, m_boosterFreeStart); }
    }

    /// <summary>
    /// Whether the boost of that collection item (100 XP, 101 gold, 102 chance) is running.
    /// </summary>
    public bool IsBoostActivated(int boostID)
    {
        switch (boostID)
        {
            case 100:
                return BoostXPRemainingTime > 0;
            case 101:
                return BoostGoldRemainingTime > 0;
            case 102:
                return BoostChanceRemainingTime > 0;
        }
        return false;
    }

    private static int Remaining(int duration, float start)
    {
        return Math.Max(0, duration - (int)(Time.realtimeSinceStartup - start));
    }

    private void ReadBoosts(JSONNode boosts)
    {
        if (boosts == null)
        {
            return;
        }
        foreach (JSONNode boost in boosts.Childs)
        {
            int remaining = ReadInt(boost, "remaining_time", 0);
            switch (ReadInt(boost, "id", 0))
            {
                case 100:
                    BoostXPInitialTime = remaining;
                    break;
                case 101:
                    BoostGoldInitialTime = remaining;
                    break;
                case 102:
                    BoostChanceInitialTime = remaining;
                    break;
            }
        }
    }

    #endregion

    #region territories and ranking

    public bool OwnTerritoryDifficulty(int areaID, int difficulty)
    {
        List<int> owned;
        return m_territories.TryGetValue(areaID, out owned) && owned.Contains(difficulty);
    }

    /// <summary>
    /// Records a bought difficulty of an area, and saves the player's territories.
    /// </summary>
    public void UnlockNewTerritory(int areaID, int difficulty)
    {
        List<int> owned;
        if (!m_territories.TryGetValue(areaID, out owned))
        {
            owned = new List<int>();
            m_territories.Add(areaID, owned);
        }
        if (owned.Contains(difficulty))
        {
            return;
        }
        owned.Add(difficulty);
        if (IsLocalPlayer)
        {
            JSONClass territories = new JSONClass();
            foreach (KeyValuePair<int, List<int>> kv in m_territories)
            {
                territories[kv.Key.ToString()] = WriteInts(kv.Value);
            }
            NetworkWrapper.Instance.UpdatePlayer(null, new KeyValuePair<string, object>("territories", territories.ToString()));
        }
    }

    /// <summary>
    /// Number of areas on the player's map.
    /// </summary>
    public int GetTeritoryCount()
    {
        return string.IsNullOrEmpty(LevelDescription) ? 0 : new MapDescription(LevelDescription).AreasDescription.Count;
    }

    /// <summary>
    /// Lowest difficulty among the areas of the player's map; difficulty is left as it is when the
    /// map has no area.
    /// </summary>
    public void GetMinTerritoryDifficulty(ref int difficulty)
    {
        if (string.IsNullOrEmpty(LevelDescription))
        {
            return;
        }
        List<AreaDescription> areas = new MapDescription(LevelDescription).AreasDescription;
        for (int i = 0; i < areas.Count; i++)
        {
            difficulty = i == 0 ? areas[i].Difficulty : Math.Min(difficulty, areas[i].Difficulty);
        }
    }

    public int GetStarCount()
    {
        return StarCount(Elo, PlayerLeagueID);
    }

    /// <summary>
    /// Level of a tech-tree branch: the count of unlocked nodes saved for it, 0 when the tree does
    /// not have it.
    /// </summary>
    public int TechTreeBranchLevel(string branchID)
    {
        if (TechTree == null || TechTree.ChildrenDict == null || string.IsNullOrEmpty(branchID))
        {
            return 0;
        }
        foreach (KeyValuePair<string, JSONNode> branch in TechTree.ChildrenDict)
        {
            if (string.Compare(branch.Key, branchID, true) == 0)
            {
                return ReadInt(branch.Value, "count", 0);
            }
        }
        return 0;
    }

    public bool RevengeAvailable(int attackerID)
    {
        return !m_revengesDone.Contains(attackerID);
    }

    public void AddRevengeDone(int attackerID)
    {
        if (!m_revengesDone.Contains(attackerID))
        {
            m_revengesDone.Add(attackerID);
        }
    }

    /// <summary>
    /// A new attack by that player makes a revenge possible again.
    /// </summary>
    public void RemoveRevengeDone(int attackerID)
    {
        m_revengesDone.Remove(attackerID);
    }

    /// <summary>
    /// League of an Elo: 0 bronze (below 800), 1 silver (below 1200), 2 gold (below 2000),
    /// 3 platinum.
    /// </summary>
    public static int LeagueFromElo(int elo)
    {
        int league = 0;
        while (league < s_leagueElo.Length && elo >= s_leagueElo[league])
        {
            league++;
        }
        return league;
    }

    /// <summary>
    /// Stars (0 to 3) of an Elo in its league: the league's range is cut in four, and each quarter
    /// passed gives a star; platinum gives a star every 400 points. Bronze starts at the Elo of a
    /// new player. For example 650 in bronze gives 2 stars.
    /// </summary>
    public static int StarCount(int elo, int league)
    {
        league = Mathf.Clamp(league, 0, s_leagueElo.Length);
        int low = league == 0 ? DefaultElo : s_leagueElo[league - 1];
        int range = league < s_leagueElo.Length ? s_leagueElo[league] - low : 1600;
        int stars = (elo - low) * 4 / range;
        return Mathf.Clamp(stars, 0, 3);
    }

    #endregion

    #region reading

    private bool IsLocalPlayer
    {
        get { return GameTools.Player == this; }
    }

    /// <summary>
    /// The node itself, or the JSON it holds as text; null for a missing node, JSON null, "null" or
    /// an empty text.
    /// </summary>
    private static JSONNode ParseEmbedded(JSONNode node)
    {
        if (node == null)
        {
            return null;
        }
        if (node is JSONClass || node is JSONArray)
        {
            return node;
        }
        string text = node.Value == null ? string.Empty : node.Value.Trim();
        if (text.StartsWith("{") || text.StartsWith("["))
        {
            return JSON.Parse(text);
        }
        return null;
    }

    /// <summary>
    /// The node as JSON text (a string field's own text), null when there is nothing.
    /// </summary>
    private static string EmbeddedText(JSONNode node)
    {
        JSONNode parsed = ParseEmbedded(node);
        return parsed == null ? null : parsed.ToString();
    }

    private static bool Has(JSONNode node, string key)
    {
        JSONNode child = node[key];
        return child != null && child.Value != "null";
    }

    private static int ReadInt(JSONNode node, string key, int defaultValue)
    {
        int value;
        if (Has(node, key) && int.TryParse(node[key].Value, out value))
        {
            return value;
        }
        return defaultValue;
    }

    private static string ReadString(JSONNode node, string key)
    {
        return Has(node, key) ? node[key].Value : string.Empty;
    }

    /// <summary>
    /// Space-separated integers; anything else is skipped.
    /// </summary>
    private static List<int> ReadInts(string text)
    {
        List<int> values = new List<int>();
        if (string.IsNullOrEmpty(text))
        {
            return values;
        }
        foreach (string part in text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            int value;
            if (int.TryParse(part, out value))
            {
                values.Add(value);
            }
        }
        return values;
    }

    private static string WriteInts(List<int> values)
    {
        return string.Join(" ", values.ConvertAll(v => v.ToString()).ToArray());
    }

    /// <summary>
    /// "count areaId tileCount tile tile ... areaId tileCount ..." as NetworkWrapper packs it; a
    /// number may also be a letter (a = 10).
    /// </summary>
    private static Dictionary<int, List<int>> ReadUnlockedTiles(string text)
    {
        Dictionary<int, List<int>> tiles = new Dictionary<int, List<int>>();
        string[] parts = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        int index = 0;
        int areaCount = ReadPacked(parts, ref index);
        for (int i = 0; i < areaCount && index < parts.Length; i++)
        {
            int areaID = ReadPacked(parts, ref index);
            int tileCount = ReadPacked(parts, ref index);
            List<int> areaTiles = new List<int>();
            for (int t = 0; t < tileCount && index < parts.Length; t++)
            {
                areaTiles.Add(ReadPacked(parts, ref index));
            }
            tiles[areaID] = areaTiles;
        }
        return tiles;
    }

    private static int ReadPacked(string[] parts, ref int index)
    {
        if (index >= parts.Length)
        {
            return 0;
        }
        string part = parts[index++];
        int value;
        if (int.TryParse(part, out value))
        {
            return value;
        }
        return NetworkWrapper.GetNumberFromChar(part[0]);
    }

    /// <summary>
    /// "count areaId time piecesSmall piecesBig areaId ..." as the server sends it.
    /// </summary>
    private void ReadPillagingPieces(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        List<int> values = ReadInts(text);
        if (values.Count == 0)
        {
            return;
        }
        PillagingPieces1 = new int[MaxAreaCount];
        PillagingPieces2 = new int[MaxAreaCount];
        for (int i = 0; i < values[0] && 1 + i * 4 + 3 < values.Count; i++)
        {
            int areaID = values[1 + i * 4];
            if (areaID < 0 || areaID >= MaxAreaCount)
            {
                continue;
            }
            PillagingPieces1[areaID] = values[1 + i * 4 + 2];
            PillagingPieces2[areaID] = values[1 + i * 4 + 3];
        }
    }

    /// <summary>
    /// {"areaId": "difficulty difficulty ..."} as UnlockNewTerritory saves it.
    /// </summary>
    private void ReadTerritories(JSONNode territories)
    {
        if (territories == null || territories.ChildrenDict == null)
        {
            return;
        }
        foreach (KeyValuePair<string, JSONNode> kv in territories.ChildrenDict)
        {
            int areaID;
            if (int.TryParse(kv.Key, out areaID))
            {
                m_territories[areaID] = ReadInts(kv.Value.Value);
            }
        }
    }

    /// <summary>
    /// The quests of the day ("daily_quests", with the player's progress in "current_daily_quests")
    /// go to the DailyQuestManager once the macro map shows its quest button.
    /// </summary>
    private void ReadDailyQuests(JSONNode node)
    {
        DailyQuestManager.SetLastQuestSucces(ReadString(node, "last_daily_quest_success"));
        JSONNode quests = ParseEmbedded(node["daily_quests"]);
        if (quests == null || GameObject.Find("DailyQuestItemPastille") == null)
        {
            return;
        }
        DailyQuestManager.Create(quests, ColorID, ParseEmbedded(node["current_daily_quests"]));
    }

    #endregion
}
