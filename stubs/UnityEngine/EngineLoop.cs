// Stand-in for UnityEngine (engine core): EngineLoop - the stand-in's own frame loop (not Unity API) that runs the
// life cycle of every MonoBehaviour, coroutines, Invoke, deferred Destroy and scene loads, in fixed time steps.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal enum Phase
        {
            None,
            Normal,
            EndOfFrame,
        }

        struct PendingDestroy
        {
            public Object Target;
            public float Time;
        }

        static readonly List<GameObject> s_gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<PendingDestroy> s_pendingDestroys = new List<PendingDestroy>();
        static readonly ConcurrentQueue<Action> s_posted = new ConcurrentQueue<Action>();
        static bool s_inFrame;
        static float s_fixedAccumulator;

        internal static Phase CurrentPhase = Phase.None;

        /// <summary>Length of one frame in seconds (unscaled). Default 1/30 s.</summary>
        public static float FrameTime { get; set; } = 1f / 30f;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>True while Step is running a frame.</summary>
        public static bool InFrame
        {
            get { return s_inFrame; }
        }

        /// <summary>Runs an action on the main loop at the start of the next frame (thread-safe).</summary>
        public static void Post(Action a)
        {
            if (a != null)
            {
                s_posted.Enqueue(a);
            }
        }

        /// <summary>Destroys everything and puts the engine back to its start: time 0, fresh persistentDataPath, no PlayerPrefs, Random at seed 0.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_gameObjects.ToArray())
            {
                if (!go.m_destroyed && go.transform.m_parent == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (GameObject go in s_gameObjects.ToArray())
            {
                foreach (Component c in go.m_components)
                {
                    c.m_destroyed = true;
                }
                go.m_destroyed = true;
            }
            s_gameObjects.Clear();
            s_behaviours.Clear();
            s_pendingDestroys.Clear();
            while (s_posted.TryDequeue(out _))
            {
            }
            Coroutines.Clear();
            Invokes.Clear();
            s_fixedAccumulator = 0f;
            s_inFrame = false;
            CurrentPhase = Phase.None;
            QuitRequested = false;
            Time.Reset();
            Physics.Reset();
            Application.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            Input.Reset();
            Screen.Reset();
            Random.seed = 0;
        }

        /// <summary>Runs the given number of frames.</summary>
        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        /// <summary>Runs as many frames as fit in the given (unscaled) seconds.</summary>
        public static void RunSeconds(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            Run(Math.Max(frames, 0));
        }

        /// <summary>Runs one frame: posted actions, Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate,
        /// end-of-frame coroutines, deferred destroys, then scene loads.</summary>
        public static void Step()
        {
            if (s_inFrame)
            {
                throw new InvalidOperationException("EngineLoop.Step called from inside a frame");
            }
            s_inFrame = true;
            try
            {
                Time.BeginFrame(FrameTime);
                Input.BeginFrame();
                while (s_posted.TryDequeue(out Action a))
                {
                    try
                    {
                        a();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                Application.AdvanceAsyncLoads();
                Resources.CompleteRequests();

                RunStarts();

                s_fixedAccumulator += Time.deltaTime;
                float fixedStep = Time.fixedDeltaTime;
                if (fixedStep > 0f)
                {
                    float frameDelta = Time.deltaTime;
                    while (s_fixedAccumulator >= fixedStep)
                    {
                        s_fixedAccumulator -= fixedStep;
                        Time.SetDeltaTime(fixedStep);
                        CallEach("FixedUpdate");
                    }
                    Time.SetDeltaTime(frameDelta);
                }
                // Trigger messages are sent once per frame here, after all fixed steps and even
                // when no fixed step ran, while Unity sends them after each physics step.
                Physics.SendTriggerMessages();

                CallEach("Update");
                Invokes.Process();
                CurrentPhase = Phase.Normal;
                Coroutines.Process(Phase.Normal);
                CurrentPhase = Phase.None;
                CallEach("LateUpdate");
                CurrentPhase = Phase.EndOfFrame;
                Coroutines.Process(Phase.EndOfFrame);
                CurrentPhase = Phase.None;

                ProcessDestroys();
                Application.ProcessLoads();
                Compact();
            }
            finally
            {
                CurrentPhase = Phase.None;
                s_inFrame = false;
            }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 16; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in s_behaviours.ToArray())
                {
                    if (!mb.m_started && !mb.m_destroyed && mb.m_enabled && mb.m_gameObject.activeInHierarchy)
                    {
                        any = true;
                        mb.m_started = true;
                        object result = Messages.CallLifecycle(mb, "Start");
                        System.Collections.IEnumerator routine = result as System.Collections.IEnumerator;
                        if (routine != null && !mb.m_destroyed)
                        {
                            mb.StartCoroutine(routine);
                        }
                    }
                }
                if (!any)
                {
                    return;
                }
            }
        }

        static void CallEach(string message)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_started && !mb.m_destroyed && mb.m_enabled && mb.m_gameObject.activeInHierarchy)
                {
                    Messages.CallLifecycle(mb, message);
                }
            }
        }

        static void Compact()
        {
            s_gameObjects.RemoveAll(go => go.m_destroyed);
            s_behaviours.RemoveAll(mb => mb.m_destroyed);
        }

        // ---- registry ----

        internal static void Register(GameObject go)
        {
            s_gameObjects.Add(go);
        }

        /// <summary>Live scene objects in creation order (a snapshot).</summary>
        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (GameObject go in s_gameObjects.ToArray())
            {
                if (!go.m_destroyed)
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool firstOnly)
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go.m_components.ToArray())
                {
                    if (!c.m_destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        // ---- life cycle ----

        internal static void OnComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (ReferenceEquals(mb, null) || !c.m_gameObject.activeInHierarchy)
            {
                return;
            }
            Awaken(mb);
            if (mb.m_enabled && !mb.m_destroyed && !mb.m_enableCalled && c.m_gameObject.activeInHierarchy)
            {
                mb.m_enableCalled = true;
                Messages.CallLifecycle(mb, "OnEnable");
            }
        }

        static void Awaken(MonoBehaviour mb)
        {
            if (mb.m_awoken)
            {
                return;
            }
            mb.m_awoken = true;
            s_behaviours.Add(mb);
            Messages.CallLifecycle(mb, "Awake");
        }

        internal static void OnEnabledChanged(MonoBehaviour mb)
        {
            if (ReferenceEquals(mb.m_gameObject, null) || mb.m_destroyed || !mb.m_awoken || !mb.m_gameObject.activeInHierarchy)
            {
                return;
            }
            if (mb.m_enabled && !mb.m_enableCalled)
            {
                mb.m_enableCalled = true;
                Messages.CallLifecycle(mb, "OnEnable");
            }
            else if (!mb.m_enabled && mb.m_enableCalled)
            {
                mb.m_enableCalled = false;
                Messages.CallLifecycle(mb, "OnDisable");
            }
        }

        /// <summary>Called after a GameObject's activeSelf or parent changed; runs Awake/OnEnable or OnDisable through its tree.</summary>
        internal static void OnActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now && !wasActive)
            {
                ActivateTree(go);
            }
            else if (!now && wasActive)
            {
                DeactivateTree(go, true);
            }
        }

        static void ActivateTree(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (ReferenceEquals(mb, null) || mb.m_destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                Awaken(mb);
                if (mb.m_enabled && !mb.m_destroyed && !mb.m_enableCalled && go.activeInHierarchy)
                {
                    mb.m_enableCalled = true;
                    Messages.CallLifecycle(mb, "OnEnable");
                }
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
            {
                ActivateTree(child.m_gameObject);
            }
        }

        static void DeactivateTree(GameObject go, bool isRoot)
        {
            if (!isRoot && !go.m_activeSelf)
            {
                return;
            }
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (ReferenceEquals(mb, null))
                {
                    continue;
                }
                Coroutines.StopAll(mb);
                if (mb.m_enableCalled)
                {
                    mb.m_enableCalled = false;
                    Messages.CallLifecycle(mb, "OnDisable");
                }
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
            {
                DeactivateTree(child.m_gameObject, false);
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj.m_destroyPending && delay <= 0f)
            {
                foreach (PendingDestroy p in s_pendingDestroys)
                {
                    if (ReferenceEquals(p.Target, obj) && p.Time <= Time.time)
                    {
                        return;
                    }
                }
            }
            obj.m_destroyPending = true;
            s_pendingDestroys.Add(new PendingDestroy { Target = obj, Time = Time.time + Math.Max(delay, 0f) });
        }

        static void ProcessDestroys()
        {
            for (int pass = 0; pass < 16; pass++)
            {
                List<Object> due = new List<Object>();
                for (int i = s_pendingDestroys.Count - 1; i >= 0; i--)
                {
                    if (s_pendingDestroys[i].Time <= Time.time + 1e-5f || s_pendingDestroys[i].Target.m_destroyed)
                    {
                        due.Insert(0, s_pendingDestroys[i].Target);
                        s_pendingDestroys.RemoveAt(i);
                    }
                }
                if (due.Count == 0)
                {
                    return;
                }
                foreach (Object o in due)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (!ReferenceEquals(go, null))
            {
                DestroyGameObject(go);
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            Component c = obj as Component;
            if (!ReferenceEquals(c, null))
            {
                DestroyComponent(c);
                return;
            }
            obj.m_destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy)
            {
                DeactivateTree(go, true);
            }
            DestroyTree(go);
            Transform parent = go.m_transform.m_parent;
            if (parent != null)
            {
                parent.m_children.Remove(go.m_transform);
            }
        }

        static void DestroyTree(GameObject go)
        {
            if (go.m_destroyed)
            {
                return;
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
            {
                DestroyTree(child.m_gameObject);
            }
            foreach (Component c in go.m_components.ToArray())
            {
                if (c.m_destroyed)
                {
                    continue;
                }
                MonoBehaviour mb = c as MonoBehaviour;
                if (!ReferenceEquals(mb, null))
                {
                    Coroutines.StopAll(mb);
                    Invokes.Cancel(mb, null);
                    if (mb.m_awoken)
                    {
                        Messages.CallLifecycle(mb, "OnDestroy");
                    }
                }
                c.m_destroyed = true;
            }
            go.m_destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (!ReferenceEquals(mb, null))
            {
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb, null);
                if (mb.m_enableCalled)
                {
                    mb.m_enableCalled = false;
                    Messages.CallLifecycle(mb, "OnDisable");
                }
                if (mb.m_awoken)
                {
                    Messages.CallLifecycle(mb, "OnDestroy");
                }
            }
            c.m_destroyed = true;
            if (!ReferenceEquals(c.m_gameObject, null))
            {
                c.m_gameObject.m_components.Remove(c);
            }
        }

        /// <summary>Destroys every root object not kept by DontDestroyOnLoad (a non-additive scene load).</summary>
        internal static void UnloadScene()
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (!go.m_destroyed && go.m_transform.m_parent == null && !go.m_dontDestroyOnLoad)
                {
                    DestroyNow(go);
                }
            }
            Compact();
        }

        /// <summary>Sends a message with one argument to every live MonoBehaviour (OnLevelWasLoaded).</summary>
        internal static void SendToAll(string message, object arg)
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (go.activeInHierarchy)
                {
                    Messages.Send(go, message, arg, false);
                }
            }
        }

        // ---- types ----

        static readonly Dictionary<string, Type> s_typesByName = new Dictionary<string, Type>();

        internal static Object CreateInstance(Type type)
        {
            try
            {
                return (Object)Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                Object o = (Object)RuntimeHelpers.GetUninitializedObject(type);
                Behaviour b = o as Behaviour;
                if (!ReferenceEquals(b, null))
                {
                    b.m_enabled = true;
                }
                return o;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                Object o = (Object)RuntimeHelpers.GetUninitializedObject(type);
                Behaviour b = o as Behaviour;
                if (!ReferenceEquals(b, null))
                {
                    b.m_enabled = true;
                }
                return o;
            }
        }

        /// <summary>Finds a type deriving from UnityEngine.Object by simple or full name in the loaded assemblies.</summary>
        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            lock (s_typesByName)
            {
                if (s_typesByName.TryGetValue(name, out Type cached))
                {
                    return cached;
                }
                Type found = null;
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try
                    {
                        types = asm.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types;
                    }
                    foreach (Type t in types)
                    {
                        if (t != null && (t.Name == name || t.FullName == name) && typeof(Object).IsAssignableFrom(t))
                        {
                            found = t;
                            break;
                        }
                    }
                    if (found != null)
                    {
                        break;
                    }
                }
                if (found != null)
                {
                    s_typesByName[name] = found;
                }
                return found;
            }
        }
    }
}
