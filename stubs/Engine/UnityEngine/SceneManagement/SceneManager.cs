// Stands in for UnityEngine.SceneManagement: scenes come from the NAME.unity entries of loaded asset bundles.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded { get { return name != null && SceneManager.scenes.ContainsKey(name); } }
        public bool IsValid() { return isLoaded; }

        // Its roots still alive (none when it is not loaded).
        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots;
            if (name == null || !SceneManager.scenes.TryGetValue(name, out roots)) return new GameObject[0];
            return roots.FindAll(r => r != null).ToArray();
        }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, List<GameObject>> scenes = new Dictionary<string, List<GameObject>>();
        static readonly List<Action> pending = new List<Action>();
        static string active;

        static SceneManager()
        {
            EngineLoop.onReset += () => { scenes.Clear(); pending.Clear(); active = null; };
            EngineLoop.onFrame += () => { Action[] p = pending.ToArray(); pending.Clear(); foreach (Action a in p) a(); };
        }

        // The scene is built on the next frame, where the operation is done. Both modes add it (only Additive is used).
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            byte[] data = null;
            foreach (AssetBundle b in AssetBundle.loaded)
                if (data == null) b.entries.TryGetValue(sceneName + ".unity", out data);
            if (data == null)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: no loaded AssetBundle has it");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            pending.Add(() => { scenes[sceneName] = AssetBundle.build(data, false); op.isDone = true; op.progress = 1; });
            return op;
        }

        public static Scene GetSceneByName(string name) { return new Scene { name = name }; }
        /// <summary>
        /// Until SetActiveScene is called, or once the active scene is unloaded, this gives a Scene
        /// with a null name that is not valid, whereas Unity always keeps some loaded scene active.
        /// </summary>
        public static Scene GetActiveScene() { return new Scene { name = active }; }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) throw new ArgumentException("SceneManager.SetActiveScene failed; scene '" + scene.name + "' is not loaded");
            active = scene.name;
            return true;
        }

        // Destroys the scene's roots at once.
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            if (!scenes.ContainsKey(sceneName)) throw new ArgumentException("Scene to unload is invalid");
            foreach (GameObject go in scenes[sceneName]) Object.Destroy(go);
            scenes.Remove(sceneName);
            if (active == sceneName) active = null;
            return new AsyncOperation { isDone = true, progress = 1 };
        }
    }
}
