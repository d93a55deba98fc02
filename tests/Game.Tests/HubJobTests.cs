using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// The hub (territory map, defence map editor, while-away feedback, its menus: Colour War, ranking,
/// daily quests, tips), territory unlock, the attack's map phase and the replays of attacks suffered.
/// </summary>
public class HubJobTests : EngineTest, IDisposable
{
    /// <summary>
    /// A map of one area (id 1, difficulty 1) with a turret on tile 3 and on tile 5.
    /// </summary>
    private const string Map = "{\"1\":{\"difficulty\":1,\"items\":[{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":1},{\"id\":0},{\"id\":1},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0}]}}";

    private GameServerStandIn.GameServer m_server;
    private string m_previousServer;

    public HubJobTests()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        m_server = new GameServerStandIn.GameServer();
        m_server.Start(port);
        m_previousServer = Environment.GetEnvironmentVariable("GAME_SERVER");
        Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + port);
        // Rewards that an earlier battle left for the hub to add belong to that battle.
        ScoringLevel.XPToAdd = ScoringLevel.MedalToAdd = ScoringLevel.PrismToAdd = LevelCreation.KeysToAdd = 0;
        // Nor is the opponent of an earlier battle.
        LevelAttack.PlayerToAttack = null;
        // News that an earlier test's connection queued are not this player's.
        ((System.Collections.IList)typeof(NewsPopup).GetField("s_news", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        // The Splash scene's translations, kept across the scenes before the hub.
        SplashTests.Localisation();
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("GAME_SERVER", m_previousServer);
        m_server.Stop();
        GameTools.Player = null;
        ScoringLevel.XPToAdd = ScoringLevel.MedalToAdd = ScoringLevel.PrismToAdd = LevelCreation.KeysToAdd = 0;
        LevelAttack.PlayerToAttack = null;
        LevelAttack.ReplayMode = false;
        ScoringLevel.IsRevenge = false;
        ButtonRevenge.LockRevengeStarted = false;
        ColorwarContainer.Reset();
        GlobalsVariables.EnableDifficultyChange = GlobalsVariables.DailyQuestEnable = false;
        LevelCreationSubMenus.MenuActivated = false;
        TutoMacroManager.WaitPlayerInput = false;
        ClassicGameplay.BossModeActive = ClassicGameplay.BossModeState.None;
        // The boss tutorial's module upgrades, kept by the collection for the session.
        typeof(CollectionManager).GetField("s_upgrades", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        // The hub keeps the league rankings it preloaded for its next visit: not for the next test.
        Clear(typeof(LevelCreation), "m_preloadOnLeagueHandler");
        Clear(typeof(RankingPanelController), "m_preloadedRanks");
    }

    private static void Clear(Type type, string cache)
    {
        ((System.Collections.IDictionary)type.GetField(cache, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
    }

    /// <summary>
    /// The hub loads the player's stored map and, as while-away feedback, takes the defences
    /// that an attack destroyed out of the stock and puts back those the stock still covers.
    /// </summary>
    [Fact]
    public void HubReplacesTheDefencesDestroyedWhileAwayAsFarAsTheStockCovers()
    {
        Account("Bob", 3);
        AttackedWithItsMap("0 2 3 5");

        LevelCreation hub = Hub();
        RunUntil(() => hub.AnimationEnded, 30);

        Assert.Equal(LevelCreation.LevelCreationState.Normal, hub.State);
        AreaBehavior area = MacroLevelCommon.Instance.Areas[0];
        Assert.Equal(1, area.AreaId);
        // Three turrets, two destroyed: the first is replaced, the second no longer covered by the stock.
        Assert.Single(area.GetTileMacro(3).GetItems());
        Assert.Empty(area.GetTileMacro(5).GetItems());
        ItemInfos turret = MacroItemInfos.Instance.GetItemFromIndex(1);
        Assert.Equal(1, hub.Inventory.GetItemTotalCount(turret));
        Assert.Equal(1, turret.CurrentCount);
        NetworkPlayer stored = Stored();
        Assert.Equal(1, stored.Inventory["id1"]["count"].AsInt);
        MapDescription map = new MapDescription(stored.LevelDescription);
        Assert.Equal(1, map.GetArea(1).Items[3]);
        Assert.Equal(0, map.GetArea(1).Items[5]);
        // The attack is in the war diary.
        Assert.Equal("Green", hub.DebriefItemsParent.GetComponentInChildren<DebriefItem>(true).LabelPseudo.text);
    }

    /// <summary>
    /// In the hub, a defeat by Blue, colour 0, counts in the achievement of being attacked
    /// by every colour (AD017, four bits per colour, colour 0 the lowest).
    /// </summary>
    [Fact]
    public void DefeatByColourZeroCountsForTheAttackedByEveryColourAchievement()
    {
        Account("Bob", 3);
        AttackedWithItsMap("No_Destruction", attacker: "Blue", attackerId: 1, attackerColor: 0);

        LevelCreation hub = Hub();
        RunUntil(() => hub.AnimationEnded, 30);

        Assert.Equal(1, SuccesManager.Instance.GetVarData("AD017") & 0xF);
    }

    /// <summary>
    /// In the map editor two turrets are dragged from the picker onto tiles of the area, and
    /// one of them, held down, is moved to another tile; the map is stored on the server each time.
    /// </summary>
    [Fact]
    public void DefencesDraggedFromThePickerAndMovedByALongPressAreStoredWithTheMap()
    {
        // What earlier scenes left: a player past the tutorial, two turrets in stock and one empty area.
        Account("Bob", 3);
        NetworkWrapper.Instance.SetTutorialStep("Bob", GameTools.GetPlayerHash(), 50);
        JSONNode stock = JSON.Parse("{\"id1\":{\"count\":2}}");
        stock.Name = "items";
        NetworkWrapper.Instance.UpdatePlayerInventory(stock);
        JSONNode map = JSON.Parse("{\"1\":{\"difficulty\":1,\"items\":[]}}");
        map.Name = "map_informations";
        NetworkWrapper.Instance.UpdatePlayerMap("", map);
        LevelCreation hub = Hub();
        RunUntil(() => hub.AnimationEnded, 30);
        AreaBehavior area = MacroLevelCommon.Instance.Areas[0];
        ItemSelector turret = Array.Find(hub.Menu.ChooseItemGrid.GetComponentsInChildren<ItemSelector>(), s => s.ItemInfos != null && s.ItemInfos.Index == 1);

        DragFromPicker(turret, area.GetTileMacro(5));
        DragFromPicker(turret, area.GetTileMacro(6));
        Assert.Equal("Item_Turret", area.GetTileMacro(5).GetItem().ItemInfos.TextureName);
        Assert.Equal(2, turret.ItemInfos.CurrentCount);
        List<int> items = new MapDescription(Stored().LevelDescription).GetArea(1).Items;
        Assert.Equal(new[] { 1, 1, 0 }, new[] { items[5], items[6], items[10] });

        // A long press lifts the turret off tile 5; the finger takes it to tile 10.
        Finger(Camera.main.WorldToScreenPoint(area.GetTileMacro(5).transform.position), true, 0.3f);
        Assert.NotNull(hub.CurrentItem);
        Finger(OnScreen(area.GetTileMacro(10)), true, 0.2f);
        Finger(OnScreen(area.GetTileMacro(10)), false, 0.2f);

        Assert.Empty(area.GetTileMacro(5).GetItems());
        Assert.Single(area.GetTileMacro(10).GetItems());
        Assert.Equal(2, turret.ItemInfos.CurrentCount);
        items = new MapDescription(Stored().LevelDescription).GetArea(1).Items;
        Assert.Equal(new[] { 0, 1, 1 }, new[] { items[5], items[6], items[10] });
    }

    /// <summary>
    /// A drag out of the picker's slot onto a tile of the map: the finger goes down on the slot (the
    /// UI camera tells the slot), up the screen, over the tile, and is lifted there.
    /// </summary>
    private static void DragFromPicker(ItemSelector selector, TileMacro tile)
    {
        Vector2 slot = new Vector2(640, 60);
        Input.mousePosition = slot;
        Input.SetMouseButton(0, true);
        selector.SendMessage("OnPress", true);
        Finger(slot + new Vector2(0, 40), true, 0.2f);
        Assert.NotNull(LevelCreation.Instance.CurrentItem);
        Finger(OnScreen(tile), true, 0.2f);
        Finger(OnScreen(tile), false, 0.2f);
        selector.SendMessage("OnPress", false);
    }

    /// <summary>Where the finger holds a dragged item over the tile: the item is shown 60 pixels above it (UIDropableItem.Offset).</summary>
    private static Vector2 OnScreen(TileMacro tile)
    {
        Vector2 point = Camera.main.WorldToScreenPoint(tile.transform.position);
        return point - new Vector2(0, 60);
    }

    /// <summary>The finger (the mouse stands for it) at a point of the screen, down or lifted, for a while.</summary>
    private static void Finger(Vector2 at, bool down, float seconds)
    {
        Input.mousePosition = at;
        Input.SetMouseButton(0, down);
        RunUntil(() => false, seconds);
    }

    /// <summary>
    /// The hub shows the player's league from his Elo and the title he wears, named by the
    /// collection sheet; the title's board takes it off and puts it back on, stored on the server.
    /// </summary>
    [Fact]
    public void HubShowsTheLeagueOfTheEloAndTheWornTitleWhichTheCollectionSwitches()
    {
        Account("Bob", 3);
        Online.Update(("tutorial_step", 50), ("current_title", 600));
        // The tips, the collection's among them, already seen.
        Online.SetData("ToolTipsId", 0);
        NetworkWrapper.Instance.CollectCard("600", 0);
        // A won game that raised his Elo to 900.
        Online.StoreGame("Bob", "Blue", true, 400, 0, "{}", string.Empty, done => RunUntil(done, 10));
        LevelCreation hub = Hub();
        RunUntil(() => hub.AnimationEnded, 30);
        Assert.Equal("Plate_2_silver", GameObject.Find("League").GetComponent<UISprite>().spriteName);
        Assert.Equal("600T", hub.LabelTitle.text);

        // The hub's collection button, then the Fame tab.
        hub.ShowCollection();
        EngineLoop.RunSeconds(2);
        GridCollection grid = hub.MyCollection.BoardsGrid.GetComponent<GridCollection>();
        grid.ShowCategory(CollectionCategory.Fame);
        EngineLoop.RunSeconds(1);
        CollectionBoard title = grid.Containers.Find(b => b.Item.ID == "600");
        Assert.True(title.gameObject.activeInHierarchy);
        CollectionFamePin pin = title.ActivationButton.GetComponent<CollectionFamePin>();
        pin.OnClick();
        RunUntil(() => m_server.Players.Find("Bob")["current_title"].GetValue<int>() == 0, 5);
        Assert.Equal(0, GameTools.Player.CurrentTitle);
        pin.OnClick();
        RunUntil(() => m_server.Players.Find("Bob")["current_title"].GetValue<int>() == 600, 5);
        Assert.Equal(600, GameTools.Player.CurrentTitle);
    }

    /// <summary>
    /// A player past the map tutorial who has beaten the boss of the day finds the
    /// workshop unlocked in the hub, which walks him through it: the workshop button, a cannon
    /// fitted, its upgrade and equip buttons, then the test fight (step 3 stored before it, with the
    /// boss built along the way). There his boss falls (step 4) and is beaten; back in the hub the
    /// tutorial's end opens the workshop with its buttons held while the hints are read, stores
    /// itself done (step 5), flags the boss skill tips and gives the buttons back.
    /// </summary>
    [Fact]
    public void BossTutorialWalksThroughTheWorkshopAndItsTestFightToItsEnd()
    {
        Account("Bob", 3);
        BossButtonRoot buttons = BossWalkthrough().ButtonRoot.GetComponent<BossButtonRoot>();

        Assert.True(buttons.TestButton.enabled && buttons.ActiveButton.enabled);
        Assert.Null(GameTools.Player.SaveBossData);
        // The boss built along the way is stored: the fitted cannon on the right with its first upgrade.
        NetworkPlayer stored = Stored();
        Assert.Equal(5, stored.BossTutoStep);
        Assert.Equal(821, stored.SaveBossData.Cannon0.Id);
        Assert.Equal(BossMonoBehavior.BossPartCannonType.UpgradeA, stored.SaveBossData.Cannon0.Upgrade);
        Assert.Equal(800, stored.SaveBossData.Legs.Id);
        Assert.Equal(841, stored.SaveBossData.LongCannon.Id);
        // Each tip is stored by its own request, sent together, so the server may keep either one last.
        Assert.True(GameTools.Player.ToolTipsNeeded[(int)NetworkPlayer.ToolTips.BossSkillButton]);
        Assert.True(GameTools.Player.ToolTipsNeeded[(int)NetworkPlayer.ToolTips.BossUltimateButton]);
    }

    /// <summary>
    /// The boss tutorial's walkthrough, played by taps, for the logged-in player past the map tutorial who has beaten the
    /// boss of the day (through the game's calls) and owns the cannon it has him fit: the workshop, the cannon fitted,
    /// upgraded and equipped, the test fight (step 3, then 4) and, back in the hub, its end (step 5), whose hints he reads;
    /// the workshop it leaves open with its buttons given back.
    /// </summary>
    internal static BossWorkShopRoot BossWalkthrough()
    {
        Online.Update(("tutorial_step", 50));
        NetworkWrapper.Instance.BossVictory(null);
        Online.SetData("ToolTipsId", 0);
        NetworkWrapper.Instance.CollectCard("821", 0);
        new GameObject("ShopInfos").AddComponent<ShopInfo>();
        RunUntil(() => ShopInfo.Instance.IsReady, 10);
        LevelCreation hub = Hub(BossWorkshop());
        PauseButtonValider valider = MetaJobTests.HandRoot();
        TutoMacroManager tutoManager = TutoButtons();
        BossTuto tuto = BossTutoButtons(hub);
        GameObject workshopLock = tuto.WorkshopButton.GetComponent<BossWorkshopButton>().Lock;
        RunUntil(() => GameTools.Player != null && !workshopLock.activeSelf, 10);
        Assert.False(workshopLock.activeSelf);
        int hintFrames = 0;
        bool tested = false;
        float end = Time.time + 120;
        while (!tested && Time.time < end)
        {
            EngineLoop.Step();
            System.Threading.Thread.Sleep(1);
            TapNews();
            if (tutoManager.TutoTextDrawer != null && tutoManager.TutoTextDrawer.IsPaused)
            {
                // The player reads each hint, then validates it.
                if (++hintFrames > 90)
                {
                    valider.OnClick();
                    hintFrames = 0;
                }
                continue;
            }
            if (!TutoMacroManager.WaitPlayerInput)
                continue;
            GameObject opened = GameObject.Find("BossWorkshop(Clone)");
            if (opened == null)
            {
                tuto.WorkshopButton.SendMessage("OnPress", true);
                continue;
            }
            BossWorkShopRoot workshop = opened.GetComponent<BossWorkShopRoot>();
            ModuleUpgradeRoot upgrades = workshop.UpgradeRoot.GetComponent<ModuleUpgradeRoot>();
            BossButtonRoot buttons = workshop.ButtonRoot.GetComponent<BossButtonRoot>();
            if (buttons.TestButton.enabled && workshop.ButtonRoot.activeSelf && GameTools.Player.BossTutoStep == 3)
            {
                workshop.TestBoss();
                tested = true;
            }
            else if (workshop.EquipeButton.activeSelf && workshop.PreviewPanel.activeSelf)
                workshop.EquipeButton.GetComponent<EquipeModuleButton>().OnClic();
            else if (upgrades.Upgrade01.GetComponent<UIButton>().enabled)
                upgrades.Upgrade01.OnClic();
            else if (hub.State == LevelCreation.LevelCreationState.Normal && workshop.Inventory.gameObject.activeSelf)
                workshop.Inventory.GetModule(821, ModuleType.SHORT).GetComponent<ModuleSelector>().OnSingleClick();
        }
        Assert.True(tested);

        // The test fight: the Loading scene's screen loads the boss level, whose trigger brings the boss down.
        new GameObject("LoadingScreen").AddComponent<LoadingScreen>();
        RunUntil(() => Application.loadedLevelName == "BOSS", 10);
        BattleTests.BuildBossLevel();
        EngineLoop.RunSeconds(4f);
        BattleTests.TouchGround(new Vector3(0f, 0f, 30f));
        RunUntil(() => GameTools.Player.BossTutoStep == 4, 10);
        EngineLoop.RunSeconds(5f);
        BattleTests.TouchGround(new Vector3(0f, 0f, 14f));
        RunUntil(() => Application.loadedLevelName == "Loading", 60);
        new GameObject("LoadingScreen").AddComponent<LoadingScreen>();
        RunUntil(() => Application.loadedLevelName == "CreationMap", 10);

        // Back in the hub, the tutorial's end.
        Hub(BossWorkshop());
        valider = MetaJobTests.HandRoot();
        UILabel text = GameObject.Find("TutoTxt").GetComponent<UILabel>();
        new GameObject("TutoMacro").AddComponent<TutoMacroManager>().MissionsButton = new GameObject("MissionsButton");
        BossTutoButtons();
        RunUntil(() => GameObject.Find("BossWorkshop(Clone)") != null, 30);
        BossWorkShopRoot ended = GameObject.Find("BossWorkshop(Clone)").GetComponent<BossWorkShopRoot>();
        RunUntil(() => !ended.CloseButton.activeSelf, 5);
        Assert.False(ended.ButtonRoot.GetComponent<BossButtonRoot>().TestButton.enabled);
        foreach (string hint in new[] { "Tuto_81_1", "Tuto_82", "Tuto_83" })
        {
            RunUntil(() => text.OriginalText == hint, 10);
            Assert.Equal(hint, text.OriginalText);
            EngineLoop.Run(90);
            valider.OnClick();
        }
        RunUntil(() => ended.CloseButton.activeSelf, 10);
        return ended;
    }

    /// <summary>The player's next session: the hub, whose workshop button he taps: the workshop it opens.</summary>
    internal static BossWorkShopRoot NextSessionWorkshop()
    {
        Application.LoadLevel("CreationMap");
        EngineLoop.Run(1);
        GameTools.Player = Stored();
        LevelCreation hub = Hub(BossWorkshop());
        return OpenWorkshop(hub, BossTutoButtons(hub));
    }

    /// <summary>
    /// The map tutorial of a player whom the scoring tutorial left at step 14 tells him of
    /// the map and gives the hub's buttons back (step 15); the first achievement reward he
    /// collects is the success it waits for: at his next hub visit it tells of it (Tuto_67,
    /// Tuto_68) and ends (step 17), and the boss of the day is his at the next pull.
    /// </summary>
    [Fact]
    public void MapTutorialRunsToItsEndOnceAnAchievementIsCollected()
    {
        // What the earlier scenes left: step 13, a key and his first area, whose training he lost;
        // the scoring scene is loaded over the battle.
        Account("Rookie", 3);
        Online.Update(("tutorial_step", 13));
        Online.SetData("Keys", 1);
        NetworkWrapper.Instance.UpdatePlayerMap(string.Empty, Online.Node("map_informations", "{\"1\":{\"difficulty\":1,\"items\":[]}}"));
        NetworkWrapper.Instance.PullPlayer("Rookie", GameTools.GetPlayerHash(), (state, node) => GameTools.Player = new NetworkPlayer("Rookie", node));
        RunUntil(() => GameTools.Player != null, 10);
        LevelAttack.StartNewAttack();
        ClassicGameplay.BossModeActive = ClassicGameplay.BossModeState.None;
        LevelAttack.PlayerToAttack = GameTools.Player;
        LevelAttack.AttackedMapIDs.Add(0);
        ScoringLevel.SetMaxAreaCount(1);
        CommonLoader.ItemInfos = new ItemInfos[] { new ItemInfos { MicroItem = CommonLoader.SpecialItem.Turret, UpgradeIndex = 0 } };
        BattleTests.BuildBattleScene(Vector3.zero, new Vector3(18f, 0f, 0f));
        RunUntil(() => ClassicGameplay.Instance.State == ClassicGameplay.GameState.GameOver && FireWorksManager.Instance == null, 60);
        ScoringLevel scoring = BattleTests.BuildScoringScene();
        scoring.Chest.AddComponent<SpriteAnimable>().Animations = new List<SpriteAnimableAnimation>();
        Child(scoring.Chest, "ChestSprite").AddComponent<UISprite>();
        scoring.Recommendation.gameObject.AddComponent<SpriteAnimable>().Animations = new List<SpriteAnimableAnimation>();
        scoring.QuitButton.AddComponent<UIButton>().onClick.Add(new EventDelegate(scoring, "OnScoringLevelOK"));
        // The scoring scene's root with its camera, the rewards the tutorial's hand points at, and the tutorial.
        GameObject scoringRoot = new GameObject("ScoringRoot");
        Child(scoringRoot, "Camera").AddComponent<Camera>();
        scoring.transform.parent = scoringRoot.transform;
        foreach (string reward in new[] { "Medals/Medal", "XP/XP", "Elo/Elo" })
        {
            Child(Child(scoring.MedalsContainer, reward.Split('/')[0]), reward.Split('/')[1]);
        }
        Child(scoringRoot, "Tuto").AddComponent<TutoMacroManagerScoring>();
        PauseButtonValider valider = MetaJobTests.HandRoot();
        ReadPages(valider, "Tuto_34", "Tuto_35", "Tuto_36", "Tuto_37");
        RunUntil(() => GameTools.Player.TutorialStep == 14, 10);
        Assert.Equal(14, Stored().TutorialStep);

        // The chest, opened with the key, gives the quit button back, whose tap leads to the hub.
        RunUntil(() => scoring.Chest.collider.enabled, 10);
        scoring.Chest.SendMessage("OnPress", true);
        RunUntil(() => scoring.QuitButton.activeSelf, 10);
        scoring.QuitButton.SendMessage("OnPress", true);
        RunUntil(() => Application.loadedLevelName == "Empty_Scene", 10);
        new GameObject("EmptyScene").AddComponent<EmptySceneControler>();
        RunUntil(() => Application.loadedLevelName == "CreationMap", 10);
        LevelCreation hub = Hub();
        valider = MetaJobTests.HandRoot();
        TutoMacroManager tutoManager = TutoButtons();
        ReadPages(valider, "Tuto_38", "Tuto_39", "Tuto_40", "Tuto_41", "Tuto_42", "Tuto_43", "Tuto_44");
        RunUntil(() => GameTools.Player.TutorialStep == 15, 10);
        Assert.Equal(15, Stored().TutorialStep);
        RunUntil(() => tutoManager.AttackButton.collider.enabled, 5);
        Assert.True(MacroLevelCommon.Instance.Areas[0].TrainingButton.GetComponent<UIButton>().isEnabled);

        // The achievements button, as the scene wires it: the player opens the panel and collects
        // the reward of an unlocked achievement.
        tutoManager.SuccesButton.GetComponent<UIButton>().onClick.Add(new EventDelegate(hub, "ShowSucces"));
        SuccesManagerUI succes = hub.PanelSucces.GetComponent<SuccesManagerUI>();
        RunUntil(() => hub.AnimationEnded && hub.State == LevelCreation.LevelCreationState.Normal, 10);
        tutoManager.SuccesButton.SendMessage("OnPress", true);
        tutoManager.SuccesButton.SendMessage("OnPress", false);
        SuccessUIContainer row = null;
        RunUntil(() => (row = Array.Find(hub.PanelSucces.GetComponentsInChildren<SuccessUIContainer>(), r => r.RewardButton.gameObject.activeInHierarchy)) != null, 10);
        Assert.NotNull(row);
        row.RewardButton.SendMessage("OnPress", true);
        row.RewardButton.SendMessage("OnPress", false);
        RunUntil(() => m_server.Players.Find("Rookie")["tutorial_step"].GetValue<int>() == 16, 10);
        Assert.Equal(16, Stored().TutorialStep);
        succes.CloseButton.SendMessage("OnPress", true);
        RunUntil(() => !LevelCreationSubMenus.MenuActivated && hub.AnimationEnded, 10);

        // The player's next hub visit: a trip to the Colour War map and back.
        LaunchColourWar(hub);
        ColorWarScene colourWar = UnityEngine.Object.FindObjectOfType<ColorWarScene>();
        GameObject back = Button(Child(colourWar.gameObject, "BackToCreation"), colourWar, "Back");
        EngineLoop.Run(1);
        back.SendMessage("OnPress", true);
        RunUntil(() => Application.loadedLevelName == "Loading", 10);
        new GameObject("LoadingScreen").AddComponent<LoadingScreen>();
        RunUntil(() => Application.loadedLevelName == "CreationMap", 10);
        hub = Hub();
        valider = MetaJobTests.HandRoot();
        TutoButtons();
        ReadPages(valider, "Tuto_67", "Tuto_68");
        Assert.Equal(17, GameTools.Player.TutorialStep);
        // The boss tutorial's step 1, from which the hub's daily boss button is unlocked.
        NetworkPlayer next = Stored();
        Assert.Equal(17, next.TutorialStep);
        Assert.Equal(1, next.BossTutoStep);
    }

    /// <summary>The player reads each page of the tutorial's text as it comes, then taps its validate button.</summary>
    private static void ReadPages(PauseButtonValider valider, params string[] pages)
    {
        UILabel text = valider.transform.parent.Find("BG/TutoTxt").GetComponent<UILabel>();
        foreach (string page in pages)
        {
            RunUntil(() => text.OriginalText == page, 30);
            Assert.Equal(page, text.OriginalText);
            EngineLoop.Run(90);
            valider.OnClick();
        }
    }

    /// <summary>The hub's map tutorial with the buttons it locks and unlocks.</summary>
    private static TutoMacroManager TutoButtons()
    {
        TutoMacroManager tutoManager = new GameObject("TutoMacro").AddComponent<TutoMacroManager>();
        foreach (string name in new[] { "Option", "Attack", "Succes", "Collec", "Debrief", "Shop", "TechTree", "GridInventory", "Ranking", "Missions", "FreeBooster", "Workshop", "ChallengeButton" })
        {
            GameObject button = new GameObject(name + "Button");
            button.AddComponent<UIButton>();
            button.AddComponent<BoxCollider>();
            typeof(TutoMacroManager).GetField(name == "GridInventory" ? name : name + "Button").SetValue(tutoManager, button);
        }
        tutoManager.AttackButton.AddComponent<TweenScale>();
        tutoManager.CollecButton.AddComponent<CollectionButtonEnabler>();
        return tutoManager;
    }

    /// <summary>The hub's workshop prefab, with the parts its tutorial reads.</summary>
    internal static GameObject BossWorkshop()
    {
        BossWorkShopRoot workshop = MetaJobTests.Workshop();
        GameObject go = workshop.gameObject;
        go.SetActive(false);
        go.AddComponent<UIPanel>();
        Child(go, "SlidingPart").AddComponent<UIPanel>();
        workshop.CloseButton = Child(go, "Close");
        workshop.ButtonRoot = Child(go, "Buttons");
        workshop.RightPanel = Child(go, "RightPanel");
        workshop.RightPanel.AddComponent<UIPanel>();
        workshop.PreviewPanel = Child(go, "PreviewPanel");
        workshop.BossRealViewBG = Child(go, "BossRealViewBG");
        workshop.UpgradeRoot = workshop.ModuleRoot.UpgradeRoot.gameObject;
        BossButtonRoot buttons = workshop.ButtonRoot.AddComponent<BossButtonRoot>();
        buttons.TestButton = Child(workshop.ButtonRoot, "Test").AddComponent<UIButton>();
        buttons.ActiveButton = Child(workshop.ButtonRoot, "Active").AddComponent<UIButton>();
        return go;
    }

    /// <summary>The player taps the hub's workshop button once the hub is idle and the button unlocked: the workshop it opens.</summary>
    internal static BossWorkShopRoot OpenWorkshop(LevelCreation hub, BossTuto tuto)
    {
        RunUntil(() => hub.AnimationEnded && !tuto.WorkshopButton.GetComponent<BossWorkshopButton>().Lock.activeSelf, 30);
        tuto.WorkshopButton.SendMessage("OnPress", true);
        RunUntil(() => GameObject.Find("BossWorkshop(Clone)") != null, 10);
        return GameObject.Find("BossWorkshop(Clone)").GetComponent<BossWorkShopRoot>();
    }

    /// <summary>
    /// The hub's boss tutorial with the workshop and daily boss buttons it locks and unlocks; a tap on the workshop's
    /// opens it in the hub.
    /// </summary>
    internal static BossTuto BossTutoButtons(LevelCreation hub = null)
    {
        GameObject go = new GameObject("BossTuto");
        go.SetActive(false);
        BossTuto tuto = go.AddComponent<BossTuto>();
        tuto.WorkshopButton = Button(Child(go, "ButtonWorkshop"), hub, "ShowWorkShop");
        BossWorkshopButton workshop = tuto.WorkshopButton.AddComponent<BossWorkshopButton>();
        workshop.InventoryPanel = Child(tuto.WorkshopButton, "Inventory").AddComponent<UIPanel>();
        workshop.ToneSprite = Child(tuto.WorkshopButton, "Tone").AddComponent<UISprite>();
        workshop.RightArrow = Child(tuto.WorkshopButton, "RightArrow");
        workshop.Lock = Child(tuto.WorkshopButton, "Lock");
        tuto.DailyBossButton = Child(go, "ButtonDailyBoss");
        BossChallengeButton challenge = tuto.DailyBossButton.AddComponent<BossChallengeButton>();
        Button(tuto.DailyBossButton, challenge, "ChallengeBoss");
        challenge.PastilleRoot = Child(tuto.DailyBossButton, "Pastille");
        challenge.DailyBossNormalButton = Child(tuto.DailyBossButton, "Normal");
        challenge.DailyBossRetryButton = Child(tuto.DailyBossButton, "Retry");
        challenge.DailyBossWaitButton = Child(tuto.DailyBossButton, "Wait");
        challenge.DailyBossWaitTime = Child(tuto.DailyBossButton, "WaitTime").AddComponent<UILabel>();
        challenge.DailyBossRetryPriceLabel = Child(tuto.DailyBossButton, "RetryPrice").AddComponent<UILabel>();
        challenge.LockObject = Child(tuto.DailyBossButton, "LockObject");
        go.SetActive(true);
        return tuto;
    }

    /// <summary>
    /// A level reached with a territory bonus makes the hub wait for a territory; a tap on
    /// a free territory's lock builds it at its lowest difficulty and, once confirmed, the map is
    /// saved with it.
    /// </summary>
    [Fact]
    public void LevelUpWithATerritoryBonusClaimsTheTappedTerritory()
    {
        Account("Bob", 3);
        Online.Update(("tutorial_step", 50));
        NetworkWrapper.Instance.UpdatePlayerXP(1, 140, null);
        NetworkWrapper.Instance.UpdatePlayerMap(string.Empty, Online.Node("map_informations", "{\"1\":{\"difficulty\":1,\"items\":[]}}"));
        // The battle just won left its XP to add.
        ScoringLevel.XPToAdd = 20;
        LevelCreation hub = Hub();
        // The level-up banner shows the new level, then the soldier's new stats; both are gone before the choice.
        RunUntil(() => GameObject.Find("LevelUpFeedback") != null, 30);
        Assert.Equal("2", GameObject.Find("LevelUpFeedback").GetComponent<LevelUpFeedbackManager>().LevelLabelsArray[0].text);
        RunUntil(() => GameObject.FindObjectOfType<NewStatsPanel>() != null, 10);
        Assert.Equal("+ 20", GameObject.FindObjectOfType<NewStatsPanel>().LabelLifeBonus.text);
        RunUntil(() => hub.WaitingAreaExtension && !hub.AnimationPlaying, 30);
        Assert.Equal(LevelCreation.LevelCreationState.ChooseTerritory, hub.State);
        Assert.Equal(2, GameTools.Player.Level);
        Assert.Null(GameObject.Find("LevelUpFeedback"));
        Assert.Null(GameObject.FindObjectOfType<NewStatsPanel>());

        GameObject.Find("Level4").transform.Find("LockTerritory").SendMessage("OnClick");
        EngineLoop.RunSeconds(2);
        Assert.Equal(LevelCreation.LevelCreationState.ValidateTerritory, hub.State);
        GameObject.Find("ButtonValidate(Clone)").SendMessage("OnClick");
        RunUntil(() => hub.AnimationEnded, 30);

        Assert.Equal(new[] { 1, 4 }, MacroLevelCommon.Instance.Areas.ConvertAll(a => a.AreaId));
        NetworkPlayer stored = Stored();
        Assert.Equal(1, new MapDescription(stored.LevelDescription).GetArea(4).Difficulty);
        Assert.Equal(2, stored.Level);
    }

    /// <summary>
    /// In the difficulty picker of an area, a locked difficulty is bought (money taken,
    /// difficulty owned on the server), the next one refused while the prisms do not cover it,
    /// and the bought one validated: the area is rebuilt at that difficulty and the map saved; the
    /// currency shop offered for the prisms is declined by its No, and taken by its Yes.
    /// </summary>
    [Fact]
    public void DifficultyIsBoughtTheNextRefusedWithoutThePrismsAndTheAreaRebuiltAtTheBoughtOne()
    {
        Account("Bob", 3);
        Online.Update(("tutorial_step", 50), ("money", 250), ("territories", "{\"1\":\"1\"}"));
        NetworkWrapper.Instance.UpdatePlayerMap(string.Empty, Online.Node("map_informations", "{\"1\":{\"difficulty\":1,\"items\":[]}}"));
        NetworkWrapper.Instance.UpdatePlayerXP(5, 0, null);
        LevelCreation hub = Hub();
        // At level 5 the tree unlocks its daily quests node, which opens the difficulty choice: the
        // area gets its picker, and the daily quests button shows.
        RunUntil(() => hub.AnimationEnded && MacroLevelCommon.Instance.Areas[0].DifficultySelector != null, 30);
        EngineLoop.Run(2);
        Assert.True(hub.DailyQuestButton.activeSelf);

        GameObject picker = MacroLevelCommon.Instance.Areas[0].DifficultySelector;
        picker.transform.Find("Opener").SendMessage("OnClick");
        EngineLoop.RunSeconds(1);
        Assert.Equal(LevelCreation.LevelCreationState.ChooseDifficulty, hub.State);
        picker.transform.Find("Star2").SendMessage("OnClick");
        EngineLoop.RunSeconds(1);
        GameObject price = picker.transform.Find("TerritoryPrice").gameObject;
        Assert.Equal("200", price.transform.Find("text").GetComponent<UILabel>().text);
        price.SendMessage("OnClick");
        Assert.Equal(50, (int)GameTools.Player.Money);
        Assert.True(GameTools.Player.OwnTerritoryDifficulty(1, 2));

        // The next one costs 5 prisms, which the player does not have: refused; the currency shop offered is declined by its No.
        picker.transform.Find("Star3").SendMessage("OnClick");
        EngineLoop.RunSeconds(1);
        Assert.Equal("5", price.transform.Find("text").GetComponent<UILabel>().text);
        price.SendMessage("OnClick");
        Assert.True(price.collider.enabled);
        Assert.False(GameTools.Player.OwnTerritoryDifficulty(1, 3));
        EngineLoop.Run(1);
        GameObject.Find("Popup").transform.Find("No").SendMessage("OnPress", true);
        EngineLoop.Run(1);
        Assert.Null(GameObject.Find("OpenShopCurrencyPack"));

        picker.transform.Find("Star2").SendMessage("OnClick");
        EngineLoop.RunSeconds(1);
        picker.transform.Find("Validate").SendMessage("OnClick");
        RunUntil(() => hub.State == LevelCreation.LevelCreationState.Normal, 5);
        EngineLoop.RunSeconds(1);
        Assert.Equal(2, MacroLevelCommon.Instance.Areas[0].SubId);
        NetworkPlayer stored = Stored();
        Assert.Equal(50, (int)stored.Money);
        Assert.True(stored.OwnTerritoryDifficulty(1, 2));
        Assert.Equal(2, new MapDescription(stored.LevelDescription).GetArea(1).Difficulty);

        // Short of the prisms again, the player takes the offer: the shop opens.
        ShopRootUI shop = PurchaseTests.ShopRoot();
        picker.transform.Find("Opener").SendMessage("OnClick");
        EngineLoop.RunSeconds(1);
        picker.transform.Find("Star3").SendMessage("OnClick");
        EngineLoop.RunSeconds(1);
        price.SendMessage("OnClick");
        EngineLoop.Run(1);
        GameObject.Find("Popup").transform.Find("Yes").SendMessage("OnPress", true);
        EngineLoop.RunSeconds(1);
        Assert.True(shop.Grey.GetComponent<UISprite>().enabled);
        Assert.Null(GameObject.Find("OpenShopCurrencyPack"));
    }

    /// <summary>
    /// The attack scene shows the defender's map, picks the area to attack and drops the
    /// paratrooper; the attack button (pressed, not on release) hands the area's defences, tile by
    /// tile, to the battle and asks for its scene.
    /// </summary>
    [Fact]
    public void AttackButtonHandsTheAttackedAreasDefencesToTheBattle()
    {
        // Green's map, as the server's data holds it: area 1 at difficulty 2, a turret on tile 3.
        Account("Bob", 3);
        Online.Update(("tutorial_step", 14));
        LevelAttack attack = AttackScene("Green");
        RunUntil(() => attack.Started, 10);
        EngineLoop.RunSeconds(10);
        Assert.Equal(new List<int> { 1 }, LevelAttack.AttackedMapIDs);

        GameObject button = GameObject.Find("ButtonAttack");
        button.SendMessage("OnPress", false);
        Assert.False(attack.Attacking);
        button.SendMessage("OnPress", true);
        RunUntil(() => Application.loadedLevelName == "VersusScene", 10);

        Assert.Equal("VersusScene", Application.loadedLevelName);
        Assert.Equal(1, CommonLoader.TerritoryID);
        Assert.Equal("Turret", CommonLoader.ItemInfos[3].DisplayName);
        Assert.Null(CommonLoader.ItemInfos[5]);
        Assert.Equal("Level_Easy_0", VersusScene.SceneToLoad);
        Assert.Equal(1, VersusScene.VersusToLoad);
    }

    /// <summary>
    /// The war diary's replay button opens the stored attack in the attack scene, which
    /// plays it on the map as it was attacked (the bonus soldiers, a soldier lost to an enemy, the
    /// turret on tile 5 destroyed, the turret on tile 3's shots, after which it goes back to its
    /// tile), to the defender's victory; a revenge tap meanwhile is refused.
    /// </summary>
    [Fact]
    public void ReplayButtonPlaysTheStoredAttackOnTheMapAsItWasAttacked()
    {
        // Two bonus soldiers, a soldier lost to an enemy, the turret on tile 5 destroyed, a soldier
        // lost to the turret on tile 3, then the attacker's game over.
        DebriefItem row = WarDiaryRow(false, "5@1 2 0.1@0 1 0.2@5 0 5 0.3@4 1 3 0.4@12 0 0.9@#");
        row.transform.Find("ButtonShowReplay").SendMessage("OnPress", true);
        row.RevengeButton.SendMessage("OnPress", true);
        LevelAttack attack = ReplayScene();
        Assert.True(LevelAttack.ReplayMode);
        Assert.Equal("Green", LevelAttackReplay.PlayerAttacker);
        Assert.Null(LevelAttack.PlayerToAttack);
        // The counts that the attacker's soldier shows as the replay goes on.
        List<string> counts = new List<string>();
        RunUntil(() =>
        {
            GameObject soldier = GameObject.Find("MacroSoldier(Clone)");
            string count = soldier == null ? null : soldier.transform.Find("Quantity").GetComponent<UILabel>().text;
            if (count != null && (counts.Count == 0 || counts[counts.Count - 1] != count))
            {
                counts.Add(count);
            }
            return attack.VictorySprite.activeSelf;
        }, 30);

        Assert.True(attack.VictorySprite.activeSelf);
        Assert.Equal(new[] { "9", "10", "11", "10", "9", "0" }, counts);
        // The enemy who shot the soldier, and the mark where he appeared, are gone.
        Assert.Null(GameObject.Find("ReplaySoldier(Clone)"));
        Assert.Null(GameObject.Find("ReplayCross(Clone)"));
        Assert.False(attack.GameOverSprite.activeSelf);
        AreaBehavior area = MacroLevelCommon.Instance.Areas[0];
        Assert.Equal(1, area.AreaId);
        Assert.Equal("Turret", area.GetTileMacro(3).GetItem().ItemInfos.DisplayName);
        Assert.Null(area.GetTileMacro(5).GetItem());
    }

    /// <summary>
    /// The replay of an attack that took the area past its boss shows the boss fight, the
    /// boss destroyed by the attacker and his allies, then the area taken.
    /// </summary>
    [Fact]
    public void ReplayOfAnAttackThatBeatTheBossShowsItDestroyedAndTheAreaTaken()
    {
        // The area's boss, its fight, two soldiers lost to it, then the attacker's victory.
        DebriefItem row = WarDiaryRow(true, "4@13 0 0.1@14 0 0.2@0 2 0.5@11 0 0.9@#");
        row.transform.Find("ButtonShowReplay").SendMessage("OnPress", true);
        LevelAttack attack = ReplayScene();
        RunUntil(() => attack.GameOverSprite.activeSelf, 60);

        Assert.True(attack.GameOverSprite.activeSelf);
        Assert.False(attack.VictorySprite.activeSelf);
        Assert.True(attack.BossSlot == null);
        Assert.False(MacroLevelCommon.Instance.Areas[0].GetTileMacro(3).GetItem().gameObject.activeSelf);
    }

    /// <summary>
    /// The war diary's revenge button fetches the attacker and starts an attack on him,
    /// after which no second revenge on him is offered.
    /// </summary>
    [Fact]
    public void RevengeButtonStartsAnAttackOnTheAttacker()
    {
        DebriefItem row = WarDiaryRow(true, "0@#");
        Assert.True(row.RevengeButton.activeSelf);
        row.RevengeButton.SendMessage("OnPress", true);
        RunUntil(() => LevelAttack.PlayerToAttack != null, 10);
        EngineLoop.RunSeconds(1);

        Assert.Equal("Green", LevelAttack.PlayerToAttack.Name);
        Assert.Equal(1, LevelAttack.PlayerToAttack.ColorID);
        Assert.True(ScoringLevel.IsRevenge);
        Assert.False(LevelAttack.ReplayMode);
        Assert.False(GameTools.Player.RevengeAvailable(2));
    }

    /// <summary>
    /// The attack scene that a replay button's tap loads, with the Loading scene added for the load (it holds the
    /// loading screen).
    /// </summary>
    private static LevelAttack ReplayScene()
    {
        EngineLoop.RunSeconds(2);
        new GameObject("LoadingScreen").AddComponent<LoadingScreen>().Root = new GameObject("LoadingRoot");
        RunUntil(() => Application.loadedLevelName == "LevelAttack", 10);
        return AttackScene(null);
    }

    /// <summary>
    /// The hub of a player whom Green attacked while he was away, and the row of that attack in the
    /// war diary.
    /// </summary>
    private DebriefItem WarDiaryRow(bool attackerWon, string history)
    {
        Account("Bob", 3);
        AttackedWithItsMap("No_Destruction", attackerWon, history);
        // He has seen the hub's tips, the war diary's among them.
        Online.SetData("ToolTipsId", 0);
        LevelCreation hub = Hub();
        RunUntil(() => hub.AnimationEnded, 30);
        GameObject.Find("ButtonDebrief").SendMessage("OnPress", true);
        // The diary opens, its list shown a second later.
        RunUntil(() => false, 2);
        return hub.DebriefItemsParent.GetComponentInChildren<DebriefItem>();
    }

    /// <summary>
    /// Online: the hub's Colour War button opens the colour cards, which show one stored
    /// player of each other colour; the player's own colour offers none, and a tap on another
    /// colour's card starts the attack on its player.
    /// </summary>
    [Fact]
    public void ColourCardTappedStartsTheAttackOnThatColoursPlayer()
    {
        Account("Bob", 3);
        Online.Update(("tutorial_step", 50));
        ColorWarButton[] cards = LaunchColourWar();
        RunUntil(() => cards[1].Player != null, 10);
        Assert.Null(cards[3].Player);
        Assert.False(cards[3].collider.enabled);
        Assert.Equal("Green", cards[1].NameLabel.text);
        Assert.Equal("Blue", cards[0].NameLabel.text);

        cards[1].OnClick();
        // The LevelAttack scene, added by the loader, has its root.
        new GameObject("LevelAttackRoot");
        RunUntil(() => LevelAttack.PlayerToAttack != null, 10);

        Assert.Equal("Green", LevelAttack.PlayerToAttack.Name);
        Assert.Equal(ColorTool.GetColorFromIndex(1), GameTools.EnemyColor);
        Assert.Empty(LevelAttack.AttackedMapIDs);
        Assert.Single(new MapDescription(LevelAttack.PlayerToAttack.LevelDescription).AreasDescription);
    }

    /// <summary>
    /// Offline: the colour cards show the offline opponents, none of the player's own
    /// colour; a level 1 player meets the first three at level 1.
    /// </summary>
    [Fact]
    public void ColourWarCardsShowTheOfflineOpponentsButNotThePlayersOwnColour()
    {
        OfflineVersion.IsOffline = true;
        try
        {
            Account("Bob", 5);
            ColorWarButton[] cards = LaunchColourWar();
            RunUntil(() => cards[1].Player != null, 10);

            Assert.Null(cards[5].Player);
            Assert.Equal("Green", cards[1].NameLabel.text);
            Assert.Equal("500", cards[1].EloLabel.text);
            Assert.Equal("lvl : 13", cards[1].LevelLabel.text);
            Assert.Equal(1763, (int)cards[1].Player.Money);
            Assert.Equal("Blue", cards[0].NameLabel.text);
            Assert.Equal(0, cards[0].Player.ColorID);
            Assert.Equal("Pink", cards[3].NameLabel.text);
            Assert.Equal("lvl : 1", cards[3].LevelLabel.text);
            Assert.Equal("lvl : 1", cards[4].LevelLabel.text);
            Assert.True(cards[1].NameLabel.transform.parent.gameObject.activeSelf);
        }
        finally
        {
            OfflineVersion.IsOffline = false;
        }
    }

    /// <summary>
    /// The hub, whose Colour War button the player taps once it is idle; then the ColorWarSelection
    /// scene that it loads: its loader, the transition's hexagons, the season container and the six
    /// colour cards.
    /// </summary>
    private static ColorWarButton[] LaunchColourWar(LevelCreation hub = null)
    {
        hub = hub ?? Hub();
        RunUntil(() => hub.AnimationEnded, 30);
        GameObject.Find("ButtonLaunchColorWar").SendMessage("OnPress", true);
        RunUntil(() => Application.loadedLevelName == "ColorWarSelection", 10);

        GameObject root = new GameObject("ColorWarSelectionRoot");
        SceneManager loader = root.AddComponent<SceneManager>();
        Child(root, "Camera").AddComponent<UICamera>();
        GameObject container = Child(root, "ColorWarContainer");
        container.SetActive(false);
        ColorWarScene scene = root.AddComponent<ColorWarScene>();
        scene.TransitionHexaParent = Child(root, "TransitionHexa");
        scene.ContainerColorWar = container;
        // The Colour War tutorial's popup, which a player new to the map is shown.
        scene.PrefabTutorial = new GameObject("ColorWarTutorial");
        scene.PrefabTutorial.SetActive(false);
        ColorwarContainer season = container.AddComponent<ColorwarContainer>();
        season.Couronne = Child(container, "Couronne");
        season.HomeRoot = Child(container, "Home");
        season.ScorePanel = Child(container, "Scores");
        season.InfoPanel = Child(container, "Info");
        season.LabelDateColorWar = Child(Child(container, "Date"), "Label").AddComponent<UILabel>();
        season.LabelDateNextTurn = Child(container, "NextTurn").AddComponent<UILabel>();
        season.ColorWarPathRoots = new ColorWarPathRoot[0];
        season.Scores = new ColorScoreUI[0];
        container.SetActive(true);
        ColorWarButton[] cards = new ColorWarButton[6];
        for (int i = 0; i < 6; i++)
        {
            GameObject go = Child(container, "Color0" + i);
            go.SetActive(false);
            go.AddComponent<BoxCollider>();
            ColorWarButton card = cards[i] = go.AddComponent<ColorWarButton>();
            card.ColorID = i;
            card.SceneLoader = loader;
            card.TintedSprites = new List<UISprite>();
            card.MyColorIndic = Child(go, "MyColor");
            card.Pastille = Child(Child(go, "Token"), "Pastille");
            card.Pastille.AddComponent<UISprite>();
            card.SpriteLeague = Child(go, "League").AddComponent<UISprite>();
            card.SpriteStars = new UISprite[0];
            card.ZoomDestination = Child(go, "Zoom");
            GameObject plate = Child(go, "Plate");
            card.NameLabel = Child(plate, "Name").AddComponent<UILabel>();
            card.EloLabel = Child(plate, "Elo").AddComponent<UILabel>();
            card.LevelLabel = Child(plate, "Level").AddComponent<UILabel>();
            go.SetActive(true);
        }
        return cards;
    }

    /// <summary>
    /// Offline: wins stored by three accounts go to the scores file; the hub's ranking
    /// button opens the panel on the player's league, which lists them in score order, the
    /// player's own row among them.
    /// </summary>
    [Fact]
    public void RankingListsTheStoredPlayersInScoreOrder()
    {
        OfflineVersion.IsOffline = true;
        try
        {
            CommonLoader.Instance.DifficultyIndex = 1;
            ScoringLevel.MapScoringData = new ScoringMicroData();
            foreach ((string name, int points) in new[] { ("Ann", 1500), ("Bea", 1800), ("Bob", 900) })
            {
                Account(name, 1);
                ScoringLevel.MapScoringData.TotalPoints = points;
                NetworkWrapper.Instance.StoreGame(new GameStoreDatas(true, 939, 944, new JSONClass(), string.Empty, 0, 0, new JSONClass()));
            }
            RankingPanelController ranking = OpenRanking();

            Assert.Equal(new[] { "Bea", "Ann", "Bob", null }, Names(ranking, 4));
            Assert.Equal("1800", ranking.Grid.transform.Find("Entry_001").GetComponent<RankingUIEntryContainer>().EloLabel.text);
            Assert.False(ranking.OutOfListPersoContainer.activeSelf);
            // The list's panel, faded out while the menu opened, is shown.
            Assert.Equal(1f, ranking.ListPanel.transform.parent.GetComponent<UIPanel>().alpha);
        }
        finally
        {
            ScoringLevel.MapScoringData = null;
            OfflineVersion.IsOffline = false;
        }
    }

    /// <summary>
    /// Online: the hub preloads each league's top list and rank curve through the Ladder
    /// calls; its ranking button opens the panel on the player's league, which lists its stored
    /// players in Elo order, the player's own row among them; the plate of a league with no
    /// players shows its (empty) list rather than waiting for it.
    /// </summary>
    [Fact]
    public void RankingOnlineListsTheLeaguesStoredPlayersInEloOrder()
    {
        // Each raised his Elo from 500 by a won game; the last one, the player, has read the tips.
        foreach ((string name, int colour, int elo) in new[] { ("Ann", 1, 1000), ("Bea", 1, 1150), ("Cid", 1, 850), ("Dan", 2, 900) })
        {
            Account(name, colour);
            Online.StoreGame(name, "Blue", true, elo - 500, 0, "{}", string.Empty, done => RunUntil(done, 10));
        }
        Online.Update(("tutorial_step", 50));
        Online.SetData("ToolTipsId", 0);
        RankingPanelController ranking = OpenRanking();
        RunUntil(() => ranking.Grid.transform.Find("Entry_001").GetComponent<RankingUIEntryContainer>().NameLabel.text == "Bea", 10);

        Assert.Equal(new[] { "Bea", "Ann", "Dan", "Cid", null }, Names(ranking, 5));
        Assert.Equal("900", ranking.Grid.transform.Find("Entry_003").GetComponent<RankingUIEntryContainer>().EloLabel.text);

        // The gold league has no players: its plate still shows its list.
        EngineLoop.RunSeconds(2);
        ranking.PlateLeague[2].OnClic();
        Assert.False(ranking.ListPanel.gameObject.activeSelf);
        RunUntil(() => ranking.ListPanel.gameObject.activeSelf, 10);
        Assert.True(ranking.ListPanel.gameObject.activeSelf);
    }

    /// <summary>
    /// The map's tips: a new player opening the ranking is shown the league tips page by
    /// page as he validates, their pastille removed and the tips stored as seen; opened again, the
    /// ranking shows none.
    /// </summary>
    [Fact]
    public void TipIsShownPageByPageOnceAndStoredAsSeen()
    {
        // A new player past the tutorial, with his first area; he has tips 0 to 4 still to show.
        Account("Reader", 5);
        Online.Update(("tutorial_step", 50));
        NetworkWrapper.Instance.UpdatePlayerMap(string.Empty, Online.Node("map_informations", "{\"1\":{\"difficulty\":1,\"items\":[]}}"));
        PauseButtonValider valider = MetaJobTests.HandRoot();
        UILabel text = GameObject.Find("TutoTxt").GetComponent<UILabel>();
        new GameObject("TutoMacro").AddComponent<TutoMacroManager>().MissionsButton = new GameObject("MissionsButton");
        RankingPanelController ranking = OpenRanking();
        RunUntil(() => text.OriginalText == "Tuto_54", 5);
        Assert.Null(GameObject.Find("LeaguePastilleRoot"));
        RunUntil(() => m_server.Players.Find("Reader")["data"]["ToolTipsId"]?.GetValue<int>() == 31 - 4, 5);
        Assert.Equal(31 - 4, m_server.Players.Find("Reader")["data"]["ToolTipsId"].GetValue<int>());
        foreach (string page in new[] { "Tuto_55", "Tuto_56" })
        {
            EngineLoop.Run(90);
            valider.OnClick();
            Assert.Equal(page, text.OriginalText);
        }
        EngineLoop.Run(90);
        valider.OnClick();
        Assert.False(valider.collider.enabled);

        // Closed, the ranking gives the hub back once its feedbacks have played; the button opens it again.
        ranking.CloseButton.SendMessage("OnPress", true);
        RunUntil(() => !LevelCreationSubMenus.MenuActivated && LevelCreation.Instance.AnimationEnded, 10);
        TapRanking();
        EngineLoop.RunSeconds(2);
        Assert.False(valider.collider.enabled);
    }

    /// <summary>The hub, idle, whose ranking button the player taps: the ranking panel it opens.</summary>
    private static RankingPanelController OpenRanking()
    {
        LevelCreation hub = Hub();
        RunUntil(() => hub.AnimationEnded, 30);
        return TapRanking();
    }

    /// <summary>The player taps the idle hub's ranking button: the ranking panel, which was shut and is now open.</summary>
    private static RankingPanelController TapRanking()
    {
        RankingPanelController ranking = LevelCreation.Instance.PanelRanking.GetComponent<RankingPanelController>();
        Assert.False(ranking.ListPanel.gameObject.activeInHierarchy);
        GameObject.Find("ButtonRanking").SendMessage("OnPress", true);
        RunUntil(() => ranking.ListPanel.gameObject.activeInHierarchy, 10);
        Assert.True(ranking.ListPanel.gameObject.activeInHierarchy);
        return ranking;
    }

    /// <summary>The names on the first rows of the ranking list (null for a row not shown).</summary>
    private static string[] Names(RankingPanelController ranking, int count)
    {
        string[] names = new string[count];
        for (int i = 0; i < count; i++)
        {
            Transform entry = ranking.Grid.transform.Find("Entry_00" + (i + 1));
            names[i] = entry.gameObject.activeSelf ? entry.GetComponent<RankingUIEntryContainer>().NameLabel.text : null;
        }
        return names;
    }

    /// <summary>
    /// At level 5 the tree's daily quests node shows the daily quests button, whose panel
    /// lists the day's quests with their progress: a tech node bought on the hub's tree completes
    /// its quest; the reward buttons of the quests done pay a key each, and the money and prisms,
    /// added once the panel is closed, are the player's once, at the next session too.
    /// </summary>
    [Fact]
    public void DailyQuestCompletedByProgressPaysItsRewardOnceCollected()
    {
        Account("Quester", 0);
        Online.Update(("tutorial_step", 50), ("money", 100));
        Online.SetData("ToolTipsId", 0);
        NetworkWrapper.Instance.UpdatePlayerXP(5, 0, null);
        // An earlier session of the day: its quests handed out, a won attack (M1028), one of two A grades (M1020).
        Stored();
        NetworkWrapper.Instance.UpdateDailyQuest("M1028", 1, (int)SuccesState.Unlocked, null);
        NetworkWrapper.Instance.UpdateDailyQuest("M1020", 1, (int)SuccesState.Locked, null);
        LevelCreation hub = Hub();
        RunUntil(() => hub.AnimationEnded && hub.DailyQuestButton.activeSelf, 30);
        Assert.True(hub.DailyQuestButton.activeSelf);

        // The tree opened, its node tapped and bought for all the player's money, the tree closed.
        GameObject.Find("ButtonTechtree").SendMessage("OnPress", true);
        Transform branch = GameObject.Find("TreeRoot").GetComponentInChildren<TechTreeBranch>(true).transform;
        GameObject node = branch.GetComponentInChildren<TechTreeGraphicNode>(true).gameObject;
        RunUntil(() => node.activeInHierarchy, 5);
        node.SendMessage("OnPress", true);
        node.SendMessage("OnPress", false);
        GameObject buy = branch.GetComponentInChildren<TechTreeNodeDescriptor>(true).NoGiftSprite.transform.Find("Button").gameObject;
        RunUntil(() => buy.activeInHierarchy, 5);
        buy.SendMessage("OnPress", true);
        Assert.Equal(0, (int)GameTools.Player.Money);
        GameObject.Find("TreeRoot").GetComponent<TechTreeSceneRoot>().CloseButton.SendMessage("OnPress", true);
        RunUntil(() => !LevelCreationSubMenus.MenuActivated, 5);

        hub.DailyQuestButton.SendMessage("OnPress", true);
        DailyQuestPanelControl panel = hub.PanelDailyQuest.GetComponent<DailyQuestPanelControl>();
        DailyQuestContainer[] rows = Array.ConvertAll(new[] { panel.QuestContainer1, panel.QuestContainer2, panel.QuestContainer3 }, r => r.GetComponent<DailyQuestContainer>());
        RunUntil(() => rows[2].DailyQuest != null, 5);
        EngineLoop.Run(1);
        Assert.Equal(new[] { "M1043", "M1020", "M1028" }, Array.ConvertAll(rows, r => r.Title.text));
        Assert.Equal("1/2", rows[1].ProgressLabel.text);
        Assert.False(rows[1].RewardButton.gameObject.activeSelf);
        Assert.True(rows[0].RewardButton.gameObject.activeSelf);

        // The tech node's quest (money) and the won attack's (prisms) collected.
        rows[0].RewardButton.SendMessage("OnPress", true);
        rows[2].RewardButton.SendMessage("OnPress", true);
        Assert.Equal(SuccesState.Completed, rows[0].DailyQuest.State);
        Assert.False(rows[0].RewardButton.gameObject.activeSelf);
        Assert.Equal("2", hub.KeyLabel.text);
        panel.CloseButton.SendMessage("OnPress", true);
        RunUntil(() => hub.MoneyLabel.text == "50" && hub.HardCurrencyLabel.text == "2", 10);
        Assert.Equal("50", hub.MoneyLabel.text);
        Assert.Equal("2", hub.HardCurrencyLabel.text);
        NetworkPlayer next = Stored();
        Assert.Equal(50, (int)next.Money);
        Assert.Equal(2, next.HardCurrency);
    }

    /// <summary>
    /// The attack scene (LevelAttack) with the MacroCommon scene it loads, as they wire it, against
    /// the stored player of that name, as the opponent choice leaves it.
    /// </summary>
    internal static LevelAttack AttackScene(string defender)
    {
        if (defender != null)
        {
            // The player that the hub left (with his collection), else as the server holds him.
            NetworkPlayer opponent = null, player = GameTools.Player;
            NetworkWrapper.Instance.GetPlayer(defender, (state, node) => opponent = new NetworkPlayer(node));
            if (player == null)
                NetworkWrapper.Instance.PullPlayer(GameTools.GetPlayerPseudo(), GameTools.GetPlayerHash(), (state, node) => player = new NetworkPlayer(GameTools.GetPlayerPseudo(), node));
            RunUntil(() => opponent != null && player != null, 10);
            GameTools.Player = player;
            LevelAttack.PlayerToAttack = opponent;
            LevelAttack.StartNewAttack();
        }

        MacroCommon();
        PlayerProgression progression = new GameObject("PlayerProgression").AddComponent<PlayerProgression>();
        progression.LevelInfos = new List<LevelInfos> { new LevelInfos { Level = 1, Xp = 0 }, new LevelInfos { Level = 2, Xp = 150 } };
        if (SuccesManager.Instance == null)
        {
            MetaJobTests.Succes();
        }
        GameObject uiRoot = new GameObject("Root_Gameplay");
        uiRoot.AddComponent<UIRoot>();
        GameObject front = new GameObject("Root_Front");
        front.AddComponent<UIRoot>();
        new GameObject("MainCamera") { tag = "MainCamera" }.AddComponent<Camera>();
        Child(uiRoot, "CameraUI").AddComponent<Camera>();
        Child(uiRoot, "UIContent");
        Child(uiRoot, "GameBoard");
        Child(uiRoot, "Masses");
        foreach (string name in new[] { "LabelPseudo_left", "LabelOpponent" })
        {
            Child(front, name).AddComponent<UILabel>();
        }
        foreach (string name in new[] { "LeagueAttack", "LeagueDef", "StarAtt_0", "StarAtt_1", "StarAtt_2", "StarDef_0", "StarDef_1", "StarDef_2" })
        {
            Child(front, name).AddComponent<UISprite>();
        }
        GameObject button = Child(front, "ButtonAttack");
        button.AddComponent<BoxCollider>();
        button.AddComponent<UIButton>();
        button.AddComponent<AssaultMicro>();

        GameObject scene = new GameObject("LevelAttack");
        scene.SetActive(false);
        scene.AddComponent<CreationCameraUpdater>();
        LevelAttack attack = scene.AddComponent<LevelAttack>();
        attack.MercenaryContainer = Child(front, "Mercenaries");
        attack.ReplayParent = Child(front, "Replay");
        GameObject window = Child(front, "WindowMercenary");
        window.AddComponent<UIPanel>();
        attack.MercenaryRoot = window.AddComponent<WindowMercenary>();
        attack.MercenaryRoot.MercsWindow = Child(window, "Window");
        GameObject mercenaryPanel = Child(attack.MercenaryContainer, "Panel");
        mercenaryPanel.AddComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 1200f, 200f);
        mercenaryPanel.AddComponent<UIDraggablePanel>();
        attack.MercenaryGrid = Child(Child(mercenaryPanel, "Clip"), "Grid");
        attack.MercenaryGrid.AddComponent<UIGrid>();
        attack.MercenarySelector = Resources.Load<GameObject>("Macro3/MercenarySelector");
        attack.BackgroundGrey = Child(front, "BackgroundGrey");
        WindowMercenary mercenaryWindow = attack.MercenaryRoot;
        mercenaryWindow.LabelTitle = Child(window, "Title").AddComponent<UILabel>();
        mercenaryWindow.LabelDescription = Child(window, "Description").AddComponent<UILabel>();
        mercenaryWindow.LabelPrice = Child(window, "Price").AddComponent<UILabel>();
        mercenaryWindow.LabelPriceRent = Child(window, "PriceRent").AddComponent<UILabel>();
        mercenaryWindow.SpriteMercenary = Child(window, "Mercenary").AddComponent<UITexture>();
        mercenaryWindow.SpriteMercenary.material = new Material(Shader.Find("Diffuse"));
        mercenaryWindow.SpriteMercenaryAvailable = Child(window, "Available");
        mercenaryWindow.SpriteMercenaryAvailable.AddComponent<UISprite>();
        mercenaryWindow.ButtonBuy = Child(window, "Buy");
        mercenaryWindow.ButtonRent = Child(window, "Rent");
        mercenaryWindow.ButtonValidate = Child(window, "Validate");
        mercenaryWindow.ButtonValidate.AddComponent<BoxCollider>();
        mercenaryWindow.ButtonValidate.AddComponent<MercenaryWindowValidate>();
        attack.PlayerFameRoot = Fame(front, "PlayerFame");
        attack.OpponentFameRoot = Fame(front, "OpponentFame");
        attack.LeftPlayerPanel = Panel(front, "Left");
        attack.RightPlayerPanel = Panel(front, "Right");
        attack.LeftPlayerELOLabel = Child(front, "LeftElo").AddComponent<UILabel>();
        attack.RightPlayerELOLabel = Child(front, "RightElo").AddComponent<UILabel>();
        attack.BossSlot = Child(uiRoot, "BossSlot");
        attack.BossSlot.AddComponent<UISprite>();
        Child(attack.BossSlot, "Icon").AddComponent<UISprite>();
        attack.TopPanel = Child(front, "TopPanel");
        attack.TopPanelView = Child(front, "TopPanelView");
        attack.BonusCWButton = Child(front, "BonusCW");
        attack.VictorySprite = Child(front, "Victory");
        attack.VictorySprite.SetActive(false);
        attack.GameOverSprite = Child(front, "GameOver");
        attack.GameOverSprite.SetActive(false);
        foreach (string name in new[] { "AnchorTop", "AnchorTopLeft", "AnchorTopRight" })
        {
            Child(front, name);
        }
        scene.SetActive(true);
        return attack;
    }

    /// <summary>
    /// The medals and title of a player in the attack scene.
    /// </summary>
    private static MacroMedalRoot Fame(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        go.SetActive(false);
        MacroMedalRoot fame = go.AddComponent<MacroMedalRoot>();
        fame.Medals = new List<UISprite> { Child(fame.gameObject, "Medal").AddComponent<UISprite>() };
        fame.TitleLabel = Child(fame.gameObject, "Title").AddComponent<UILabel>();
        fame.TitleSprite = Child(fame.gameObject, "TitleSprite").AddComponent<UISprite>();
        fame.GoldSprites = Child(fame.gameObject, "Gold");
        fame.PlatiniumSprites = Child(fame.gameObject, "Platinium");
        go.SetActive(true);
        return fame;
    }

    /// <summary>
    /// A player panel of the attack scene: XP bar, level and money.
    /// </summary>
    private static GameObject Panel(GameObject parent, string name)
    {
        GameObject panel = Child(parent, name);
        panel.AddComponent<UISlider>();
        Child(panel, "lvlTxt").AddComponent<UILabel>();
        Child(Child(panel, "WeakMoney"), "WeakMoneyLabel").AddComponent<UILabel>();
        return panel;
    }

    /// <summary>
    /// The player past the tutorial with his map (Map) and a stock of three turrets, whom Green (id 2, colour 1), or the
    /// stored player named, then attacked on it while he was away, as the attacker's game stores it.
    /// </summary>
    private static void AttackedWithItsMap(string destructions, bool attackerWon = true, string history = "0@#", string attacker = "Green", int attackerId = 2, int attackerColor = 1)
    {
        Online.Update(("tutorial_step", 50));
        NetworkWrapper.Instance.UpdatePlayerMap(string.Empty, Online.Node("map_informations", Map));
        NetworkWrapper.Instance.UpdatePlayerInventory(Online.Node("items", "{\"id0\":{\"count\":0},\"id1\":{\"count\":3}}"));
        string informations = "{\"name\":\"" + attacker + "\",\"id\":" + attackerId + ",\"color\":" + attackerColor + ",\"win\":\"" + (attackerWon ? "true" : "false") + "\",\"defender_score\":\"D\",\"attacker_step\":0,\"maps\":" + Map + ",\"map_attacked\":0,\"history\":\"" + history + "\"}";
        Online.StoreGame(attacker, "Bob", attackerWon, 10, -10, informations, destructions, done => RunUntil(done, 10));
    }

    /// <summary>
    /// An account made through the game's own call, as the creation screen makes it (name and hash
    /// kept in PlayerPrefs).
    /// </summary>
    private static void Account(string name, int color)
    {
        bool created = false;
        NetworkWrapper.Instance.OldCreateAccount(name, color, (state, node) =>
        {
            PlayerPrefs.SetString("Login", name);
            PlayerPrefs.SetString("Hash", node["security_hash"]);
            created = true;
        });
        RunUntil(() => created, 10);
    }

    /// <summary>
    /// The player as the server now stores him, pulled through the game's own call once the calls
    /// under way are answered.
    /// </summary>
    private static NetworkPlayer Stored()
    {
        RunUntil(() => false, 3);
        NetworkPlayer stored = null;
        NetworkWrapper.Instance.PullPlayer(GameTools.GetPlayerPseudo(), GameTools.GetPlayerHash(), (state, node) => stored = new NetworkPlayer(node));
        RunUntil(() => stored != null, 10);
        return stored;
    }

    /// <summary>The player taps away the news popup that the hub shows on entry, if it is up.</summary>
    private static void TapNews()
    {
        GenericPopup news = UnityEngine.Object.FindObjectOfType<GenericPopup>();
        if (news != null && news.ParentOK.activeSelf)
        {
            news.ParentOK.transform.Find("OK").SendMessage("OnPress", true);
        }
    }

    /// <summary>
    /// Runs frames, each followed by a short pause for the server's answers, until done (at most the given game seconds);
    /// the player taps away the news that the hub shows on entry.
    /// </summary>
    internal static void RunUntil(Func<bool> done, float seconds)
    {
        float end = Time.time + seconds;
        while (!done() && Time.time < end)
        {
            EngineLoop.Step();
            System.Threading.Thread.Sleep(2);
            TapNews();
        }
    }

    /// <summary>
    /// The MacroCommon scene: the map (at the scale of its tiles' pixels), its territories (areas 1-9,
    /// each a place-holder "Level" + id with its WildArea, side by side) and the item catalogue.
    /// </summary>
    private static void MacroCommon()
    {
        GameObject common = new GameObject("MacroCommon");
        common.transform.localScale = Vector3.one * 0.01f;
        common.AddComponent<MacroLevelCommon>();
        MacroItemInfos items = common.AddComponent<MacroItemInfos>();
        items.Items = new List<ItemInfos>
        {
            new ItemInfos { Index = 0, DisplayName = "Soldiers", TextureName = "Item_Soldiers", MicroItem = CommonLoader.SpecialItem.Soldiers, Type = ItemInfos.ItemType.Soldier, Cost = 5 },
            new ItemInfos { Index = 1, DisplayName = "Turret", TextureName = "Item_Turret", MicroItem = CommonLoader.SpecialItem.Turret, Type = ItemInfos.ItemType.Other, Cost = 10 },
        };
        TerritoriesManager territories = common.AddComponent<TerritoriesManager>();
        territories.TerritoryChoices = new List<TerritoryChoice>();
        GameObject borders = Child(common, "SelectedBorders");
        for (int id = 1; id < 10; id++)
        {
            TerritoryChoice choice = new TerritoryChoice { AreaID = id, Territories = new List<TerritoryInfos>() };
            for (int difficulty = 1; difficulty <= 4; difficulty++)
            {
                choice.Territories.Add(new TerritoryInfos { MapName = "Level_Easy_0", Difficulty = difficulty, MoneyCost = difficulty == 2 ? 200 : 0, StrongMoneyCost = difficulty == 3 ? 5 : difficulty == 4 ? 25 : 0 });
            }
            territories.TerritoryChoices.Add(choice);
            GameObject place = Child(common, "Level" + id);
            place.transform.localPosition = new Vector3(1000 * id, 0, 0);
            place.AddComponent<WildArea>().AreaId = id;
            Child(place, "Center");
            Child(borders, "LevelBorders" + id);
        }
    }

    /// <summary>
    /// The hub scene (CreationMap) with the scenes it loads (MacroCommon, TechTree), as they wire it.
    /// </summary>
    internal static LevelCreation Hub(GameObject workshopPrefab = null)
    {
        // The calls that made the player's earlier state are answered (in order) before the scene opens.
        bool answered = false;
        NetworkWrapper.Instance.GetPlayer(GameTools.GetPlayerPseudo(), (state, node) => answered = true);
        RunUntil(() => answered, 10);
        MacroCommon();
        PlayerProgression progression = new GameObject("PlayerProgression").AddComponent<PlayerProgression>();
        progression.LevelInfos = new List<LevelInfos> { new LevelInfos { Level = 1, Xp = 0 }, new LevelInfos { Level = 2, Xp = 150, Bonus = LevelInfos.BonusInfo.Territory } };
        GameObject uiRoot = new GameObject("Root_Gameplay");
        uiRoot.AddComponent<UIRoot>();
        GameObject front = new GameObject("Root_Front");
        front.AddComponent<UIRoot>();
        // The menus' camera and panels stay up while the fade hides Root_Gameplay.
        GameObject cameraUI = Child(front, "CameraUI");
        cameraUI.AddComponent<Camera>();
        Child(cameraUI, "AnchorCenter");
        GameObject mainCamera = new GameObject("MainCamera") { tag = "MainCamera" };
        mainCamera.AddComponent<Camera>().orthographic = true;
        mainCamera.transform.position = new Vector3(0, 0, -10);
        new GameObject("Inputs").AddComponent<InputsMonoBehaviour>();
        Child(uiRoot, "LabelPseudo").AddComponent<UILabel>();
        foreach (string name in new[] { "League", "Star_0", "Star_1", "Star_2" })
        {
            Child(uiRoot, name).AddComponent<UISprite>();
        }
        Child(uiRoot, "DragItemPanel").AddComponent<UIDraggablePanel>();
        Child(uiRoot, "StockStart");
        Child(uiRoot, "ExtendZonePosition");
        Child(Child(uiRoot, "FrontUI"), "AnchorTopRight");
        Child(uiRoot, "ButtonAttack");
        Child(uiRoot, "StockEnd");

        GameObject techTree = new GameObject("TechTree");
        techTree.SetActive(false);
        TechTreeSpace.TechTree tree = techTree.AddComponent<TechTreeSpace.TechTree>();
        // The daily quests node, unlocked on its own from level 5, and a node to buy (its branch below).
        DailyQuestAndDifficultyNode daily = Child(techTree, "DailyQuest").AddComponent<DailyQuestAndDifficultyNode>();
        daily.RequestLevel = 5;
        daily.AutoUnlock = true;
        daily.OverrideLevelForColor = new List<int>();
        EnableNode mines = MetaJobTests.TechNode("Mines", 1, 100, null);
        tree.Nodes = new List<TechTreeRootNode> { new TechTreeRootNode { SaveID = "DailyQuest", Node = daily }, new TechTreeRootNode { SaveID = "Mines", Node = mines } };
        tree.Root = Child(techTree, "Root").AddComponent<TechTreeRoot>();
        techTree.SetActive(true);
        GameObject treeRoot = new GameObject("TreeRoot");
        treeRoot.SetActive(false);
        TechTreeSceneRoot treeScene = treeRoot.AddComponent<TechTreeSceneRoot>();
        MenuDisableOtherTask treeMenu = treeRoot.AddComponent<MenuDisableOtherTask>();
        treeMenu.Root = Child(treeRoot, "Root");
        treeScene.LevelLabel = Child(treeMenu.Root, "Level").AddComponent<UILabel>();
        treeScene.MoneyLabel = Child(treeMenu.Root, "Money").AddComponent<UILabel>();
        treeScene.CloseButton = Button(Child(Child(treeMenu.Root, "Top"), "Close"), treeMenu, "OnDesactivateTree").GetComponent<UIButton>();
        GameObject drag = Child(treeMenu.Root, "Drag");
        treeScene.DragPanel = drag.AddComponent<UIDraggablePanel>();
        drag.AddComponent<UIPanel>();
        treeMenu.TechGrid = Child(drag, "Grid");
        MetaJobTests.TechBranch(treeMenu.TechGrid, mines);
        treeMenu.TechGrid.AddComponent<TechTreeBranchContainer>();
        GameObject colourWar = Child(uiRoot, "ButtonLaunchColorWar");
        Button(colourWar, colourWar.AddComponent<ButtonLaunchColorWar>(), "StartTransition");
        treeRoot.SetActive(true);
        GameObject techButton = Child(uiRoot, "ButtonTechtree");
        OpenTechTreeButton opener = techButton.AddComponent<OpenTechTreeButton>();
        opener.GameObjectName = "TreeRoot";
        Button(techButton, opener, "OnOpenTree");

        GameObject root = new GameObject("CreationMapRoot");
        root.AddComponent<SceneManager>();
        GameObject code = Child(root, "Code");
        code.SetActive(false);
        LevelCreation hub = code.AddComponent<LevelCreation>();
        tree.NotifyChange = code;
        hub.DailyQuestButton = Button(Child(uiRoot, "ButtonMissions"), hub, "ShowDailyQuest");
        hub.DailyQuestButton.SetActive(false);
        Child(uiRoot, "DailyQuestItemPastille").AddComponent<NewPastilleBehavior>();
        Child(Button(Child(uiRoot, "ButtonRanking"), hub, "ShowRanking"), "LeaguePastilleRoot");
        code.AddComponent<CreationCameraUpdater>();
        new GameObject("MacroTexturesModifier").AddComponent<TexturesModifier>();
        if (SuccesManager.Instance == null)
        {
            MetaJobTests.Succes();
        }
        hub.UICameraObject = cameraUI;
        hub.OptionMenuPrefab = Panel<OptionMenu>("Options");
        hub.WorkshopPrefab = workshopPrefab ?? Panel<BossWorkShopRoot>("Workshop");
        hub.PaintingPanelPrefab = Panel<UIPanel>("Painting");
        // Out of the root's own children, which the scene manager turns on.
        GameObject debugShop = Child(code, "DebugShopInfo");
        debugShop.SetActive(false);
        hub.DebugShopInfo = debugShop.AddComponent<ShopInfo>();
        hub.PanelSucces = Achievements(front, hub);
        hub.PanelRanking = Ranking(front, hub);
        // The war diary, up while the fade hides Root_Gameplay: its rows in its list.
        hub.PanelWarDiary = Child(front, "PanelWarDiary").AddComponent<UIPanel>();
        Child(hub.PanelWarDiary.gameObject, "NoDebriefParent");
        GameObject diary = Child(Child(hub.PanelWarDiary.gameObject, "chgt"), "PanelDiary");
        diary.AddComponent<UIPanel>();
        hub.DebriefItemsParent = Child(diary, "DebriefItems");
        Button(Child(uiRoot, "ButtonDebrief"), hub, "ShowWarDiary");
        hub.PanelDailyQuest = DailyQuests(front, hub);
        GameObject collectionPanel = Child(front, "CollectionTweenPanel");
        collectionPanel.SetActive(false);
        hub.CollectionPanel = collectionPanel.AddComponent<UIPanel>();
        collectionPanel.AddComponent<CollectionRoot>().ShopButton = Child(collectionPanel, "ShopButton");
        collectionPanel.GetComponent<CollectionRoot>().ShopButton.AddComponent<UIPanel>();
        collectionPanel.GetComponent<CollectionRoot>().HardCurrencyLabel = Child(collectionPanel, "HardCurrency").AddComponent<UILabel>();
        collectionPanel.GetComponent<CollectionRoot>().Feedback = Child(collectionPanel, "Feedback");
        collectionPanel.GetComponent<CollectionRoot>().Feedback.AddComponent<UILabel>();
        GameObject collectionList = Child(Child(collectionPanel, "chgt"), "PanelDiary");
        collectionList.AddComponent<UIPanel>();
        collectionList.AddComponent<UIDraggablePanel>().verticalScrollBar = Child(collectionList, "ScrollBar").AddComponent<UIScrollBar>();
        collectionPanel.SetActive(true);
        hub.MyCollection = MetaJobTests.Collection();
        hub.MyCollection.transform.parent = collectionList.transform;
        // The screen capture that the menus fade over: the final camera, and the Colour War root with
        // its camera and the texture that shows the capture (kept over a scene change).
        new GameObject("FinalCamera") { tag = "FinalCamera" }.AddComponent<Camera>();
        GameObject colourWarRoot = new GameObject("Root_ColorWar");
        colourWarRoot.AddComponent<UIRoot>();
        Child(colourWarRoot, "Camera").AddComponent<Camera>();
        Child(colourWarRoot, "FakeTexture").AddComponent<UITexture>();
        Child(uiRoot, "MoneyLabelsParent");
        hub.MoneyLabel = Child(uiRoot, "Money").AddComponent<UILabel>();
        hub.KeyLabel = Child(uiRoot, "Keys").AddComponent<UILabel>();
        hub.HardCurrencyLabel = Child(uiRoot, "Hard").AddComponent<UILabel>();
        hub.ELOLabel = Child(uiRoot, "Elo").AddComponent<UILabel>();
        hub.LabelLevel = Child(uiRoot, "LabelLevel").AddComponent<UILabel>();
        hub.LabelTitle = Child(uiRoot, "LabelTitle").AddComponent<UILabel>();
        hub.ProgressBarXP = Child(uiRoot, "ProgressBarXP").AddComponent<UISlider>();
        Child(hub.ProgressBarXP.gameObject, "LabelLevel").AddComponent<UILabel>();
        Child(uiRoot, "SpawnMoney");
        // The money and prisms counters that the rewards fly to.
        foreach (string counter in new[] { "MoneyWeak", "MoneyStrong" })
        {
            GameObject money = Child(uiRoot, counter);
            money.AddComponent<TweenPosition>().enabled = false;
            Child(money, "Light").AddComponent<TweenScale>().enabled = false;
        }
        Child(cameraUI, "AnchorLeft");
        hub.BackgroundGrey = Child(uiRoot, "BackgroundGrey").AddComponent<UISprite>();

        GameObject menu = Child(uiRoot, "Menu");
        menu.SetActive(false);
        hub.Menu = menu.AddComponent<LevelCreation_Menu>();
        hub.Menu.UIRoot = uiRoot;
        hub.Menu.ButtonToColorList = new List<UIButton>();
        // The picker: its grid in a clipped panel that scrolls sideways.
        GameObject itemPanel = Child(menu, "ItemPanel");
        itemPanel.AddComponent<UIPanel>().clipRange = new Vector4(0, 0, 2000, 300);
        itemPanel.AddComponent<UIDraggablePanel>();
        hub.Menu.ChooseItemGrid = Child(itemPanel, "Grid");
        hub.Menu.ChooseItemGrid.AddComponent<UIGrid>();
        hub.Menu.ItemSelector = Resources.Load<GameObject>("Macro3/ItemSelector");
        code.SetActive(true);
        return hub;
    }

    /// <summary>
    /// A panel prefab of the scene (inactive template) holding the given component.
    /// </summary>
    private static GameObject Panel<T>(string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.AddComponent<UIPanel>();
        if (typeof(T) != typeof(UIPanel))
        {
            go.AddComponent<T>();
        }
        return go;
    }

    /// <summary>A button of the scene: its collider, and its UIButton, which calls the target's method on a tap.</summary>
    internal static GameObject Button(GameObject go, MonoBehaviour target, string method)
    {
        go.AddComponent<BoxCollider>();
        go.AddComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
        return go;
    }

    /// <summary>
    /// The hub's ranking panel ("RankingTweenPanel"): the list in its inner panel, the entry row, the close button and
    /// the league plates, as the scene wires them.
    /// </summary>
    private static UIPanel Ranking(GameObject front, LevelCreation hub)
    {
        GameObject go = Child(front, "RankingTweenPanel");
        go.SetActive(false);
        UIPanel panel = go.AddComponent<UIPanel>();
        RankingPanelController ranking = go.AddComponent<RankingPanelController>();
        GameObject inner = Child(Child(go, "chgt"), "PanelDiary");
        inner.AddComponent<UIPanel>();
        ranking.ListPanel = Child(inner, "List").AddComponent<UIPanel>();
        ranking.ListPanel.gameObject.AddComponent<UIDraggablePanel>();
        ranking.Grid = Child(ranking.ListPanel.gameObject, "Grid").AddComponent<UIGrid>();
        ranking.LoadingParent = Child(go, "Loading");
        ranking.CloseButton = Button(Child(go, "Close"), hub, "HideRanking").GetComponent<UIButton>();
        ranking.OutOfListPersoContainer = Child(go, "OutOfList");
        RankingEntryRow(Child(ranking.OutOfListPersoContainer, "RankingEntry"));
        ranking.RankingEntryPrefab = new GameObject("RankingEntry");
        ranking.RankingEntryPrefab.SetActive(false);
        RankingEntryRow(ranking.RankingEntryPrefab);
        ranking.PlateLeague = new List<PlateButton>();
        for (int i = 0; i < 5; i++)
        {
            GameObject plate = Child(go, "Plate" + i);
            plate.AddComponent<UISprite>();
            Child(plate, "outline_BG");
            PlateButton button = plate.AddComponent<PlateButton>();
            button.LeagueID = i;
            ranking.PlateLeague.Add(button);
        }
        foreach (PlateButton plate in ranking.PlateLeague)
        {
            plate.Plate1 = ranking.PlateLeague[0];
            plate.Plate2 = ranking.PlateLeague[1];
            plate.Plate3 = ranking.PlateLeague[2];
            plate.Plate4 = ranking.PlateLeague[3];
            plate.Plate5 = ranking.PlateLeague[4];
        }
        go.SetActive(true);
        return panel;
    }

    /// <summary>
    /// The hub's achievements panel: the rows' grid in its scrolled inner panel, the category tabs with their progress
    /// bars, and the close button, as the scene wires them.
    /// </summary>
    private static UIPanel Achievements(GameObject front, LevelCreation hub)
    {
        GameObject go = Child(front, "PanelSucces");
        UIPanel panel = go.AddComponent<UIPanel>();
        SuccesManagerUI rows = go.AddComponent<SuccesManagerUI>();
        rows.SuccesBoard = Resources.Load<GameObject>("UI/CreationMap/SuccesBoard");
        rows.MetaSuccesBoard = Resources.Load<GameObject>("UI/CreationMap/MetaSuccesBoard");
        rows.CloseButton = Button(Child(go, "Close"), hub, "HideSucces").GetComponent<UIButton>();
        GameObject inner = Child(Child(go, "chgt"), "PanelDiary");
        inner.AddComponent<UIPanel>();
        inner.AddComponent<UIDraggablePanel>();
        GameObject grid = Child(inner, "GridDiary");
        grid.AddComponent<UIGrid>();
        SuccesGridManager tabs = grid.AddComponent<SuccesGridManager>();
        SuccesCatergoryButton[] buttons = new SuccesCatergoryButton[3];
        string[] names = { "AttIcon", "DefIcon", "ProIcon" };
        for (int i = 0; i < 3; i++)
        {
            GameObject icon = Child(go, names[i]);
            icon.SetActive(false);
            SuccesCatergoryButton tab = buttons[i] = icon.AddComponent<SuccesCatergoryButton>();
            tab.Category = (SuccesCat)i;
            tab.Grid = tabs;
            tab.IconSprite = Child(icon, "Icon").AddComponent<UISprite>();
            tab.IconSpriteBorder = Child(icon, "IconBorder").AddComponent<UISprite>();
            tab.Thumbnail = Child(icon, "Thumbnail").AddComponent<UISprite>();
            tab.Outline = Child(icon, "Outline").AddComponent<UISprite>();
            tab.ProgressBar_BG = Child(icon, "ProgressBG").AddComponent<UISprite>();
            tab.ProgressBar_FG = Child(icon, "ProgressFG").AddComponent<UISprite>();
            tab.UnlockedItemIndicator = Child(icon, "Unlocked");
            Child(icon, "Progress").AddComponent<UISlider>();
            icon.SetActive(true);
        }
        tabs.AttBtn = buttons[0];
        tabs.DefBtn = buttons[1];
        tabs.ProBtn = buttons[2];
        return panel;
    }

    private static void RankingEntryRow(GameObject row)
    {
        RankingUIEntryContainer entry = row.AddComponent<RankingUIEntryContainer>();
        entry.NameLabel = Child(row, "Name").AddComponent<UILabel>();
        entry.EloLabel = Child(Child(row, "EloRoot"), "Elo").AddComponent<UILabel>();
        entry.RankLabel = Child(row, "Rank").AddComponent<UILabel>();
        entry.TitleSprite = Child(row, "Title").AddComponent<UISprite>();
        entry.SpriteToColor = Child(row, "Color").AddComponent<UISprite>();
        entry.SelfOutline = Child(row, "SelfOutline");
        entry.SelfOutline.AddComponent<UISprite>();
        entry.Background = Child(row, "Background").AddComponent<UISprite>();
        entry.UpIndicator = Child(row, "Up");
        Child(entry.UpIndicator, "Label").AddComponent<UILabel>();
        entry.DownIndicator = Child(row, "Down");
        Child(entry.DownIndicator, "Label").AddComponent<UILabel>();
        entry.EqualIndicator = Child(row, "Equal");
        entry.Medals = new List<UISprite>();
        entry.GoldName = Child(row, "GoldName");
        entry.PlatiniumName = Child(row, "PlatiniumName");
        entry.Zoom = Child(row, "Zoom");
    }

    /// <summary>
    /// The hub's daily quests panel: its three quest rows in its inner panel (each with its reward button), the time
    /// left and the close button, as the scene wires them.
    /// </summary>
    private static UIPanel DailyQuests(GameObject front, LevelCreation hub)
    {
        GameObject go = Child(front, "DailyQuestTweenPanel");
        go.SetActive(false);
        UIPanel panel = go.AddComponent<UIPanel>();
        DailyQuestPanelControl control = go.AddComponent<DailyQuestPanelControl>();
        GameObject inner = Child(Child(go, "chgt"), "PanelDiary");
        inner.AddComponent<UIPanel>();
        control.RemainingTimeLabel = Child(go, "RemainingTime").AddComponent<UILabel>();
        control.CloseButton = Button(Child(go, "Close"), hub, "HideDailyQuest").GetComponent<UIButton>();
        control.SpriteToTint = new List<UISprite>();
        GameObject[] rows = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject row = rows[i] = Child(inner, "QuestContainer" + (i + 1));
            DailyQuestContainer container = row.AddComponent<DailyQuestContainer>();
            container.Title = Child(row, "Title").AddComponent<UILabel>();
            container.RewardButton = Button(Child(row, "Reward"), container, "GetReward").GetComponent<UIButton>();
            container.RewardRect = Child(row, "RewardRect");
            container.RewardCountLabel = Child(row, "RewardCount").AddComponent<UILabel>();
            container.FinishObj = Child(row, "Finish");
            Child(container.FinishObj, "Label").AddComponent<UILabel>();
            container.XSprite = Child(row, "X");
            container.XPRewardObj = Child(row, "XP");
            container.XPRewardObj.AddComponent<UILabel>();
            container.SCRewardObj = Child(row, "SC");
            container.SCRewardObj.AddComponent<UISprite>();
            container.HCRewardObj = Child(row, "HC");
            container.HCRewardObj.AddComponent<UISprite>();
            container.KeyLabel = Child(row, "KeyLabel");
            container.KeyLabel.AddComponent<UILabel>();
            container.KeySprite = Child(row, "KeySprite");
            container.KeySprite.AddComponent<UISprite>();
            container.KeyX = Child(row, "KeyX");
            container.KeyX.AddComponent<UISprite>();
            container.ProgressBar = Child(row, "Progress").AddComponent<UISlider>();
            container.ProgressLabel = Child(row, "ProgressLabel").AddComponent<UILabel>();
        }
        control.QuestContainer1 = rows[0];
        control.QuestContainer2 = rows[1];
        control.QuestContainer3 = rows[2];
        go.SetActive(true);
        return panel;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }
}
