// Stand-in for the engine's scene management: the host registers a builder per scene name;
// loading acts at the end of the frame, and an asynchronous load waits for allowSceneActivation.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class AsyncOperation {
        internal string sceneName;
        public bool allowSceneActivation { get; set; } = true;
        public bool isDone { get; internal set; }
        public float progress { get { return isDone ? 1f : 0.9f; } }
    }
}

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene {
        public string name { get; internal set; }

        public GameObject[] GetRootGameObjects() {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in Engine.Roots()) if (!go.keepOnLoad) roots.Add(go);
            return roots.ToArray();
        }
    }

    public static class SceneManager {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string activeSceneName = "";

        /// <summary>Registers the code that builds a scene, as the engine would load it.</summary>
        public static void RegisterScene(string name, Action build) { builders[name] = build; }

        public static Scene GetActiveScene() { return new Scene { name = activeSceneName }; }

        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(sceneName); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) {
            AsyncOperation op = new AsyncOperation { sceneName = sceneName };
            Engine.pendingAsync.Add(op);
            return op;
        }
    }
}
