/*
 * Checks game rules directly: an inventory survives a text round trip, the screen size selects a
 * ratio, a quad formation places its leftover units, and the Elo exchange is zero-sum.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class GameRulesTests : EngineTest
{
    [Fact]
    public void InventorySentAsTextIsReadBackWithTheSameCounts()
    {
        MacroItemInfos catalogue = new GameObject("MacroItemInfos").AddComponent<MacroItemInfos>();
        // The catalogue lists Index 1 before Index 0; the counts are checked per ItemInfos object.
        catalogue.Items = new List<ItemInfos>
        {
            new ItemInfos { Index = 1, TextureName = "Tank" },
            new ItemInfos { Index = 0, TextureName = "Bomb" },
        };
        Inventory inventory = new Inventory();
        inventory.CreateDefaultInventory();
        inventory.AddItem(catalogue.Items[0]);
        inventory.AddItem(catalogue.Items[0]);
        inventory.AddItem(catalogue.Items[1]);

        // The inventory is serialised to text and parsed again, so whatever ToNode writes must
        // survive ToString and JSON.Parse.
        Inventory read = new Inventory(JSON.Parse(inventory.ToNode().ToString()));

        Assert.Equal(2, read.GetItemTotalCount(catalogue.Items[0]));
        Assert.Equal(1, read.GetItemTotalCount(catalogue.Items[1]));
    }

    [Theory]
    [InlineData(1024, 768, SCREEN_RATIO.RATIO_4_3)]
    [InlineData(1280, 800, SCREEN_RATIO.RATIO_16_10)]
    public void ScreenRatioChoosesTheSplashScene(int width, int height, SCREEN_RATIO expected)
    {
        // Screen size is static, so the finally block restores 1280x720 for the tests that follow.
        Screen.width = width;
        Screen.height = height;
        try
        {
            Assert.Equal(expected, GameTools.GetScreenRation());
        }
        finally
        {
            Screen.width = 1280;
            Screen.height = 720;
        }
    }

    [Fact]
    public void QuadFormationPutsTheLeftoverUnitsInAnExtraRow()
    {
        // With 10 units and spacing 2, nine fill a 3x3 grid from (-2,0,-2) to (2,0,2), and the
        // tenth starts a new row at z 4, x -2.
        List<Vector3> formation = FormationsManager.QuadFormation(10, 2f);

        Assert.Equal(10, formation.Count);
        Assert.Equal(new Vector3(-2, 0, -2), formation[0]);
        Assert.Equal(new Vector3(2, 0, 2), formation[8]);
        Assert.Equal(new Vector3(-2, 0, 4), formation[9]);
    }

    [Fact]
    public void EloWinnerGainsWhatTheLoserLosesAndMoreAgainstAStrongerOne()
    {
        int evenA, evenB, upsetA, upsetB;
        // 1000 against 1000 is the even case; beating a 1400 opponent must earn more, and in both
        // cases B loses exactly what A gains.
        Matchmaking.GetEloWinnerA(ScoringLevel.DefenderScore.S, 1000, 1000, out evenA, out evenB);
        Matchmaking.GetEloWinnerA(ScoringLevel.DefenderScore.S, 1000, 1400, out upsetA, out upsetB);

        Assert.True(evenA > 0);
        Assert.Equal(-evenA, evenB);
        Assert.True(upsetA > evenA);
        Assert.Equal(-upsetA, upsetB);
    }
}
