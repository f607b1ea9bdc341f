// Stand-in for the game engine (no engine runs here): Animator, a state machine of named states with triggers, bool rules, events and behaviours.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour, IFrameTick
    {
        class State
        {
            public string name;
            public float length;
            public readonly List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>();
            public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        }

        class BoolRule { public string param; public bool value; public string toState; }

        // The controller (copied by Instantiate) and the play state (a copy starts afresh, as in the engine).
        readonly List<State> states = new List<State>();
        readonly List<BoolRule> boolRules = new List<BoolRule>();
        readonly Dictionary<string, bool> boolDefaults = new Dictionary<string, bool>();
        [NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] readonly HashSet<string> triggers = new HashSet<string>();
        [NonSerialized] State current;
        [NonSerialized] float normalizedTime;

        // Host side (the engine reads these from the controller asset): the first state added is the default one.
        public void AddState(string name, float length = 0.5f)
        {
            states.Add(new State { name = name, length = length });
        }

        // Like an Any State transition with the condition param == value (not to itself); the parameter starts at !value.
        public void AddBoolRule(string param, bool value, string toState)
        {
            boolRules.Add(new BoolRule { param = param, value = value, toState = toState });
            if (!boolDefaults.ContainsKey(param))
                boolDefaults[param] = !value;
        }

        public void AddEvent(string state, float normalizedTime, string method)
        {
            FindState(state, "AddEvent").events.Add(new KeyValuePair<float, string>(normalizedTime, method));
        }

        public void AddBehaviour(string state, StateMachineBehaviour behaviour)
        {
            FindState(state, "AddBehaviour").behaviours.Add(behaviour);
        }

        public void SetTrigger(string name) { triggers.Add(name); }

        public void ResetTrigger(string name) { triggers.Remove(name); }

        public void SetBool(string name, bool value) { bools[name] = value; }

        public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) || boolDefaults.TryGetValue(name, out v) ? v : false; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (layerIndex != 0)
            {
                Engine.LogError("Invalid Layer Index '" + layerIndex + "'");
                return default(AnimatorStateInfo);
            }
            if (current != null)
                return Info(current, normalizedTime);
            return states.Count > 0 ? Info(states[0], 0f) : default(AnimatorStateInfo);
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (State s in states)
                foreach (StateMachineBehaviour b in s.behaviours)
                    if (b is T t)
                        return t;
            return null;
        }

        // The animators step of each frame, only while enabled: the first tick enters the default state; a transition
        // that fires enters its state at normalizedTime 0; otherwise time grows by deltaTime / length up to 1 and the
        // events whose time it reaches are sent.
        void IFrameTick.FrameTick(float deltaTime)
        {
            if (!enabled || states.Count == 0)
                return;
            bool entered = false;
            if (current == null)
            {
                Enter(states[0]);
                entered = true;
            }
            State next = NextState();
            if (next != null)
                Enter(next);
            else if (!entered && normalizedTime < 1f)
                Advance(deltaTime);
        }

        // A pending trigger naming a state fires first (and is consumed), else a bool rule that holds.
        State NextState()
        {
            foreach (State s in states)
                if (triggers.Remove(s.name))
                    return s;
            foreach (BoolRule r in boolRules)
                if (GetBool(r.param) == r.value && (current == null || current.name != r.toState))
                {
                    State s = states.Find(x => x.name == r.toState);
                    if (s != null)
                        return s;
                }
            return null;
        }

        void Enter(State state)
        {
            State old = current;
            float oldTime = normalizedTime;
            current = state;
            normalizedTime = 0f;
            if (old != null)
                foreach (StateMachineBehaviour b in old.behaviours.ToArray())
                    CallBehaviour(b, false, Info(old, oldTime));
            foreach (StateMachineBehaviour b in state.behaviours.ToArray())
                CallBehaviour(b, true, Info(state, 0f));
        }

        void CallBehaviour(StateMachineBehaviour b, bool enter, AnimatorStateInfo info)
        {
            try
            {
                if (enter)
                    b.OnStateEnter(this, info, 0);
                else
                    b.OnStateExit(this, info, 0);
            }
            catch (Exception e)
            {
                Engine.LogError(b.GetType().Name + (enter ? ".OnStateEnter: " : ".OnStateExit: ") + e);
            }
        }

        void Advance(float deltaTime)
        {
            State state = current;
            float from = normalizedTime;
            float to = state.length > 0f ? Math.Min(1f, from + deltaTime / state.length) : 1f;
            normalizedTime = to;
            foreach (KeyValuePair<float, string> e in state.events.ToArray())
            {
                if ((e.Key > from || (from == 0f && e.Key == 0f)) && e.Key <= to)
                {
                    Engine.SendMessage(gameObject, e.Value, null);
                    if (current != state || !enabled || destroyed)
                        return;
                }
            }
        }

        State FindState(string name, string caller)
        {
            State s = states.Find(x => x.name == name);
            if (s == null)
                throw new ArgumentException("Animator." + caller + ": no state '" + name + "'; add it with AddState first");
            return s;
        }

        static AnimatorStateInfo Info(State s, float time) { return new AnimatorStateInfo(s.name, time); }
    }
}
