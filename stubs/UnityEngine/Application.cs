// Stand-in for UnityEngine (engine core): Application - scene loading (a loaded scene is empty here: only the
// unloading of the old objects and the level name are real), persistentDataPath, Quit and device settings.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        sealed class Load
        {
            public string Name;
            public bool Additive;
            public AsyncOperation Operation;
        }

        static readonly List<Load> s_pendingLoads = new List<Load>();
        static readonly List<Load> s_asyncLoads = new List<Load>();
        static readonly List<string> s_levelNames = new List<string>();
        static string s_persistentDataPath;

        /// <summary>Environment variable that points persistentDataPath at a folder of its own.</summary>
        public const string PersistentDataPathVariable = "GAME_PERSISTENT_DATA_PATH";

        public static string loadedLevelName { get; private set; } = "";

        public static int loadedLevel { get; private set; }

        public static int targetFrameRate { get; set; } = -1;

        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        /// <summary>The device language (settable by a test; English by default).</summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static string persistentDataPath
        {
            get
            {
                string fromEnv = Environment.GetEnvironmentVariable(PersistentDataPathVariable);
                if (!string.IsNullOrEmpty(fromEnv))
                {
                    Directory.CreateDirectory(fromEnv);
                    return fromEnv;
                }
                if (s_persistentDataPath == null)
                {
                    s_persistentDataPath = Path.Combine(Path.GetTempPath(), "engine-data-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(s_persistentDataPath);
                }
                return s_persistentDataPath;
            }
        }

        internal static void Reset()
        {
            s_pendingLoads.Clear();
            s_asyncLoads.Clear();
            s_levelNames.Clear();
            s_persistentDataPath = null;
            loadedLevelName = "";
            loadedLevel = 0;
            targetFrameRate = -1;
            backgroundLoadingPriority = ThreadPriority.BelowNormal;
            systemLanguage = SystemLanguage.English;
        }

        public static void Quit()
        {
            PlayerPrefs.Save();
            EngineLoop.QuitRequested = true;
        }

        public static void CaptureScreenshot(string filename)
        {
        }

        // ---- scene loading ----

        public static void LoadLevel(string name)
        {
            Request(name, false);
        }

        public static void LoadLevelAdditive(string name)
        {
            Request(name, true);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return RequestAsync(name, false);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            return RequestAsync(name, true);
        }

        /// <summary>A load asked inside a frame happens at the end of that frame; outside a frame, at once.</summary>
        static void Request(string name, bool additive)
        {
            Load load = new Load { Name = name, Additive = additive };
            if (EngineLoop.InFrame)
            {
                s_pendingLoads.Add(load);
            }
            else
            {
                Perform(load);
            }
        }

        static AsyncOperation RequestAsync(string name, bool additive)
        {
            AsyncOperation op = new AsyncOperation();
            s_asyncLoads.Add(new Load { Name = name, Additive = additive, Operation = op });
            return op;
        }

        /// <summary>Start of a frame: the queued asynchronous loads make progress up to 0.9.</summary>
        internal static void AdvanceAsyncLoads()
        {
            foreach (Load load in s_asyncLoads)
            {
                load.Operation.m_progress = Math.Min(0.9f, load.Operation.m_progress + 0.5f);
            }
        }

        /// <summary>End of a frame: the loads asked during it, then the asynchronous loads that are ready and allowed.</summary>
        internal static void ProcessLoads()
        {
            while (s_pendingLoads.Count > 0)
            {
                Load load = s_pendingLoads[0];
                s_pendingLoads.RemoveAt(0);
                Perform(load);
            }
            while (s_asyncLoads.Count > 0)
            {
                Load load = s_asyncLoads[0];
                if (load.Operation.m_progress < 0.9f || !load.Operation.allowSceneActivation)
                {
                    break;
                }
                s_asyncLoads.RemoveAt(0);
                Perform(load);
                load.Operation.m_progress = 1f;
                load.Operation.m_isDone = true;
            }
        }

        static void Perform(Load load)
        {
            int index = s_levelNames.IndexOf(load.Name);
            if (index < 0)
            {
                index = s_levelNames.Count;
                s_levelNames.Add(load.Name);
            }
            if (!load.Additive)
            {
                EngineLoop.UnloadScene();
                loadedLevelName = load.Name;
                loadedLevel = index;
                Time.LevelLoaded();
                EngineLoop.SendToAll("OnLevelWasLoaded", index);
            }
        }
    }
}
