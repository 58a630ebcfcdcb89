/*
 * Serializable extra gamepad button identifiers; None is zero, the enum's default value.
 */
using System;

[Serializable]
public enum CustomGamepadButton
{
    None = 0,

    PlayStationTouchpadButton = 1,
}
