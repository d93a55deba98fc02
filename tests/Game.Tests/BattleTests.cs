using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BattleTests : EngineTest
{
    /// <summary>
    /// A squad (an enemy one, team 1, unless another team is given) of count soldiers built the way
    /// SoldiersManager builds its fallback soldiers, with the given team statistics.
    /// </summary>
    private static Squad EnemySquad(TeamInformation stats, int count, int team = 1)
    {
        if (SoldiersManager.Instance == null)
        {
            new GameObject("SpriteManager").AddComponent<SpriteManager>();
            new GameObject("SoldiersManager").AddComponent<SoldiersManager>();
            // The sprite indexes are cached statically per atlas; the new atlas starts empty.
            Soldier.s_textureIndexes = null;
        }
        Squad squad = new Squad(team, count, true) { TeamInformation = stats };
        for (int i = 0; i < count; i++)
        {
            Soldier soldier = new Soldier { GiveReserve = false };
            soldier.InitializePosition(new Vector3(3f * i, 0f, 0f));
            soldier.Squad = squad;
            soldier.SetTeamInformation(stats);
            soldier.Initialize();
            squad.Add(soldier);
        }
        return squad;
    }

    /// <summary>
    /// Runs frames, updating the squad's units each frame as the squad update does.
    /// </summary>
    private static void RunSquad(Squad squad, float seconds)
    {
        int frames = Mathf.CeilToInt(seconds / EngineLoop.FrameTime);
        for (int i = 0; i < frames; i++)
        {
            EngineLoop.Step();
            foreach (Unit unit in new List<Unit>(squad.Units))
            {
                unit.UpdateInternal(false);
            }
        }
    }

    [Fact]
    public void HitsAreReducedByTheTeamProtectionButAlwaysDealOne()
    {
        Squad squad = EnemySquad(new TeamInformation { Life = 20, ShootProtection = 5 }, 1);
        Unit soldier = squad[0];
        Assert.Equal(20, soldier.Life);

        soldier.Hit(12);
        Assert.Equal(13, soldier.Life);

        soldier.Hit(3);
        Assert.Equal(12, soldier.Life);
        Assert.False(soldier.IsDead);
    }

    [Fact]
    public void SoldierHitForItsWholeLifeDiesAndLeavesItsSquadAfterTheDeathAnimation()
    {
        Squad squad = EnemySquad(new TeamInformation { Life = 20 }, 2);
        Unit victim = squad[0];
        Unit survivor = squad[1];

        victim.Hit(20);

        Assert.True(victim.IsDead);
        Assert.NotNull(victim.GetAnimation<UnitAnimationFade>());
        RunSquad(squad, 0.2f);
        Assert.Equal(2, squad.Count);

        RunSquad(squad, 0.3f);
        Assert.Equal(new List<Unit> { survivor }, squad.Units);
        Assert.False(survivor.IsDead);
        Assert.Equal(20, survivor.Life);
    }

    [Fact]
    public void HitFlashRunsOnceForEachHitCountedThenIsRemoved()
    {
        Squad squad = EnemySquad(new TeamInformation(), 1);
        Soldier soldier = (Soldier)squad[0];
        RunSquad(squad, 1f);
        soldier.Animations.Clear();

        UnitAnimationHit flash = new UnitAnimationHit("hit") { Count = 2 };
        soldier.Animations.Add(flash);

        // One flash lasts 0.12 s; a second hit counted keeps it going past that.
        RunSquad(squad, 0.15f);
        Assert.Same(flash, soldier.GetAnimation<UnitAnimationHit>());
        Assert.True(soldier.Sprite.color.r > 0f);

        RunSquad(squad, 0.15f);
        Assert.Null(soldier.GetAnimation<UnitAnimationHit>());
        Assert.Equal(0f, soldier.Sprite.color.r);
    }

    [Fact]
    public void AreaAndRangeChecksTargetLivingPlayerUnitsOnly()
    {
        Squad defenders = EnemySquad(new TeamInformation(), 1);
        Squad intruders = EnemySquad(new TeamInformation { Life = 20 }, 1, BehaviorAreaFilter.EntityTeam.Player);
        SoldiersManager.Instance.AddSquad(intruders);
        defenders[0].AreaToDefend = "Area";
        new GameObject("Area");
        BehaviorNode.CurrentOwner = defenders;

        Assert.Equal(NodeState.Success, new SquadIsTargetInArea { Distance = 5f }.Update());
        Assert.Same(intruders, defenders.TargetSquad);
        // A leader shot dead is only flagged dead, and stays in its squad.
        intruders[0].IsLeader = true;
        intruders[0].Hit(20);
        Assert.Equal(NodeState.Fail, new SquadIsTargetInArea { Distance = 5f }.Update());
        Assert.Equal(NodeState.Fail, new SquadIsTargetInDistanceRange { Distance = 5f }.Update());
    }

    /// <summary>
    /// The battle scene's objects that the code looks up by name or type (the host's part), with a
    /// place "Tile" + index for each tile; the earlier scenes left the achievements manager.
    /// </summary>
    internal static void BuildBattleScene(Vector3 start, params Vector3[] tiles)
    {
        GameObject successes = new GameObject("SuccesManager");
        successes.SetActive(false);
        successes.AddComponent<SuccesManager>().CSVFiles = new List<TextAsset> { Resources.Load("Succes/Succes") as TextAsset };
        successes.SetActive(true);

        // The battle camera looks down at 25 degrees on the point it follows (the UI's CameraOffset behind it).
        Camera camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        camera.orthographic = true;
        camera.transform.rotation = Quaternion.Euler(25f, 0f, 0f);
        new GameObject("TargetCamera");
        new GameObject("Start").transform.position = start;
        for (int i = 0; i < tiles.Length; i++)
        {
            new GameObject("Tile" + i).transform.position = tiles[i];
        }
        new GameObject("PrisonnersParent");
        new GameObject("WarningsParent");
        // The level's decor, which gives way to a boss's zone.
        new GameObject("Deco");
        new GameObject("DropConfig").AddComponent<DropConfig>();
        GameObject hudPanel = new GameObject("HudPanel");
        hudPanel.AddComponent<UIPanel>();
        GameObject reserve = new GameObject("Reserve2");
        reserve.transform.parent = hudPanel.transform;
        reserve.AddComponent<UISprite>();
        reserve.AddComponent<TweenScale>().enabled = false;
        new GameObject("filled").transform.parent = reserve.transform;
        GameObject reserveManager = new GameObject("reserveManager");
        reserveManager.transform.parent = hudPanel.transform;
        reserveManager.AddComponent<ReserveManager>().Reserve = reserve;
        new GameObject("SpriteManager").AddComponent<SpriteManager>();
        new GameObject("PoolManager").AddComponent<PoolManager>();
        GameObject ui = new GameObject("UI");
        new GameObject("CameraUI").AddComponent<Camera>().transform.parent = ui.transform;
        UI hud = ui.AddComponent<UI>();
        hud.CameraOffset = new Vector3(0f, 25f, -54f);
        hud.AnchorTopLeft = new GameObject("AnchorTopLeft");
        hud.AnchorTopRight = new GameObject("AnchorTopRight");
        hud.Victory = new GameObject("Victory");
        hud.GameOver = new GameObject("GameOver");
        GameObject powerUps = new GameObject("PowerUpsManager");
        powerUps.SetActive(false);
        powerUps.AddComponent<PowerUpsManager>().PowerUps = new List<PowerUpsManager.PowerUpsInfos>();
        powerUps.SetActive(true);
        // The units' events (animations and sounds played by name), none of which the jobs need.
        GameObject unitEvents = new GameObject("UnitEventsManager");
        unitEvents.SetActive(false);
        unitEvents.AddComponent<UnitEventsManager>().Events = new List<UnitEventInfos>();
        unitEvents.SetActive(true);
        new GameObject("SoldiersManager").AddComponent<SoldiersManager>();
        // The sprite indexes are cached statically per atlas; the new atlas starts empty.
        Soldier.s_textureIndexes = null;
        GameObject gameplay = new GameObject("Gameplay");
        gameplay.SetActive(false);
        ClassicGameplay classic = gameplay.AddComponent<ClassicGameplay>();
        classic.ScoringData = gameplay.AddComponent<ScoringDatas>();
        classic.ScoringData.Steps = new ScoringSteps();
        classic.MedalsParent = new GameObject("MedalsParent");
        classic.MedalsParent.transform.parent = hudPanel.transform;
        gameplay.SetActive(true);
        new GameObject("CommonLoader").AddComponent<CommonLoader>();
    }

    /// <summary>
    /// The player's finger on the battle ground at worldPoint, as the main camera shows it, lifted on the next frame.
    /// </summary>
    internal static void TouchGround(Vector3 worldPoint)
    {
        Vector2 screen = Camera.main.WorldToScreenPoint(worldPoint);
        Assert.True(new Rect(0f, 0f, Screen.width, Screen.height).Contains(screen));
        Input.SetTouches(new Touch { position = screen, phase = TouchPhase.Began });
        EngineLoop.Step();
        Input.SetTouches(new Touch { position = screen, phase = TouchPhase.Ended });
        EngineLoop.Step();
        Input.SetTouches();
    }

    /// <summary>
    /// The battle starts from what the attack map leaves; each item of the attacked area is
    /// made at its tile and tied to it; the turret shoots by its AI tree, the post lets out its
    /// trackers in their formation; the squad shoots back and, all its soldiers lost, the battle
    /// ends in defeat.
    /// </summary>
    [Fact]
    public void DefencesOfTheAreaFightTheSquadByTheirTreesAndFormationsUntilDefeat()
    {
        // A turret on tile 0 and a post of soldiers on tile 2, as the attack map leaves them.
        ClassicGameplay.BossModeActive = ClassicGameplay.BossModeState.None;
        CommonLoader.ItemInfos = new ItemInfos[]
        {
            new ItemInfos { MicroItem = CommonLoader.SpecialItem.Turret, UpgradeIndex = 0 },
            null,
            new ItemInfos { MicroItem = CommonLoader.SpecialItem.Soldiers, UpgradeIndex = 0 }
        };
        BuildBattleScene(Vector3.zero, new Vector3(18f, 0f, 0f), Vector3.zero, new Vector3(0f, 0f, 30f));

        EngineLoop.RunSeconds(2f);

        // The turret is made at its tile and tied to it; its tree opened fire on the squad.
        Squad turret = SoldiersManager.Instance.GetSquad(0, 100);
        Assert.Equal(new Vector3(18f, 0f, 0f), turret.FirstUnit.Position);
        Assert.Equal(0, turret.MacroItemInformations.MacroTileIndex);
        Assert.False(turret.DisableShoot);
        // The post spotted the squad and let out its trackers in their formation, tied to tile 2.
        Squad trackers = SoldiersManager.Instance.GetSquadEnemies().Find(s => s.MacroItemInformations.MacroTileIndex == 2);
        Assert.Equal(3, trackers.Count);
        Assert.Equal(new Vector3(0f, 0f, 30f), trackers[0].Position);
        Assert.Equal(Mathf.Sqrt(8f), Vector3.Distance(trackers[0].OriginalOffset, trackers[1].OriginalOffset), 3);

        EngineLoop.RunSeconds(40f);

        // The squad shot back, lost all its soldiers and the battle ended in defeat.
        Assert.True(ClassicGameplay.Instance.FireShot > 0);
        Assert.Equal(9, ClassicGameplay.Instance.SoldiersLost);
        Assert.Equal(ClassicGameplay.GameState.GameOver, ClassicGameplay.Instance.State);
        Assert.False(ScoringLevel.Win);
    }

    /// <summary>
    /// The scoring scene (loaded over the battle), with the objects and fields ScoringLevel reads.
    /// </summary>
    internal static ScoringLevel BuildScoringScene()
    {
        GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.parent = parent.transform;
            return child;
        }
        GameObject Button(string name)
        {
            GameObject button = new GameObject(name);
            button.AddComponent<BoxCollider>();
            return button;
        }
        new GameObject("scoring").AddComponent<UIPlayTween>();
        new GameObject("ProgressFlou");
        foreach (string count in new[] { "XPCount", "MedalCount", "EloCount", "EloSign" })
        {
            new GameObject(count).AddComponent<UILabel>();
        }
        GameObject root = new GameObject("ScoringLevel");
        root.SetActive(false);
        ScoringLevel scoring = root.AddComponent<ScoringLevel>();
        scoring.KeysParent = Child(root, "KeysParent");
        scoring.LabelKeysCount = Child(root, "LabelKeysCount").AddComponent<UILabel>();
        scoring.Recommendation = Child(root, "Recommendation").AddComponent<ScoringRecommendation>();
        scoring.VideoAdButtonParent = Child(root, "VideoAd");
        scoring.VideoAdButton = Child(scoring.VideoAdButtonParent, "VideoAdButton").AddComponent<UIButton>();
        scoring.ScoringDatas = Child(root, "ScoringDatas");
        scoring.ScoringDatas.AddComponent<ScoringDatas>().Steps = new ScoringSteps();
        scoring.DefeatSprite = Child(root, "Defeat");
        Child(scoring.DefeatSprite, "Label").AddComponent<UILabel>();
        scoring.WinSprite = Child(root, "Win");
        scoring.Stamps = new List<GameObject> { Child(root, "S0"), Child(root, "S1"), Child(root, "S2"), Child(root, "S3") };
        scoring.Chest = Button("Chest");
        scoring.Chest.AddComponent<UIButton>().onClick.Add(new EventDelegate(scoring, "OpenChest"));
        scoring.QuitButton = Button("Quit");
        scoring.ContinueButton = Button("Continue");
        scoring.RetryButton = Button("Retry");
        scoring.RetryLabel = Child(root, "RetryLabel").AddComponent<UILabel>();
        scoring.AreaGrid = Child(root, "AreaGrid").AddComponent<UIGrid>();
        scoring.ProgressArea = Child(root, "ProgressArea");
        Child(scoring.ProgressArea, "Progress").AddComponent<UISprite>();
        Child(scoring.ProgressArea, "ProgressBG").AddComponent<UISprite>();
        scoring.ProgressArea.AddComponent<UIPlayTween>();
        GameObject notes = Child(Child(scoring.ProgressArea, "AreaDetails"), "NoteContainer");
        GameObject stamps = Child(Child(root, "DetailIcons"), "AreaButtonDetails");
        scoring.DetailIcons = stamps.transform.parent;
        foreach (string rank in new[] { "D", "C", "B", "A", "S" })
        {
            Child(notes, "Note" + rank).SetActive(false);
        }
        foreach (string stamp in new[] { "SurvivorStamp", "ComboStamp", "MedalStamp", "TimeStamp" })
        {
            Child(Child(stamps, stamp), "Note").AddComponent<UILabel>();
        }
        scoring.MedalsContainer = Child(root, "MedalsContainer");
        scoring.MedalsContainer.AddComponent<UIPlayTween>();
        scoring.Soldier = Child(root, "Soldier");
        Child(scoring.Soldier, "SoldierRoot").AddComponent<SpriteAnimable>().Animations = new List<SpriteAnimableAnimation>();
        scoring.SoldierDef = Child(root, "SoldierDef");
        Child(scoring.SoldierDef, "SoldierDefRoot").AddComponent<SpriteAnimable>().Animations = new List<SpriteAnimableAnimation>();
        root.SetActive(true);
        return scoring;
    }

    /// <summary>
    /// What the attack map leaves for an attack of the stored player Attacker (his earlier state
    /// made by attacker's calls) on Defender's area 0 of areas to attack, holding item on tile 0.
    /// </summary>
    private static void StartAnAttack(Online server, System.Action attacker, int areas, CommonLoader.SpecialItem item)
    {
        NetworkPlayer defender = server.Player("Defender", 2);
        server.Player("Attacker", 1, () => { Online.Update(("tutorial_step", 20)); attacker(); });
        new GameObject("ShopInfos").AddComponent<ShopInfo>();
        server.RunUntil(() => ShopInfo.Instance.IsReady);
        // What the attack map leaves: the defender, his map, the attacked area and its items.
        LevelAttack.StartNewAttack();
        ClassicGameplay.BossModeActive = ClassicGameplay.BossModeState.None;
        LevelAttack.PlayerToAttack = defender;
        LevelAttack.OpponentMapDescription = new MapDescription(defender.LevelDescription);
        LevelAttack.AttackedMapIDs.Add(0);
        ScoringLevel.SetMaxAreaCount(areas);
        CommonLoader.ItemInfos = new ItemInfos[] { new ItemInfos { MicroItem = item, UpgradeIndex = 0 } };
    }

    /// <summary>
    /// An attack of the stored player Attacker (with the prisms given) on Defender's turret, lost;
    /// then the scoring scene loaded over the battle.
    /// </summary>
    private static ScoringLevel LoseAnAttack(Online server, int prisms)
    {
        StartAnAttack(server, () => Online.Update(("hard_currency", prisms)), 1, CommonLoader.SpecialItem.Turret);
        BuildBattleScene(Vector3.zero, new Vector3(18f, 0f, 0f));
        // The battle is lost; the scoring scene is loaded over it (its fireworks stopped).
        server.RunUntil(() => ClassicGameplay.Instance.State == ClassicGameplay.GameState.GameOver && FireWorksManager.Instance == null);
        ScoringLevel scoring = BuildScoringScene();
        EngineLoop.RunSeconds(1f);
        Assert.False(ScoringLevel.Win);
        return scoring;
    }

    /// <summary>
    /// A lost attack opens the scoring; a retry the player cannot pay is refused (the
    /// currency shop is offered, nothing bought); quitting stores the lost game on the server for
    /// the defender, with the Elo it moves.
    /// </summary>
    [Fact]
    public void LostAttackScoringRefusesAnUnpaidRetryAndStoresTheGameForTheDefender()
    {
        using (Online server = new Online())
        {
            ScoringLevel scoring = LoseAnAttack(server, 3);

            // 3 prisms do not pay the 5 of the first retry: the currency shop is offered instead.
            scoring.OnRetry();
            EngineLoop.RunSeconds(1f);
            Assert.NotNull(GameObject.Find("OpenShopCurrencyPack"));
            Assert.NotNull(GameObject.Find("Popup"));
            Assert.Equal(3, (int)server.Stored("Attacker")["hard_currency"]);

            scoring.OnScoringLevelOK();
            server.RunUntil(() => server.Stored("Defender")["unviewed"]?.AsArray().Count == 1);
            System.Text.Json.Nodes.JsonNode game = server.Stored("Defender")["unviewed"][0];
            Assert.Equal(0, (int)game["victory_attacker"]);
            Assert.Equal(9, (int)game["stats"]["soldiers_kill"]);
            Assert.True((int)server.Stored("Attacker")["elo"] < 500);
            Assert.True((int)server.Stored("Defender")["elo"] > 500);
        }
    }

    /// <summary>
    /// In the tutorial: the first training attack (tutorial step 8), lost, ends on the
    /// tutorial's text in the hand's panel; the player's tap on its button moves the tutorial on to
    /// step 9, stored on the server, and the hub loads.
    /// </summary>
    [Fact]
    public void FirstTrainingAttackEndsOnTheTutorialsTextUntilTheTapMovesTheTutorialOn()
    {
        using (Online server = new Online())
        {
            StartAnAttack(server, () => Online.Update(("tutorial_step", 8)), 1, CommonLoader.SpecialItem.Turret);
            // The level's terrains, which the tutorial's preview looks over.
            new GameObject("terrainsParent");
            BuildBattleScene(Vector3.zero, new Vector3(18f, 0f, 0f));
            Transform panel = GameObject.Find("HandRoot").transform.Find("Camera/Panel/bottom/container");
            UILabel text = panel.Find("BG/TutoTxt").GetComponent<UILabel>();
            server.RunUntil(() => text.OriginalText == "Tuto_24");
            Assert.Equal(ClassicGameplay.GameState.GameOver, ClassicGameplay.Instance.State);
            EngineLoop.RunSeconds(5f);
            Assert.Equal(8, GameTools.Player.TutorialStep);

            panel.Find("button").SendMessage("OnClick");
            server.RunUntil(() => (int)server.Stored("Attacker")["tutorial_step"] == 9);
            EngineLoop.RunSeconds(2.5f);
            new GameObject("LoadingScreen").AddComponent<LoadingScreen>();
            server.RunUntil(() => Application.loadedLevelName == "CreationMap");
        }
    }

    /// <summary>
    /// A retry the player can pay is bought on the server, its prisms taken, and the
    /// attack starts again from the versus screen.
    /// </summary>
    [Fact]
    public void LostAttackRetryIsBoughtOnTheServerAndTheAttackStartsAgain()
    {
        using (Online server = new Online())
        {
            ScoringLevel scoring = LoseAnAttack(server, 8);

            scoring.OnRetry();
            server.RunUntil(() => (int)server.Stored("Attacker")["hard_currency"] == 3);
            server.RunUntil(() => GameTools.Player.HardCurrency == 3);
            EngineLoop.RunSeconds(1.5f);
            // The Loading scene's screen then loads the versus screen.
            new GameObject("LoadingScreen").AddComponent<LoadingScreen>();
            server.RunUntil(() => Application.loadedLevelName == "VersusScene");
        }
    }

    /// <summary>
    /// A level's capture point at position with its defence script, whose squads come from the
    /// spawn point TutoEnemy at spawn; and the teams' logos that the point shows.
    /// </summary>
    private static CapturePoint BuildCapturePoint(Vector3 position, string script, Vector3 spawn)
    {
        GameObject teams = new GameObject("TeamInformations");
        teams.SetActive(false);
        teams.AddComponent<TeamInformations>().Logos = new Texture[] { new Texture2D(1, 1), new Texture2D(1, 1) };
        teams.SetActive(true);
        GameObject enemySpawn = new GameObject("TutoEnemy");
        enemySpawn.transform.parent = new GameObject("SpawnPoints").transform;
        enemySpawn.transform.position = spawn;
        return AddCapturePoint(position, script);
    }

    /// <summary>
    /// One more capture point of the level, at position with its defence script.
    /// </summary>
    private static CapturePoint AddCapturePoint(Vector3 position, string script)
    {
        GameObject point = new GameObject("CapturePoint") { layer = LayerMask.NameToLayer("Triggerable") };
        point.transform.position = position;
        point.SetActive(false);
        BoxCollider zone = point.AddComponent<BoxCollider>();
        zone.isTrigger = true;
        zone.size = new Vector3(20f, 4f, 20f);
        new GameObject("Logo").AddComponent<MeshRenderer>().transform.parent = point.transform;
        CapturePoint capture = point.AddComponent<CapturePoint>();
        capture.Material = new Material(Shader.Find("Diffuse"));
        point.AddComponent<ScriptBehavior>().ScriptAsset = ScriptAssetsManager.GetScript(script);
        point.SetActive(true);
        return capture;
    }

    /// <summary>
    /// To victory: the squad beats the post guarding the capture point, takes the
    /// point and beats the wave of its defence script; the defence ended, a player below level 5
    /// (here 3) wins. The won game is stored for the defender; the chest, opened with a key, holds the XP
    /// and money of the battle's grade, which the continue tap grants on the server before the
    /// attack goes on to its next area.
    /// </summary>
    [Fact]
    public void WonAttackIsStoredAndContinueGrantsTheRewardsOfItsGradeOnTheServer()
    {
        using (Online server = new Online())
        {
            StartAnAttack(server, () => { Online.SetData("Keys", 1); NetworkWrapper.Instance.UpdatePlayerXP(3, 300, null); }, 2, CommonLoader.SpecialItem.Soldiers);
            Assert.Equal(3, GameTools.Player.Level);
            CapturePoint capture = BuildCapturePoint(new Vector3(0f, 0f, 30f), "Def", new Vector3(0f, 0f, 50f));
            // The squad beats the post (tile 0, before the point), then takes the point and beats
            // the wave that the point's script sends.
            BuildBattleScene(Vector3.zero, new Vector3(0f, 0f, 15f));
            EngineLoop.RunSeconds(6f);
            Assert.Empty(SoldiersManager.Instance.GetSquadEnemies());

            TouchGround(capture.transform.position);
            EngineLoop.RunSeconds(15f);
            Assert.Same(capture, CapturePoint.CurrentPoint);
            Assert.Empty(SoldiersManager.Instance.GetSquadEnemies());
            server.RunUntil(() => ClassicGameplay.Instance.State == ClassicGameplay.GameState.Victory && FireWorksManager.Instance == null);
            Assert.True(ScoringLevel.Win);

            // The scoring scene stores the won game for the defender, with the defences destroyed.
            ScoringLevel scoring = BuildScoringScene();
            server.RunUntil(() => server.Stored("Defender")["unviewed"]?.AsArray().Count == 1);
            System.Text.Json.Nodes.JsonNode game = server.Stored("Defender")["unviewed"][0];
            Assert.Equal(1, (int)game["victory_attacker"]);
            Assert.Equal(2, (int)game["stats"]["defense_units_destroyed"]);
            Assert.True((int)server.Stored("Attacker")["elo"] > 500);

            // The chest and the recommendation play their sprite animations.
            scoring.Chest.AddComponent<SpriteAnimable>().Animations = new List<SpriteAnimableAnimation>();
            new GameObject("ChestSprite").AddComponent<UISprite>().transform.parent = scoring.Chest.transform;
            scoring.Recommendation.gameObject.AddComponent<SpriteAnimable>().Animations = new List<SpriteAnimableAnimation>();
            EngineLoop.RunSeconds(1f);
            scoring.Chest.SendMessage("OnPress", true);
            server.RunUntil(() => scoring.QuitButton.activeSelf);
            // The grade the battle earned is shown; the chest holds that grade's rewards.
            int grade = 0;
            string rank = ScoringLevel.ComputeFinalRank(ScoringLevel.MapScoringData.TotalPoints, ref grade);
            Assert.True(scoring.ProgressArea.transform.Find("AreaDetails/NoteContainer/Note" + rank).gameObject.activeSelf);
            ScoringDatas rewards = scoring.ScoringDatas.GetComponent<ScoringDatas>();
            int xp = GameTools.Player.Xp + Mathf.RoundToInt(rewards.GetXp(grade, 1, LevelAttack.CurrentMapWeight));
            int money = (int)GameTools.Player.Money + rewards.GetMoney(grade);
            // The continue tap grants them on the server; the attack goes on to its next area.
            Assert.True(scoring.ContinueButton.activeSelf);
            scoring.OnContinue();
            server.RunUntil(() => (int)server.Stored("Attacker")["xp"] == xp && (int)server.Stored("Attacker")["money"] == money);
            EngineLoop.RunSeconds(1.5f);
            new GameObject("LoadingScreen").AddComponent<LoadingScreen>();
            server.RunUntil(() => Application.loadedLevelName == "LevelAttack");
        }
    }

    /// <summary>
    /// From level 5 on: the defence of the level's first capture point beaten, the battle
    /// goes on; the defence of the second beaten, it is won.
    /// </summary>
    [Fact]
    public void FromLevel5TheBattleIsWonAfterTheDefenceOfTheSecondCapturePoint()
    {
        using (Online server = new Online())
        {
            // The attacker, past the tutorial, has reached level 6 (stored as the hub stores them).
            server.Player("Attacker", 1, () => { Online.Update(("tutorial_step", 20)); NetworkWrapper.Instance.UpdatePlayerXP(6, 0, null); });
            Assert.Equal(6, GameTools.Player.Level);
            ClassicGameplay.BossModeActive = ClassicGameplay.BossModeState.None;
            LevelAttack.PlayerToAttack = null;
            CommonLoader.ItemInfos = null;
            CapturePoint first = BuildCapturePoint(new Vector3(0f, 0f, 8f), "Def", new Vector3(0f, 0f, 50f));
            CapturePoint second = AddCapturePoint(new Vector3(0f, 0f, 30f), "Def");
            BuildBattleScene(new Vector3(0f, 0f, -20f));
            EngineLoop.RunSeconds(3f);

            TouchGround(first.transform.position);
            server.RunUntil(() => CapturePoint.CurrentPointIndex == 1);
            Assert.Equal(ClassicGameplay.GameState.Playing, ClassicGameplay.Instance.State);

            // The pause button tapped, then resume at once: time goes on.
            new GameObject("Grey").AddComponent<UISprite>();
            GameObject pauseButton = new GameObject("PauseButton");
            GameObject grid = new GameObject("GridResumeGiveUp");
            pauseButton.AddComponent<PauseScript>().GridResumeGiveUp = grid;
            GameObject resume = new GameObject("Resume");
            resume.transform.parent = grid.transform;
            resume.AddComponent<ResumeScript>().PauseButton = pauseButton;
            pauseButton.SendMessage("OnClick");
            EngineLoop.Step();
            resume.GetComponent<ResumeScript>().OnResume();
            EngineLoop.RunSeconds(0.5f);
            Assert.Equal(1f, Time.timeScale);

            TouchGround(second.transform.position);
            server.RunUntil(() => CapturePoint.CurrentPointIndex == 2);
            Assert.Equal(ClassicGameplay.GameState.Victory, ClassicGameplay.Instance.State);
        }
    }

    /// <summary>
    /// The intro video plays and loads the tutorial battle; there the squad walks into the
    /// start trigger, whose script shows the first text, puts the battle under way and sends the
    /// first fight, which the squad wins; then it takes the capture point and beats the wave that
    /// the point's script sends: the tutorial is won and the attack map loads.
    /// </summary>
    [Fact]
    public void IntroVideoLeadsToTheTutorialBattleWhoseScriptsRunItsFightsToTheWin()
    {
        ClassicGameplay.BossModeActive = ClassicGameplay.BossModeState.None;
        new GameObject("VideoManager").AddComponent<VideoManager>();
        EngineLoop.RunSeconds(3f);
        Assert.Equal("scene_tuto_micro", Application.loadedLevelName);

        // The tutorial scene: its battle (no attacked area), capture point, spawn point and start
        // trigger.
        CommonLoader.ItemInfos = null;
        new GameObject("MicroTuto").AddComponent<MicroTuto>();
        CapturePoint capture = BuildCapturePoint(new Vector3(0f, 0f, 30f), "TutoCapture", new Vector3(0f, 0f, 50f));
        GameObject trigger = new GameObject("TutoStart") { layer = LayerMask.NameToLayer("Triggerable") };
        trigger.SetActive(false);
        BoxCollider zone = trigger.AddComponent<BoxCollider>();
        zone.isTrigger = true;
        zone.size = new Vector3(12f, 4f, 12f);
        trigger.AddComponent<TriggerBehavior>();
        trigger.AddComponent<ScriptBehavior>().ScriptAsset = ScriptAssetsManager.GetScript("TutoMicroStart_1");
        trigger.SetActive(true);
        BuildBattleScene(Vector3.zero);
        EngineLoop.RunSeconds(1f);

        Assert.Equal(ColorTool.NeutralColor, GameTools.PlayerColor);
        Assert.NotNull(GameObject.Find("HandRoot"));
        Assert.Equal("Tuto_1", GameObject.Find("TutoTxt").GetComponent<UILabel>().OriginalText);
        Assert.Equal(ClassicGameplay.GameState.Playing, ClassicGameplay.Instance.State);
        List<Squad> enemies = SoldiersManager.Instance.GetSquadEnemies();
        Assert.Single(enemies);
        Assert.Equal(3, enemies[0].Count);

        EngineLoop.RunSeconds(20f);
        Assert.Empty(SoldiersManager.Instance.GetSquadEnemies());
        Assert.True(SoldiersManager.Instance.GetTeamSoldierCount(0) > 0);

        TouchGround(capture.transform.position);
        EngineLoop.RunSeconds(8f);
        Assert.Equal("Tuto_3", GameObject.Find("TutoTxt").GetComponent<UILabel>().OriginalText);
        Assert.Single(SoldiersManager.Instance.GetSquadEnemies());
        EngineLoop.RunSeconds(15f);
        Assert.Equal("LevelAttack", Application.loadedLevelName);
    }

    /// <summary>
    /// The boss of the day, unlocked on the hub for a player past the map tutorial (the
    /// workshop not yet); a tap
    /// tells the server a try is made (the boss then waits for a retry) and loads the boss level in
    /// challenge mode. There the squad's way into a trigger brings the boss of the
    /// day down (built as the server holds it) with its AI; shot to half its life it goes to its
    /// second phase, then dies: the fight ends in victory and the server is told the boss is beaten
    /// (closed for the day).
    /// </summary>
    [Fact]
    public void BossOfTheDayIsChallengedFoughtInItsLevelAndBeatenOnTheServer()
    {
        using (Online server = new Online())
        {
            // Today's boss comes with the player, as the server's data holds it (tracks and a front decoration on its body);
            // the map tutorial's last step is stored.
            server.Player("Challenger", 1, () => Online.Update(("tutorial_step", 17)));
            ClassicGameplay.BossModeActive = ClassicGameplay.BossModeState.None;
            // The hub's boss buttons: the daily boss's, and the workshop's.
            BossTuto tuto = HubJobTests.BossTutoButtons();
            BossChallengeButton button = tuto.DailyBossButton.GetComponent<BossChallengeButton>();
            EngineLoop.RunSeconds(0.5f);
            Assert.True(button.DailyBossNormalButton.activeSelf);
            Assert.False(button.DailyBossWaitButton.activeSelf);
            Assert.False(button.LockObject.activeSelf);
            Assert.True(tuto.WorkshopButton.GetComponent<BossWorkshopButton>().Lock.activeSelf);

            button.SendMessage("OnPress", true);
            server.RunUntil(() => ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Challenge);
            EngineLoop.Run(2);
            // The Loading scene's screen then loads the boss level.
            new GameObject("LoadingScreen").AddComponent<LoadingScreen>();
            server.RunUntil(() => Application.loadedLevelName == "BOSS");
            server.RunUntil(() => (int)server.Stored("Challenger")["boss_of_the_day"]?["state"] == (int)BossChallengeState.Retry);

            BuildBossLevel();
            EngineLoop.RunSeconds(4f);
            TouchGround(new Vector3(0f, 0f, 30f));
            EngineLoop.RunSeconds(5f);
            Squad boss = SoldiersManager.Instance.GetSquad(0, 100);
            Assert.IsType<BossGeneric>(boss.FirstUnit);
            Assert.Equal("FrontDeco_01(Clone)", boss.FirstUnit.GameObject.GetComponent<BossGenericMonoBehavior>().FrontDeco.name);
            Assert.Equal("CaterpillarTracks(Clone)", boss.FirstUnit.GameObject.GetComponent<BossGenericMonoBehavior>().Legs.name);
            TouchGround(new Vector3(0f, 0f, 14f));
            server.RunUntil(() => (int)server.Stored("Challenger")["boss_of_the_day"]["state"] == (int)BossChallengeState.Closed);
            server.RunUntil(() => ClassicGameplay.Instance.State == ClassicGameplay.GameState.Victory);
            Assert.True(boss.FirstUnit.IsDead);
            Assert.Equal(-1, boss.FirstUnit.MinimumLife);
        }
    }

    /// <summary>
    /// The player that the boss tutorial's walkthrough leaves (its boss stored, the modules it fits his)
    /// opens his workshop from the hub at the next session, changes the left cannon for a light cannon he has won since
    /// and activates the boss; it comes, with its decorations, at the end of an attack on him at level 6, after the first
    /// point's defence. It turns and fires its cannons at the attacker's squad, whose soldiers it kills;
    /// at half its life it goes to phase 2 with its upgraded cannons, and the squad outlasts it: the fight is won, the
    /// boss stored destroyed, and the card it held, tapped, enters the attacker's collection. A next attack on him comes
    /// without the destroyed boss.
    /// </summary>
    [Fact]
    public void DefendersActivatedBossComesAfterTheFirstPointAndIsBeatenForItsCard()
    {
        using (Online server = new Online())
        {
            server.Player("Defender", 2, () => NetworkWrapper.Instance.UpdatePlayerMap(string.Empty, Online.Node("map_informations", "{\"1\":{\"difficulty\":1,\"items\":[]}}")));
            // The translations that the Splash scene left; the boss tutorial played to its end.
            SplashTests.Localisation();
            MetaJobTests.Succes();
            HubJobTests.BossWalkthrough();
            // A light cannon won since.
            NetworkWrapper.Instance.CollectCard("851", 0);
            BossWorkShopRoot workshop = HubJobTests.NextSessionWorkshop();
            // The workshop slides in, then opens on the saved boss.
            EngineLoop.RunSeconds(2f);
            workshop.ModuleRoot.ShortModuleLeft.OnClic();
            workshop.Inventory.GetModule(851, ModuleType.SHORT).GetComponent<ModuleSelector>().OnSingleClick();
            server.RunUntil(() => (int)server.Stored("Defender")["boss"]["Cannon1"]["ID"] == 851);
            workshop.ButtonActivate.SendMessage("OnPress", true);
            server.RunUntil(() => (int)server.Stored("Defender")["boss_state"] == (int)NetworkPlayer.BossState.Active);
            Assert.True(workshop.ActivatedButton.activeSelf);

            // The attacker, at level 6 (before the mercenaries' step), on his own device (an engine started afresh, with the
            // Splash scene's translations and managers), chooses him and launches the attack from the attack map.
            EngineLoop.Reset();
            SplashTests.Localisation();
            MetaJobTests.Succes();
            server.Player("Attacker", 1, () => { Online.Update(("tutorial_step", 14)); NetworkWrapper.Instance.UpdatePlayerXP(6, 0, null); });
            new GameObject("ShopInfos").AddComponent<ShopInfo>();
            server.RunUntil(() => ShopInfo.Instance.IsReady);
            Application.LoadLevel("LevelAttack");
            EngineLoop.Run(1);
            LevelAttack attack = HubJobTests.AttackScene("Defender");
            server.RunUntil(() => attack.Started);
            Assert.True(LevelAttack.PlayerToAttack.BossStatus == NetworkPlayer.BossState.Active);
            EngineLoop.RunSeconds(10);
            GameObject.Find("ButtonAttack").SendMessage("OnPress", true);
            server.RunUntil(() => Application.loadedLevelName == "VersusScene");

            CapturePoint first = BuildCapturePoint(new Vector3(0f, 0f, 8f), "Def", new Vector3(0f, 0f, 50f));
            CapturePoint second = AddCapturePoint(new Vector3(0f, 0f, 30f), "Def");
            BuildBattleScene(new Vector3(0f, 0f, -20f));
            EngineLoop.RunSeconds(3f);
            Assert.Equal(ClassicGameplay.BossModeState.Fight, ClassicGameplay.BossModeActive);
            TouchGround(first.transform.position);
            server.RunUntil(() => CapturePoint.CurrentPointIndex == 1);
            TouchGround(second.transform.position);
            server.RunUntil(() => SoldiersManager.Instance.GetSquad(0, 100) != null);
            BossGenericMonoBehavior boss = SoldiersManager.Instance.GetSquad(0, 100).FirstUnit.GameObject.GetComponent<BossGenericMonoBehavior>();
            Assert.Equal("HeavyCannon(Clone)", boss.Cannons[0].name);
            Assert.Equal("LightCannon(Clone)", boss.Cannons[1].name);
            Assert.Equal("FrontDeco_01(Clone)", boss.FrontDeco.name);
            // The player takes his squad out from under the falling boss, out of his soldiers' reach, for 15 seconds: the
            // boss turns and fires at it, and its shots kill soldiers.
            TouchGround(second.transform.position - new Vector3(0f, 0f, 30f));
            EngineLoop.RunSeconds(1f);
            int soldiers = SoldiersManager.Instance.GetTeamSoldierCount(0);
            Quaternion facing = boss.Body.transform.localRotation;
            bool turned = false, fired = false;
            HubJobTests.RunUntil(() =>
            {
                turned |= boss.Body.transform.localRotation != facing;
                fired |= Object.FindObjectOfType<Shell>() != null || Object.FindObjectOfType<Missile>() != null;
                return false;
            }, 15);
            Assert.Equal((true, true), (turned, fired));
            Assert.True(SoldiersManager.Instance.GetTeamSoldierCount(0) < soldiers);
            // He sends it back at the boss, which goes to phase 2 with its heavy cannon's upgrade, and is beaten.
            TouchGround(second.transform.position - new Vector3(0f, 0f, 16f));
            HubJobTests.RunUntil(() => boss.Cannons[0].CannonType == BossMonoBehavior.BossPartCannonType.UpgradeA, 30);
            Assert.Equal(BossMonoBehavior.BossPartCannonType.UpgradeA, boss.Cannons[0].CannonType);
            HubJobTests.RunUntil(() => GameObject.Find("CollectionCard(Clone)") != null, 30);
            EngineLoop.RunSeconds(1f);
            DropInformation card = DropConfig.DropInformations[-1];
            GameObject.Find("CollectionCard(Clone)").SendMessage("OnPress", true);
            server.RunUntil(() => ClassicGameplay.Instance.State == ClassicGameplay.GameState.Victory);
            NetworkPlayer defender = null, attacker = null;
            NetworkWrapper.Instance.GetPlayer("Defender", (state, node) => defender = new NetworkPlayer(node));
            NetworkWrapper.Instance.PullPlayer("Attacker", GameTools.GetPlayerHash(), (state, node) => attacker = new NetworkPlayer("Attacker", node));
            server.RunUntil(() => defender != null && attacker != null);
            Assert.Equal(NetworkPlayer.BossState.Destroyed, defender.BossStatus);
            Assert.Contains(SimpleJSON.JSON.Parse(attacker.CollectionRawData)[card.ItemId]["unlocked"].Childs, c => c["id"].AsInt == card.CardID);

            // A next attack on him comes without the destroyed boss.
            Application.LoadLevel("LevelAttack");
            EngineLoop.Run(1);
            attack = HubJobTests.AttackScene("Defender");
            server.RunUntil(() => attack.Started);
            Assert.Null(LevelAttack.PlayerToAttack.SaveBossData);
            EngineLoop.RunSeconds(10);
            GameObject.Find("ButtonAttack").SendMessage("OnPress", true);
            server.RunUntil(() => Application.loadedLevelName == "VersusScene");
            BuildCapturePoint(new Vector3(0f, 0f, 8f), "Def", new Vector3(0f, 0f, 50f));
            BuildBattleScene(new Vector3(0f, 0f, -20f));
            EngineLoop.RunSeconds(3f);
            Assert.Equal(ClassicGameplay.BossModeState.None, ClassicGameplay.BossModeActive);
        }
    }

    /// <summary>
    /// The boss level: its boss zone with its crates' places and a trigger ahead (at z 30) whose script brings the boss,
    /// in the battle scene.
    /// </summary>
    internal static void BuildBossLevel()
    {
        new GameObject("SpawnPoints");
        BossZone bossZone = new GameObject("BossZone").AddComponent<BossZone>();
        bossZone.CratesRoot = new GameObject("Crates");
        bossZone.CratesRoot.transform.parent = bossZone.transform;
        for (int i = 1; i < 12; i++)
        {
            GameObject crate = new GameObject("Crate" + i);
            crate.transform.parent = bossZone.CratesRoot.transform;
            crate.transform.position = new Vector3(-40f, 0f, 4f * i);
        }
        GameObject trigger = new GameObject("BossTrigger") { layer = LayerMask.NameToLayer("Triggerable") };
        trigger.transform.position = new Vector3(0f, 0f, 30f);
        trigger.SetActive(false);
        BoxCollider zone = trigger.AddComponent<BoxCollider>();
        zone.isTrigger = true;
        zone.size = new Vector3(12f, 4f, 12f);
        trigger.AddComponent<TriggerBehavior>();
        trigger.AddComponent<ScriptBehavior>().ScriptAsset = ScriptAssetsManager.GetScript("BossMode");
        trigger.SetActive(true);
        CommonLoader.ItemInfos = null;
        BuildBattleScene(Vector3.zero);
    }

    /// <summary>
    /// The training button of one of the player's areas launches an attack on his own
    /// area (a second tap is ignored): its level loads with the area's items by tile and the player
    /// himself, in the training colour, as the defender; there his own turret fights his squad.
    /// </summary>
    [Fact]
    public void TrainingAttacksOwnAreaWithItsItemsAtTheirTiles()
    {
        using (Online server = new Online())
        {
            NetworkPlayer player = server.Player("Trainer", 3, () => Online.Update(("tutorial_step", 20)));
            ClassicGameplay.BossModeActive = ClassicGameplay.BossModeState.None;
            GameObject hub = new GameObject("MacroLevelCommon");
            MacroLevelCommon common = hub.AddComponent<MacroLevelCommon>();
            hub.AddComponent<TerritoriesManager>().TerritoryChoices = new List<TerritoryChoice>
            {
                new TerritoryChoice { AreaID = 4, Territories = new List<TerritoryInfos> { new TerritoryInfos { MapName = "Level_Easy_4", Difficulty = 1 } } }
            };
            // The area as the map holds it: a turret on tile 0, nothing on tile 1.
            GameObject areaObject = new GameObject("Level4");
            areaObject.SetActive(false);
            AreaBehavior area = areaObject.AddComponent<AreaBehavior>();
            area.AreaId = 4;
            area.SubId = 1;
            area.Tiles = new List<TileMacro>();
            area.TrainingStartPoint = new GameObject("TrainingStart");
            new GameObject("Locks").transform.parent = areaObject.transform;
            GameObject points = new GameObject("Points");
            points.transform.parent = areaObject.transform;
            for (int i = 0; i < 2; i++)
            {
                GameObject tile = new GameObject("Tile" + i);
                tile.transform.parent = points.transform;
                tile.AddComponent<TileMacro>().Index = i;
            }
            GameObject item = new GameObject("Turret");
            item.transform.parent = points.transform.GetChild(0);
            item.AddComponent<TileItem>().ItemInfos = new ItemInfos { MicroItem = CommonLoader.SpecialItem.Turret, UpgradeIndex = 0 };
            areaObject.SetActive(true);
            common.Areas.Add(area);

            area.CreateTraining();
            area.TrainingButton.SendMessage("OnClick");
            NetworkPlayer self = LevelAttack.PlayerToAttack;
            area.TrainingButton.SendMessage("OnClick");
            Assert.Same(self, LevelAttack.PlayerToAttack);
            server.RunUntil(() => Application.loadedLevelName == "Level_Easy_4");
            Assert.Equal(player.ID, self.ID);
            Assert.Equal(ColorTool.GetColorForTraining(3), GameTools.EnemyColor);
            Assert.Equal(4, CommonLoader.TerritoryID);
            Assert.Equal(CommonLoader.SpecialItem.Turret, CommonLoader.ItemInfos[0].MicroItem);
            Assert.Null(CommonLoader.ItemInfos[1]);

            BuildBattleScene(Vector3.zero, new Vector3(18f, 0f, 0f), new Vector3(0f, 0f, 40f));
            EngineLoop.RunSeconds(40f);
            Squad turret = SoldiersManager.Instance.GetSquad(0, 100);
            Assert.Equal(0, turret.MacroItemInformations.MacroTileIndex);
            Assert.Equal(ClassicGameplay.GameState.GameOver, ClassicGameplay.Instance.State);
        }
    }

    /// <summary>
    /// The scene's mercenaries (MercenariesManager), the anti-turret one at index 13.
    /// </summary>
    private static void Mercenaries()
    {
        GameObject mercenaries = new GameObject("MercenariesManager");
        mercenaries.SetActive(false);
        mercenaries.AddComponent<MercenariesManager>().Mercenaries = new List<MercenariesManager.MercenaryInfos>
        {
            new MercenariesManager.MercenaryInfos { Index = 13, Name = "Crok", ScriptType = MercenaryType.AntiTurret, ShootRangePercentToAdd = 1f, ShootRate = 1f }
        };
        mercenaries.SetActive(true);
    }

    /// <summary>
    /// The player's finger pressed at from (on pressed, if any), held, moved up and on to to, and lifted there.
    /// </summary>
    private static void Drag(GameObject pressed, Vector2 from, Vector2 to)
    {
        Input.SetTouches(new Touch { position = from, phase = TouchPhase.Began });
        pressed?.SendMessage("OnPress", true);
        EngineLoop.RunSeconds(0.2f);
        foreach (Vector2 at in new[] { from + new Vector2(0f, 100f), to })
        {
            Input.SetTouches(new Touch { position = at, phase = TouchPhase.Moved });
            EngineLoop.RunSeconds(0.2f);
        }
        Input.SetTouches(new Touch { position = to, phase = TouchPhase.Ended });
        pressed?.SendMessage("OnPress", false);
        EngineLoop.Step();
        Input.SetTouches();
    }

    /// <summary>
    /// Defences and mercenaries: the defender's area holds each kind of defence; on the attack map the
    /// attacker taps the mercenary he owns and validates it; with touches, he drags it off the paratrooper (undone), drops
    /// its card away from him (nothing chosen), drags the card onto him (chosen), the map panning after each, and launches
    /// the attack. In the battle each defence is made at its tile; the mercenary joins the squad and corks the turret (its
    /// AI is reset and it waits, corked); the hive's helicopters and the turtles come at the squad; the player's move wakes
    /// the canon, the bunker and the sniper; the turtles open their doors and fire, the helicopters' bombs land, until the
    /// squad is lost.
    /// </summary>
    [Fact]
    public void MercenaryChosenOnTheAttackMapCorksTheTurretAndEachDefenceFightsUntilDefeat()
    {
        using (Online server = new Online())
        try
        {
            // The defender's area 1: a turret, a canon, a bunker, a sniper, a hive, turtles and a post of soldiers.
            server.Player("Defender", 2, () =>
            {
                Online.Update(("tutorial_step", 50));
                NetworkWrapper.Instance.UpdatePlayerMap(string.Empty, Online.Node("map_informations", "{\"1\":{\"difficulty\":1,\"items\":[{\"id\":1},{\"id\":2},{\"id\":3},{\"id\":4},{\"id\":5},{\"id\":6},{\"id\":7},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0}]}}"));
            });
            // The attacker owns the mercenary 13 (its three cards).
            server.Player("Attacker", 1, () =>
            {
                Online.Update(("tutorial_step", 50));
                Online.SetData("ToolTipsId", 0);
                for (int card = 0; card < 3; card++)
                {
                    NetworkWrapper.Instance.CollectCard("13", card);
                }
            });
            new GameObject("ShopInfos").AddComponent<ShopInfo>();
            server.RunUntil(() => ShopInfo.Instance.IsReady);
            // The translations that the Splash scene left; the hub, which reads his collection, then the attack map.
            SplashTests.Localisation();
            LevelCreation hub = HubJobTests.Hub();
            HubJobTests.RunUntil(() => hub.AnimationEnded, 30);
            Application.LoadLevel("LevelAttack");
            EngineLoop.Run(1);
            Mercenaries();
            LevelAttack attack = HubJobTests.AttackScene("Defender");
            // The catalogue's other defences.
            MacroItemInfos.Instance.Items.AddRange(new[]
            {
                new ItemInfos { Index = 2, DisplayName = "Canon", MicroItem = CommonLoader.SpecialItem.Canon, Type = ItemInfos.ItemType.Other },
                new ItemInfos { Index = 3, DisplayName = "Bunker", MicroItem = CommonLoader.SpecialItem.Bunker, Type = ItemInfos.ItemType.Other },
                new ItemInfos { Index = 4, DisplayName = "Sniper", MicroItem = CommonLoader.SpecialItem.Sniper, Type = ItemInfos.ItemType.Other },
                new ItemInfos { Index = 5, DisplayName = "Hive", MicroItem = CommonLoader.SpecialItem.Ruche, Type = ItemInfos.ItemType.Other },
                new ItemInfos { Index = 6, DisplayName = "Turtle", MicroItem = CommonLoader.SpecialItem.Turtle, Type = ItemInfos.ItemType.Other },
                new ItemInfos { Index = 7, DisplayName = "Post", MicroItem = CommonLoader.SpecialItem.Soldiers, Type = ItemInfos.ItemType.Other },
            });
            server.RunUntil(() => attack.Started);
            EngineLoop.RunSeconds(10);

            // The mercenary's card tapped opens its window, whose validate button chooses him.
            MercenarySelector card = System.Array.Find(attack.MercenaryGrid.GetComponentsInChildren<MercenarySelector>(), s => s.MercenaryInfos != null && s.MercenaryInfos.Index == 13);
            card.SendMessage("OnClick");
            EngineLoop.RunSeconds(1f);
            Assert.Equal("Crok", attack.MercenaryRoot.LabelTitle.text);
            attack.MercenaryRoot.ButtonValidate.SendMessage("OnClick");
            Assert.Equal(13, MercenariesManager.MercenarySelected);

            // Through touches on points inside the map camera's view (at the game's zoom): the paratrooper dragged off and
            // lifted away from him, the choice is undone; the card dropped away from him chooses nothing; dropped on him, it
            // chooses him; after each drag, a finger on the map away from him pans it (and leaves the choice as it is).
            new GameObject("Inputs").AddComponent<InputsMonoBehaviour>();
            new GameObject("MercsRemoveDestination");
            Camera.main.orthographic = true;
            Camera.main.transform.position += new Vector3(0f, 0f, -10f);
            Transform soldier = attack.Soldier.transform.Find("Soldier");
            System.Func<Vector2> paratrooper = () => Camera.main.WorldToScreenPoint(soldier.position);
            Vector2 away = new Vector2(300f, 0f);
            System.Action pans = () =>
            {
                Vector3 camera = Camera.main.transform.position;
                Drag(null, paratrooper() + away, paratrooper() + away - new Vector2(100f, 100f));
                Assert.NotEqual(camera, Camera.main.transform.position);
            };
            Drag(null, paratrooper(), paratrooper() + away);
            Assert.Equal(-1, MercenariesManager.MercenarySelected);
            pans();
            Drag(card.gameObject, new Vector2(640f, 60f), paratrooper() + away);
            Assert.Equal(-1, MercenariesManager.MercenarySelected);
            pans();
            Drag(card.gameObject, new Vector2(640f, 60f), paratrooper());
            Assert.Equal(13, MercenariesManager.MercenarySelected);
            pans();
            Assert.Equal(13, MercenariesManager.MercenarySelected);
            GameObject.Find("ButtonAttack").SendMessage("OnPress", true);
            server.RunUntil(() => Application.loadedLevelName == "VersusScene");
            Assert.Equal(new[] { CommonLoader.SpecialItem.Turret, CommonLoader.SpecialItem.Canon, CommonLoader.SpecialItem.Bunker, CommonLoader.SpecialItem.Sniper, CommonLoader.SpecialItem.Ruche, CommonLoader.SpecialItem.Turtle, CommonLoader.SpecialItem.Soldiers },
                System.Array.ConvertAll(CommonLoader.ItemInfos, i => i == null ? CommonLoader.SpecialItem.None : i.MicroItem)[..7]);

            // The battle: the squad starts at the origin, the turret 16 away, the hive and the turtles behind, in reach of it,
            // the other defences further.
            Mercenaries();
            BuildBattleScene(Vector3.zero, new Vector3(16f, 0f, 0f), new Vector3(-25f, 0f, 20f), new Vector3(25f, 0f, 40f), new Vector3(0f, 0f, 70f),
                new Vector3(10f, 0f, -25f), new Vector3(-20f, 0f, -50f), new Vector3(-60f, 0f, 100f));
            new GameObject("TargetCanon_1_0").transform.position = new Vector3(0f, 0f, 20f);
            EngineLoop.RunSeconds(0.5f);
            Squad squad = SoldiersManager.Instance.GetSquad(0, 0);
            Assert.Equal(9, squad.Count);
            Assert.Single(squad.Units.FindAll(u => u is MercenaryCrok));
            Turret turret = (Turret)SoldiersManager.Instance.GetSquad(0, 100).FirstUnit;
            EngineLoop.RunSeconds(4f);
            Assert.True(turret.MTurret.Cork.activeSelf);
            Assert.Equal("Disabled", turret.State);

            // The player's move wakes the canon, which opens fire along its column, the bunker, which lets out a squad
            // following him, and the sniper, whose lasers take aim at the squad; the hive's helicopters are out.
            TouchGround(new Vector3(-20f, 0f, -20f));
            System.Func<List<Squad>> enemies = SoldiersManager.Instance.GetSquadEnemies;
            server.RunUntil(() => !enemies().Find(s => s.FirstUnit is Canon).DisableShoot && enemies().Exists(s => s.FirstUnit is HeliPigment)
                && System.Array.Exists(Object.FindObjectsOfType<SniperLaser>(), l => l.State == SniperLaser.SniperLaserState.Attack));
            Assert.Contains(enemies(), s => s.FollowerSquad && s.MacroItemInformations.MacroTileIndex == 2);
            Assert.Equal(2, enemies().FindAll(s => s.FirstUnit is HeliPigment).Count);
            Squad turtles = enemies().Find(s => s.FirstUnit is Turtle);
            Assert.Equal(4, turtles.Count);

            // The turtles come near it, stop, open their doors and fire (the shell bumps); the hive's bombs land (a bomb
            // on the ground blinks).
            server.RunUntil(() => turtles.Units.Exists(u => ((Turtle)u).IsOpenDoor && u.GameObject.transform.Find("TW_Tortue").GetComponent<TweenScale>() != null)
                && System.Array.Exists(Object.FindObjectsOfType<ShellFieldBehavior>(), b => b.enabled));

            // The squad is lost, the turtles among what killed it.
            server.RunUntil(() => ClassicGameplay.Instance.State == ClassicGameplay.GameState.GameOver);
            Assert.Contains(GameHistoriesManager.Instance.GetCurentHistory().Actions, a => a.ActionType == GameAction.GameActionType.LoseSoldierFromItem && a.Value2 == 5);
            Assert.False(ScoringLevel.Win);
        }
        finally
        {
            MercenariesManager.MercenarySelected = -1;
        }
    }
}
