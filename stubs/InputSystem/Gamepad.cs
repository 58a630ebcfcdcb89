// Stand-in for the Input System's Gamepad, its controls (buttons, dpad, sticks) and the DualShock touchpad: the
// state is what the host or a test sets on the device.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    public class Gamepad : InputDevice
    {
        readonly Dictionary<GamepadButton, ButtonControl> buttons = new();

        public Gamepad(string name = "Gamepad", string product = null) : base(name, product)
        {
            dpad = new DpadControl(this[GamepadButton.DpadUp], this[GamepadButton.DpadDown], this[GamepadButton.DpadLeft], this[GamepadButton.DpadRight]);
        }

        public static Gamepad current { get; internal set; }
        public static IReadOnlyList<Gamepad> all => InputSystem.Devices.OfType<Gamepad>().ToList();

        public ButtonControl this[GamepadButton button] => buttons.TryGetValue(button, out var c) ? c : buttons[button] = new ButtonControl();
        public DpadControl dpad { get; }
        public StickControl leftStick { get; } = new StickControl();
        public StickControl rightStick { get; } = new StickControl();

        /// <summary>Host/tests: presses or releases a button (dpad directions included); the pad becomes current.</summary>
        public void SetButton(GamepadButton button, bool pressed)
        {
            this[button].value = pressed ? 1f : 0f;
            Changed();
        }

        /// <summary>Host/tests: moves a stick; the pad becomes current.</summary>
        public void SetStick(bool left, Vector2 value)
        {
            (left ? leftStick : rightStick).value = value;
            Changed();
        }

        protected void Changed()
        {
            current = this;
            InputSystem.QueueStateEvent(this);
        }
    }
}

namespace UnityEngine.InputSystem.DualShock
{
    public class DualShockGamepad : Gamepad
    {
        public DualShockGamepad(string name = "DualShock4GamepadHID", string product = "Wireless Controller") : base(name, product) { }

        public ButtonControl touchpadButton { get; } = new ButtonControl();

        /// <summary>Host/tests: presses or releases the touchpad.</summary>
        public void SetTouchpad(bool pressed)
        {
            touchpadButton.value = pressed ? 1f : 0f;
            Changed();
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        internal float value;
        public float magnitude => value;
        /// <summary>
        /// The threshold is fixed at 0.5 here, while the Input System takes it from the control's
        /// press point or InputSettings.defaultButtonPressPoint, which is 0.5 by default.
        /// </summary>
        public bool isPressed => value >= 0.5f;
        public float ReadValue() => value;
    }

    public class DpadControl
    {
        internal DpadControl(ButtonControl up, ButtonControl down, ButtonControl left, ButtonControl right)
        {
            this.up = up; this.down = down; this.left = left; this.right = right;
        }

        public ButtonControl up { get; }
        public ButtonControl down { get; }
        public ButtonControl left { get; }
        public ButtonControl right { get; }
    }

    public class StickControl
    {
        Vector2 v;
        internal Vector2 value
        {
            get => v;
            set
            {
                v = value;
                up.value = Mathf.Max(0f, v.y); down.value = Mathf.Max(0f, -v.y);
                right.value = Mathf.Max(0f, v.x); left.value = Mathf.Max(0f, -v.x);
            }
        }

        public ButtonControl up { get; } = new ButtonControl();
        public ButtonControl down { get; } = new ButtonControl();
        public ButtonControl left { get; } = new ButtonControl();
        public ButtonControl right { get; } = new ButtonControl();

        /// <summary>
        /// Returns the value exactly as it was set, while the Input System's gamepad sticks pass
        /// through a stick deadzone processor by default, so small deflections read as zero there.
        /// </summary>
        public Vector2 ReadValue() => v;

        /// <summary>The stick's value in a state event (the stand-in's events carry the device's current state).</summary>
        public bool ReadValueFromEvent(InputEventPtr eventPtr, out Vector2 value)
        {
            value = v;
            return eventPtr.valid;
        }
    }
}

namespace UnityEngine.InputSystem.LowLevel
{
    public enum GamepadButton
    {
        DpadUp = 0, DpadDown = 1, DpadLeft = 2, DpadRight = 3,
        North = 4, East = 5, South = 6, West = 7,
        LeftStick = 8, RightStick = 9, LeftShoulder = 10, RightShoulder = 11,
        Start = 12, Select = 13, LeftTrigger = 32, RightTrigger = 33,
        X = West, Y = North, A = South, B = East,
        Cross = South, Square = West, Triangle = North, Circle = East,
    }

    public struct StateEvent { }
    public struct DeltaStateEvent { }

    public readonly struct InputEventPtr
    {
        readonly System.Type type;
        internal InputEventPtr(System.Type type) => this.type = type;
        public bool valid => type != null;
        public bool IsA<T>() where T : struct => type == typeof(T);
    }
}
