// Stand-in for UnityEngine.SceneManagement's scene loading: LoadScene/LoadSceneAsync run the builder the host (or a test)
// registered for that scene name, on the next frame, with its objects waking together; AsyncOperation with
// allowSceneActivation holds a load (and the operations queued after it, as Unity does); UnloadSceneAsync destroys a scene.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public static partial class SceneManager
    {
        static readonly Dictionary<string, (Action build, int index)> _builders = new();
        static readonly List<(AsyncOperation op, SceneData scene, LoadSceneMode mode, bool unload)> _pending = new();

        static SceneManager()
        {
            EngineLoop.Initialization += ProcessPending;
            EngineLoop.WorldReset += () => { _pending.Clear(); _builders.Clear(); };
        }

        /// <summary>Stand-in only: what the scene file holds. The builder creates the scene's objects; they wake together when it returns.</summary>
        public static void RegisterSceneBuilder(string name, Action builder)
            => _builders[name] = (builder, _builders.TryGetValue(name, out var old) ? old.index : _builders.Count);

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!_builders.TryGetValue(sceneName, out var b))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var data = new SceneData(sceneName) { IsLoaded = false, BuildIndex = b.index };
            Loaded.Add(data);
            var op = new AsyncOperation();
            _pending.Add((op, data, mode, false));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // No check refuses the last loaded scene, so it can be unloaded here, leaving no
            // active scene. Unity logs an error and returns null for that case.
            if (scene.Data == null || !Loaded.Contains(scene.Data) || _pending.Any(p => p.scene == scene.Data && p.unload))
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            var op = new AsyncOperation();
            _pending.Add((op, scene.Data, LoadSceneMode.Additive, true));
            return op;
        }

        static void ProcessPending()
        {
            foreach (var p in _pending.ToArray())
            {
                if (!p.unload && !p.op.allowSceneActivation) { p.op.progress = 0.9f; break; }
                _pending.Remove(p);
                if (p.unload) Unload(p.scene);
                else Activate(p.scene, p.mode);
                p.op.Complete();
            }
        }

        static void Unload(SceneData data)
        {
            foreach (var root in data.Roots.ToArray()) Object.DestroyImmediate(root);
            data.IsLoaded = false;
            Loaded.Remove(data);
            if (_active == data) _active = Loaded.FirstOrDefault(s => s.IsLoaded);
        }

        static void Activate(SceneData data, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var other in Loaded.Where(s => s != data && s.IsLoaded).ToArray()) Unload(other);
            var previous = Loading;
            Loading = data;
            try
            {
                using (Lifecycle.DeferWake()) _builders[data.Name].build();
            }
            finally { Loading = previous; }
            data.IsLoaded = true;
            if (mode == LoadSceneMode.Single || _active == null || !_active.IsLoaded) _active = data;
        }
    }
}
