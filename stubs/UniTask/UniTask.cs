// Stand-in for Cysharp UniTask's UniTask / UniTask<T> / UniTaskVoid awaitables (continuations run on the engine's main loop).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using Cysharp.Threading.Tasks.CompilerServices;

namespace Cysharp.Threading.Tasks
{
    public enum UniTaskStatus { Pending = 0, Succeeded = 1, Faulted = 2, Canceled = 3 }

    /// <summary>The promise behind a pending UniTask; completed on the main loop, runs its continuations synchronously.</summary>
    internal class UniTaskSource
    {
        readonly object _gate = new object();
        volatile UniTaskStatus _status;
        ExceptionDispatchInfo _error;
        Action _single;
        List<Action> _more;

        public UniTaskStatus Status => _status;

        public bool TrySetResult() => TryComplete(UniTaskStatus.Succeeded, null);
        public bool TrySetException(Exception e) =>
            e is OperationCanceledException oce ? TrySetCanceled(oce) : TryComplete(UniTaskStatus.Faulted, ExceptionDispatchInfo.Capture(e));
        public bool TrySetCanceled(CancellationToken token = default) => TrySetCanceled(new OperationCanceledException(token));
        public bool TrySetCanceled(OperationCanceledException e) => TryComplete(UniTaskStatus.Canceled, ExceptionDispatchInfo.Capture(e));

        protected bool TryComplete(UniTaskStatus status, ExceptionDispatchInfo error)
        {
            Action single; List<Action> more;
            lock (_gate)
            {
                if (_status != UniTaskStatus.Pending) return false;
                _error = error;
                OnCompleting();
                _status = status;
                single = _single; more = _more;
                _single = null; _more = null;
            }
            Run(single);
            if (more != null) foreach (var a in more) Run(a);
            return true;
        }

        protected virtual void OnCompleting() { }

        static void Run(Action a)
        {
            if (a == null) return;
            try { a(); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }

        public void OnCompleted(Action continuation)
        {
            lock (_gate)
            {
                if (_status == UniTaskStatus.Pending)
                {
                    // Any number of continuations can wait here, and a finished source runs each
                    // new one at once, so one task can be awaited more than once; UniTask itself
                    // allows a task to be awaited only once.
                    if (_single == null) _single = continuation;
                    else (_more ??= new List<Action>()).Add(continuation);
                    return;
                }
            }
            continuation();
        }

        public void ThrowIfNotSucceeded()
        {
            switch (_status)
            {
                case UniTaskStatus.Succeeded: return;
                case UniTaskStatus.Pending: throw new InvalidOperationException("UniTask is not completed yet.");
                default: _error.Throw(); return;
            }
        }
    }

    internal sealed class UniTaskSource<T> : UniTaskSource
    {
        T _result, _pendingResult;
        public bool TrySetResult(T result)
        {
            _pendingResult = result;
            return TryComplete(UniTaskStatus.Succeeded, null);
        }
        protected override void OnCompleting() => _result = _pendingResult;
        public T GetResult() { ThrowIfNotSucceeded(); return _result; }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly partial struct UniTask
    {
        internal readonly UniTaskSource source; // null: completed successfully

        internal UniTask(UniTaskSource source) { this.source = source; }

        public UniTaskStatus Status => source?.Status ?? UniTaskStatus.Succeeded;

        public Awaiter GetAwaiter() => new Awaiter(this);

        public override string ToString() => Status.ToString();

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTask _task;
            public Awaiter(in UniTask task) { _task = task; }
            public bool IsCompleted => _task.Status != UniTaskStatus.Pending;
            public void GetResult() => _task.source?.ThrowIfNotSucceeded();
            public void OnCompleted(Action continuation) => UnsafeOnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation)
            {
                if (_task.source == null) continuation();
                else _task.source.OnCompleted(continuation);
            }
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        internal readonly UniTaskSource<T> source; // null: completed with result
        readonly T _result;

        internal UniTask(UniTaskSource<T> source) { this.source = source; _result = default; }
        public UniTask(T result) { source = null; _result = result; }

        public UniTaskStatus Status => source?.Status ?? UniTaskStatus.Succeeded;

        public Awaiter GetAwaiter() => new Awaiter(this);

        public static implicit operator UniTask(UniTask<T> task) => new UniTask(task.source);

        public override string ToString() => source == null ? "(" + _result + ")" : Status.ToString();

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTask<T> _task;
            public Awaiter(in UniTask<T> task) { _task = task; }
            public bool IsCompleted => _task.Status != UniTaskStatus.Pending;
            public T GetResult() => _task.source == null ? _task._result : _task.source.GetResult();
            public void OnCompleted(Action continuation) => UnsafeOnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation)
            {
                if (_task.source == null) continuation();
                else _task.source.OnCompleted(continuation);
            }
        }
    }

    /// <summary>Return type of fire-and-forget async methods.</summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }
}
