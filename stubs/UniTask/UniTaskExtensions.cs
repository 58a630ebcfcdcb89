// Stand-in for UniTask's extensions: Forget, ContinueWith, AsUniTask (Task), ToUniTask/GetAwaiter (AsyncOperation), GetCancellationTokenOnDestroy (+ its AsyncDestroyTrigger component).
using System;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks.Triggers;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static class UniTaskExtensions
    {
        /// <summary>Runs the task without awaiting it; an exception it ends with is logged (cancellation is not).</summary>
        public static void Forget(this UniTask task)
        {
            var awaiter = task.GetAwaiter();
            void Observe()
            {
                try { awaiter.GetResult(); }
                catch (Exception e) { UniTaskScheduler.PublishUnobservedTaskException(e); }
            }
            if (awaiter.IsCompleted) Observe();
            else awaiter.UnsafeOnCompleted(Observe);
        }

        /// <summary>Runs the action once the task has succeeded.</summary>
        public static async UniTask ContinueWith(this UniTask task, Action continuationFunction)
        {
            await task;
            continuationFunction();
        }

        /// <summary>A UniTask for the Task; if it is still running, the awaiter resumes on the engine's loop (the Update after it ends), never on the thread pool.</summary>
        public static async UniTask AsUniTask(this Task task) => await task;

        public static async UniTask<T> AsUniTask<T>(this Task<T> task) => await task;
    }

    public static class UnityAsyncExtensions
    {
        /// <summary>Ends when the operation's completed event fires (at once if it is done).</summary>
        public static UniTask ToUniTask(this AsyncOperation asyncOperation, CancellationToken cancellationToken = default)
        {
            if (asyncOperation == null) throw new ArgumentNullException(nameof(asyncOperation));
            if (cancellationToken.IsCancellationRequested) return UniTask.FromCanceled(cancellationToken);
            if (asyncOperation.isDone) return UniTask.CompletedTask;
            var source = new UniTaskSource();
            if (cancellationToken.CanBeCanceled)
                cancellationToken.Register(() => source.TrySetCanceled(cancellationToken));
            asyncOperation.completed += _ => source.TrySetResult();
            return new UniTask(source);
        }

        /// <summary>Makes `await asyncOperation` work.</summary>
        public static UniTask.Awaiter GetAwaiter(this AsyncOperation asyncOperation) => asyncOperation.ToUniTask().GetAwaiter();
    }

    public static class UniTaskCancellationExtensions
    {
        /// <summary>The MonoBehaviour's destroyCancellationToken.</summary>
        public static CancellationToken GetCancellationTokenOnDestroy(this MonoBehaviour monoBehaviour)
        {
            if (monoBehaviour == null) return new CancellationToken(true);
            return monoBehaviour.destroyCancellationToken;
        }

        /// <summary>A token cancelled when the GameObject is destroyed (cancelled already if it is).</summary>
        public static CancellationToken GetCancellationTokenOnDestroy(this GameObject gameObject)
        {
            if (gameObject == null) return new CancellationToken(true);
            var trigger = gameObject.GetComponent<AsyncDestroyTrigger>();
            if (trigger == null) trigger = gameObject.AddComponent<AsyncDestroyTrigger>();
            return trigger.CancellationToken;
        }

        public static CancellationToken GetCancellationTokenOnDestroy(this Component component)
        {
            if (component == null) return new CancellationToken(true);
            return component.gameObject.GetCancellationTokenOnDestroy();
        }
    }
}

namespace Cysharp.Threading.Tasks.Triggers
{
    /// <summary>Added to a GameObject by GetCancellationTokenOnDestroy; its token is cancelled when the object is destroyed.</summary>
    [DisallowMultipleComponent]
    public sealed class AsyncDestroyTrigger : MonoBehaviour
    {
        public CancellationToken CancellationToken => destroyCancellationToken;
    }
}
