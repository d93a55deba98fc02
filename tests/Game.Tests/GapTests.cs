using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Rules of the game's own code that no job's path reaches.
/// </summary>
public class GapTests : EngineTest
{
    /// <summary>
    /// First launch on a Spanish device: no language is saved and the shop code "es" names no
    /// shipped encyclopedia, so the translation falls back to English.
    /// </summary>
    [Fact]
    public void ShopLanguageWithoutEncyclopediaFallsBackToEnglish()
    {
        Application.systemLanguage = SystemLanguage.Spanish;
        SplashTests.Localisation();

        Assert.Equal("EN", TranslationBase.Instance.current.Langage);
    }

    /// <summary>
    /// A copy of the Play Games object that comes with a later scene destroys itself; the first one
    /// stays the instance, so a third copy destroys itself too and registers no second provider.
    /// </summary>
    [Fact]
    public void DuplicatePlayGamesManagerLeavesTheFirstAsInstance()
    {
        SocialManager social = new GameObject("SocialManager").AddComponent<SocialManager>();
        TWGPGManager first = CreatePlayGamesManager(social);
        CreatePlayGamesManager(social);
        EngineLoop.Run(1);
        TWGPGManager third = CreatePlayGamesManager(social);
        EngineLoop.Run(1);

        Assert.Same(first, TWGPGManager.Instance);
        Assert.True(third == null);
    }

    /// <summary>
    /// The Colour War tester: a tick of a simulated match (colour 0 beats colour 1 once) moves one tile
    /// from the loser to the winner, and Back puts the grid back as it was before that tick.
    /// </summary>
    [Fact]
    public void ColorWarTesterMatchMovesATileToTheWinnerAndBackRestoresTheGrid()
    {
        ColorWarTester tester = new GameObject("ColorWarTester").AddComponent<ColorWarTester>();
        tester.Manager = CreateHexGrid("Grid");
        tester.ManagerSave = CreateHexGrid("GridSave");
        tester.ColorOrigin = new List<Vector2> { new Vector2(2, 0), new Vector2(0, 2), new Vector2(-2, 2), new Vector2(-2, 0), new Vector2(0, -2), new Vector2(2, -2) };
        tester.FillingPercent = 100;
        tester.LoopsCount = 50;
        new GameObject("winPop").AddComponent<UIPopupList>().value = "0";
        new GameObject("LoosePop").AddComponent<UIPopupList>().value = "1";
        new GameObject("MatchPop").AddComponent<UIPopupList>().value = "1";
        EngineLoop.RunSeconds(1f);
        List<Color> before = tester.Manager.m_tiles.ConvertAll(t => t.m_color);

        tester.SimulateMatch();
        tester.Tick();
        EngineLoop.RunSeconds(3f);
        Assert.NotEqual(before, tester.Manager.m_tiles.ConvertAll(t => t.m_color));
        // The match's winner (colour 0) took one tile from its loser (colour 1).
        Assert.Equal(Count(before, 0) + 1, Count(tester.Manager.m_tiles.ConvertAll(t => t.m_color), 0));
        Assert.Equal(Count(before, 1) - 1, Count(tester.Manager.m_tiles.ConvertAll(t => t.m_color), 1));
        tester.Back();

        Assert.Equal(before, tester.Manager.m_tiles.ConvertAll(t => t.m_color));
    }

    private static int Count(List<Color> colors, int colorIndex)
    {
        return colors.FindAll(c => c == ColorTool.GetColorFromIndex(colorIndex)).Count;
    }

    private static TilesManager CreateHexGrid(string name)
    {
        TilesManager grid = new GameObject(name).AddComponent<TilesManager>();
        for (int q = -2; q <= 2; q++)
        {
            for (int r = Mathf.Max(-2, -q - 2); r <= Mathf.Min(2, -q + 2); r++)
            {
                TileParameter tile = new GameObject("Tile").AddComponent<TileParameter>();
                tile.m_Position = new Vector2(q, r);
                grid.m_tiles.Add(tile);
            }
        }
        return grid;
    }

    private static TWGPGManager CreatePlayGamesManager(SocialManager social)
    {
        GameObject go = new GameObject("TWGPGManager");
        go.SetActive(false);
        TWGPGManager manager = go.AddComponent<TWGPGManager>();
        manager.SocialRoot = social;
        go.SetActive(true);
        return manager;
    }
}
