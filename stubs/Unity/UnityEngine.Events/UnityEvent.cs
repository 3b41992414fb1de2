// Plain stand-in for Unity's UnityEngine.Events (UnityAction delegates and UnityEvent with runtime listeners).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Runtime listeners only: as in Unity, Instantiate does not copy them to the clone.
    public abstract class UnityEventBase
    {
        readonly List<Delegate> m_Listeners = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            if (call != null)
                m_Listeners.Add(call);
        }

        // Removes the listener with the same target and method, as Unity's InvokableCall.Find does.
        protected void RemoveCall(Delegate call)
        {
            if (call == null)
                return;
            int i = m_Listeners.FindIndex(d => d.Target == call.Target && d.Method == call.Method);
            if (i >= 0)
                m_Listeners.RemoveAt(i);
        }

        protected Delegate[] Calls()
        {
            return m_Listeners.ToArray();
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }

        public void Invoke()
        {
            foreach (UnityAction call in Calls())
                call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls())
                call(arg0);
        }
    }
}
