// Plain stand-in for Unity's yield instructions: Coroutine, WaitForSeconds(Realtime), WaitForEndOfFrame, WaitUntil/While, CustomYieldInstruction, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal string m_methodName;
        internal bool m_finished;
        internal Coroutine m_child;              // the implicit coroutine of a yielded IEnumerator
        internal readonly List<Coroutine> m_waiters = new List<Coroutine>();
        internal Coroutines.Wait m_wait;
        internal int m_readyFrame;
        internal double m_resumeAt;
        internal object m_waitObj;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_WaitUntilTime = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntilTime < 0) m_WaitUntilTime = Time.s_unscaledTime + waitTime;
                bool wait = Time.s_unscaledTime < m_WaitUntilTime;
                if (!wait) m_WaitUntilTime = -1;
                return wait;
            }
        }
        public override void Reset() { m_WaitUntilTime = -1; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_isDone;
        internal float m_progress;
        internal Action m_onActivate;   // the work done when the operation completes
        internal int m_framesLeft = 1;
        Action<AsyncOperation> m_completed;

        public bool isDone => m_isDone;
        /// <summary>
        /// Only the Unity side of this property is certain here: in Unity, a false value holds a
        /// scene load at progress 0.9 and keeps isDone false. In this stub it is a plain property,
        /// and Complete below never reads it.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        internal void Complete()
        {
            if (m_isDone) return;
            m_isDone = true;
            m_progress = 1f;
            var c = m_completed; m_completed = null;
            try { c?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}
