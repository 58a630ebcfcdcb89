// Stand-in for VContainer.Unity: LifetimeScope (a MonoBehaviour that builds its container in Awake under its parent scope, injects
// its auto-inject objects, runs the entry points on the engine's loop and disposes on destroy), Enqueue/EnqueueParent, the
// entry-point interfaces, RegisterComponent/RegisterEntryPoint, and the resolver's Instantiate/InjectGameObject.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VContainer.Unity
{
    public interface IInitializable { void Initialize(); }
    public interface IPostInitializable { void PostInitialize(); }
    public interface IStartable { void Start(); }
    public interface ITickable { void Tick(); }
    public interface IFixedTickable { void FixedTick(); }
    public interface ILateTickable { void LateTick(); }

    [Serializable]
    public struct ParentReference
    {
        public string TypeName;
        [NonSerialized] public LifetimeScope Object;
        public Type Type
        {
            get
            {
                var n = TypeName;
                return string.IsNullOrEmpty(n) ? null : AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(n)).FirstOrDefault(t => t != null);
            }
        }
        public static ParentReference Create<T>() where T : LifetimeScope => new ParentReference { TypeName = typeof(T).FullName };
    }

    public class LifetimeScope : MonoBehaviour, IDisposable
    {
        public ParentReference parentReference;
        public bool autoRun = true;
        [SerializeField] protected List<GameObject> autoInjectGameObjects;

        public IObjectResolver Container { get; private set; }
        public LifetimeScope Parent { get; private set; }
        public bool IsRoot => Parent == null;

        static readonly List<Action<IContainerBuilder>> _extraInstallers = new();
        static readonly List<LifetimeScope> _parentOverrides = new();
        static readonly List<LifetimeScope> _built = new();

        static LifetimeScope()
        {
            EngineLoop.WorldReset += () => { _extraInstallers.Clear(); _parentOverrides.Clear(); _built.Clear(); };
        }

        sealed class Scope : IDisposable
        {
            Action _a; public Scope(Action a) { _a = a; }
            public void Dispose() { _a?.Invoke(); _a = null; }
        }

        /// <summary>While the returned handle lives, every scope built gets these registrations too.</summary>
        public static IDisposable Enqueue(Action<IContainerBuilder> installing)
        {
            _extraInstallers.Add(installing);
            return new Scope(() => _extraInstallers.Remove(installing));
        }

        /// <summary>While the returned handle lives, scopes built without a parent reference go under this parent.</summary>
        public static IDisposable EnqueueParent(LifetimeScope parent)
        {
            _parentOverrides.Add(parent);
            return new Scope(() => _parentOverrides.Remove(parent));
        }

        public static LifetimeScope Find<T>() where T : LifetimeScope => _built.OfType<T>().FirstOrDefault(s => s);

        protected virtual void Awake()
        {
            if (autoRun) Build();
        }

        protected virtual void OnDestroy() => DisposeCore();

        protected virtual void Configure(IContainerBuilder builder) { }

        public void Build()
        {
            Parent = GetRuntimeParent();
            var builder = new ContainerBuilder { ApplicationOrigin = this };
            Configure(builder);
            foreach (var extra in _extraInstallers.ToArray()) extra(builder);
            builder.RegisterInstance<LifetimeScope>(this).AsSelf();
            builder.RegisterBuildCallback(Dispatch);
            Container = ObjectResolver.Create(builder, (ObjectResolver)Parent?.Container);
            _built.Add(this);
            if (autoInjectGameObjects != null)
                foreach (var go in autoInjectGameObjects)
                    if (go != null) Container.InjectGameObject(go);
        }

        LifetimeScope GetRuntimeParent()
        {
            if (parentReference.Object) return parentReference.Object;
            var type = parentReference.Type;
            if (type != null)
                return _built.FirstOrDefault(s => s && s != this && type.IsInstanceOfType(s))
                       ?? throw new VContainerException(type, $"{name} could not found parent reference of type : {type}");
            var queued = _parentOverrides.LastOrDefault(s => s);
            if (queued) return queued;
            // VContainer falls back to the root LifetimeScope set in its project settings. This
            // stub takes the first built scope that has no parent and still holds a container, so
            // the result depends on the order in which scopes were built.
            return _built.FirstOrDefault(s => s && s != this && s.Parent == null && s.Container != null);
        }

        public void Dispose()
        {
            DisposeCore();
            if (this != null) Destroy(gameObject);
        }

        void DisposeCore()
        {
            _built.Remove(this);
            Unhook();
            Container?.Dispose();
            Container = null;
        }

        // --- entry points ----------------------------------------------------------------------------
        readonly List<IStartable> _startables = new();
        readonly List<ITickable> _tickables = new();
        readonly List<IFixedTickable> _fixedTickables = new();
        readonly List<ILateTickable> _lateTickables = new();
        bool _started, _hooked;

        void Dispatch(IObjectResolver resolver)
        {
            var c = (ObjectResolver)resolver;
            var inits = c.ResolveLocalAll(typeof(IInitializable)).Cast<IInitializable>().ToList();
            var postInits = c.ResolveLocalAll(typeof(IPostInitializable)).Cast<IPostInitializable>().ToList();
            _startables.AddRange(c.ResolveLocalAll(typeof(IStartable)).Cast<IStartable>());
            _tickables.AddRange(c.ResolveLocalAll(typeof(ITickable)).Cast<ITickable>());
            _fixedTickables.AddRange(c.ResolveLocalAll(typeof(IFixedTickable)).Cast<IFixedTickable>());
            _lateTickables.AddRange(c.ResolveLocalAll(typeof(ILateTickable)).Cast<ILateTickable>());
            foreach (var x in inits) x.Initialize();
            foreach (var x in postInits) x.PostInitialize();
            if (_startables.Count + _tickables.Count + _fixedTickables.Count + _lateTickables.Count == 0) return;
            _hooked = true;
            EngineLoop.Initialization += OnStartup;
            EngineLoop.FixedUpdate += OnFixedUpdate;
            EngineLoop.Update += OnUpdate;
            EngineLoop.PreLateUpdate += OnLateUpdate;
        }

        void Unhook()
        {
            if (!_hooked) return;
            _hooked = false;
            EngineLoop.Initialization -= OnStartup;
            EngineLoop.FixedUpdate -= OnFixedUpdate;
            EngineLoop.Update -= OnUpdate;
            EngineLoop.PreLateUpdate -= OnLateUpdate;
        }

        static void Each<T>(List<T> items, Action<T> call)
        {
            foreach (var x in items.ToArray())
                try { call(x); } catch (Exception e) { Debug.LogException(e); }
        }

        void OnStartup()
        {
            if (_started) return;
            _started = true;
            Each(_startables, x => x.Start());
        }

        void OnFixedUpdate() { if (_started) Each(_fixedTickables, x => x.FixedTick()); }
        void OnUpdate() { if (_started) Each(_tickables, x => x.Tick()); }
        void OnLateUpdate() { if (_started) Each(_lateTickables, x => x.LateTick()); }
    }

    public static class ContainerBuilderUnityExtensions
    {
        public static RegistrationBuilder RegisterComponent<TInterface>(this IContainerBuilder builder, TInterface component)
            => builder.Register(new RegistrationBuilder(component?.GetType() ?? typeof(TInterface), Lifetime.Singleton)
                { Instance = component, HasInstance = true, InjectInstance = true }).As(typeof(TInterface));

        public static RegistrationBuilder RegisterEntryPoint<T>(this IContainerBuilder builder, Lifetime lifetime = Lifetime.Singleton)
            => builder.Register<T>(lifetime).AsImplementedInterfaces();
    }

    public static class ObjectResolverUnityExtensions
    {
        public static void InjectGameObject(this IObjectResolver resolver, GameObject gameObject)
        {
            foreach (var mb in gameObject.GetComponentsInChildren<MonoBehaviour>(true)) resolver.Inject(mb);
        }

        // The clone is injected before it wakes, so its Awake sees the injected fields; scopes in it go under the resolver's scope.
        static T Spawn<T>(IObjectResolver resolver, Func<T> instantiate) where T : UnityEngine.Object
        {
            using (resolver.ApplicationOrigin is LifetimeScope scope ? LifetimeScope.EnqueueParent(scope) : null)
            using (Lifecycle.DeferWake())
            {
                var clone = instantiate();
                resolver.InjectGameObject(clone as GameObject ?? (clone as Component)?.gameObject);
                return clone;
            }
        }

        public static GameObject Instantiate(this IObjectResolver resolver, GameObject prefab)
            => Spawn(resolver, () => UnityEngine.Object.Instantiate(prefab));
        public static GameObject Instantiate(this IObjectResolver resolver, GameObject prefab, Transform parent, bool worldPositionStays = false)
            => Spawn(resolver, () => UnityEngine.Object.Instantiate(prefab, parent, worldPositionStays));
        public static GameObject Instantiate(this IObjectResolver resolver, GameObject prefab, Vector3 position, Quaternion rotation)
            => Spawn(resolver, () => UnityEngine.Object.Instantiate(prefab, position, rotation));
        public static GameObject Instantiate(this IObjectResolver resolver, GameObject prefab, Vector3 position, Quaternion rotation, Transform parent)
            => Spawn(resolver, () => UnityEngine.Object.Instantiate(prefab, position, rotation, parent));
        public static T Instantiate<T>(this IObjectResolver resolver, T prefab) where T : Component
            => Spawn(resolver, () => UnityEngine.Object.Instantiate(prefab));
        public static T Instantiate<T>(this IObjectResolver resolver, T prefab, Transform parent, bool worldPositionStays = false) where T : Component
            => Spawn(resolver, () => UnityEngine.Object.Instantiate(prefab, parent, worldPositionStays));
        public static T Instantiate<T>(this IObjectResolver resolver, T prefab, Vector3 position, Quaternion rotation) where T : Component
            => Spawn(resolver, () => UnityEngine.Object.Instantiate(prefab, position, rotation));
    }
}
