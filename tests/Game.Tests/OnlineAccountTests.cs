using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>
/// Account creation online: the game's own classes against the server stand-in (stubs/GameServer), started here on a
/// free loopback port and reached through GAME_SERVER.
/// </summary>
public class OnlineAccountTests : EngineTest
{
    [Fact]
    public void AccountIsCreatedOnTheServerPulledBackAndItsNameRefusedTheSecondTime()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        GameServerStandIn.GameServer server = new GameServerStandIn.GameServer();
        server.Start(port);
        string previous = Environment.GetEnvironmentVariable("GAME_SERVER");
        Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + port);
        try
        {
            GameTools.SetPlayerID(0);
            // The creation screen as the login scene holds it.
            GameObject screen = new GameObject("LoginScene");
            screen.SetActive(false);
            LoginSceneController controller = screen.AddComponent<LoginSceneController>();
            controller.NameTextField = new GameObject("NameTextField");
            controller.JoinButton = new GameObject("JoinButton");
            controller.LoginPanel = new GameObject("LoginPanel");
            controller.SelectorGrid = new GameObject("SelectorGrid").AddComponent<UIGrid>();
            controller.Pointer = new GameObject("Pointer");
            controller.LabelError = new GameObject("LabelError").AddComponent<UILabel>();
            screen.SetActive(true);
            new GameObject("newLabelPseudo").AddComponent<UILabel>().text = "Alice";
            GameObject join = new GameObject("CreateButton");
            join.AddComponent<UIButton>();
            CreateNewProfilButton button = join.AddComponent<CreateNewProfilButton>();
            button.Listener = screen;
            button.VideoParent = new GameObject("Video");
            button.VideoParent.SetActive(false);
            button.CreateAcountParent = new GameObject("CreateAccount");
            button.SpriteColor = new GameObject("SpriteColor").AddComponent<UITexture>();
            EngineLoop.Run(2);

            ColorSelector.SelectedColorIndex = 2;
            button.OnClickButton();
            RunUntil(() => button.VideoParent.activeSelf);
            Assert.Equal("Alice", GameTools.GetPlayerPseudo());

            // What LevelCreation.PlayerReceived does with the pulled profile.
            NetworkPlayer player = null;
            NetworkWrapper.Instance.PullPlayer(GameTools.GetPlayerPseudo(), GameTools.GetPlayerHash(), (state, node) => player = new NetworkPlayer(GameTools.GetPlayerPseudo(), node));
            RunUntil(() => player != null);
            Assert.Equal("Alice", player.Name);
            Assert.Equal(2, player.ColorID);
            Assert.Equal(500, player.Elo);
            Assert.True(player.ID > 0);

            button.OnClickButton();
            RunUntil(() => controller.LabelError.text == "Login_3");
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SERVER", previous);
            server.Stop();
        }
    }

    /// <summary>Runs frames, paced to the wall clock, until the answer is in (10 s at most).</summary>
    private static void RunUntil(Func<bool> done)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < 10)
        {
            EngineLoop.Step();
            System.Threading.Thread.Sleep(10);
        }
        Assert.True(done());
    }
}
