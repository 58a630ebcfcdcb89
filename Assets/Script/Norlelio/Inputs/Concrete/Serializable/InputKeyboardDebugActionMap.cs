/*
 * Serializable DebugAction binding; InputKeyboardMapper skips it when isEnabled is false or it is
 * null.
 */
using System;
using UnityEngine;

[Serializable]
public class InputKeyboardDebugActionMap : IKeyboardActionMap<DebugAction>
{
    public DebugAction action;
    public KeyCode key;

    public bool isEnabled = true;

    public bool IsEnabled => isEnabled;
    public DebugAction Action => action;
    public KeyCode Key => key;
}
