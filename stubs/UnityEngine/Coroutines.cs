// Stand-in for UnityEngine (engine core): Coroutines and Invokes - the schedulers behind MonoBehaviour.StartCoroutine
// and MonoBehaviour.Invoke/InvokeRepeating, run by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Coroutines
    {
        static readonly List<Coroutine> s_running = new List<Coroutine>();
        static long s_yields;

        internal static void Clear()
        {
            foreach (Coroutine c in s_running)
            {
                c.m_done = true;
            }
            s_running.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: the routine is null");
                return null;
            }
            if (!ReferenceEquals(owner.m_gameObject, null) && !owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.m_gameObject.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.m_owner = owner;
            c.m_routine = routine;
            c.m_methodName = methodName;
            c.m_stack.Push(routine);
            s_running.Add(c);
            Resume(c);
            return c;
        }

        /// <summary>Runs the coroutine until its next yield (or its end).</summary>
        static void Resume(Coroutine c)
        {
            while (!c.m_done)
            {
                IEnumerator top = c.m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.m_owner);
                    Finish(c, false);
                    return;
                }
                if (c.m_done)
                {
                    return;
                }
                if (!more)
                {
                    c.m_stack.Pop();
                    if (c.m_stack.Count == 0)
                    {
                        Finish(c, true);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null && !(y is CustomYieldInstruction))
                {
                    c.m_stack.Push(nested);
                    continue;
                }
                c.m_waitOn = y;
                c.m_yieldFrame = Time.frameCount;
                c.m_yieldOrder = ++s_yields;
                c.m_yieldedAtEndOfFrame = EngineLoop.CurrentPhase == EngineLoop.Phase.EndOfFrame;
                WaitForSeconds w = y as WaitForSeconds;
                if (w != null)
                {
                    c.m_resumeTime = Time.time + w.m_seconds;
                }
                return;
            }
        }

        static void Finish(Coroutine c, bool completed)
        {
            if (c.m_done)
            {
                return;
            }
            c.m_done = true;
            c.m_stack.Clear();
            if (!completed)
            {
                return;
            }
            // a coroutine waiting on this one goes on at once, as in Unity
            foreach (Coroutine other in s_running.ToArray())
            {
                if (!other.m_done && ReferenceEquals(other.m_waitOn, c) && OwnerAlive(other))
                {
                    other.m_waitOn = null;
                    Resume(other);
                }
            }
        }

        static bool OwnerAlive(Coroutine c)
        {
            MonoBehaviour owner = c.m_owner;
            if (owner.m_destroyed)
            {
                return false;
            }
            return ReferenceEquals(owner.m_gameObject, null) || owner.m_gameObject.activeInHierarchy;
        }

        static bool CanResume(Coroutine c, EngineLoop.Phase phase)
        {
            object y = c.m_waitOn;
            if (y is WaitForEndOfFrame)
            {
                return phase == EngineLoop.Phase.EndOfFrame && (Time.frameCount > c.m_yieldFrame || !c.m_yieldedAtEndOfFrame);
            }
            if (phase != EngineLoop.Phase.Normal || Time.frameCount <= c.m_yieldFrame)
            {
                return false;
            }
            if (y == null)
            {
                return true;
            }
            if (y is WaitForSeconds)
            {
                return Time.time + 1e-5f >= c.m_resumeTime;
            }
            Coroutine other = y as Coroutine;
            if (other != null)
            {
                return other.m_done;
            }
            try
            {
                CustomYieldInstruction custom = y as CustomYieldInstruction;
                if (custom != null)
                {
                    return !custom.keepWaiting;
                }
                YieldInstruction instruction = y as YieldInstruction;
                if (instruction != null)
                {
                    return !instruction.keepWaiting;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e, c.m_owner);
                return true;
            }
            return true;
        }

        internal static void Process(EngineLoop.Phase phase)
        {
            Coroutine[] running = s_running.ToArray();
            if (phase == EngineLoop.Phase.EndOfFrame)
            {
                // as in Unity, the end of the frame resumes coroutines in the order they yielded
                Array.Sort(running, (a, b) => a.m_yieldOrder.CompareTo(b.m_yieldOrder));
            }
            foreach (Coroutine c in running)
            {
                if (c.m_done)
                {
                    continue;
                }
                if (!OwnerAlive(c))
                {
                    Finish(c, false);
                    continue;
                }
                if (CanResume(c, phase))
                {
                    Resume(c);
                }
            }
            s_running.RemoveAll(c => c.m_done);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in s_running.ToArray())
            {
                if (ReferenceEquals(c.m_owner, owner) && ReferenceEquals(c.m_routine, routine))
                {
                    Finish(c, false);
                }
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.m_owner, owner))
            {
                Finish(routine, false);
            }
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            // Besides coroutines started by this method name, this stub also stops coroutines
            // started from an IEnumerator whose type name begins with the name in angle brackets.
            // Unity's StopCoroutine(string) stops only the coroutines started with
            // StartCoroutine(string).
            string generated = "<" + methodName + ">";
            foreach (Coroutine c in s_running.ToArray())
            {
                if (ReferenceEquals(c.m_owner, owner)
                    && (c.m_methodName == methodName || (c.m_methodName == null && c.m_routine.GetType().Name.StartsWith(generated, StringComparison.Ordinal))))
                {
                    Finish(c, false);
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_running.ToArray())
            {
                if (ReferenceEquals(c.m_owner, owner))
                {
                    Finish(c, false);
                }
            }
        }
    }

    internal static class Invokes
    {
        sealed class Entry
        {
            public MonoBehaviour Owner;
            public string Name;
            public float Time;
            public float Rate;
            public int Frame;
            public bool Cancelled;
        }

        static readonly List<Entry> s_entries = new List<Entry>();

        internal static void Clear()
        {
            s_entries.Clear();
        }

        internal static void Add(MonoBehaviour owner, string name, float delay, float rate)
        {
            s_entries.Add(new Entry { Owner = owner, Name = name, Time = UnityEngine.Time.time + Math.Max(delay, 0f), Rate = rate, Frame = UnityEngine.Time.frameCount });
        }

        internal static void Cancel(MonoBehaviour owner, string name)
        {
            foreach (Entry e in s_entries)
            {
                if (ReferenceEquals(e.Owner, owner) && (name == null || e.Name == name))
                {
                    e.Cancelled = true;
                }
            }
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            foreach (Entry e in s_entries)
            {
                if (!e.Cancelled && ReferenceEquals(e.Owner, owner) && (name == null || e.Name == name))
                {
                    return true;
                }
            }
            return false;
        }

        internal static void Process()
        {
            foreach (Entry e in s_entries.ToArray())
            {
                if (e.Cancelled || UnityEngine.Time.frameCount <= e.Frame || UnityEngine.Time.time + 1e-5f < e.Time)
                {
                    continue;
                }
                if (e.Owner.m_destroyed)
                {
                    e.Cancelled = true;
                    continue;
                }
                if (e.Rate < 0f)
                {
                    e.Cancelled = true;
                }
                else
                {
                    e.Time = e.Rate > 0f ? e.Time + e.Rate : UnityEngine.Time.time;
                    e.Frame = UnityEngine.Time.frameCount;
                }
                MethodInfo m = Messages.FindNoArg(e.Owner.GetType(), e.Name);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Name + " couldn't be called.");
                    continue;
                }
                Messages.Invoke(e.Owner, m, null);
            }
            s_entries.RemoveAll(x => x.Cancelled);
        }
    }
}
