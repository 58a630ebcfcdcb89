// Stand-in plumbing for R3's Unity player-loop runners: per-hook lists of work stepped on the engine's frames (EngineLoop events).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace R3
{
    internal enum EngineHook { Initialization, FixedUpdate, Update, PreLateUpdate, PostLateUpdate, EndOfFrame }

    internal sealed class EngineHookRunner
    {
        readonly object _gate = new object();
        readonly List<Func<bool>> _active = new List<Func<bool>>();
        readonly List<Func<bool>> _waiting = new List<Func<bool>>();

        static readonly EngineHookRunner[] _runners = new EngineHookRunner[6];

        static EngineHookRunner()
        {
            for (int i = 0; i < _runners.Length; i++) _runners[i] = new EngineHookRunner();
            EngineLoop.Initialization += _runners[(int)EngineHook.Initialization].Tick;
            EngineLoop.FixedUpdate += _runners[(int)EngineHook.FixedUpdate].Tick;
            EngineLoop.Update += _runners[(int)EngineHook.Update].Tick;
            EngineLoop.PreLateUpdate += _runners[(int)EngineHook.PreLateUpdate].Tick;
            EngineLoop.PostLateUpdate += _runners[(int)EngineHook.PostLateUpdate].Tick;
            EngineLoop.EndOfFrame += _runners[(int)EngineHook.EndOfFrame].Tick;
            EngineLoop.WorldReset += ClearAll;
        }

        public static EngineHookRunner For(EngineHook hook) => _runners[(int)hook];

        int _generation;
        bool _ticking;

        /// <summary>Steps the work from the next tick of this hook on, until it returns false.</summary>
        public void Add(Func<bool> step) { lock (_gate) _waiting.Add(step); }

        /// <summary>A reset world drops the frame work and timers left by the previous one.</summary>
        static void ClearAll()
        {
            foreach (var r in _runners) lock (r._gate) { r._waiting.Clear(); r._generation++; if (!r._ticking) r._active.Clear(); }
        }

        void Tick()
        {
            int generation;
            lock (_gate) { _active.AddRange(_waiting); _waiting.Clear(); generation = _generation; }
            _ticking = true;
            try
            {
                int kept = 0;
                for (int i = 0; i < _active.Count; i++)
                {
                    var step = _active[i];
                    bool keep;
                    try { keep = step(); }
                    catch (Exception e) { ObservableSystem.GetUnhandledExceptionHandler().Invoke(e); keep = false; }
                    if (generation != _generation) { _active.Clear(); return; }
                    if (keep) _active[kept++] = step;
                }
                _active.RemoveRange(kept, _active.Count - kept);
            }
            finally { _ticking = false; }
        }
    }
}
