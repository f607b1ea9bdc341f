// Stand-in for the game engine (no engine runs here): scenes, their loading and unloading.
using System;
using System.Linq;

namespace UnityEngine
{
    internal class SceneData
    {
        internal string name;
        internal bool loaded;
        internal bool building;
    }

    public class YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data) { this.data = data; }

        public string name { get { return data?.name; } }
        public bool isLoaded { get { return data != null && data.loaded; } }

        public GameObject[] GetRootGameObjects()
        {
            SceneData d = data;
            return Engine.allObjects.Where(o => !o.destroyed && o.sceneData == d && o.transform.parent == null).ToArray();
        }
    }

    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            Engine.pendingSceneOps.Add(() => Engine.LoadScene(sceneName, mode, op));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData scene = Engine.scenes.FirstOrDefault(s => s.name == sceneName && s.loaded);
            if (scene == null)
                throw new ArgumentException("Scene to unload is invalid");
            var op = new AsyncOperation();
            Engine.pendingSceneOps.Add(() => { Engine.UnloadScene(scene); op.isDone = true; });
            return op;
        }

        public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
                return false;
            Engine.activeScene = scene.data;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            // Only an exact scene name is matched, and the most recently loaded scene with that
            // name wins; Unity also accepts a build path and returns the first match.
            return new Scene(Engine.scenes.LastOrDefault(s => s.name == name && s.loaded));
        }
    }
}
