// Stand-in for the game engine (no engine runs here): UnityEvent and UnityAction, events whose listeners are added from code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        // Listeners added from code: Instantiate does not copy them.
        [NonSerialized] internal readonly List<Delegate> calls = new List<Delegate>();

        public void RemoveAllListeners() { calls.Clear(); }

        internal void Remove(Delegate call) { calls.RemoveAll(c => c.Equals(call)); }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { calls.Add(call); }

        public void RemoveListener(UnityAction call) { Remove(call); }

        // Listeners added or removed while invoking take effect from the next Invoke.
        public void Invoke()
        {
            foreach (Delegate call in calls.ToArray())
                ((UnityAction)call)();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }

        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in calls.ToArray())
                ((UnityAction<T0>)call)(arg0);
        }
    }
}
