// Stand-in for UnityEngine.Object: names, instantiation (deep clone of a GameObject tree), destruction at the end of the frame, Find… by type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61, DontSave = 52 }
    public enum FindObjectsSortMode { None, InstanceID }
    public enum FindObjectsInactive { Exclude, Include }

    public partial class Object
    {
        static int _nextId;
        readonly int _id = ++_nextId;
        internal bool _destroyed;
        internal bool _destroyQueued;
        string _name = "";

        public virtual string name { get => _name; set => _name = value ?? ""; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => _id;
        public override int GetHashCode() => _id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsDead(this);
        public override string ToString() => $"{name} ({GetType().FullName})";

        static bool IsDead(Object o) => ReferenceEquals(o, null) || o._destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool aDead = IsDead(a), bDead = IsDead(b);
            if (aDead || bDead) return aDead && bDead;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsDead(o);

        // --- destruction -------------------------------------------------------------------------
        static readonly List<Object> _pendingDestroy = new();

        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsDead(obj) || obj._destroyQueued) return;
            if (t > 0f)
            {
                EngineLoop.Delay(t, () => Destroy(obj));
                return;
            }
            obj._destroyQueued = true;
            _pendingDestroy.Add(obj);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored here, so an asset is destroyed like any other object;
        /// Unity refuses to destroy an asset unless that argument is true, and logs an error
        /// instead.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (IsDead(obj)) return;
            obj.DestroyNow();
        }

        internal static void FlushDestroyed()
        {
            while (_pendingDestroy.Count > 0)
            {
                var batch = _pendingDestroy.ToArray();
                _pendingDestroy.Clear();
                foreach (var o in batch)
                    if (!o._destroyed) o.DestroyNow();
            }
        }

        internal virtual void DestroyNow() => _destroyed = true;

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.DontDestroyOnLoadScene);
        }

        // --- instantiation -------------------------------------------------------------------------
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, null, false, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, parent, false, (position, rotation));
        public static Object Instantiate(Object original) => Instantiate(original, null, false, null);
        public static Object Instantiate(Object original, Transform parent) => Instantiate(original, parent, false, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Instantiate(original, null, false, (position, rotation));
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Instantiate(original, parent, false, (position, rotation));

        static Object Instantiate(Object original, Transform parent, bool worldPositionStays, (Vector3 pos, Quaternion rot)? placement)
        {
            if (IsDead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so) return Serializer.CloneAsset(so);
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            // Only GameObjects, Components and ScriptableObjects can be cloned in this stub, and
            // anything else throws; Unity's Instantiate also copies other objects, such as
            // materials.
            if (sourceGo == null) throw new ArgumentException($"Cannot instantiate {original.GetType()}");
            var map = new Dictionary<Object, Object>();
            var clone = Serializer.CloneTree(sourceGo, map);
            clone.name = sourceGo.name + "(Clone)";
            var t = clone.transform;
            if (parent != null) t.SetParent(parent, worldPositionStays);
            else
            {
                var wp = sourceGo.transform.position; var wr = sourceGo.transform.rotation;
                t.SetParent(null, false);
                t.localPosition = wp; t.localRotation = wr; t.localScale = sourceGo.transform.lossyScale;
            }
            if (placement.HasValue) { t.position = placement.Value.pos; t.rotation = placement.Value.rot; }
            if (parent == null) clone.MoveToScene(SceneManagement.SceneManager.TargetSceneForNewObjects);
            Lifecycle.Wake(clone);
            if (original is Component c) return map[c];
            return clone;
        }

        // --- queries -------------------------------------------------------------------------------
        internal static IEnumerable<Object> AllLiveObjects(bool includeInactive)
        {
            foreach (var go in GameObject.AllGameObjects.ToArray())
            {
                if (go._destroyed || go.isAsset) continue;
                if (!includeInactive && !go.activeInHierarchy) continue;
                yield return go;
                foreach (var c in go.ComponentsRaw)
                    if (!c._destroyed) yield return c;
            }
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        public static T FindFirstObjectByType<T>() where T : Object => FindObjectOfType<T>();
        public static T FindFirstObjectByType<T>(FindObjectsInactive inactive) where T : Object => FindObjectOfType<T>(inactive == FindObjectsInactive.Include);
        public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => AllLiveObjects(includeInactive).OfType<T>().ToArray();
        /// <summary>
        /// The sort mode is ignored in this overload and the next one, so results come in the order
        /// AllLiveObjects yields them; in Unity, InstanceID sorts them by instance ID.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode mode) where T : Object => FindObjectsOfType<T>();
        public static T[] FindObjectsByType<T>(FindObjectsInactive inactive, FindObjectsSortMode mode) where T : Object => FindObjectsOfType<T>(inactive == FindObjectsInactive.Include);
        public static Object FindObjectOfType(Type type) => AllLiveObjects(false).FirstOrDefault(type.IsInstanceOfType);
        public static Object[] FindObjectsOfType(Type type) => AllLiveObjects(false).Where(type.IsInstanceOfType).ToArray();
    }
}
