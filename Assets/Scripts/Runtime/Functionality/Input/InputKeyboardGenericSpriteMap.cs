/*
 * Serializable entry mapping a Unity KeyCode to a sprite name.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem.LowLevel;

[Serializable]
public struct InputKeyboardGenericSpriteMap
{
    public KeyCode keyCode;
    public string spriteName;
}
