// Stand-in plumbing shared by the UniTask and R3 stand-ins: work stepped on one of the engine's hooks (EngineLoop events)
// from the tick after it is added, until it returns false.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class HookRunner
    {
        readonly object _gate = new object();
        readonly List<Func<bool>> _active = new List<Func<bool>>();
        readonly List<Func<bool>> _waiting = new List<Func<bool>>();
        readonly Action<Exception> _onError;
        int _generation;
        bool _ticking;

        public HookRunner(Action<Exception> onError) { _onError = onError; }

        public void Add(Func<bool> step) { lock (_gate) _waiting.Add(step); }

        /// <summary>Drops every pending step (the world was reset).</summary>
        public void Clear() { lock (_gate) { _waiting.Clear(); _generation++; if (!_ticking) _active.Clear(); } }

        /// <summary>Steps everything added before this tick; what is added during it waits for the next one.</summary>
        public void Tick()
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
                    catch (Exception e) { _onError(e); keep = false; }
                    if (generation != _generation) { _active.Clear(); return; }
                    if (keep) _active[kept++] = step;
                }
                _active.RemoveRange(kept, _active.Count - kept);
            }
            finally { _ticking = false; }
        }
    }
}
