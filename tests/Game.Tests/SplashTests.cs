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
            SplashScene scene = BuildSplash();
            GameObject splash = scene.gameObject;
            GameObject uiRoot = scene.UIRoot;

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
            BuildSplash();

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
            GameObject shop = new GameObject("ShopButton");
            shop.AddComponent<BoxCollider>();
            int taps = 0;
            shop.AddComponent<UIButton>().onClick.Add(new EventDelegate(() => taps++));
            // The watchdog counts from the first network call (time 0), 270 s without a touch.
            EngineLoop.RunSeconds(265f - Time.realtimeSinceStartup);
            Assert.Null(DisconnectionInactivity.Instance);

            EngineLoop.RunSeconds(10f);
            Assert.NotNull(DisconnectionInactivity.Instance);
            Assert.False(camera.activeSelf);
            Assert.InRange(int.Parse(DisconnectionInactivity.Instance.Counter.text), 20, 29);
            // While it is up, the game's buttons do not answer.
            shop.GetComponent<UIButton>().OnPress(true);
            Assert.Equal(0, taps);

            // A tap within the countdown gives the game back.
            Input.SetMouseButton(0, true);
            Tap(DisconnectionInactivity.Instance);
            EngineLoop.Run(1);
            Input.SetMouseButton(0, false);
            EngineLoop.RunSeconds(200f);
            Assert.Null(DisconnectionInactivity.Instance);
            Assert.True(camera.activeSelf);
            shop.GetComponent<UIButton>().OnPress(true);
            Assert.Equal(1, taps);

            // Left alone past the countdown, a tap restarts the game from the splash.
            EngineLoop.RunSeconds(110f);
            Tap(DisconnectionInactivity.Instance);
            EngineLoop.Run(1);
            Assert.Equal("Splash", Application.loadedLevelName);
            Assert.False(NetworkWrapper.InstanceExists);
        }
    }

    /// <summary>A tap on the inactivity screen's button.</summary>
    private static void Tap(DisconnectionInactivity screen)
    {
        UIButton button = screen.GetComponentInChildren<UIButton>();
        button.OnPress(true);
        button.OnPress(false);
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

    /// <summary>The Splash scene as the start builds it (start/Program.cs); Awake runs when it is activated.</summary>
    internal static SplashScene BuildSplash()
    {
        Localisation();
        GameObject splash = new GameObject("Splash");
        splash.SetActive(false);
        SplashScene scene = splash.AddComponent<SplashScene>();
        scene.UIRoot = new GameObject("UIRoot");
        scene.SplashCamera = new GameObject("SplashCamera").AddComponent<Camera>();
        scene.Scene16_9 = "IntroAnim";
        splash.SetActive(true);
        return scene;
    }

    /// <summary>The translations that the Splash scene holds (the shipped LocalisationPrefab), kept across scenes.</summary>
    internal static TranslationBase Localisation()
    {
        GameObject localisation = (GameObject)Object.Instantiate(Resources.Load("LocalisationPrefab"));
        localisation.name = "LocalisationPrefab";
        return localisation.GetComponent<TranslationBase>();
    }
}
