using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// The meta-game's jobs: shop, tech tree, collection, boss workshop, Colour War season, daily quests,
/// successes, ranking and map tutorials.
/// </summary>
public class MetaJobTests : EngineTest
{
    /// <summary>
    /// Job 21: the achievements read from the shipped CSV; progress pushed on an attack achievement
    /// unlocks it on a later frame, collecting it pays the first step's reward and moves it to the
    /// next step, whose higher threshold the same progress does not reach.
    /// </summary>
    [Fact]
    public void AchievementUnlocksFromPushedProgressAndPaysItsRewardOnCollect()
    {
        OfflineVersion.IsOffline = true;
        try
        {
            OfflinePlayer();
            SuccesManager manager = Succes();
            LevelCreation hub = Hub();
            manager.ReadDescription();
            manager.PauseSuccesOnly = false;
            // The read queues one check per achievement, and one is handled per frame.
            EngineLoop.Run(manager.Successes.Count + 5);

            Success attacks = manager.Successes.Find(s => s.ID == "AA001");
            Assert.Equal(SuccesState.Locked, attacks.State);
            manager.AddVarData("AA001", 1);
            EngineLoop.Run(2);
            Assert.Equal(SuccesState.Unlocked, attacks.State);

            int medals = ScoringLevel.MedalToAdd;
            int xp = ScoringLevel.XPToAdd;
            attacks.OnCollectReward();
            Assert.Equal(medals + 100, ScoringLevel.MedalToAdd);
            Assert.Equal(xp + 10, ScoringLevel.XPToAdd);
            Assert.Equal(1, attacks.CurrentStep);

            manager.AddVarData("AA001", 1);
            EngineLoop.Run(2);
            Assert.Equal(SuccesState.Locked, attacks.State);
            Assert.Equal(2, manager.GetVarData("AA001"));
        }
        finally
        {
            GameTools.Player = null;
            OfflineVersion.IsOffline = false;
        }
    }

    private static void OfflinePlayer()
    {
        NetworkWrapper.Instance.OldCreateAccount("Bob", 2, (state, node) => { });
        NetworkWrapper.Instance.PullPlayer("Bob", OfflineVersion.Hash, (state, node) => GameTools.Player = new NetworkPlayer("Bob", node));
    }

    /// <summary>The achievements manager as the first scene holds it, with the shipped CSV.</summary>
    private static SuccesManager Succes()
    {
        GameObject go = new GameObject("SuccesManager");
        go.SetActive(false);
        SuccesManager manager = go.AddComponent<SuccesManager>();
        manager.CSVFiles = new List<TextAsset> { Resources.Load("Succes/Succes") as TextAsset };
        go.SetActive(true);
        return manager;
    }

    /// <summary>What the hub leaves for the meta panels: its inventory and the item catalogue (no scene Awake).</summary>
    private static LevelCreation Hub()
    {
        GameObject items = new GameObject("MacroItemInfos");
        items.AddComponent<MacroItemInfos>().Items = new List<ItemInfos>();
        GameObject go = new GameObject("LevelCreation");
        go.SetActive(false);
        LevelCreation hub = go.AddComponent<LevelCreation>();
        hub.Inventory = new Inventory();
        LevelCreation.Instance = hub;
        return hub;
    }
}
