// Stand-in for R3.Unity's triggers (R3.Triggers): ObservableDestroyTrigger / ObservableDisableTrigger components and OnDestroyAsObservable / OnDisableAsObservable.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace R3.Triggers
{
    /// <summary>Emits once and completes when its GameObject is destroyed (OnDestroy, or the destroy token if it never woke).</summary>
    [DisallowMultipleComponent]
    public sealed class ObservableDestroyTrigger : MonoBehaviour
    {
        bool _called, _hooked;
        Subject<Unit> _onDestroy;
        List<IDisposable> _disposeOnDestroy;

        void Hook()
        {
            if (_hooked) return;
            _hooked = true;
            destroyCancellationToken.Register(Fire);
        }

        void OnDestroy() => Fire();

        void Fire()
        {
            if (_called) return;
            _called = true;
            var subject = _onDestroy; _onDestroy = null;
            if (subject != null)
            {
                subject.OnNext(Unit.Default);
                subject.OnCompleted();
                subject.Dispose();
            }
            var list = _disposeOnDestroy; _disposeOnDestroy = null;
            if (list != null)
                foreach (var d in list)
                {
                    try { d.Dispose(); }
                    catch (Exception e) { ObservableSystem.GetUnhandledExceptionHandler().Invoke(e); }
                }
        }

        public Observable<Unit> OnDestroyAsObservable()
        {
            if (_called || this == null) return Observable.Return(Unit.Default);
            Hook();
            return _onDestroy ??= new Subject<Unit>();
        }

        /// <summary>Disposes the disposable when the GameObject is destroyed (at once if it already was).</summary>
        internal void AddDisposableOnDestroy(IDisposable disposable)
        {
            if (_called || this == null) { disposable.Dispose(); return; }
            Hook();
            (_disposeOnDestroy ??= new List<IDisposable>()).Add(disposable);
        }
    }

    /// <summary>Emits each time the GameObject (or the component's GameObject) is disabled; completes when it is destroyed.</summary>
    [DisallowMultipleComponent]
    public sealed class ObservableDisableTrigger : MonoBehaviour
    {
        Subject<Unit> _onDisable;
        bool _hooked, _destroyed;

        void OnDisable() => _onDisable?.OnNext(Unit.Default);

        void OnDestroy() => Complete();

        void Complete()
        {
            if (_destroyed) return;
            _destroyed = true;
            var subject = _onDisable; _onDisable = null;
            if (subject != null) { subject.OnCompleted(); subject.Dispose(); }
        }

        public Observable<Unit> OnDisableAsObservable()
        {
            if (_destroyed || this == null) return Observable.Empty<Unit>();
            if (!_hooked) { _hooked = true; destroyCancellationToken.Register(Complete); }
            return _onDisable ??= new Subject<Unit>();
        }
    }

    public static class ObservableTriggerExtensions
    {
        static T GetOrAddComponent<T>(GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            if (component == null) component = gameObject.AddComponent<T>();
            return component;
        }

        public static Observable<Unit> OnDestroyAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Return(Unit.Default);
            return GetOrAddComponent<ObservableDestroyTrigger>(gameObject).OnDestroyAsObservable();
        }

        public static Observable<Unit> OnDestroyAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Return(Unit.Default);
            return component.gameObject.OnDestroyAsObservable();
        }

        public static Observable<Unit> OnDisableAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableDisableTrigger>(component.gameObject).OnDisableAsObservable();
        }
    }
}
