// Stand-in for UnityEngine.SceneManagement's Scene: a name and its root objects. (Loading scenes comes with SceneManager.)
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        static int _nextHandle;
        public readonly int Handle = ++_nextHandle;
        public string Name;
        public string Path = "";
        public bool IsLoaded = true;
        public int BuildIndex = -1;
        public readonly List<GameObject> Roots = new();
        public SceneData(string name) { Name = name; }
    }

    public struct Scene
    {
        internal readonly SceneData Data;
        internal Scene(SceneData data) { Data = data; }
        public string name => Data?.Name;
        public string path => Data?.Path;
        public bool isLoaded => Data != null && Data.IsLoaded;
        public bool IsValid() => Data != null;
        public int handle => Data?.Handle ?? 0;
        public int buildIndex => Data?.BuildIndex ?? -1;
        public int rootCount => Data?.Roots.Count ?? 0;
        /// <summary>
        /// An invalid scene gives an empty array in this stub, while Unity throws an
        /// ArgumentException.
        /// </summary>
        public GameObject[] GetRootGameObjects() => Data?.Roots.Where(g => g).ToArray() ?? new GameObject[0];
        public void GetRootGameObjects(List<GameObject> roots) { roots.Clear(); roots.AddRange(GetRootGameObjects()); }
        public static bool operator ==(Scene a, Scene b) => a.Data == b.Data;
        public static bool operator !=(Scene a, Scene b) => a.Data != b.Data;
        public override bool Equals(object o) => o is Scene s && s.Data == Data;
        public override int GetHashCode() => Data?.Handle ?? 0;
    }

    public static partial class SceneManager
    {
        internal static readonly List<SceneData> Loaded = new();
        static SceneData _active;
        static SceneData _dontDestroy;
        internal static SceneData Loading; // the scene a builder is filling

        internal static SceneData DontDestroyOnLoadScene => _dontDestroy ??= new SceneData("DontDestroyOnLoad");

        internal static SceneData TargetSceneForNewObjects
        {
            get
            {
                if (Loading != null) return Loading;
                if (_active == null) { _active = new SceneData("Untitled"); Loaded.Add(_active); }
                return _active;
            }
        }

        public static int sceneCount => Loaded.Count;
        public static Scene GetSceneAt(int index) => new Scene(Loaded[index]);
        public static Scene GetActiveScene() { var _ = TargetSceneForNewObjects; return new Scene(_active); }
        public static Scene GetSceneByName(string name) => new Scene(Loaded.FirstOrDefault(s => s.Name == name));

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.Data == null || !scene.Data.IsLoaded) return false;
            _active = scene.Data;
            return true;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene) => go.MoveToScene(scene.Data);
    }
}

namespace UnityEngine.SceneManagement
{
    public static partial class SceneManager
    {
        internal static void ResetScenes()
        {
            Loaded.Clear();
            _active = null;
            _dontDestroy = null;
            Loading = null;
        }
    }
}
