using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BattleTests : EngineTest
{
    /// <summary>
    /// An enemy squad (team 1) of count soldiers built the way SoldiersManager builds its fallback
    /// soldiers, with the given team statistics.
    /// </summary>
    private static Squad EnemySquad(TeamInformation stats, int count)
    {
        if (SoldiersManager.Instance == null)
        {
            new GameObject("SpriteManager").AddComponent<SpriteManager>();
            new GameObject("SoldiersManager").AddComponent<SoldiersManager>();
            // The sprite indexes are cached statically per atlas; the new atlas starts empty.
            Soldier.s_textureIndexes = null;
        }
        Squad squad = new Squad(1, count, true) { TeamInformation = stats };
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

    /// <summary>
    /// The battle scene's objects that the code looks up by name or type (the host's part), with a
    /// place "Tile" + index for each tile; the earlier scenes left the achievements manager.
    /// </summary>
    private static void BuildBattleScene(Vector3 start, params Vector3[] tiles)
    {
        GameObject successes = new GameObject("SuccesManager");
        successes.SetActive(false);
        successes.AddComponent<SuccesManager>().CSVFiles = new List<TextAsset>();
        successes.SetActive(true);

        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        new GameObject("TargetCamera");
        new GameObject("Start").transform.position = start;
        for (int i = 0; i < tiles.Length; i++)
        {
            new GameObject("Tile" + i).transform.position = tiles[i];
        }
        new GameObject("PrisonnersParent");
        new GameObject("WarningsParent");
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
        Soldier.s_textureIndexes = null;
        new GameObject("PoolManager").AddComponent<PoolManager>();
        GameObject ui = new GameObject("UI");
        new GameObject("CameraUI").AddComponent<Camera>().transform.parent = ui.transform;
        UI hud = ui.AddComponent<UI>();
        hud.AnchorTopLeft = new GameObject("AnchorTopLeft");
        hud.AnchorTopRight = new GameObject("AnchorTopRight");
        hud.Victory = new GameObject("Victory");
        hud.GameOver = new GameObject("GameOver");
        GameObject powerUps = new GameObject("PowerUpsManager");
        powerUps.SetActive(false);
        powerUps.AddComponent<PowerUpsManager>().PowerUps = new List<PowerUpsManager.PowerUpsInfos>();
        powerUps.SetActive(true);
        new GameObject("SoldiersManager").AddComponent<SoldiersManager>();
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

    [Fact]
    public void DefencesOfTheAreaFightTheSquadByTheirTreesAndFormationsUntilDefeat()
    {
        // A turret on tile 0 and a post of soldiers on tile 2, as the attack map leaves them.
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

        EngineLoop.RunSeconds(40f);

        // The squad shot back, lost all its soldiers and the battle ended in defeat.
        Assert.True(ClassicGameplay.Instance.FireShot > 0);
        Assert.Equal(9, ClassicGameplay.Instance.SoldiersLost);
        Assert.Equal(ClassicGameplay.GameState.GameOver, ClassicGameplay.Instance.State);
        Assert.False(ScoringLevel.Win);
    }
}
