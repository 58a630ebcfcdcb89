/*
 * Input device kind, Keyboard or Joystick; Keyboard is zero, hence the default.
 */
using System;
[Serializable]
public enum InputType
{
    Keyboard = 0,
    Joystick = 1,
}
