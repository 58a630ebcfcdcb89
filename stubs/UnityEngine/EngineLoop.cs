// Stand-in for Unity's player loop: runs frames of simulated time (1/60 s each) for the host and the tests.
using System;
using System.Linq;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        public const float FrameSeconds = 1f / 60f;

        // The engine makes R3's timers and frames run on its own loop, as R3's Unity part does at start-up.
        static EngineLoop() => R3.UnityProviderInitializer.SetDefaultObservableSystem();

        /// <summary>Start of the frame, after Time has advanced.</summary>
        public static event Action Initialization;
        /// <summary>Each fixed step, before the scripts' FixedUpdate.</summary>
        public static event Action FixedUpdate;
        /// <summary>Each fixed step, after the scripts' FixedUpdate: physics simulation and triggers.</summary>
        public static event Action PhysicsStep;
        /// <summary>Update phase, after Start calls and before the scripts' Update.</summary>
        public static event Action Update;
        /// <summary>After the scripts' Update and the coroutines, before their LateUpdate.</summary>
        public static event Action PreLateUpdate;
        /// <summary>After the scripts' LateUpdate.</summary>
        public static event Action PostLateUpdate;
        /// <summary>End of frame (WaitForEndOfFrame), before destroyed objects go.</summary>
        public static event Action EndOfFrame;

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) RunFrame();
        }

        public static void RunFrame()
        {
            Time.Advance(FrameSeconds);
            Safe(Initialization);
            while (Time.TryFixedStep())
            {
                ScriptsStart(); // as Unity's delayed start-up in the fixed step: new objects start before their first FixedUpdate and triggers
                Safe(FixedUpdate);
                ScriptsFixedUpdate();
                Safe(PhysicsStep);
                CoroutinesAfterFixedUpdate();
            }
            Time.EndFixedSteps();
            ScriptsStart();
            Safe(Update);
            ScriptsUpdate();
            CoroutinesUpdate();
            Safe(PreLateUpdate);
            ScriptsLateUpdate();
            Safe(PostLateUpdate);
            ScriptsOnGUI();
            CoroutinesEndOfFrame();
            Safe(EndOfFrame);
            DestroyPending();
        }

        static void Safe(Action hooks)
        {
            if (hooks == null) return;
            foreach (Action a in hooks.GetInvocationList())
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static partial void ScriptsFixedUpdate();
        static partial void CoroutinesAfterFixedUpdate();
        static partial void ScriptsStart();
        static partial void ScriptsUpdate();
        static partial void CoroutinesUpdate();
        static partial void ScriptsLateUpdate();
        static partial void ScriptsOnGUI();
        static partial void CoroutinesEndOfFrame();
        static partial void DestroyPending();
    }
}

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        /// <summary>Calls the [RuntimeInitializeOnLoadMethod] methods of the given load type, as Unity does at start-up.</summary>
        public static void RunInitializeOnLoadMethods(System.Reflection.Assembly assembly, RuntimeInitializeLoadType loadType)
        {
            foreach (var type in assembly.GetTypes())
            foreach (var m in type.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            {
                var a = (RuntimeInitializeOnLoadMethodAttribute)Attribute.GetCustomAttribute(m, typeof(RuntimeInitializeOnLoadMethodAttribute));
                if (a != null && a.loadType == loadType) m.Invoke(null, null);
            }
        }
    }
}

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        /// <summary>For the tests: destroys every object, drops pending timers and scenes, and sets timeScale back to 1.</summary>
        public static void ResetWorld()
        {
            foreach (var go in GameObject.AllGameObjects.ToArray())
                if (go && go.transform.parent == null) Object.DestroyImmediate(go);
            GameObject.AllGameObjects.Clear();
            Object.FlushDestroyed();
            _timers.Clear();
            SceneManagement.SceneManager.ResetScenes();
            Time.timeScale = 1f;
            WorldReset?.Invoke();
        }

        /// <summary>Raised by ResetWorld so other stand-ins drop their state too.</summary>
        public static event Action WorldReset;
    }
}
