using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class SplashTests : EngineTest
{
    /// <summary>
    /// The first scene as the start builds it: SplashScene's Awake picks the offline wrapper, keeps the
    /// splash through scene loads, and its Animation coroutine begins the fade-in while it waits for the
    /// server status; with no status server reachable it goes on to the title screen.
    /// </summary>
    [Fact]
    public void OfflineSplashUsesTheOfflineWrapperSurvivesASceneLoadAndGoesOnWithoutAServer()
    {
        OfflineVersion.IsOffline = true;
        string previous = Environment.GetEnvironmentVariable("GAME_SERVER");
        Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + FreePort());
        try
        {
            GameObject uiRoot = new GameObject("UIRoot");
            GameObject splash = new GameObject("Splash");
            splash.SetActive(false);
            SplashScene scene = splash.AddComponent<SplashScene>();
            scene.UIRoot = uiRoot;
            scene.SplashCamera = new GameObject("SplashCamera").AddComponent<Camera>();
            scene.Scene16_9 = "IntroAnim";
            splash.SetActive(true);

            Assert.IsType<NetworkWrapperOffline>(NetworkWrapper.Instance);
            Assert.Null(GameTools.Player);
            Assert.Equal(1f, Time.timeScale);

            EngineLoop.Run(10);
            Application.LoadLevel("Empty_Scene");
            EngineLoop.Run(2);

            Assert.True(splash != null && uiRoot != null);
            Assert.True(CameraFade.Instance != null);

            RunUntil(() => Application.loadedLevelName == "IntroAnim");
            SceneIntro intro = IntroJobTests.BuildIntroScene();
            RunUntil(() => splash == null);
            Assert.True(intro.Preload);
            Assert.True(uiRoot == null);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SERVER", previous);
            OfflineVersion.IsOffline = false;
        }
    }

    /// <summary>A loopback port where nothing listens.</summary>
    private static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>Runs frames, paced to the wall clock, until done (10 s at most).</summary>
    private static void RunUntil(Func<bool> done)
    {
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < 10)
        {
            EngineLoop.Step();
            System.Threading.Thread.Sleep(5);
        }
        Assert.True(done());
    }

    [Fact]
    public void SplashInMaintenanceShowsTheServersDescriptionAndLoadsNoScene()
    {
        using (Online online = new Online())
        {
            online.Server.Maintenance = "Back at noon";
            GameObject uiRoot = new GameObject("UIRoot");
            GameObject splash = new GameObject("Splash");
            splash.SetActive(false);
            SplashScene scene = splash.AddComponent<SplashScene>();
            scene.UIRoot = uiRoot;
            scene.SplashCamera = new GameObject("SplashCamera").AddComponent<Camera>();
            scene.Scene16_9 = "IntroAnim";
            splash.SetActive(true);

            online.RunUntil(() => Object.FindObjectOfType(typeof(ServerMaintenance)) != null);
            EngineLoop.RunSeconds(1f);

            ServerMaintenance notice = (ServerMaintenance)Object.FindObjectOfType(typeof(ServerMaintenance));
            Assert.Equal("Back at noon", notice.Label.text);
            Assert.Equal(string.Empty, Application.loadedLevelName);
        }
    }

    [Fact]
    public void InactivityWatchdogHidesTheGameAndSendsBackToTheSplashOnceTheCountdownIsOver()
    {
        using (Online online = new Online())
        {
            online.Player("Bob", 1);
            GameObject camera = new GameObject("MainCamera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            EngineLoop.RunSeconds(260f);
            Assert.Null(DisconnectionInactivity.Instance);

            EngineLoop.RunSeconds(15f);
            Assert.NotNull(DisconnectionInactivity.Instance);
            Assert.False(camera.activeSelf);
            Assert.InRange(int.Parse(DisconnectionInactivity.Instance.Counter.text), 20, 29);

            // A tap within the countdown gives the game back.
            Input.SetMouseButton(0, true);
            DisconnectionInactivity.Instance.TryWakeUp();
            EngineLoop.Run(1);
            Input.SetMouseButton(0, false);
            EngineLoop.RunSeconds(200f);
            Assert.Null(DisconnectionInactivity.Instance);
            Assert.True(camera.activeSelf);

            // Left alone past the countdown, a tap restarts the game from the splash.
            EngineLoop.RunSeconds(110f);
            DisconnectionInactivity.Instance.TryWakeUp();
            EngineLoop.Run(1);
            Assert.Equal("Splash", Application.loadedLevelName);
            Assert.False(NetworkWrapper.InstanceExists);
        }
    }

    [Fact]
    public void LostServerBringsTheConnectionTroublesNoticeUntilACallGoesThroughAgain()
    {
        using (Online online = new Online())
        {
            online.Player("Bob", 1);
            string server = Environment.GetEnvironmentVariable("GAME_SERVER");
            Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + FreePort());

            NetworkWrapper.Instance.SetPlayerData("Bob", GameTools.GetPlayerHash(), "Keys", 3);
            online.RunUntil(() => ConnectionTroubles.Instance != null);
            Assert.True(ConnectionTroubles.Instance.PictureConnection.gameObject.activeSelf);

            Environment.SetEnvironmentVariable("GAME_SERVER", server);
            NetworkWrapper.Instance.SetPlayerData("Bob", GameTools.GetPlayerHash(), "Keys", 4);
            online.RunUntil(() => ConnectionTroubles.Instance == null);
            Assert.Equal(4, (int)online.Stored("Bob")["data"]["Keys"]);
        }
    }
}
