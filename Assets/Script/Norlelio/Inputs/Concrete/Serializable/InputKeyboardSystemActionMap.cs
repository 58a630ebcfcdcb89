/*
 * Serializable SystemAction binding; InputKeyboardMapper ignores it while isEnabled is false.
 */
using System;
using UnityEngine;

[Serializable]
public class InputKeyboardSystemActionMap : IKeyboardActionMap<SystemAction>
{
    public SystemAction action;
    public KeyCode key;

    public bool isEnabled = true;

    public bool IsEnabled => isEnabled;
    public SystemAction Action => action;
    public KeyCode Key => key;
}
