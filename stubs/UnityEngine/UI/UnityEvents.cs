// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction): runtime listeners only, no persistent (inspector) calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized: a copy made by Instantiate starts without them, as in Unity.
        [NonSerialized] private List<Delegate> m_Calls;

        private List<Delegate> Calls { get { return m_Calls ?? (m_Calls = new List<Delegate>()); } }

        protected void AddCall(Delegate call) { if (call != null) Calls.Add(call); }

        // A snapshot, so listeners may add or remove listeners while the event runs.
        protected Delegate[] GetCalls() { return Calls.ToArray(); }

        public void RemoveAllListeners() { Calls.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void Invoke()
        {
            foreach (Delegate d in GetCalls()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in GetCalls()) ((UnityAction<T0>)d)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in GetCalls()) ((UnityAction<T0, T1>)d)(arg0, arg1);
        }
    }
}
