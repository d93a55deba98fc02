// Stand-in for UnityEngine (engine core): the things a coroutine can yield - YieldInstruction, WaitForSeconds,
// WaitForEndOfFrame, Coroutine, CustomYieldInstruction, AsyncOperation and ResourceRequest.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
        /// <summary>Stand-in hook: a coroutine that yielded this instruction waits while it is true (checked each frame).</summary>
        public virtual bool keepWaiting
        {
            get { return false; }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A running coroutine; yielding it waits until it has finished.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal Coroutine()
        {
        }

        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal string m_methodName;
        internal readonly System.Collections.Generic.Stack<IEnumerator> m_stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal bool m_done;
        internal object m_waitOn;
        internal int m_yieldFrame;
        internal long m_yieldOrder;
        internal bool m_yieldedAtEndOfFrame;
        internal float m_resumeTime;
    }

    /// <summary>Waits while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    /// <summary>A scene load or resource load completed by the frame loop.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_isDone;
        internal float m_progress;

        public AsyncOperation()
        {
            allowSceneActivation = true;
        }

        public bool isDone
        {
            get { return m_isDone; }
        }

        public float progress
        {
            get { return m_progress; }
        }

        public int priority { get; set; }

        public bool allowSceneActivation { get; set; }

        public override bool keepWaiting
        {
            get { return !m_isDone; }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_asset;

        public Object asset
        {
            get { return m_asset; }
        }
    }
}
