// Stand-in for Unity's scene manager (UnityEngine.SceneManagement): scenes by name, loaded empty, over frames.
using System;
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

    public struct Scene : IEquatable<Scene>
    {
        private readonly int _handle;

        internal Scene(int handle)
        {
            _handle = handle;
        }

        public int handle => _handle;

        private SceneManager.Info Data => SceneManager.Find(_handle);

        public string name => Data?.Name;

        /// <summary>
        /// Unity reports the real location of the scene asset, but this stub always builds the path
        /// from the name under Assets/Scenes.
        /// </summary>
        public string path => Data is null ? "" : "Assets/Scenes/" + Data.Name + ".unity";

        public bool isLoaded => Data?.Loaded ?? false;

        public GameObject[] GetRootGameObjects()
        {
            int h = _handle;
            return GameObject.All.Where(g => !g.Destroyed && g.transform.parent is null && g.SceneHandle == h && h != 0).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a._handle == b._handle;

        public static bool operator !=(Scene a, Scene b) => a._handle != b._handle;

        public bool Equals(Scene other) => _handle == other._handle;

        public override bool Equals(object obj) => obj is Scene s && Equals(s);

        public override int GetHashCode() => _handle;
    }

    public static class SceneManager
    {
        internal const int DontDestroyHandle = -1;
        private static readonly List<Info> _scenes = new List<Info>();
        private static readonly List<Pending> _pending = new List<Pending>();
        private static int _nextHandle;
        private static int _active;

        internal sealed class Info
        {
            internal int Handle;
            internal string Name;
            internal bool Loaded;
        }

        private sealed class Pending
        {
            internal Info Scene;
            internal LoadSceneMode Mode;
            internal bool Unload;
            internal int Steps;
            internal AsyncOperation Operation;
        }

        static SceneManager()
        {
            Reset();
        }

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event UnityAction<Scene> sceneUnloaded;

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static int ActiveHandle => _active;

        internal static Info Find(int handle) => handle == DontDestroyHandle
            ? new Info { Handle = DontDestroyHandle, Name = "DontDestroyOnLoad", Loaded = true }
            : _scenes.FirstOrDefault(s => s.Handle == handle);

        public static Scene GetActiveScene() => new Scene(_active);

        /// <summary>
        /// The stub only sets the handle. Unity also requires a root GameObject and a valid, loaded
        /// scene, and throws otherwise.
        /// </summary>
        public static void MoveGameObjectToScene(GameObject gameObject, Scene scene) => gameObject.SceneHandle = scene.handle;

        public static Scene GetSceneByName(string name) =>
            new Scene(_scenes.Where(s => s.Name == name).OrderBy(s => s.Loaded ? 0 : 1).FirstOrDefault()?.Handle ?? 0);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return false;
            }
            Scene old = GetActiveScene();
            _active = scene.handle;
            if (old != scene)
            {
                activeSceneChanged?.Invoke(old, scene);
            }
            return true;
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode, 1);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode, 3);

        private static AsyncOperation Queue(string sceneName, LoadSceneMode mode, int steps)
        {
            // Any name is accepted and yields an empty scene, whereas Unity logs an error and
            // loads nothing for a scene that is not in the build.
            var info = new Info { Handle = ++_nextHandle, Name = sceneName };
            _scenes.Add(info);
            var pending = new Pending { Scene = info, Mode = mode, Steps = steps, Operation = new AsyncOperation() };
            _pending.Add(pending);
            return pending.Operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            Info info = _scenes.FirstOrDefault(s => s.Handle == scene.handle && s.Loaded);
            if (info is null || _pending.Any(p => p.Unload && p.Scene == info))
            {
                return null;
            }
            var pending = new Pending { Scene = info, Unload = true, Steps = 1, Operation = new AsyncOperation() };
            _pending.Add(pending);
            return pending.Operation;
        }

        internal static void Step()
        {
            foreach (Pending p in _pending.ToArray())
            {
                p.Steps--;
                if (p.Steps > 0 || !p.Unload && !p.Operation.allowSceneActivation)
                {
                    p.Operation.SetProgress(Mathf.Min(0.9f, p.Operation.progress + 0.45f));
                    continue;
                }
                _pending.Remove(p);
                if (p.Unload)
                {
                    Unload(p.Scene);
                }
                else
                {
                    Activate(p.Scene, p.Mode);
                }
                p.Operation.Complete();
            }
        }

        private static void Activate(Info info, LoadSceneMode mode)
        {
            if (!_scenes.Contains(info))
            {
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (Info other in _scenes.Where(s => s != info && s.Loaded).ToArray())
                {
                    Unload(other);
                }
            }
            info.Loaded = true;
            Debug.Log($"[Scene] loaded {info.Name} ({mode})");
            sceneLoaded?.Invoke(new Scene(info.Handle), mode);
            if (mode == LoadSceneMode.Single || Find(_active) is null)
            {
                SetActiveScene(new Scene(info.Handle));
            }
        }

        private static void Unload(Info info)
        {
            var scene = new Scene(info.Handle);
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                Lifecycle.DestroyNow(root);
            }
            info.Loaded = false;
            _scenes.Remove(info);
            if (_active == info.Handle)
            {
                _active = _scenes.FirstOrDefault(s => s.Loaded)?.Handle ?? 0;
            }
            sceneUnloaded?.Invoke(scene);
        }

        internal static void Reset(string firstScene = "Main")
        {
            _scenes.Clear();
            _pending.Clear();
            _scenes.Add(new Info { Handle = ++_nextHandle, Name = firstScene, Loaded = true });
            _active = _nextHandle;
        }
    }
}
