// Stand-in for the Unity engine's scene management: not the engine; a plain working replacement so
// the game's code runs outside Unity. Scenes are builders that the host registers by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> Scenes = new List<(string, Action)>();
        static Scene _active = new Scene { buildIndex = -1 };

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Host hook: registers the code that builds the named scene's objects.</summary>
        public static void RegisterScene(string name, Action build)
        {
            Scenes.RemoveAll(s => s.name == name);
            Scenes.Add((name, build));
        }

        internal static void Clear()
        {
            Scenes.Clear();
            _active = new Scene { buildIndex = -1 };
        }

        public static Scene GetActiveScene() => _active;

        public static void LoadScene(string name)
        {
            if (Find(name) is int i) Load(i);
        }

        public static AsyncOperation LoadSceneAsync(string name)
        {
            var i = Find(name);
            return i == null ? null : new AsyncOperation(() => Load(i.Value), 3);
        }

        static int? Find(string name)
        {
            int i = Scenes.FindIndex(s => s.name == name);
            if (i >= 0) return i;
            Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been registered by the host.");
            return null;
        }

        static void Load(int i)
        {
            foreach (var go in HostLoop.Objects.Where(g => g.transform.parent == null && !g._keep).ToList())
                HostLoop.DestroyNow(go);
            _active = new Scene { name = Scenes[i].name, buildIndex = i };
            Scenes[i].build();
            sceneLoaded?.Invoke(_active, LoadSceneMode.Single);
        }
    }
}
