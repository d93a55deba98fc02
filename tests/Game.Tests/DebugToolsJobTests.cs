using UnityEngine;
using Xunit;

/// <summary>
/// The debug tools (the option menu's cheat panel, log in as a listed player, the scoring simulator, the micro level loader).
/// </summary>
public class DebugToolsJobTests : EngineTest
{
    [Fact]
    public void OptionMenuCheatPanelOpensTheCheatRootOnceAndItsCheatIsStoredOnTheServer()
    {
        using (Online server = new Online())
        {
            // Cheater starts with 5 money and 7 hard currency.
            server.Player("Cheater", 1, () => Online.Update(("money", 5), ("hard_currency", 7)));
            OptionMenu options = new GameObject("Options").AddComponent<OptionMenu>();
            GameObject button = new GameObject("ButtonCheat");
            // The cheat button is a child of the options object, where CheatPanell looks for it.
            button.transform.parent = options.transform;
            CheatPanel panel = button.AddComponent<CheatPanel>();
            panel.CheatRoot = Resources.Load<GameObject>("Debug/CheatRoot");
            panel.RootParent = new GameObject("AnchorCenter").transform;

            options.CheatPanell();
            // The cheat should raise the stored values by 10000 and 1000, to 10005 and 1007; the
            // local player must then show the same amounts.
            server.RunUntil(() => (int)server.Stored("Cheater")["money"] == 10005 && (int)server.Stored("Cheater")["hard_currency"] == 1007);
            Assert.Equal(10005, (int)GameTools.Player.Money);
            Assert.Equal(1007, GameTools.Player.HardCurrency);

            // Closed and opened again: the same root shows, and its cheat is not given twice.
            GameObject root = panel.RootParent.GetChild(0).gameObject;
            // Hiding the root and calling CheatPanell again must reactivate that same root, not
            // add a second child, and leave money at 10005.
            root.SetActive(false);
            options.CheatPanell();
            EngineLoop.Run(5);
            Assert.True(root.activeSelf);
            Assert.Equal(1, panel.RootParent.childCount);
            Assert.Equal(10005, (int)GameTools.Player.Money);
        }
    }

    [Fact]
    public void HashLoggerLogsInAsTheListedPlayerWhateverTheCase()
    {
        GameObject go = new GameObject("HashLogger");
        HashLogger logger = go.AddComponent<HashLogger>();
        // The login is lowercase while the list holds Bob, so the match must ignore case and pick
        // the second entry's hash.
        logger.Login = "bob";
        logger.LoginInfos = new[]
        {
            new HashLogger.LoginInformations { Name = "Alice", Hash = "h1" },
            new HashLogger.LoginInformations { Name = "Bob", Hash = "h2" },
        };
        EngineLoop.RunSeconds(1.2f);

        Assert.Equal("Bob", GameTools.GetPlayerPseudo());
        Assert.Equal("h2", GameTools.GetPlayerHash());
    }

    [Fact]
    public void ScoringSimulatorGradesTheTotalAndRefusesAnUnknownGrade()
    {
        GameObject go = new GameObject("Simulator");
        // The object stays inactive until every note is wired, so the simulator's start-up code
        // runs only at SetActive(true).
        go.SetActive(false);
        go.AddComponent<UIPlayTween>();
        ScoringSimulator simulator = go.AddComponent<ScoringSimulator>();
        simulator.Combo_Note = Grade("Combo", "S");
        // A lowercase grade is still accepted, since the total shows a grade, not the error text.
        simulator.Soldier_Note = Grade("Soldier", "a");
        simulator.Time_Note = Grade("Time", "B");
        simulator.Medal_Note = Grade("Medal", "C");
        simulator.Total_Note = Grade("Total", "");
        go.SetActive(true);
        EngineLoop.Run(1);
        Assert.Equal("B : 26", simulator.Total_Note.GetComponent<UILabel>().text);

        // A grade outside the known set makes the next frame replace the total with the error
        // text.
        simulator.Time_Note.GetComponent<UILabel>().text = "Z";
        EngineLoop.Run(1);
        Assert.Equal("Note A Valide Entry : -978", simulator.Total_Note.GetComponent<UILabel>().text);
    }

    [Fact]
    public void MicroLevelLoaderOpensTheVersusScreenForTheChosenLevel()
    {
        // These named labels are the loader's inputs; VersusToLoad 2 below matches VSLevel's text.
        Grade("ItemTerrains", "Tesla");
        Grade("VSLevel", "2");
        LoadMicroLevel loader = new GameObject("Load").AddComponent<LoadMicroLevel>();
        loader.LevelToLoad = "Level_Hard_2";
        loader.SendMessage("OnPress", true);
        EngineLoop.RunSeconds(1.1f);

        Assert.Equal("VersusScene", Application.loadedLevelName);
        Assert.Equal(2, VersusScene.VersusToLoad);
        Assert.Equal("Level_Hard_2", VersusScene.SceneToLoad);
    }

    private static GameObject Grade(string name, string text)
    {
        UILabel label = new GameObject(name).AddComponent<UILabel>();
        // Localisation is turned off on each label.
        label.LocalisationAvailable = false;
        label.text = text;
        return label.gameObject;
    }
}
