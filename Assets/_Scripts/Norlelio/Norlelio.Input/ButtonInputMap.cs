/*
 * Serializable choice between a standard gamepad button and a custom one, selected by
 * useCustomButton.
 */
using System;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;

[Serializable]
public class ButtonInputMap
{
    public GamepadButton button = default;

    public bool useCustomButton = false;

    public CustomGamepadButton customButton = default;
}
