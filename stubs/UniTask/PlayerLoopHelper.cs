// Stand-in for UniTask's PlayerLoopHelper / PlayerLoopTiming / UniTaskScheduler: runs UniTask's waits and posted continuations on the engine's frames (EngineLoop hooks).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    /// <summary>Where in the frame a wait is checked. Each maps onto one of the stand-in engine's EngineLoop hooks.</summary>
    public enum PlayerLoopTiming
    {
        Initialization = 0,
        EarlyUpdate = 2,
        FixedUpdate = 4,
        PreUpdate = 6,
        Update = 8,
        PreLateUpdate = 10,
        PostLateUpdate = 12,
        TimeUpdate = 14,
    }

    public static class PlayerLoopHelper
    {
        /// <summary>The main loop's SynchronizationContext (Unity's UnitySynchronizationContext): Post queues work for the next Update hook.</summary>
        sealed class MainLoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => _posted.Enqueue((d, state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread) { d(state); return; }
                using var done = new ManualResetEventSlim();
                Exception error = null;
                _posted.Enqueue((s => { try { d(s); } catch (Exception e) { error = e; } finally { done.Set(); } }, state));
                done.Wait();
                if (error != null) throw error;
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        static readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> _posted = new ConcurrentQueue<(SendOrPostCallback, object)>();
        static readonly HookRunner _initialization = new HookRunner(Debug.LogException), _fixedUpdate = new HookRunner(Debug.LogException),
            _update = new HookRunner(Debug.LogException), _preLateUpdate = new HookRunner(Debug.LogException),
            _postLateUpdate = new HookRunner(Debug.LogException), _endOfFrame = new HookRunner(Debug.LogException);

        // Two instances on purpose: continuations are captured with CaptureContext while frames run with FrameContext,
        // so a completion never runs its continuation inline; it is always queued for the loop.
        internal static readonly SynchronizationContext CaptureContext = new MainLoopContext();
        internal static readonly SynchronizationContext FrameContext = new MainLoopContext();
        static SynchronizationContext _previousContext;
        static bool _installed;

        internal static int MainThreadId { get; private set; }
        internal static bool IsMainThread => Thread.CurrentThread.ManagedThreadId == MainThreadId;

        static PlayerLoopHelper()
        {
            MainThreadId = Thread.CurrentThread.ManagedThreadId;
            EngineLoop.Initialization += OnInitialization;
            EngineLoop.FixedUpdate += _fixedUpdate.Tick;
            EngineLoop.Update += OnUpdate;
            EngineLoop.PreLateUpdate += _preLateUpdate.Tick;
            EngineLoop.PostLateUpdate += _postLateUpdate.Tick;
            EngineLoop.EndOfFrame += OnEndOfFrame;
            EngineLoop.WorldReset += OnWorldReset;
        }

        /// <summary>Hooks UniTask into the engine's loop now (otherwise done on first use). The engine may call it at start-up.</summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        public static void Initialize() { }

        /// <summary>A reset world drops the waits and queued continuations left by the previous one (they never resume).</summary>
        static void OnWorldReset()
        {
            foreach (var r in new[] { _initialization, _fixedUpdate, _update, _preLateUpdate, _postLateUpdate, _endOfFrame }) r.Clear();
            while (_posted.TryDequeue(out _)) { }
        }

        static void OnInitialization()
        {
            MainThreadId = Thread.CurrentThread.ManagedThreadId;
            if (!_installed)
            {
                _previousContext = SynchronizationContext.Current;
                SynchronizationContext.SetSynchronizationContext(FrameContext);
                _installed = true;
            }
            _initialization.Tick();
        }

        static void OnUpdate()
        {
            _update.Tick();
            int count = _posted.Count;
            for (int i = 0; i < count && _posted.TryDequeue(out var item); i++)
            {
                try { item.callback(item.state); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void OnEndOfFrame()
        {
            _endOfFrame.Tick();
            if (_installed)
            {
                if (SynchronizationContext.Current == FrameContext) SynchronizationContext.SetSynchronizationContext(_previousContext);
                _previousContext = null;
                _installed = false;
            }
        }

        /// <summary>Adds a step run once per tick of the timing's hook, from the next tick on, until it returns false.</summary>
        internal static void AddAction(PlayerLoopTiming timing, Func<bool> step) => RunnerFor(timing).Add(step);

        static HookRunner RunnerFor(PlayerLoopTiming timing)
        {
            switch (timing)
            {
                case PlayerLoopTiming.Initialization:
                case PlayerLoopTiming.EarlyUpdate: return _initialization;
                case PlayerLoopTiming.FixedUpdate: return _fixedUpdate;
                case PlayerLoopTiming.PreUpdate:
                case PlayerLoopTiming.Update: return _update;
                case PlayerLoopTiming.PreLateUpdate: return _preLateUpdate;
                case PlayerLoopTiming.PostLateUpdate: return _postLateUpdate;
                case PlayerLoopTiming.TimeUpdate: return _endOfFrame;
                default: throw new ArgumentOutOfRangeException(nameof(timing), timing, null);
            }
        }
    }

    internal static class UniTaskScheduler
    {
        /// <summary>An exception nobody awaited (Forget, async UniTaskVoid): logged; cancellation is not an error.</summary>
        public static void PublishUnobservedTaskException(Exception e)
        {
            if (e is OperationCanceledException) return;
            Debug.LogException(e);
        }
    }
}
