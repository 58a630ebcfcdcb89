// Stand-in for Unity's script lifecycle: Awake/OnEnable/Start/Update/FixedUpdate/LateUpdate/OnGUI/OnDisable/OnDestroy
// called by reflection as the engine does, coroutines resumed, [DefaultExecutionOrder] honoured.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public int order { get; }
        public DefaultExecutionOrder(int order) { this.order = order; }
    }

    public static class Lifecycle
    {
        sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnGUI, OnDisable, OnDestroy;
            public int Order;
        }

        sealed class State
        {
            public bool Awoken, Enabled, Started, StartQueued;
        }

        static readonly Dictionary<Type, Messages> _messages = new();
        static readonly Dictionary<(Type, string), MethodInfo> _named = new();
        static readonly Dictionary<MonoBehaviour, State> _states = new();
        static readonly List<MonoBehaviour> _live = new();
        static bool _liveDirty;
        static readonly List<MonoBehaviour> _startQueue = new();
        static int _deferDepth;
        static readonly List<MonoBehaviour> _deferred = new();

        /// <summary>Finds a message method (any visibility, declared on the type or a base) by name and parameter count.</summary>
        public static MethodInfo FindMessage(Type type, string name, int parameterCount = 0)
        {
            var key = (type, name + "/" + parameterCount);
            if (_named.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameterCount && !x.IsAbstract);
                if (m != null) break;
            }
            return _named[key] = m;
        }

        /// <summary>Calls a message on a behaviour if it defines it; exceptions are logged as Unity does.</summary>
        public static void Send(MonoBehaviour mb, string name, params object[] args)
        {
            var m = FindMessage(mb.GetType(), name, args.Length);
            if (m != null) Call(mb, m, args);
        }

        static Messages For(Type t)
        {
            if (_messages.TryGetValue(t, out var m)) return m;
            m = new Messages
            {
                Awake = FindMessage(t, "Awake"), OnEnable = FindMessage(t, "OnEnable"), Start = FindMessage(t, "Start"),
                Update = FindMessage(t, "Update"), FixedUpdate = FindMessage(t, "FixedUpdate"), LateUpdate = FindMessage(t, "LateUpdate"),
                OnGUI = FindMessage(t, "OnGUI"),
                OnDisable = FindMessage(t, "OnDisable"), OnDestroy = FindMessage(t, "OnDestroy"),
                Order = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0
            };
            return _messages[t] = m;
        }

        static void Call(MonoBehaviour mb, MethodInfo m, object[] args = null)
        {
            if (m == null) return;
            // Unity calls every script callback on the main thread under its main-loop context: awaits resume on the loop,
            // and an exception escaping an async void callback is logged there.
            var outer = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(Cysharp.Threading.Tasks.PlayerLoopHelper.FrameContext);
            try
            {
                var r = m.Invoke(mb, args);
                // Any message that returns an IEnumerator is started as a coroutine here,
                // including Awake, OnEnable and Update. Unity does this for Start but not for
                // Awake or Update.
                if (r is System.Collections.IEnumerator e && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            finally { System.Threading.SynchronizationContext.SetSynchronizationContext(outer); }
        }

        static State St(MonoBehaviour mb)
        {
            if (!_states.TryGetValue(mb, out var s)) _states[mb] = s = new State();
            return s;
        }

        // --- waking ----------------------------------------------------------------------------------
        /// <summary>Objects created until the returned handle is disposed wake together, in execution order (as a loading scene does).</summary>
        public static IDisposable DeferWake()
        {
            _deferDepth++;
            return new Handle(() => { if (--_deferDepth == 0) FlushDeferred(); });
        }

        sealed class Handle : IDisposable
        {
            Action _a; public Handle(Action a) { _a = a; }
            public void Dispose() { _a?.Invoke(); _a = null; }
        }

        static void FlushDeferred()
        {
            while (_deferred.Count > 0)
            {
                var batch = _deferred.Distinct().ToList();
                _deferred.Clear();
                AwakeBatch(batch);
            }
        }

        static void AwakeBatch(List<MonoBehaviour> batch)
        {
            var ordered = batch.Select((mb, i) => (mb, i)).OrderBy(x => For(x.mb.GetType()).Order).ThenBy(x => x.i).Select(x => x.mb).ToList();
            foreach (var mb in ordered)
            {
                if (mb._destroyed || !mb.gameObject.activeInHierarchy) continue;
                var s = St(mb);
                if (s.Awoken) continue;
                s.Awoken = true;
                _live.Add(mb); _liveDirty = true;
                Call(mb, For(mb.GetType()).Awake);
                if (!mb._destroyed && mb.isActiveAndEnabled) DoEnable(mb, s);
            }
        }

        static void DoEnable(MonoBehaviour mb, State s)
        {
            if (s.Enabled) return;
            s.Enabled = true;
            if (!s.Started && !s.StartQueued) { s.StartQueued = true; _startQueue.Add(mb); }
            Call(mb, For(mb.GetType()).OnEnable);
        }

        static void DoDisable(MonoBehaviour mb, State s)
        {
            if (!s.Enabled) return;
            s.Enabled = false;
            Call(mb, For(mb.GetType()).OnDisable);
        }

        static void Queue(IEnumerable<MonoBehaviour> mbs)
        {
            var list = mbs.ToList();
            if (_deferDepth > 0) _deferred.AddRange(list);
            else AwakeBatch(list);
        }

        internal static void Wake(GameObject root) => Queue(root.SelfAndDescendants(false).SelectMany(g => g.GetComponents<MonoBehaviour>()));

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy) Queue(new[] { mb });
        }

        internal static void Activate(GameObject go)
        {
            var mbs = go.SelfAndDescendants(false).SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList();
            var fresh = mbs.Where(mb => !St(mb).Awoken).ToList();
            foreach (var mb in mbs)
            {
                var s = St(mb);
                if (s.Awoken && mb.isActiveAndEnabled) DoEnable(mb, s);
            }
            if (fresh.Count > 0) Queue(fresh);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var g in SubtreeWasActive(go))
                foreach (var mb in g.GetComponents<MonoBehaviour>())
                {
                    var s = St(mb);
                    if (s.Awoken) DoDisable(mb, s);
                    foreach (var co in mb.Coroutines.ToArray()) if (!co.survivesDisable) co.Stop();
                }
        }

        static IEnumerable<GameObject> SubtreeWasActive(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.Children.ToArray())
                if (child.gameObject.activeSelf)
                    foreach (var g in SubtreeWasActive(child.gameObject)) yield return g;
        }

        internal static void EnabledChanged(Behaviour b, bool was)
        {
            if (!(b is MonoBehaviour mb)) return;
            var s = St(mb);
            if (!s.Awoken) return;
            if (mb.isActiveAndEnabled) DoEnable(mb, s); else DoDisable(mb, s);
        }

        internal static void Destroying(GameObject go)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>()) DestroyingComponent(mb);
        }

        internal static void DestroyingComponent(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            if (_states.TryGetValue(mb, out var s))
            {
                if (s.Awoken) DoDisable(mb, s);
                mb.StopAllCoroutines();
                foreach (var co in mb.Coroutines.ToArray()) co.Stop();
                if (s.Awoken) Call(mb, For(mb.GetType()).OnDestroy);
                _states.Remove(mb);
            }
            _live.Remove(mb);
            try { mb.destroyCts?.Cancel(); } catch (Exception e) { Debug.LogException(e); }
        }

        // --- per frame ---------------------------------------------------------------------------------
        static List<MonoBehaviour> Live()
        {
            if (_liveDirty)
            {
                var ordered = _live.Select((mb, i) => (mb, i)).OrderBy(x => For(x.mb.GetType()).Order).ThenBy(x => x.i).Select(x => x.mb).ToList();
                _live.Clear(); _live.AddRange(ordered);
                _liveDirty = false;
            }
            return _live.ToList();
        }

        static void Each(Func<Messages, MethodInfo> pick)
        {
            foreach (var mb in Live())
            {
                if (mb._destroyed || !mb.isActiveAndEnabled) continue;
                var m = pick(For(mb.GetType()));
                if (m == null || !_states.TryGetValue(mb, out var s) || !s.Started) continue;
                Call(mb, m);
            }
        }

        internal static void RunStarts()
        {
            while (_startQueue.Count > 0)
            {
                var batch = _startQueue.ToList();
                _startQueue.Clear();
                foreach (var mb in batch.Select((mb, i) => (mb, i)).OrderBy(x => For(x.mb.GetType()).Order).ThenBy(x => x.i).Select(x => x.mb))
                {
                    if (!_states.TryGetValue(mb, out var s)) continue;
                    s.StartQueued = false;
                    if (s.Started || mb._destroyed) continue;
                    if (!mb.isActiveAndEnabled) continue;
                    s.Started = true;
                    Call(mb, For(mb.GetType()).Start);
                }
            }
        }

        internal static void RunUpdate() => Each(m => m.Update);
        internal static void RunFixedUpdate() => Each(m => m.FixedUpdate);
        internal static void RunLateUpdate() => Each(m => m.LateUpdate);
        internal static void RunOnGUI() => Each(m => m.OnGUI);

        internal static void RunCoroutines(Coroutine.Phase phase)
        {
            foreach (var mb in _live.ToList())
            {
                if (mb._destroyed || !mb.gameObject.activeInHierarchy) continue;
                foreach (var co in mb.Coroutines.ToList()) co.Poll(phase);
            }
        }
    }

    public static partial class EngineLoop
    {
        static readonly List<(float at, bool unscaled, Action action)> _timers = new();

        /// <summary>Runs an action once the given game time (or unscaled time) has passed, on the engine's frames.</summary>
        public static void Delay(float seconds, Action action, bool unscaled = false)
            => _timers.Add(((unscaled ? Time.unscaledTime : Time.time) + seconds, unscaled, action));

        static void RunTimers()
        {
            foreach (var t in _timers.ToArray())
            {
                if ((t.unscaled ? Time.unscaledTime : Time.time) + 1e-5f < t.at) continue;
                _timers.Remove(t);
                try { t.action(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        static partial void ScriptsFixedUpdate() => Lifecycle.RunFixedUpdate();
        static partial void CoroutinesAfterFixedUpdate() => Lifecycle.RunCoroutines(Coroutine.Phase.FixedUpdate);
        static partial void ScriptsStart() => Lifecycle.RunStarts();
        static partial void ScriptsUpdate() => Lifecycle.RunUpdate();
        static partial void CoroutinesUpdate() { Lifecycle.RunCoroutines(Coroutine.Phase.Update); RunTimers(); }
        static partial void ScriptsLateUpdate() => Lifecycle.RunLateUpdate();
        static partial void ScriptsOnGUI() => Lifecycle.RunOnGUI();
        static partial void CoroutinesEndOfFrame() => Lifecycle.RunCoroutines(Coroutine.Phase.EndOfFrame);
        static partial void DestroyPending() => Object.FlushDestroyed();
    }
}
