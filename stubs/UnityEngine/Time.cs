// Stand-in for UnityEngine.Time: simulated game time advanced by EngineLoop frames.
namespace UnityEngine
{
    public static class Time
    {
        static float _timeScale = 1f;
        static float _fixedStepTime; // fixed time reached so far
        static bool _inFixed;
        static float _deltaTime;

        public static float time { get; private set; }
        public static float deltaTime => _inFixed ? fixedDeltaTime : _deltaTime;
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// In this stub this follows simulated unscaled time, while Unity reads the real clock
        /// since startup.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time;
        public static float fixedTime { get; private set; }
        public static float fixedUnscaledTime => fixedTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        /// <summary>
        /// There is no smoothing here, while Unity averages this over recent frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int frameCount { get; private set; }
        public static bool inFixedTimeStep => _inFixed;

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = value < 0 ? 0 : value;
        }

        internal static void Advance(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            unscaledTime += seconds;
            _deltaTime = System.Math.Min(seconds, maximumDeltaTime) * _timeScale;
            time += _deltaTime;
        }

        internal static bool TryFixedStep()
        {
            if (_fixedStepTime + fixedDeltaTime > time + 1e-5f) return false;
            _fixedStepTime += fixedDeltaTime;
            fixedTime = _fixedStepTime;
            _inFixed = true;
            return true;
        }

        internal static void EndFixedSteps() => _inFixed = false;
    }
}
