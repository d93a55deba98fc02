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
}
