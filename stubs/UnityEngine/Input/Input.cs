// Stand-in for UnityEngine.Input (the legacy Input Manager): a keyboard/mouse state that the host and the tests set.
// Press/Release take effect at the start of the next frame, as device events do in Unity; GetKeyDown/GetKeyUp
// then hold for that one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new(), down = new(), up = new();
        static readonly List<(KeyCode key, bool pressed)> pending = new();

        static Input()
        {
            EngineLoop.Initialization += ApplyPending;
            EngineLoop.WorldReset += () => { held.Clear(); down.Clear(); up.Clear(); pending.Clear(); mousePosition = Vector3.zero; };
        }

        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        /// <summary>Host/tests: the key goes down (seen from the next frame on).</summary>
        public static void Press(KeyCode key) => pending.Add((key, true));
        /// <summary>Host/tests: the key goes up (seen from the next frame on).</summary>
        public static void Release(KeyCode key) => pending.Add((key, false));

        static void ApplyPending()
        {
            down.Clear();
            up.Clear();
            foreach (var (key, pressed) in pending)
            {
                if (pressed && held.Add(key)) down.Add(key);
                else if (!pressed && held.Remove(key)) up.Add(key);
            }
            pending.Clear();
        }
    }
}
