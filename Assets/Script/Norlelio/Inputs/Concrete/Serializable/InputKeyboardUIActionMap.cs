/*
 * Serializable UIAction binding; the mapper leaves its action unbound while disabled.
 */
using System;
using UnityEngine;

[Serializable]
public class InputKeyboardUIActionMap : IKeyboardActionMap<UIAction>
{
    public UIAction action;
    public KeyCode key;

    public bool isEnabled = true;

    public bool IsEnabled => isEnabled;
    public UIAction Action => action;
    public KeyCode Key => key;
}
