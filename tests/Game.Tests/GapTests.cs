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
    /// encyclopedia (that one is "SP"), so the translation falls back to English.
    /// </summary>
    [Fact]
    public void ShopLanguageWithoutEncyclopediaFallsBackToEnglish()
    {
        Application.systemLanguage = SystemLanguage.Spanish;
        GameObject localisation = new GameObject("Localisation");
        localisation.SetActive(false);
        TranslationBase translation = localisation.AddComponent<TranslationBase>();
        translation.Encyclopedias = new List<Encyclopedia> { new Encyclopedia("FR"), new Encyclopedia("EN"), new Encyclopedia("SP") };
        localisation.SetActive(true);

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
