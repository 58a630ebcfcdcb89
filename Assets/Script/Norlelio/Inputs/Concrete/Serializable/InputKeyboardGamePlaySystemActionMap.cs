/*
 * Serializable binding of a GamePlaySystemAction to one KeyCode; disabled entries get no key in
 * the mapper.
 */
using System;
using UnityEngine;

[Serializable]
public class InputKeyboardGamePlaySystemActionMap : IKeyboardActionMap<GamePlaySystemAction>
{
    public GamePlaySystemAction action;
    public KeyCode key;

    public bool isEnabled = true;

    public bool IsEnabled => isEnabled;
    public GamePlaySystemAction Action => action;
    public KeyCode Key => key;
}
