using System;
using UnityEngine.InputSystem.LowLevel;

[Serializable]
public struct InputGamepadButtonSpriteMap
{
    /// <summary>
    /// Used for matching only while useCustomButton is false.
    /// </summary>
    public GamepadButton button;
    public bool useCustomButton; // If true, uses customButton instead of button for matching
    public CustomGamepadButton customButton;
    public string spriteName;
}
