// Stand-in for the game engine (no engine runs here): the frame loop, messages, coroutines and scene building.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives the frame loop. Each Frame applies queued actions and calls pending Start methods.
    /// While the accumulated time covers a fixed step, it repeats FixedUpdate, the physics step and
    /// fixed-step coroutines. It then runs Update, frame coroutines, frame ticks and LateUpdate,
    /// and destroys objects whose delay has passed. Messages are found by name through reflection
    /// and cached per type, and an exception in one is logged while the loop goes on. A loaded
    /// scene is built by its registered builder, and then its root objects are woken.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int resumeFrame;
        internal float resumeTime;
        internal bool done;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    internal static class Engine
    {
        internal static List<GameObject> allObjects = new List<GameObject>();
        internal static List<SceneData> scenes = new List<SceneData>();
        internal static SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", loaded = true };
        internal static SceneData activeScene;
        internal static SceneData buildingScene;
        internal static int assetDepth;
        internal static int suspendWake;
        internal static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static List<Action> pendingSceneOps = new List<Action>();
        internal static List<Action> nextFrameActions = new List<Action>();
        internal static List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        internal static float fixedAccumulator;
        internal static int errorCount;

        internal static void NextFrame(Action action) { nextFrameActions.Add(action); }

        internal static SceneData NewObjectScene() { return buildingScene ?? activeScene; }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return allObjects.ToArray().Where(o => o.IsLive && o.activeInHierarchy);
        }

        internal static IEnumerable<T> LiveComponents<T>()
        {
            foreach (GameObject go in LiveObjects())
                foreach (Component c in go.components.ToArray())
                    if (c is T t && !c.destroyed)
                        yield return t;
        }

        internal static void LogError(string message)
        {
            errorCount++;
            Console.Error.WriteLine(message);
        }

        // ---- messages ----

        static MethodInfo Lookup(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (methodCache.TryGetValue(key, out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                if (found != null)
                    break;
            }
            methodCache[key] = found;
            return found;
        }

        internal static object Call(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo m = Lookup(mb.GetType(), name);
            if (m == null)
                return null;
            try
            {
                return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                LogError(mb.GetType().Name + "." + name + ": " + e.InnerException);
                return null;
            }
        }

        internal static void SendMessage(GameObject go, string method, object arg)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                    Call(mb, method, arg);
        }

        internal static void Broadcast(string method, object arg)
        {
            foreach (MonoBehaviour mb in LiveComponents<MonoBehaviour>().ToArray())
                if (mb.awoken && !mb.destroyed)
                    Call(mb, method, arg);
        }

        // The project's script execution order: lower runs first, unlisted scripts at 0.
        internal static Dictionary<Type, int> executionOrder = new Dictionary<Type, int>();

        static void CallAll(string name)
        {
            foreach (MonoBehaviour mb in LiveComponents<MonoBehaviour>().OrderBy(mb => executionOrder.TryGetValue(mb.GetType(), out int order) ? order : 0).ToArray())
                if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
                    Call(mb, name);
        }

        // ---- waking, enabling, activating ----

        internal static void WakeObject(GameObject go)
        {
            if (!go.activeSelf)
                return;
            foreach (Component c in go.components.ToArray())
                if (go.activeInHierarchy && !c.destroyed)
                    WakeComponent(c);
            foreach (Transform child in go.transform)
                WakeObject(child.gameObject);
        }

        internal static void WakeComponent(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour first)
                    Call(first, "Awake");
                else if (c is IAwake ia)
                    ia.EngineAwake();
                if (c is MonoBehaviour mb && mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed)
                    Enable(mb);
            }
            else if (c is MonoBehaviour mb && mb.enabled)
                Enable(mb);
        }

        static void Enable(MonoBehaviour mb)
        {
            Call(mb, "OnEnable");
            if (!mb.started && !mb.startQueued)
            {
                mb.startQueued = true;
                pendingStarts.Add(mb);
            }
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            if (b is MonoBehaviour mb)
            {
                if (value)
                    Enable(mb);
                else
                    Call(mb, "OnDisable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (!go.IsLive)
                return;
            if (nowActive)
                WakeObject(go);
            else
                Deactivate(go);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && mb.enabled)
                {
                    StopCoroutines(mb);
                    Call(mb, "OnDisable");
                }
                else if (c is MonoBehaviour other)
                    StopCoroutines(other);
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf)
                    Deactivate(child.gameObject);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            if (co.done)
                return;
            try
            {
                if (!co.routine.MoveNext())
                {
                    Finish(co);
                    return;
                }
            }
            catch (Exception e)
            {
                LogError(co.owner.GetType().Name + " coroutine: " + e);
                Finish(co);
                return;
            }
            object y = co.routine.Current;
            if (y is IEnumerator nested)
                y = StartCoroutine(co.owner, nested);
            co.wait = y;
            co.resumeFrame = Time.frameCount + 1;
            if (y is WaitForSeconds w)
                co.resumeTime = Time.time + w.seconds;
            if (y is Coroutine child && !child.done)
                child.waiters.Add(co);
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
            foreach (Coroutine parent in co.waiters)
                if (!parent.done && parent.wait == co)
                    Advance(parent);
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co == null)
                return;
            co.done = true;
            coroutines.Remove(co);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (co.owner == (object)owner)
                    StopCoroutine(co);
        }

        static void RunCoroutines(bool fixedStep)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                    continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    StopCoroutine(co);
                    continue;
                }
                // Any other yielded value, WaitForEndOfFrame included, resumes here in the next
                // frame's pass after Update, whereas Unity resumes WaitForEndOfFrame at the end of
                // the same frame.
                object y = co.wait;
                bool ready;
                if (y is WaitForFixedUpdate)
                    ready = fixedStep;
                else if (fixedStep)
                    ready = false;
                else if (y is WaitForSeconds)
                    ready = Time.time >= co.resumeTime;
                else if (y is Coroutine child)
                    ready = child.done && Time.frameCount >= co.resumeFrame;
                else if (y is AsyncOperation op)
                    ready = op.isDone;
                else
                    ready = Time.frameCount >= co.resumeFrame;
                if (ready)
                    Advance(co);
            }
        }

        // ---- scenes ----

        internal static void LoadScene(string name, SceneManagement.LoadSceneMode mode, AsyncOperation op)
        {
            if (!builders.TryGetValue(name, out Action build))
            {
                LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                op.isDone = true;
                return;
            }
            if (mode == SceneManagement.LoadSceneMode.Single)
                foreach (SceneData old in scenes.Where(s => s.loaded).ToArray())
                    UnloadScene(old);
            var scene = new SceneData { name = name, loaded = true, building = true };
            scenes.Add(scene);
            if (activeScene == null || !activeScene.loaded)
                activeScene = scene;
            SceneData previous = buildingScene;
            buildingScene = scene;
            try
            {
                build();
            }
            catch (Exception e)
            {
                LogError("Building scene " + name + ": " + e);
            }
            finally
            {
                buildingScene = previous;
                scene.building = false;
            }
            foreach (GameObject go in allObjects.ToArray())
                if (go.sceneData == scene && go.transform.parent == null)
                    WakeObject(go);
            op.isDone = true;
        }

        internal static void UnloadScene(SceneData scene)
        {
            foreach (GameObject go in allObjects.ToArray())
                if (go.sceneData == scene && go.transform.parent == null)
                    DestroyNow(go);
            scene.loaded = false;
            scenes.Remove(scene);
            if (activeScene == scene)
                activeScene = scenes.FirstOrDefault(s => s.loaded);
        }

        // ---- destroying ----

        internal static void ScheduleDestroy(Object obj, float time)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, time));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                if (go.IsLive && go.activeInHierarchy)
                    Deactivate(go);
                DestroyTree(go);
                go.transform.parentTransform?.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform is silently ignored here; Unity also refuses but logs an
                // error.
                if (c is Transform)
                    return;
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    if (mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy)
                        Call(mb, "OnDisable");
                    if (mb.awoken)
                        Call(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else
                obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform)
                DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken)
                    Call(mb, "OnDestroy");
                c.destroyed = true;
            }
            go.destroyed = true;
            allObjects.Remove(go);
        }

        // ---- the frame ----

        internal static void Frame(float deltaTime)
        {
            Time.BeginFrame(deltaTime);
            Action[] ops = pendingSceneOps.Concat(nextFrameActions).ToArray();
            pendingSceneOps.Clear();
            nextFrameActions.Clear();
            foreach (Action op in ops)
                op();
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                CallAll("FixedUpdate");
                PhysicsWorld.Step(Time.fixedDeltaTime);
                RunCoroutines(true);
                Time.inFixedStep = false;
            }
            CallAll("Update");
            RunCoroutines(false);
            foreach (IFrameTick tick in LiveComponents<IFrameTick>().ToArray())
            {
                try { tick.FrameTick(Time.deltaTime); }
                catch (Exception e) { LogError(tick.GetType().Name + ": " + e); }
            }
            CallAll("LateUpdate");
            foreach (var entry in destroyQueue.ToArray())
                if (entry.Value <= Time.time)
                {
                    destroyQueue.Remove(entry);
                    DestroyNow(entry.Key);
                }
            Input.EndFrame();
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in pendingStarts.ToArray())
            {
                if (mb.destroyed)
                {
                    pendingStarts.Remove(mb);
                    continue;
                }
                if (!mb.isActiveAndEnabled || !mb.gameObject.IsLive)
                    continue;
                pendingStarts.Remove(mb);
                mb.started = true;
                if (Call(mb, "Start") is IEnumerator routine)
                    StartCoroutine(mb, routine);
            }
        }
    }
}
