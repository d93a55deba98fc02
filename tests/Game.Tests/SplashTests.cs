using UnityEngine;
using Xunit;

public class SplashTests : EngineTest
{
    /// <summary>
    /// The first scene as the start builds it: SplashScene's Awake picks the offline wrapper, keeps the
    /// splash through scene loads, and its Animation coroutine begins the fade-in while it waits for the
    /// server status.
    /// </summary>
    [Fact]
    public void OfflineSplashUsesTheOfflineWrapperAndSurvivesASceneLoad()
    {
        OfflineVersion.IsOffline = true;
        try
        {
            GameObject uiRoot = new GameObject("UIRoot");
            GameObject splash = new GameObject("Splash");
            splash.SetActive(false);
            SplashScene scene = splash.AddComponent<SplashScene>();
            scene.UIRoot = uiRoot;
            scene.SplashCamera = new GameObject("SplashCamera").AddComponent<Camera>();
            splash.SetActive(true);

            Assert.IsType<NetworkWrapperOffline>(NetworkWrapper.Instance);
            Assert.Null(GameTools.Player);
            Assert.Equal(1f, Time.timeScale);

            EngineLoop.Run(10);
            Application.LoadLevel("Empty_Scene");
            EngineLoop.Run(2);

            Assert.True(splash != null && uiRoot != null);
            Assert.True(CameraFade.Instance != null);
        }
        finally
        {
            OfflineVersion.IsOffline = false;
        }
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
}
