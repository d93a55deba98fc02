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
}
