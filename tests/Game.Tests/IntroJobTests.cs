/*
 * Tests that the title scene preloads the hub for a player whose login is stored, and enters it
 * once Start is tapped, and that a first run from the splash creates the player, picks a demo
 * attack target and reaches the video scene. BuildIntroScene builds the scene's hierarchy under an
 * inactive Code object. It activates Code only after every field is wired.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The title screen, its preload of the hub, and the first run's demo attack.
/// </summary>
public class IntroJobTests : EngineTest
{
    [Fact]
    public void LoggedPlayerPreloadsTheHubAndEntersItOnStart()
    {
        // The stored login and hash make the intro treat the player as logged in, which the test
        // name ties to the hub preload.
        PlayerPrefs.SetString("Login", "Bob");
        PlayerPrefs.SetString("Hash", "h1");
        SceneIntro intro = BuildIntroScene();
        GameObject hub = new GameObject("CreationMapRoot");
        GameObject map = new GameObject("Map");
        map.transform.parent = hub.transform;
        // The map starts hidden, so it stays hidden after preloading alone and shows only once
        // Start is handled.
        map.SetActive(false);
        EngineLoop.RunSeconds(0.5f);

        Assert.True(intro.Preload);
        Assert.False(map.activeSelf);

        // A tap on Start before the intro animation has ended waits for it.
        intro.StartClicked();
        // Four seconds covers both the rest of the intro animation and the hub's entry.
        EngineLoop.RunSeconds(4f);

        Assert.True(map.activeSelf);
        Assert.True(SceneManager.ForcedAwake);
        Assert.False(intro.UIRoot.transform.Find("Start").gameObject.activeSelf);
        Assert.True(intro.ToolTips.activeSelf);
    }

    [Fact]
    public void FirstRunFromTheSplashPreCreatesThePlayerShowsTheDemoAttackAndGoesToTheVideo()
    {
        using (Online online = new Online())
        {
            GameObject splash = SplashTests.BuildSplash().gameObject;

            // The title scene's objects, once it is loaded.
            online.RunUntil(() => Application.loadedLevelName == "IntroAnim");
            SceneIntro intro = BuildIntroScene();
            // A nonzero player ID shows the account exists, which is checked against the server's
            // players below.
            online.RunUntil(() => splash == null && GameTools.GetPlayerID() != 0);

            Assert.True(intro.Preload);
            Assert.Equal("Captain-Pink", LevelAttack.PlayerToAttack.Name);
            Assert.Equal(ColorTool.GetColorFromIndex(3), GameTools.EnemyColor);
            Assert.NotNull(online.Server.Players.FindById(GameTools.GetPlayerID()));

            // The wait lets the intro reach its Start button before the tap sends the new player
            // to the video.
            EngineLoop.RunSeconds(2f);
            intro.StartClicked();
            online.RunUntil(() => Application.loadedLevelName == "Video");
        }
    }

    /// <summary>
    /// The title scene ("IntroAnim") as it holds its objects: IntroAnimRoot with a Code child holding SceneIntro.
    /// </summary>
    internal static SceneIntro BuildIntroScene()
    {
        GameObject root = new GameObject("IntroAnimRoot");
        GameObject code = new GameObject("Code");
        code.transform.parent = root.transform;
        // Components added to an inactive object do not get Awake until it is activated, so
        // SceneIntro sees its fields set.
        code.SetActive(false);
        SceneIntro intro = code.AddComponent<SceneIntro>();
        intro.sceneLoader = code.AddComponent<SceneManager>();
        intro.UIRoot = new GameObject("UIRoot");
        intro.UIRoot.AddComponent<Animator>();
        intro.UIRoot.SetActive(false);
        new GameObject("Start").transform.parent = intro.UIRoot.transform;
        intro.ToolTips = new GameObject("ToolTips");
        new GameObject("Tip").AddComponent<UILabel>().transform.parent = intro.ToolTips.transform;
        intro.ToolTipTimer = new GameObject("ToolTipTimer");
        intro.TextureModifier = new GameObject("TexturesModifier");
        intro.TextureModifier.SetActive(false);
        intro.TextureModifier.AddComponent<TexturesModifier>();
        intro.ButtonGPGLoggedIn = new GameObject("GPG").AddComponent<UIButton>();
        // Activating Code runs SceneIntro's startup with its references wired.
        code.SetActive(true);
        return intro;
    }
}
