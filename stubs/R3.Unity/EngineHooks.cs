// Stand-in plumbing for R3's Unity player-loop runners: per-hook lists of work stepped on the engine's frames (EngineLoop events).
using UnityEngine;

namespace R3
{
    internal enum EngineHook { Initialization, FixedUpdate, Update, PreLateUpdate, PostLateUpdate, EndOfFrame }

    internal static class EngineHookRunner
    {
        static readonly HookRunner[] _runners = new HookRunner[6];

        static EngineHookRunner()
        {
            for (int i = 0; i < _runners.Length; i++) _runners[i] = new HookRunner(e => ObservableSystem.GetUnhandledExceptionHandler().Invoke(e));
            EngineLoop.Initialization += _runners[(int)EngineHook.Initialization].Tick;
            EngineLoop.FixedUpdate += _runners[(int)EngineHook.FixedUpdate].Tick;
            EngineLoop.Update += _runners[(int)EngineHook.Update].Tick;
            EngineLoop.PreLateUpdate += _runners[(int)EngineHook.PreLateUpdate].Tick;
            EngineLoop.PostLateUpdate += _runners[(int)EngineHook.PostLateUpdate].Tick;
            EngineLoop.EndOfFrame += _runners[(int)EngineHook.EndOfFrame].Tick;
            EngineLoop.WorldReset += () => { foreach (var r in _runners) r.Clear(); };
        }

        public static HookRunner For(EngineHook hook) => _runners[(int)hook];
    }
}
