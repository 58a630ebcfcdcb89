// Stand-in for R3.Unity's UnityTimeProvider: TimeProviders whose timers fire on the engine's Update after enough game (or unscaled) time.
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace R3
{
    public sealed class UnityTimeProvider : TimeProvider
    {
        /// <summary>Timers checked each Update, in game time (Time.deltaTime, scaled).</summary>
        public static readonly UnityTimeProvider Update = new UnityTimeProvider(EngineHook.Update, false);
        /// <summary>Timers checked each Update, in unscaled time.</summary>
        public static readonly UnityTimeProvider UpdateIgnoreTimeScale = new UnityTimeProvider(EngineHook.Update, true);

        readonly EngineHook _hook;
        readonly bool _unscaled;

        UnityTimeProvider(EngineHook hook, bool unscaled) { _hook = hook; _unscaled = unscaled; }

        public override long TimestampFrequency => TimeSpan.TicksPerSecond;

        /// <summary>The engine's clock (game or unscaled time), so R3's elapsed-time operators measure simulated time.</summary>
        public override long GetTimestamp() =>
            (long)Math.Round((double)(_unscaled ? Time.unscaledTime : Time.time) * TimeSpan.TicksPerSecond);

        public override ITimer CreateTimer(TimerCallback callback, object state, TimeSpan dueTime, TimeSpan period)
        {
            if (callback == null) throw new ArgumentNullException(nameof(callback));
            return new FrameTimer(callback, state, dueTime, period, EngineHookRunner.For(_hook), _unscaled);
        }

        /// <summary>A timer counting frame deltas from the frame after it was (re)armed; fires at most once per tick.</summary>
        sealed class FrameTimer : ITimer
        {
            readonly TimerCallback _callback;
            readonly object _state;
            readonly HookRunner _runner;
            readonly bool _unscaled;
            double _due, _period, _elapsed;
            int _startFrame;
            bool _armed, _registered, _disposed;

            public FrameTimer(TimerCallback callback, object state, TimeSpan dueTime, TimeSpan period, HookRunner runner, bool unscaled)
            {
                _callback = callback; _state = state; _runner = runner; _unscaled = unscaled;
                Change(dueTime, period);
            }

            public bool Change(TimeSpan dueTime, TimeSpan period)
            {
                if (_disposed) return false;
                _due = dueTime.TotalSeconds;
                _period = period == Timeout.InfiniteTimeSpan ? 0 : period.TotalSeconds;
                _elapsed = 0;
                _startFrame = Time.frameCount;
                _armed = dueTime != Timeout.InfiniteTimeSpan;
                if (_armed && !_registered)
                {
                    _registered = true;
                    _runner.Add(Step);
                }
                return true;
            }

            bool Step()
            {
                if (_disposed || !_armed) return _registered = false;
                if (Time.frameCount == _startFrame) return true;
                _elapsed += _unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                if (_elapsed + 1e-6 < _due) return true;

                if (_period > 0)
                {
                    _elapsed -= _due;
                    _due = _period;
                    if (_elapsed + 1e-6 >= _due) _elapsed %= _due;
                }
                else _armed = false;

                try { _callback(_state); }
                catch (Exception e) { ObservableSystem.GetUnhandledExceptionHandler().Invoke(e); }

                if (_disposed || !_armed) return _registered = false;
                return true;
            }

            public void Dispose() => _disposed = true;

            public ValueTask DisposeAsync() { Dispose(); return default; }
        }
    }
}
