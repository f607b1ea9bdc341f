// Stand-in for the game engine (no engine runs here): time, the phone's input, screen, application, quality, saved preferences, resources and logging.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        static float frameDelta = 1f / 60f;
        internal static bool inFixedStep;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float time { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }

        internal static void BeginFrame(float dt)
        {
            unscaledDeltaTime = dt;
            frameDelta = dt * timeScale;
            time += frameDelta;
            frameCount++;
        }
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        /// <summary>
        /// Always Android here, whatever machine runs the program, unlike Unity, which reports the
        /// running platform.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate = -1;
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 2400;

        /// <summary>
        /// The fullscreen argument is ignored; the size starts at 1080 by 2400 here, not the
        /// device's.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class QualitySettings
    {
        static int level = 1;
        public static int GetQualityLevel() { return level; }
        /// <summary>
        /// The range is fixed here at levels 0 to 2, and applyExpensiveChanges is ignored.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = Mathf.Clamp(index, 0, 2); }
    }

    // Strings kept in a JSON file whose path the host sets; Save writes the file.
    public static class PlayerPrefs
    {
        internal static string path;
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = path != null && File.Exists(path)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path), new JsonSerializerSettings())
                        : null;
                values = values ?? new Dictionary<string, string>();
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Values[key] = value; }

        /// <summary>
        /// Only this call writes the file, and nothing is written while path is null; Unity also
        /// saves on quit.
        /// </summary>
        public static void Save()
        {
            if (path != null)
                File.WriteAllText(path, JsonConvert.SerializeObject(Values, new JsonSerializerSettings { Formatting = Formatting.Indented }));
        }
    }

    public static class Resources
    {
        // Reads Resources/<path>.json beside the program with JsonConvert's default settings.
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file))
                return null;
            T asset = JsonConvert.DeserializeObject<T>(File.ReadAllText(file));
            asset.name = Path.GetFileName(path);
            return asset;
        }
    }

    public static class Debug
    {
        public static void LogWarning(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Engine.LogError(message?.ToString()); }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    // A phone's input, set by the host: touches, the mouse following the first touch, virtual buttons.
    public static class Input
    {
        internal static Touch[] touches = new Touch[0];
        internal static HashSet<string> buttons = new HashSet<string>();
        static Vector3 lastMousePosition;

        public static bool touchSupported { get { return true; } }
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        static bool Held { get { return touches.Length > 0 && touches[0].phase != TouchPhase.Ended && touches[0].phase != TouchPhase.Canceled; } }

        public static bool GetMouseButton(int button) { return button == 0 && (Held || touches.Length > 0 && touches[0].phase == TouchPhase.Ended); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && touches.Length > 0 && touches[0].phase == TouchPhase.Began; }

        public static Vector3 mousePosition { get { return touches.Length > 0 ? (Vector3)touches[0].position : lastMousePosition; } }

        /// <summary>
        /// Every other axis name reads 0 here, where Unity throws for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            if (axisName == "Mouse X")
                return touches.Length > 0 ? touches[0].deltaPosition.x * 0.1f : 0f;
            return 0f;
        }

        /// <summary>
        /// An unknown name gives false here, where Unity throws for a button that is not set up.
        /// </summary>
        public static bool GetButton(string buttonName) { return buttons.Contains(buttonName); }

        internal static void EndFrame()
        {
            if (touches.Length > 0)
                lastMousePosition = touches[0].position;
            buttons.Clear();
        }
    }

    public struct LayerMask
    {
        internal static Dictionary<string, int> names = new Dictionary<string, int> { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 } };

        public static int NameToLayer(string layerName) { return names.TryGetValue(layerName, out int layer) ? layer : -1; }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current = new EventSystem();
        internal static bool pointerOverUi;

        /// <summary>
        /// The pointer id is ignored: one flag answers for every pointer.
        /// </summary>
        public bool IsPointerOverGameObject() { return pointerOverUi; }
        public bool IsPointerOverGameObject(int pointerId) { return pointerOverUi; }
    }
}

namespace UnityEngine.Assertions
{
    // The scripts import this namespace but make no assertions.
    public static class Assert { }
}
