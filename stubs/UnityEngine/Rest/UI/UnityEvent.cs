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
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { calls.Add(call); }

        // Listeners added while invoking take effect from the next Invoke.
        public void Invoke()
        {
            foreach (Delegate call in calls.ToArray())
                ((UnityAction)call)();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in calls.ToArray())
                ((UnityAction<T0>)call)(arg0);
        }
    }
}
