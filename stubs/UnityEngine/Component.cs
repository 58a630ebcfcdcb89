// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: components on a GameObject; the engine calls their messages (see Lifecycle.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public partial class Component : Object
    {
        GameObject _gameObject;
        internal void Attach(GameObject go) => _gameObject = go;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;
        public override string name { get => _gameObject?.name ?? base.name; set { if (_gameObject != null) _gameObject.name = value; } }
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
        public bool CompareTag(string t) => _gameObject.CompareTag(t);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => _gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => _gameObject.GetComponents(results);
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => _gameObject.GetComponentsInChildren(includeInactive, results);
        public void GetComponentsInChildren<T>(List<T> results) => _gameObject.GetComponentsInChildren(results);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => _gameObject.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => _gameObject.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => _gameObject.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => _gameObject.SendMessage(methodName, value, options);

        internal override void DestroyNow()
        {
            if (_destroyed) return;
            // Destroying a Transform destroys its whole GameObject in this stub, unlike Unity,
            // which refuses to destroy a Transform and logs an error.
            if (this is Transform) { _gameObject.DestroyNow(); return; }
            Lifecycle.DestroyingComponent(this);
            _destroyed = true;
            _gameObject.ComponentsRaw.Remove(this);
        }
    }

    public partial class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                bool was = isActiveAndEnabled;
                _enabled = value;
                Lifecycle.EnabledChanged(this, was);
            }
        }
        internal void SetEnabledRaw(bool value) => _enabled = value;
        public bool isActiveAndEnabled => _enabled && gameObject != null && gameObject.activeInHierarchy && !_destroyed;
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> Coroutines = new();
        internal CancellationTokenSource destroyCts;
        public CancellationToken destroyCancellationToken => (destroyCts ??= new CancellationTokenSource()).Token;
        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Coroutines.Add(co);
            co.Step(Coroutine.Phase.Now);
            return co;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var m = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Coroutines.ToArray()) if (c.Routine == routine) c.Stop(); }
        /// <summary>
        /// Invoke and InvokeRepeating calls are also in Coroutines, so this stops them as well,
        /// unlike Unity, where StopAllCoroutines leaves pending invokes running and only
        /// CancelInvoke stops them.
        /// </summary>
        public void StopAllCoroutines() { foreach (var c in Coroutines.ToArray()) c.Stop(); }

        readonly Dictionary<string, List<Coroutine>> _invokes = new();

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            var m = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (m == null) { Debug.LogError($"Trying to Invoke method: {GetType().Name}.{methodName} couldn't be called."); return; }
            if (!_invokes.TryGetValue(methodName, out var list)) _invokes[methodName] = list = new List<Coroutine>();
            var co = new Coroutine(this, InvokeRoutine(m, time, repeatRate)) { survivesDisable = true };
            list.Add(co);
            Coroutines.Add(co);
            co.Step(Coroutine.Phase.Now);
        }

        IEnumerator InvokeRoutine(System.Reflection.MethodInfo m, float time, float repeatRate)
        {
            if (time > 0) yield return new WaitForSeconds(time); else yield return null;
            while (true)
            {
                // As Unity: the invoked method's own exception is the one logged.
                try { m.Invoke(this, null); }
                catch (System.Reflection.TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                if (repeatRate < 0) yield break;
                yield return new WaitForSeconds(repeatRate);
            }
        }

        public void CancelInvoke() { foreach (var k in _invokes.Keys) CancelInvoke(k); }
        public void CancelInvoke(string methodName)
        {
            if (_invokes.TryGetValue(methodName, out var list)) { foreach (var c in list) c.Stop(); list.Clear(); }
        }
        public bool IsInvoking(string methodName) => _invokes.TryGetValue(methodName, out var list) && list.Exists(c => !c.Done);
        public bool IsInvoking() => System.Linq.Enumerable.Any(_invokes.Keys, IsInvoking);

        public static void print(object message) => Debug.Log(message);
    }
}
