// Stand-in for the Unity engine: scenes, built by the host's registry of scene builders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    /// <summary>
    /// Scene is a class in this stub, so a scene that is not loaded comes back as null, unlike
    /// Unity, where Scene is a struct and a missing scene is an invalid value.
    /// </summary>
    public sealed class Scene
    {
        public string name { get; }
        internal Scene(string name) { this.name = name; }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<Scene> loaded = new List<Scene>();
        private static readonly List<(string name, LoadSceneMode mode, bool unload, AsyncOperation operation)> pending =
            new List<(string, LoadSceneMode, bool, AsyncOperation)>();

        internal static Scene activeScene { get; private set; }

        /// <summary>Called after a scene is built and woken, with its name and mode.</summary>
        public static event Action<string, LoadSceneMode> sceneLoaded;

        /// <summary>The host registers how each scene is built (what Unity reads from the scene file).</summary>
        public static void Register(string name, Action builder) => builders[name] = builder;

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var operation = new AsyncOperation();
            pending.Add((sceneName, mode, false, operation));
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            pending.Add((sceneName, LoadSceneMode.Additive, true, operation));
            return operation;
        }

        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var next = pending[0];
                pending.RemoveAt(0);
                if (next.unload)
                    Unload(loaded.LastOrDefault(s => s.name == next.name));
                else
                    Load(next.name, next.mode);
                next.operation.isDone = true;
            }
        }

        private static void Unload(Scene scene)
        {
            if (scene == null)
                return;
            foreach (var root in Engine.Roots(scene))
                Engine.DestroyNow(root);
            loaded.Remove(scene);
            if (activeScene == scene)
                activeScene = loaded.FirstOrDefault();
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            if (!builders.TryGetValue(name, out var builder))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (var old in loaded.ToList())
                    Unload(old);
            }
            var scene = new Scene(name);
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single || activeScene == null)
                activeScene = scene;
            using (Engine.Building(scene))
                builder();
            foreach (var root in Engine.Roots(scene))
                Engine.Activate(root);
            // This stub passes the scene's name to sceneLoaded, where Unity passes the Scene
            // itself along with the mode.
            sceneLoaded?.Invoke(name, mode);
        }
    }
}
