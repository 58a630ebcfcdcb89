// Stand-in for R3.Unity's UnityProviderInitializer: makes R3's default frame/time providers the engine's Update and logs R3's unhandled exceptions.
using System;
using UnityEngine;

namespace R3
{
    public static class UnityProviderInitializer
    {
        /// <summary>Called once by the engine at start-up: Observable.EveryUpdate/Timer/Interval then run on game frames and game time.</summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        public static void SetDefaultObservableSystem() => SetDefaultObservableSystem(e => Debug.LogException(e));

        public static void SetDefaultObservableSystem(Action<Exception> unhandledExceptionHandler)
        {
            ObservableSystem.RegisterUnhandledExceptionHandler(unhandledExceptionHandler ?? (e => Debug.LogException(e)));
            ObservableSystem.DefaultTimeProvider = UnityTimeProvider.Update;
            ObservableSystem.DefaultFrameProvider = UnityFrameProvider.Update;
        }
    }
}
