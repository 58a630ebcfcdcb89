// Stand-in for Lofelt Nice Vibrations (Lofelt.NiceVibrations): HapticClip, GamepadRumble and GamepadRumbler as a recording device.
using System.Collections.Generic;

namespace Lofelt.NiceVibrations
{
    /// <summary>A haptic asset; its gamepadRumble is what a pad plays.</summary>
    public class HapticClip : UnityEngine.ScriptableObject
    {
        public GamepadRumble gamepadRumble;
    }

    /// <summary>A rumble pattern: durations with the low and high motor speeds for each.</summary>
    [System.Serializable]
    public struct GamepadRumble
    {
        public int[] durationsMs;
        public float[] lowFrequencyMotorSpeeds;
        public float[] highFrequencyMotorSpeeds;
    }

    /// <summary>The pad's rumble motors: Init readies the device, Load takes a pattern, Play records it as played.</summary>
    public static class GamepadRumbler
    {
        static GamepadRumble? _loaded;

        public static bool Initialized { get; private set; }
        /// <summary>Every pattern played, in order (what the pad would have rumbled).</summary>
        public static List<GamepadRumble> Played { get; } = new();

        public static void Init() => Initialized = true;

        public static void Load(GamepadRumble rumble) => _loaded = rumble;

        public static void Play()
        {
            if (!Initialized || _loaded == null) return;
            Played.Add(_loaded.Value);
        }


        static GamepadRumbler() => UnityEngine.EngineLoop.WorldReset += () => { Initialized = false; _loaded = null; Played.Clear(); };
    }
}
