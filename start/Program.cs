// The start: the host's part. Unity opens the first scene, "Splash", whose GameObject holds SplashScene
// (with its UIRoot and SplashCamera) beside the translations (LocalisationPrefab), and runs the frame loop; the game's
// own code does the rest.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        float seconds = 0f;
        bool offline = false;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--seconds" && i + 1 < args.Length)
            {
                seconds = float.Parse(args[++i], CultureInfo.InvariantCulture);
            }
            else if (args[i] == "--offline")
            {
                offline = true;
            }
            else
            {
                Console.Error.WriteLine("usage: Start [--seconds N] [--offline]");
                return 2;
            }
        }

        EngineLoop.Reset();
        Screen.width = 1280;
        Screen.height = 720;
        OfflineVersion.IsOffline = offline;

        // The Splash scene as it would hold its objects; Awake runs when SplashScene is added. The scene holds the
        // translations, an instance of the LocalisationPrefab prefab, which keeps itself across scenes.
        GameObject localisation = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("LocalisationPrefab"));
        localisation.name = "LocalisationPrefab";
        GameObject uiRoot = new GameObject("UIRoot");
        uiRoot.AddComponent<UIRoot>();
        Camera splashCamera = new GameObject("SplashCamera").AddComponent<Camera>();
        splashCamera.transform.parent = uiRoot.transform;
        GameObject splash = new GameObject("Splash");
        splash.SetActive(false);
        SplashScene scene = splash.AddComponent<SplashScene>();
        scene.UIRoot = uiRoot;
        scene.SplashCamera = splashCamera;
        scene.Scene4_3 = "IntroAnim";
        scene.Scene16_9 = "IntroAnim";
        scene.Scene16_10 = "IntroAnim";
        splash.SetActive(true);

        // Frames are paced to the wall clock, as a device's loop is, so that network answers arrive in time.
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (!EngineLoop.QuitRequested && (seconds <= 0f || Time.realtimeSinceStartup < seconds))
        {
            EngineLoop.Step();
            int ahead = (int)((Time.realtimeSinceStartup - clock.Elapsed.TotalSeconds) * 1000);
            if (ahead > 0)
            {
                System.Threading.Thread.Sleep(ahead);
            }
        }
        Debug.Log("Start: ended after " + Time.frameCount + " frames, scene '" + Application.loadedLevelName + "'");
        return 0;
    }
}
