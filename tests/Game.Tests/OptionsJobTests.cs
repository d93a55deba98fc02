/*
 * Checks the options menu and the language choice by driving the game's components through
 * EngineLoop. The language test loads the localisation prefab, switches a UILabel to French
 * through LangageManager, and checks that "FR" is saved under PlayerPrefs "Lang" and used again
 * after EngineLoop.Reset. The options test builds an OptionMenu from two toggles made by Toggle,
 * turns music and sound off, and checks the saved volumes, AudioController's music volume and the
 * hidden "On" visual.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The options menu (sound, music) and the language choice.
/// </summary>
public class OptionsJobTests : EngineTest
{
    [Fact]
    public void ChoosingFrenchTranslatesTheLabelsAndIsKeptForTheNextLaunch()
    {
        TranslationBase translations = SplashTests.Localisation();
        UILabel label = new GameObject("Tip").AddComponent<UILabel>();
        label.text = "Tip_14";
        // In the test localisation, a key is shown as the language prefix followed by the key.
        Assert.Equal("EN Tip_14", label.text);

        LangageManager french = new GameObject("FR").AddComponent<LangageManager>();
        french.extention = "FR";
        french.ChangeLangage();

        Assert.Equal("FR Tip_14", label.text);
        Assert.Equal("FR Login_6", translations.GetTranslationFor("Login_6"));
        Assert.Equal("FR", PlayerPrefs.GetString("Lang"));

        // The next launch starts in the saved language.
        EngineLoop.Reset();
        // Lang is written again after the reset, so the freshly loaded localisation has a saved
        // choice to start from.
        PlayerPrefs.SetString("Lang", "FR");
        Assert.Equal("FR Login_6", SplashTests.Localisation().GetTranslationFor("Login_6"));
        Assert.Equal("FR", Localization.instance.currentLanguage);
    }

    [Fact]
    public void OptionTogglesTurnSoundAndMusicOffAndSaveThem()
    {
        GameObject menu = new GameObject("Options");
        // The menu stays inactive until its toggle objects are assigned, so OptionMenu's
        // activation code sees them.
        menu.SetActive(false);
        OptionMenu options = menu.AddComponent<OptionMenu>();
        options.SoundFXObject = Toggle("SoundFX", "FXVolume");
        options.MusicObject = Toggle("Music", "MusicVolume");
        menu.SetActive(true);
        EngineLoop.Run(1);

        options.OnMusicValueChanged();
        options.OnSoundFXValueChanged();
        EngineLoop.RunSeconds(0.3f);

        // A default of 1 makes a missing key fail these checks instead of passing as 0.
        Assert.Equal(0f, PlayerPrefs.GetFloat("MusicVolume", 1f));
        Assert.Equal(0f, PlayerPrefs.GetFloat("FXVolume", 1f));
        Assert.Equal(0f, AudioController.MusicsVolume);
        Assert.False(options.MusicObject.transform.Find("On").gameObject.activeSelf);
    }

    private static GameObject Toggle(string name, string volumeKey)
    {
        GameObject go = new GameObject(name);
        GameObject button = new GameObject("Button");
        button.transform.parent = go.transform;
        // The button is activated only after VolumeKey and OnVisual are set, for the same reason
        // as the menu.
        button.SetActive(false);
        ToogleButtonVisual visual = button.AddComponent<ToogleButtonVisual>();
        visual.VolumeKey = volumeKey;
        visual.OnVisual = new GameObject("On");
        visual.OnVisual.transform.parent = go.transform;
        button.SetActive(true);
        return go;
    }
}
