// Plain stand-in for Unity's message dispatch (by reflection, any access level), coroutine scheduler and Invoke timers,
// and the frame queue on which the plug-in stand-ins answer (a later frame, on the main thread).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int, bool), MethodInfo> s_cache = new Dictionary<(Type, string, int, bool), MethodInfo>();

        /// <summary>argCount: 0 = no parameter, 1 = one parameter preferred (else none), -1 = none preferred (else one).
        /// publicOnly: a handler wired in the scene (button, event trigger) or a message from the phone's side.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int argCount, bool publicOnly = false)
        {
            var key = (type, name, argCount, publicOnly);
            if (s_cache.TryGetValue(key, out var found)) return found;
            MethodInfo zero = null, one = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(All))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || (publicOnly && !m.IsPublic)) continue;
                    int n = m.GetParameters().Length;
                    if (n == 0 && zero == null) zero = m;
                    else if (n == 1 && one == null) one = m;
                }
            }
            found = argCount == 0 ? zero : argCount == 1 ? (one ?? zero) : (zero ?? one);
            s_cache[key] = found;
            return found;
        }

        internal static void Call(MonoBehaviour mb, string message)
        {
            var m = FindMethod(mb.GetType(), message, 0);
            if (m != null) Invoke(mb, m, null);
        }

        internal static void CallWith(MonoBehaviour mb, string message, object arg)
        {
            var m = FindMethod(mb.GetType(), message, 1);
            if (m == null) return;
            Invoke(mb, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
        }

        internal static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                var r = m.Invoke(mb, args);
                if (r is IEnumerator e && !mb.m_destroyed && mb.m_go.activeInHierarchy) Coroutines.Start(mb, e, null);
                return r;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static object ConvertArg(object value, Type t)
        {
            if (value == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsInstanceOfType(value)) return value;
            try
            {
                if (value is string s)
                {
                    if (t.IsEnum) return Enum.Parse(t, s, true);
                    if (t == typeof(bool)) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
                }
                return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                Debug.LogError("Failed to call function with parameter '" + value + "': it is not a " + t.Name);
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
        }
    }

    internal static class Coroutines
    {
        internal enum Wait { None, NextFrame, Seconds, Custom, Async, Poll, Child, EndOfFrame }
        static readonly List<Coroutine> s_running = new List<Coroutine>();

        internal static void Clear() => s_running.Clear();

        internal static bool CanStart(MonoBehaviour owner)
        {
            if (owner.m_destroyed) return false;
            if (!owner.m_go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.m_go.name + "' is inactive!");
                return false;
            }
            return true;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (!CanStart(owner)) return null;
            return StartRaw(owner, routine, name);
        }

        static Coroutine StartRaw(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var co = new Coroutine { m_owner = owner, m_routine = routine, m_methodName = name };
            s_running.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (true)
            {
                if (co.m_finished) return;
                if (Object.IsNull(co.m_owner)) { Kill(co); return; }
                bool more;
                try { more = co.m_routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.m_finished) return;
                if (!more) { Finish(co); return; }
                if (Park(co, co.m_routine.Current)) return;
            }
        }

        /// <summary>Sets what the coroutine waits for; false when it may go on at once.</summary>
        static bool Park(Coroutine co, object y)
        {
            co.m_wait = Wait.None;
            co.m_waitObj = y;
            int next = Time.s_frameCount + 1;
            co.m_readyFrame = next;
            switch (y)
            {
                case null: co.m_wait = Wait.NextFrame; return true;
                case WaitForSeconds w: co.m_wait = Wait.Seconds; co.m_resumeAt = Time.s_time + w.m_Seconds; return true;
                case WaitForEndOfFrame _:
                    co.m_wait = Wait.EndOfFrame;
                    co.m_readyFrame = EngineLoop.s_inFrame && EngineLoop.s_phase < 4 ? Time.s_frameCount : next;
                    return true;
                case Coroutine c:
                    if (c.m_finished) return false;
                    c.m_waiters.Add(co); co.m_wait = Wait.Child; return true;
                case AsyncOperation a:
                    if (a.isDone) return false;
                    co.m_wait = Wait.Async; return true;
                case CustomYieldInstruction cy:
                    if (!KeepWaiting(co, cy)) return false;
                    co.m_wait = Wait.Custom; return true;
                case IEnumerator e:
                    var child = StartRaw(co.m_owner, e, null);
                    co.m_child = child;
                    if (child.m_finished) return false;
                    child.m_waiters.Add(co); co.m_wait = Wait.Child; return true;
                // Other yield instructions, such as WaitForFixedUpdate, just resume on the next
                // frame here, rather than after the next fixed update as in Unity.
                case YieldInstruction _: co.m_wait = Wait.NextFrame; return true;
                default:
                    // Unity waits one frame on any other yielded object. This stub instead reads a
                    // bool keepWaiting or isDone property found by reflection and goes on at once
                    // when that property already reports done. It falls back to a one-frame wait
                    // only when neither property exists.
                    if (Poll(y) is bool waiting) { if (!waiting) return false; co.m_wait = Wait.Poll; return true; }
                    co.m_wait = Wait.NextFrame; return true;
            }
        }

        static bool KeepWaiting(Coroutine co, CustomYieldInstruction cy)
        {
            try { return cy.keepWaiting; }
            catch (Exception e) { Debug.LogException(e); Kill(co); return true; }
        }

        /// <summary>Any other yielded object with a bool keepWaiting or isDone property: true while it must be waited for.</summary>
        static object Poll(object y)
        {
            var t = y.GetType();
            var kw = t.GetProperty("keepWaiting");
            if (kw != null && kw.PropertyType == typeof(bool)) return (bool)kw.GetValue(y);
            var done = t.GetProperty("isDone");
            if (done != null && done.PropertyType == typeof(bool)) return !(bool)done.GetValue(y);
            return null;
        }

        internal static void RunPhase(bool endOfFrame)
        {
            int frame = Time.s_frameCount;
            foreach (var co in s_running.ToArray())
            {
                if (co.m_finished) continue;
                if (Object.IsNull(co.m_owner)) { Kill(co); continue; }
                if (co.m_readyFrame > frame) continue;
                bool ready;
                if (endOfFrame) ready = co.m_wait == Wait.EndOfFrame;
                else switch (co.m_wait)
                {
                    case Wait.NextFrame: ready = true; break;
                    case Wait.Seconds: ready = Time.s_time + 1e-9 >= co.m_resumeAt; break;
                    case Wait.Custom: ready = !KeepWaiting(co, (CustomYieldInstruction)co.m_waitObj) && !co.m_finished; break;
                    case Wait.Async: ready = ((AsyncOperation)co.m_waitObj).isDone; break;
                    case Wait.Poll:
                        try { ready = !(Poll(co.m_waitObj) is bool b && b); }
                        catch (Exception e) { Debug.LogException(e); Kill(co); ready = false; }
                        break;
                    default: ready = false; break;
                }
                if (ready) { co.m_wait = Wait.None; Step(co); }
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_finished = true;
            s_running.Remove(co);
            var waiters = co.m_waiters.ToArray();
            co.m_waiters.Clear();
            foreach (var w in waiters)
                if (!w.m_finished && w.m_wait == Wait.Child) { w.m_wait = Wait.None; Step(w); }
        }

        static void Kill(Coroutine co)
        {
            if (co == null || co.m_finished) return;
            co.m_finished = true;
            s_running.Remove(co);
            if (co.m_child != null) Kill(co.m_child);
        }
        internal static void StopAll(MonoBehaviour mb) { foreach (var co in s_running.Where(c => c.m_owner == (object)mb).ToArray()) Kill(co); }
        internal static void StopByName(MonoBehaviour mb, string name) { foreach (var co in s_running.Where(c => c.m_owner == (object)mb && c.m_methodName == name).ToArray()) Kill(co); }
    }

    internal static class Invokes
    {
        sealed class Pending { public MonoBehaviour owner; public string name; public MethodInfo method; public double due; public float rate; public bool cancelled; }
        static readonly List<Pending> s_list = new List<Pending>();

        internal static void Clear() => s_list.Clear();

        internal static void Add(MonoBehaviour mb, string name, float time, float rate)
        {
            var m = Messages.FindMethod(mb.GetType(), name, 0);
            if (m == null || m.GetParameters().Length != 0)
            {
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            s_list.Add(new Pending { owner = mb, name = name, method = m, due = Time.s_time + Math.Max(0f, time), rate = rate });
        }

        internal static void Cancel(MonoBehaviour mb, string name)
        {
            foreach (var p in s_list.Where(p => p.owner == (object)mb && (name == null || p.name == name)).ToArray()) { p.cancelled = true; s_list.Remove(p); }
        }

        internal static void Run()
        {
            foreach (var p in s_list.ToArray())
            {
                if (p.cancelled) continue;
                if (Object.IsNull(p.owner)) { s_list.Remove(p); continue; }
                if (p.due > Time.s_time + 1e-9) continue;
                if (p.rate > 0) p.due += p.rate; else { s_list.Remove(p); p.cancelled = true; }
                Messages.Invoke(p.owner, p.method, null);
            }
        }
    }

    /// <summary>Work a plug-in stand-in hands to the main thread: it runs in a later frame, once its condition holds; EngineLoop.Reset drops it.</summary>
    internal static class Later
    {
        static readonly List<(int after, Func<bool> ready, Action action)> s_list = new List<(int, Func<bool>, Action)>();

        internal static void Clear() => s_list.Clear();

        /// <summary>Runs <paramref name="action"/> in the first frame after this one in which <paramref name="ready"/> holds.</summary>
        internal static void When(Func<bool> ready, Action action) => s_list.Add((Time.s_frameCount, ready, action));

        /// <summary>Runs <paramref name="action"/> <paramref name="frames"/> frames (at least one) after this one.</summary>
        internal static void Frames(int frames, Action action)
        {
            int due = Time.s_frameCount + Math.Max(1, frames);
            When(() => Time.s_frameCount >= due, action);
        }

        internal static void Run()
        {
            foreach (var p in s_list.ToArray())
            {
                if (p.after >= Time.s_frameCount || !p.ready()) continue;
                s_list.Remove(p);
                try { p.action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
