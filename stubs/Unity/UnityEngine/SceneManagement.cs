// Stand-in for UnityEngine.SceneManagement: scenes are names; loading one makes it the active scene.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded => name != null && SceneManager.loaded.Contains(name);
        public bool IsValid() => name != null;

        public GameObject[] GetRootGameObjects()
        {
            // Always empty here; Unity returns the scene's top-level objects.
            return new GameObject[0];
        }
    }

    public static class SceneManager
    {
        internal static readonly List<string> loaded = new List<string> { "Main" };
        static string active = "Main";

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        public static Scene GetActiveScene() => new Scene { name = active };

        public static Scene GetSceneByName(string name) => loaded.Contains(name) ? new Scene { name = name } : new Scene();

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return false;
            }
            active = scene.name;
            return true;
        }

        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (mode == LoadSceneMode.Single)
            {
                loaded.Clear();
                active = name;
            }
            if (!loaded.Contains(name))
            {
                loaded.Add(name);
            }
            sceneLoaded?.Invoke(new Scene { name = name }, mode);
        }

        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // Loads at once and fires sceneLoaded before returning, while Unity loads over later
            // frames.
            LoadScene(name, mode);
            return new AsyncOperation();
        }

        public static AsyncOperation UnloadSceneAsync(string name)
        {
            if (loaded.Remove(name))
            {
                sceneUnloaded?.Invoke(new Scene { name = name });
            }
            if (active == name)
            {
                active = loaded.FirstOrDefault();
            }
            return new AsyncOperation();
        }
    }
}
