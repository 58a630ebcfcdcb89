// Stand-in for R3.Unity's AddTo(Component): the disposable is disposed when the component (its GameObject) is destroyed.
using System;
using R3.Triggers;
using UnityEngine;

namespace R3
{
    public static class UnityDisposableExtensions
    {
        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (gameObjectComponent == null)
            {
                disposable.Dispose();
                return disposable;
            }
            if (gameObjectComponent is MonoBehaviour monoBehaviour)
            {
                monoBehaviour.destroyCancellationToken.Register(static d => ((IDisposable)d).Dispose(), disposable);
                return disposable;
            }
            var trigger = gameObjectComponent.gameObject.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null) trigger = gameObjectComponent.gameObject.AddComponent<ObservableDestroyTrigger>();
            trigger.AddDisposableOnDestroy(disposable);
            return disposable;
        }
    }
}
