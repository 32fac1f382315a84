// Stand-in for UnityEngine.Events (the Unity engine is not on this machine): UnityAction delegates and UnityEvents with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    // Runtime listeners are [NonSerialized], so an Instantiate'd copy starts with none, as in Unity.
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] List<Delegate> listeners;
        List<Delegate> Listeners => listeners ??= new List<Delegate>();

        protected void Add(Delegate call) { if (call != null) Listeners.Add(call); }
        protected void Remove(Delegate call) { int i = Listeners.LastIndexOf(call); if (i >= 0) listeners.RemoveAt(i); }
        public void RemoveAllListeners() => listeners?.Clear();
        // A snapshot, so listeners added or removed during Invoke take effect next time.
        protected Delegate[] Calls => listeners == null ? Array.Empty<Delegate>() : listeners.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (Delegate d in Calls) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (Delegate d in Calls) ((UnityAction<T0>)d)(arg0); }
    }
}
