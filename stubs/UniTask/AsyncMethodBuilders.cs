// Stand-in for UniTask's async method builders (Cysharp.Threading.Tasks.CompilerServices), so `async UniTask`, `async UniTask<T>` and `async UniTaskVoid` methods compile and run.
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Cysharp.Threading.Tasks.CompilerServices
{
    /// <summary>
    /// Unlike UniTask, whose builders reuse pooled runner objects, this stub allocates one box the
    /// first time an async call suspends, and the box holds a copy of the state machine.
    /// </summary>
    internal sealed class StateMachineBox<TStateMachine> where TStateMachine : IAsyncStateMachine
    {
        public TStateMachine StateMachine;
        public void Run() => StateMachine.MoveNext();
    }

    internal static class AwaiterKind<TAwaiter>
    {
        public static readonly bool IsUniTask = typeof(TAwaiter) == typeof(UniTask.Awaiter)
            || (typeof(TAwaiter).IsGenericType && typeof(TAwaiter).GetGenericTypeDefinition() == typeof(UniTask<>.Awaiter));
    }

    internal static class BuilderHelper
    {
        /// <summary>Registers the continuation while the main-loop context is current, so awaiting a Task
        /// (or anything that captures SynchronizationContext) resumes on the engine's loop, not the thread pool.</summary>
        public static void OnCompleted<TAwaiter>(ref TAwaiter awaiter, Action continuation, bool safe) where TAwaiter : INotifyCompletion
        {
            if (AwaiterKind<TAwaiter>.IsUniTask)
            {
                awaiter.OnCompleted(continuation); // completed on the main loop already
                return;
            }
            // UniTask's own builders hand the continuation straight to the awaiter. This stub
            // instead makes its main-loop capture context current while it registers. A Task or
            // other awaiter that captures SynchronizationContext then posts its continuation to
            // that context's queue, rather than running it wherever it completed.
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(PlayerLoopHelper.CaptureContext);
            try
            {
                if (!safe && awaiter is ICriticalNotifyCompletion critical) critical.UnsafeOnCompleted(continuation);
                else awaiter.OnCompleted(continuation);
            }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        public static Action Box<TStateMachine>(ref TStateMachine stateMachine, out StateMachineBox<TStateMachine> box) where TStateMachine : IAsyncStateMachine
        {
            box = new StateMachineBox<TStateMachine>();
            return box.Run;
        }
    }

    public struct AsyncUniTaskMethodBuilder
    {
        UniTaskSource _source;
        Action _moveNext;

        public static AsyncUniTaskMethodBuilder Create() => default;

        public UniTask Task => _source == null ? default : new UniTask(_source);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine) { }

        public void SetResult() => _source?.TrySetResult();

        public void SetException(Exception exception)
        {
            _source ??= new UniTaskSource();
            _source.TrySetException(exception);
        }

        void Prepare<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            if (_moveNext != null) return;
            _source ??= new UniTaskSource();
            _moveNext = BuilderHelper.Box(ref stateMachine, out var box);
            box.StateMachine = stateMachine; // copied after _source/_moveNext are set, so the copy shares them
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            Prepare(ref stateMachine);
            BuilderHelper.OnCompleted(ref awaiter, _moveNext, true);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            Prepare(ref stateMachine);
            BuilderHelper.OnCompleted(ref awaiter, _moveNext, false);
        }
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        UniTaskSource<T> _source;
        Action _moveNext;
        T _result;

        public static AsyncUniTaskMethodBuilder<T> Create() => default;

        public UniTask<T> Task => _source == null ? new UniTask<T>(_result) : new UniTask<T>(_source);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine) { }

        public void SetResult(T result)
        {
            if (_source == null) _result = result;
            else _source.TrySetResult(result);
        }

        public void SetException(Exception exception)
        {
            _source ??= new UniTaskSource<T>();
            _source.TrySetException(exception);
        }

        void Prepare<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            if (_moveNext != null) return;
            _source ??= new UniTaskSource<T>();
            _moveNext = BuilderHelper.Box(ref stateMachine, out var box);
            box.StateMachine = stateMachine;
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            Prepare(ref stateMachine);
            BuilderHelper.OnCompleted(ref awaiter, _moveNext, true);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            Prepare(ref stateMachine);
            BuilderHelper.OnCompleted(ref awaiter, _moveNext, false);
        }
    }

    public struct AsyncUniTaskVoidMethodBuilder
    {
        Action _moveNext;

        public static AsyncUniTaskVoidMethodBuilder Create() => default;

        public UniTaskVoid Task => default;

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine) { }

        public void SetResult() { }

        public void SetException(Exception exception) => UniTaskScheduler.PublishUnobservedTaskException(exception);

        void Prepare<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            if (_moveNext != null) return;
            _moveNext = BuilderHelper.Box(ref stateMachine, out var box);
            box.StateMachine = stateMachine;
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            Prepare(ref stateMachine);
            BuilderHelper.OnCompleted(ref awaiter, _moveNext, true);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            Prepare(ref stateMachine);
            BuilderHelper.OnCompleted(ref awaiter, _moveNext, false);
        }
    }
}
