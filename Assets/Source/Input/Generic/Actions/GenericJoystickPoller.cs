/*
 * Turns the current gamepad's readings into per-frame Down or Up states for every configured
 * action of one action enum. PollActions clears the handler's frame states, resolves each enabled
 * and assigned map through GetButtonState, which routes to a button, custom-button or stick
 * reader, then applies the collected states in one call, optionally forcing notification. D-pad
 * directions and stick directions are compared against the dead zone, while ordinary buttons use
 * the control's pressed state.
 */
using System.Collections.Generic;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.DualShock;

public static class GenericJoystickPoller
{
    public static void PollActions<TAction>(
        IReadOnlyList<IJoystickActionMap<TAction>> actionMaps,
        GenericActionStateHandler<TAction> stateHandler,
        Gamepad currentGamepad,
        float deadZone,
        bool forceNotify = false)
        where TAction : struct, System.Enum
    {
        // With no gamepad the method returns before clearing, so the handler keeps the states from
        // the last poll that had one.
        if (currentGamepad == null)
        {
            return;
        }

        stateHandler.ClearFrameStates();

        foreach (var actionMap in actionMaps)
        {
            // Skipped maps get no SetFrameState call this frame.
            if (!actionMap.IsEnabled || !actionMap.Assigned)
            {
                continue;
            }

            var state = GetButtonState(actionMap, currentGamepad, deadZone);
            stateHandler.SetFrameState(actionMap.Action, state);
        }

        // forceNotify is handed through so callers can publish states even when they did not
        // change.
        stateHandler.ApplyFrameStates(forceNotify);
    }

    private static ActionButtonState GetButtonState<TAction>(
        IJoystickActionMap<TAction> inputMap,
        Gamepad currentGamepad,
        float deadZone)
        where TAction : System.Enum
    {
        if (!inputMap.Assigned)
        {
            return ActionButtonState.Up;
        }

        return inputMap.InputType == JoystickInputType.Button
            ? GetButtonInputState(inputMap.Button, currentGamepad, deadZone)
            : GetStickInputState(inputMap.Stick, currentGamepad, deadZone);
    }

    private static ActionButtonState GetButtonInputState(
        ButtonInputMap buttonMap,
        Gamepad currentGamepad,
        float deadZone)
    {
        if (buttonMap.useCustomButton)
        {
            return GetCustomButtonInputState(buttonMap.customButton, currentGamepad);
        }

        // D-pad directions are read as analog magnitudes and tested against the dead zone instead
        // of the pressed flag.
        if (buttonMap.button is
            UnityEngine.InputSystem.LowLevel.GamepadButton.DpadDown or
            UnityEngine.InputSystem.LowLevel.GamepadButton.DpadLeft or
            UnityEngine.InputSystem.LowLevel.GamepadButton.DpadRight or
            UnityEngine.InputSystem.LowLevel.GamepadButton.DpadUp)
        {
            var dpadValue = buttonMap.button switch
            {
                UnityEngine.InputSystem.LowLevel.GamepadButton.DpadDown => currentGamepad.dpad.down.magnitude,
                UnityEngine.InputSystem.LowLevel.GamepadButton.DpadLeft => currentGamepad.dpad.left.magnitude,
                UnityEngine.InputSystem.LowLevel.GamepadButton.DpadRight => currentGamepad.dpad.right.magnitude,
                UnityEngine.InputSystem.LowLevel.GamepadButton.DpadUp => currentGamepad.dpad.up.magnitude,
                _ => 0f
            };

            // The comparison is strict: with deadZone 0.1 a value of exactly 0.1 reads as Up and
            // 0.11 reads as Down.
            return dpadValue > deadZone ? ActionButtonState.Down : ActionButtonState.Up;
        }

        return currentGamepad[buttonMap.button].isPressed
            ? ActionButtonState.Down
            : ActionButtonState.Up;
    }

    private static ActionButtonState GetCustomButtonInputState(
        CustomGamepadButton customButton,
        Gamepad currentGamepad)
    {
        // Only the touchpad is handled, and only on a DualShockGamepad; any other gamepad or
        // custom button reads as Up.
        return customButton switch
        {
            CustomGamepadButton.PlayStationTouchpadButton =>
                currentGamepad is DualShockGamepad dualShock && dualShock.touchpadButton.isPressed
                    ? ActionButtonState.Down
                    : ActionButtonState.Up,
            _ => ActionButtonState.Up
        };
    }

    private static ActionButtonState GetStickInputState(
        StickInputMap stickMap,
        Gamepad currentGamepad,
        float deadZone)
    {
        // Any stick value other than Left selects the right stick.
        UnityEngine.InputSystem.Controls.StickControl stickControl = stickMap.stick switch
        {
            Stick.Left => currentGamepad.leftStick,
            _ => currentGamepad.rightStick
        };

        var stickValue = stickMap.stickDirection switch
        {
            StickDirection.Up => stickControl.up.magnitude,
            StickDirection.Down => stickControl.down.magnitude,
            StickDirection.Left => stickControl.left.magnitude,
            StickDirection.Right => stickControl.right.magnitude,
            _ => 0f
        };

        return stickValue > deadZone ? ActionButtonState.Down : ActionButtonState.Up;
    }
}
