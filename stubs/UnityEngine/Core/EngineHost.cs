// Stand-in for the game engine (no engine runs here): the host's side, which does the engine's part of loading scenes,
// running frames and feeding a phone's input. Used by example/ and the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static float FrameDeltaTime = 1f / 60f;

        public static void RegisterScene(string name, Action build) { Engine.builders[name] = build; }

        // Objects made inside are assets and prefabs: in no scene, never woken, updated, found or collided with.
        public static T MakeAsset<T>(Func<T> make)
        {
            Engine.assetDepth++;
            try { return make(); }
            finally { Engine.assetDepth--; }
        }

        public static void Frame() { Engine.Frame(FrameDeltaTime); }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
                Frame();
        }

        public static void RunSeconds(float seconds)
        {
            float end = Time.time + seconds - FrameDeltaTime * 0.5f;
            while (Time.time < end)
                Frame();
        }

        public static void SetTouches(params Touch[] touches) { Input.touches = touches ?? new Touch[0]; }

        public static void PressButton(string name) { Input.buttons.Add(name); }

        public static bool PointerOverUi { get { return EventSystem.pointerOverUi; } set { EventSystem.pointerOverUi = value; } }

        public static void ApplicationPause(bool paused) { Engine.Broadcast("OnApplicationPause", paused); }

        public static void ApplicationQuit() { Engine.Broadcast("OnApplicationQuit", null); }

        public static bool AdsReady { get { return Monetization.Monetization.filled; } set { Monetization.Monetization.filled = value; } }

        public static string PrefsPath { get { return PlayerPrefs.path; } set { PlayerPrefs.path = value; } }

        // The project's script execution order: scripts with a lower order get their messages first.
        public static void SetExecutionOrder(Type script, int order) { Engine.executionOrder[script] = order; }

        public static void AddLayer(string name, int index) { LayerMask.names[name] = index; }

        public static int ErrorCount { get { return Engine.errorCount; } }

        // As the engine's reload on entering play: every object and scene dropped, and the static fields of the game's
        // types and of this stand-in set back to their initial values, the JSON package's default settings (which the
        // game replaces) included.
        public static void Reset()
        {
            Newtonsoft.Json.JsonConvert.DefaultSettings = null;
            foreach (GameObject go in Engine.allObjects)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            Assembly engine = typeof(Object).Assembly;
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == "Game").Prepend(engine);
            var types = new HashSet<Type>();
            foreach (Assembly assembly in assemblies)
                foreach (Type type in assembly.GetTypes())
                    for (Type t = type; t != null && (t.Assembly == assembly || t.Assembly == engine); t = t.BaseType)
                        if (!t.IsGenericTypeDefinition && types.Add(t))
                            ResetStatics(t);
        }

        static unsafe void ResetStatics(Type type)
        {
            if (type.Name.StartsWith("<PrivateImplementationDetails>") || type == typeof(EngineHost))
                return;
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral && !f.IsInitOnly)
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            // The type initializer is called directly, as reflection will not run it a second time.
            if (type.TypeInitializer != null && !type.IsGenericType)
                ((delegate*<void>)type.TypeInitializer.MethodHandle.GetFunctionPointer())();
        }
    }
}
