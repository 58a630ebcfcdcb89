// Stand-in for Unity's Input System package (UnityEngine.InputSystem): the devices plugged in, as the host and the
// tests add, remove and set them; onDeviceChange and onEvent are raised as the real system raises them.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    public enum InputDeviceChange
    {
        Added, Removed, Disconnected, Reconnected, Enabled, Disabled, UsageChanged, ConfigurationChanged, SoftReset, HardReset
    }

    public struct InputDeviceDescription
    {
        public string product;
    }

    public class InputDevice
    {
        public InputDevice(string name, string product = null)
        {
            this.name = name;
            displayName = name;
            shortDisplayName = name;
            description = new InputDeviceDescription { product = product };
        }

        public string name { get; }
        public string displayName { get; }
        public string shortDisplayName { get; }
        public InputDeviceDescription description { get; }
    }

    public static class InputSystem
    {
        static readonly List<InputDevice> devices = new();

        static InputSystem()
        {
            EngineLoop.WorldReset += () => { devices.Clear(); Gamepad.current = null; };
        }

        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;
        public static event Action<InputEventPtr, InputDevice> onEvent;


        /// <summary>Host/tests: plugs a device in (a gamepad becomes Gamepad.current).</summary>
        public static T AddDevice<T>(T device) where T : InputDevice
        {
            devices.Add(device);
            if (device is Gamepad pad) Gamepad.current = pad;
            onDeviceChange?.Invoke(device, InputDeviceChange.Added);
            return device;
        }

        /// <summary>Host/tests: unplugs a device.</summary>
        public static void RemoveDevice(InputDevice device)
        {
            if (!devices.Remove(device)) return;
            if (Gamepad.current == device) Gamepad.current = Gamepad.all.Count > 0 ? Gamepad.all[Gamepad.all.Count - 1] : null;
            onDeviceChange?.Invoke(device, InputDeviceChange.Removed);
        }

        internal static IEnumerable<InputDevice> Devices => devices;

        internal static void QueueStateEvent(InputDevice device)
        {
            onEvent?.Invoke(new InputEventPtr(typeof(StateEvent)), device);
        }
    }
}
