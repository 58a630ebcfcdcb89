// Stand-in for R3.Unity's UnityFrameProvider: R3 FrameProviders stepped by the engine's frames (Update, FixedUpdate hooks).
using UnityEngine;

namespace R3
{
    public sealed class UnityFrameProvider : FrameProvider
    {
        /// <summary>Each frame's Update, before the scripts' Update.</summary>
        public static readonly UnityFrameProvider Update = new UnityFrameProvider(EngineHook.Update);
        /// <summary>Each fixed step, before the scripts' FixedUpdate.</summary>
        public static readonly UnityFrameProvider FixedUpdate = new UnityFrameProvider(EngineHook.FixedUpdate);

        readonly EngineHook _hook;

        UnityFrameProvider(EngineHook hook) { _hook = hook; }

        public override long GetFrameCount() => Time.frameCount;

        public override void Register(IFrameRunnerWorkItem callback) =>
            EngineHookRunner.For(_hook).Add(() => callback.MoveNext(Time.frameCount));
    }
}
