// Stand-in for VContainer's core (namespace VContainer): a real DI container. ContainerBuilder collects registrations
// (Register/RegisterInstance/RegisterFactory with Lifetime, As/AsSelf/AsImplementedInterfaces, WithParameter), Build makes an
// ObjectResolver that constructs by the [Inject] or widest constructor and injects [Inject] fields, properties and methods;
// child scopes see their parents' registrations; Singleton lives in the registering scope, Scoped once per scope.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VContainer
{
    public enum Lifetime { Transient, Singleton, Scoped }

    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class InjectAttribute : Attribute { }

    public class VContainerException : Exception
    {
        public readonly Type InvalidType;
        public VContainerException(Type invalidType, string message) : base(message) { InvalidType = invalidType; }
    }

    public interface IObjectResolver : IDisposable
    {
        object ApplicationOrigin { get; }
        object Resolve(Type type);
        bool TryResolve(Type type, out object resolved);
        void Inject(object instance);
        IObjectResolver CreateScope(Action<IContainerBuilder> installation = null);
    }

    public interface IContainerBuilder
    {
        object ApplicationOrigin { get; set; }
        T Register<T>(T registrationBuilder) where T : RegistrationBuilder;
        void RegisterBuildCallback(Action<IObjectResolver> callback);
        void RegisterDisposeCallback(Action<IObjectResolver> callback);
        bool Exists(Type type, bool includeInterfaceTypes = false);
    }

    /// <summary>One registration in the making: what it creates (a type, an instance or a delegate), under which types, for how long.</summary>
    public class RegistrationBuilder
    {
        internal readonly Type ImplementationType;
        internal readonly Lifetime Lifetime;
        internal object Instance;
        internal bool HasInstance;
        internal Func<IObjectResolver, object> Factory;
        internal bool InjectInstance; // RegisterComponent: the existing instance is injected at build
        internal List<Type> InterfaceTypes;
        internal readonly List<(string name, Type type, object value)> Parameters = new();

        public RegistrationBuilder(Type implementationType, Lifetime lifetime) { ImplementationType = implementationType; Lifetime = lifetime; }

        public RegistrationBuilder As<TInterface>() => As(typeof(TInterface));
        public RegistrationBuilder As<T1, T2>() => As(typeof(T1), typeof(T2));
        public RegistrationBuilder As<T1, T2, T3>() => As(typeof(T1), typeof(T2), typeof(T3));
        public RegistrationBuilder As<T1, T2, T3, T4>() => As(typeof(T1), typeof(T2), typeof(T3), typeof(T4));
        public RegistrationBuilder As<T1, T2, T3, T4, T5>() => As(typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5));

        public RegistrationBuilder As(params Type[] types)
        {
            InterfaceTypes ??= new List<Type>();
            foreach (var t in types)
            {
                if (!t.IsAssignableFrom(ImplementationType))
                    throw new VContainerException(t, $"{ImplementationType} is not assignable from {t}");
                if (!InterfaceTypes.Contains(t)) InterfaceTypes.Add(t);
            }
            return this;
        }

        public RegistrationBuilder AsSelf() => As(ImplementationType);

        public RegistrationBuilder AsImplementedInterfaces()
        {
            InterfaceTypes ??= new List<Type>();
            foreach (var t in ImplementationType.GetInterfaces()) if (!InterfaceTypes.Contains(t)) InterfaceTypes.Add(t);
            return this;
        }

        public RegistrationBuilder WithParameter(string name, object value) { Parameters.Add((name, null, value)); return this; }
        public RegistrationBuilder WithParameter(Type type, object value) { Parameters.Add((null, type, value)); return this; }
        public RegistrationBuilder WithParameter<TParam>(TParam value) => WithParameter(typeof(TParam), value);

        internal IEnumerable<Type> ServiceTypes => InterfaceTypes != null && InterfaceTypes.Count > 0 ? InterfaceTypes : new List<Type> { ImplementationType };
    }

    public class ContainerBuilder : IContainerBuilder
    {
        internal readonly List<RegistrationBuilder> Registrations = new();
        internal readonly List<Action<IObjectResolver>> BuildCallbacks = new();
        internal readonly List<Action<IObjectResolver>> DisposeCallbacks = new();

        public object ApplicationOrigin { get; set; }

        public T Register<T>(T registrationBuilder) where T : RegistrationBuilder { Registrations.Add(registrationBuilder); return registrationBuilder; }
        public void RegisterBuildCallback(Action<IObjectResolver> callback) => BuildCallbacks.Add(callback);
        public void RegisterDisposeCallback(Action<IObjectResolver> callback) => DisposeCallbacks.Add(callback);

        public bool Exists(Type type, bool includeInterfaceTypes = false) =>
            Registrations.Any(r => r.ImplementationType == type || includeInterfaceTypes && r.ServiceTypes.Contains(type));

        public IObjectResolver Build() => ObjectResolver.Create(this, null);
    }

    /// <summary>The container: registrations of one scope, with its parent's behind them.</summary>
    public sealed class ObjectResolver : IObjectResolver
    {
        readonly ObjectResolver _parent;
        readonly Dictionary<Type, List<RegistrationBuilder>> _byType = new();
        readonly List<RegistrationBuilder> _local;
        readonly Dictionary<RegistrationBuilder, object> _shared = new(); // Singletons owned here and Scoped made for this scope
        readonly List<IDisposable> _disposables = new();
        readonly List<Action<IObjectResolver>> _disposeCallbacks;
        readonly HashSet<RegistrationBuilder> _resolving = new();
        bool _disposed;

        public object ApplicationOrigin { get; }

        ObjectResolver(ContainerBuilder builder, ObjectResolver parent)
        {
            _parent = parent;
            ApplicationOrigin = builder.ApplicationOrigin;
            _local = builder.Registrations.ToList();
            _disposeCallbacks = builder.DisposeCallbacks.ToList();
            foreach (var r in _local)
                foreach (var t in r.ServiceTypes)
                {
                    if (!_byType.TryGetValue(t, out var list)) _byType[t] = list = new List<RegistrationBuilder>();
                    list.Add(r);
                }
        }

        internal static ObjectResolver Create(ContainerBuilder builder, ObjectResolver parent)
        {
            var c = new ObjectResolver(builder, parent);
            foreach (var r in c._local.Where(r => r.InjectInstance)) c.Inject(r.Instance);
            foreach (var cb in builder.BuildCallbacks) cb(c);
            return c;
        }

        public IObjectResolver CreateScope(Action<IContainerBuilder> installation = null)
        {
            var b = new ContainerBuilder { ApplicationOrigin = ApplicationOrigin };
            installation?.Invoke(b);
            return Create(b, this);
        }

        /// <summary>This scope's own registrations for a type, for the entry-point dispatcher.</summary>
        internal IEnumerable<object> ResolveLocalAll(Type type) =>
            _byType.TryGetValue(type, out var list) ? list.Select(r => Get(r, this)).ToList() : Enumerable.Empty<object>();

        ObjectResolver Owner(Type type, out RegistrationBuilder reg)
        {
            for (var c = this; c != null; c = c._parent)
                if (c._byType.TryGetValue(type, out var list)) { reg = list[list.Count - 1]; return c; }
            reg = null;
            return null;
        }

        public object Resolve(Type type)
        {
            if (TryResolve(type, out var o)) return o;
            throw new VContainerException(type, $"No such registration of type: {type}");
        }

        public bool TryResolve(Type type, out object resolved)
        {
            if (_disposed) throw new ObjectDisposedException(nameof(ObjectResolver));
            var owner = Owner(type, out var reg);
            if (owner != null) { resolved = owner.Get(reg, this); return true; }
            if (type == typeof(IObjectResolver) || type == typeof(ObjectResolver)) { resolved = this; return true; }
            if (type.IsGenericType)
            {
                var def = type.GetGenericTypeDefinition();
                if (def == typeof(IEnumerable<>) || def == typeof(IReadOnlyList<>) || def == typeof(IReadOnlyCollection<>))
                {
                    var elem = type.GetGenericArguments()[0];
                    var all = new List<object>();
                    var chain = new List<ObjectResolver>();
                    for (var c = this; c != null; c = c._parent) chain.Insert(0, c);
                    foreach (var c in chain)
                        if (c._byType.TryGetValue(elem, out var regs)) all.AddRange(regs.Select(r => c.Get(r, this)));
                    var arr = Array.CreateInstance(elem, all.Count);
                    for (int i = 0; i < all.Count; i++) arr.SetValue(all[i], i);
                    resolved = arr;
                    return true;
                }
            }
            resolved = null;
            return false;
        }

        // reg belongs to this container; scope is the container the request came from (Scoped instances live there).
        object Get(RegistrationBuilder reg, ObjectResolver scope)
        {
            if (reg.HasInstance) return reg.Instance;
            var home = reg.Lifetime == Lifetime.Scoped ? scope : this;
            if (reg.Lifetime != Lifetime.Transient && home._shared.TryGetValue(reg, out var existing)) return existing;
            // This stub finds a cycle only while resolving: it fires when a registration is
            // requested again in the same home container before its first construction has
            // finished. VContainer reports circular dependencies when the container is built.
            if (!home._resolving.Add(reg)) throw new VContainerException(reg.ImplementationType, $"Circular dependency detected! type: {reg.ImplementationType}");
            object obj;
            try { obj = reg.Factory != null ? reg.Factory(home) : home.Construct(reg.ImplementationType, reg.Parameters); }
            finally { home._resolving.Remove(reg); }
            if (reg.Lifetime != Lifetime.Transient)
            {
                home._shared[reg] = obj;
                if (obj is IDisposable d) home._disposables.Add(d);
            }
            return obj;
        }

        object Construct(Type type, List<(string name, Type type, object value)> parameters)
        {
            var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var ctor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), true))
                       ?? ctors.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
                       ?? ctors.OrderBy(c => c.GetParameters().Length).FirstOrDefault();
            object obj;
            if (ctor == null && type.IsValueType) obj = Activator.CreateInstance(type);
            else if (ctor == null) throw new VContainerException(type, $"Type does not found injectable constructor, type: {type}");
            else obj = ctor.Invoke(Arguments(ctor.GetParameters(), parameters, type));
            Inject(obj, parameters);
            return obj;
        }

        object[] Arguments(ParameterInfo[] ps, List<(string name, Type type, object value)> parameters, Type owner)
        {
            var args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                var p = ps[i];
                var given = parameters?.FirstOrDefault(x => x.name != null ? x.name == p.Name : x.type == p.ParameterType) ?? default;
                if (given.name != null || given.type != null) { args[i] = given.value; continue; }
                if (TryResolve(p.ParameterType, out var v)) args[i] = v;
                else if (p.HasDefaultValue) args[i] = p.DefaultValue;
                else throw new VContainerException(p.ParameterType, $"Failed to resolve {owner} : No such registration of type: {p.ParameterType}");
            }
            return args;
        }

        public void Inject(object instance) => Inject(instance, null);

        void Inject(object instance, List<(string name, Type type, object value)> parameters)
        {
            if (instance == null) return;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var hierarchy = new List<Type>();
            for (var t = instance.GetType(); t != null && t != typeof(object); t = t.BaseType) hierarchy.Insert(0, t);
            foreach (var t in hierarchy)
            {
                foreach (var f in t.GetFields(flags).Where(f => f.IsDefined(typeof(InjectAttribute), true)))
                {
                    var given = parameters?.FirstOrDefault(x => x.name != null ? x.name == f.Name : x.type == f.FieldType) ?? default;
                    if (given.name != null || given.type != null) { f.SetValue(instance, given.value); continue; }
                    if (!TryResolve(f.FieldType, out var v)) throw new VContainerException(f.FieldType, $"Failed to resolve {instance.GetType()} : No such registration of type: {f.FieldType}");
                    f.SetValue(instance, v);
                }
                foreach (var p in t.GetProperties(flags).Where(p => p.IsDefined(typeof(InjectAttribute), true)))
                {
                    if (!TryResolve(p.PropertyType, out var v)) throw new VContainerException(p.PropertyType, $"Failed to resolve {instance.GetType()} : No such registration of type: {p.PropertyType}");
                    p.SetValue(instance, v);
                }
                foreach (var m in t.GetMethods(flags).Where(m => m.IsDefined(typeof(InjectAttribute), true)))
                    m.Invoke(instance, Arguments(m.GetParameters(), parameters, instance.GetType()));
            }
        }

        public void Dispose()
        {
            if (_disposed) return;
            foreach (var cb in _disposeCallbacks)
                try { cb(this); } catch (Exception e) { UnityEngine.Debug.LogException(e); }
            _disposed = true;
            for (int i = _disposables.Count - 1; i >= 0; i--)
                try { _disposables[i].Dispose(); } catch (Exception e) { UnityEngine.Debug.LogException(e); }
            _disposables.Clear();
            _shared.Clear();
        }
    }

    public static class ContainerBuilderExtensions
    {
        public static RegistrationBuilder Register<T>(this IContainerBuilder builder, Lifetime lifetime) => builder.Register(typeof(T), lifetime);

        public static RegistrationBuilder Register<TInterface, TImplement>(this IContainerBuilder builder, Lifetime lifetime) where TImplement : TInterface
            => builder.Register<TImplement>(lifetime).As<TInterface>();

        public static RegistrationBuilder Register(this IContainerBuilder builder, Type type, Lifetime lifetime)
            => builder.Register(new RegistrationBuilder(type, lifetime));

        public static RegistrationBuilder Register<T>(this IContainerBuilder builder, Func<IObjectResolver, T> implementationConfiguration, Lifetime lifetime)
            => builder.Register(new RegistrationBuilder(typeof(T), lifetime) { Factory = r => implementationConfiguration(r) });

        public static RegistrationBuilder RegisterInstance<TInterface>(this IContainerBuilder builder, TInterface instance)
            => builder.Register(new RegistrationBuilder(instance?.GetType() ?? typeof(TInterface), Lifetime.Singleton) { Instance = instance, HasInstance = true })
                .As(typeof(TInterface));

        public static RegistrationBuilder RegisterInstance<TInterface1, TInterface2>(this IContainerBuilder builder, TInterface1 instance)
            => builder.RegisterInstance(instance).As(typeof(TInterface1), typeof(TInterface2));

        public static RegistrationBuilder RegisterFactory<T>(this IContainerBuilder builder, Func<T> factory)
            => builder.RegisterInstance(factory);

        public static RegistrationBuilder RegisterFactory<TParam1, T>(this IContainerBuilder builder, Func<TParam1, T> factory)
            => builder.RegisterInstance(factory);

        public static RegistrationBuilder RegisterFactory<T>(this IContainerBuilder builder, Func<IObjectResolver, Func<T>> factoryFactory, Lifetime lifetime)
            => builder.Register(new RegistrationBuilder(typeof(Func<T>), lifetime) { Factory = r => factoryFactory(r) });

        public static RegistrationBuilder RegisterFactory<TParam1, T>(this IContainerBuilder builder, Func<IObjectResolver, Func<TParam1, T>> factoryFactory, Lifetime lifetime)
            => builder.Register(new RegistrationBuilder(typeof(Func<TParam1, T>), lifetime) { Factory = r => factoryFactory(r) });
    }

    public static class ObjectResolverExtensions
    {
        public static T Resolve<T>(this IObjectResolver resolver) => (T)resolver.Resolve(typeof(T));

        public static bool TryResolve<T>(this IObjectResolver resolver, out T resolved)
        {
            if (resolver.TryResolve(typeof(T), out var o)) { resolved = (T)o; return true; }
            resolved = default;
            return false;
        }

        public static T ResolveOrDefault<T>(this IObjectResolver resolver, T defaultValue = default)
            => resolver.TryResolve<T>(out var v) ? v : defaultValue;
    }
}
