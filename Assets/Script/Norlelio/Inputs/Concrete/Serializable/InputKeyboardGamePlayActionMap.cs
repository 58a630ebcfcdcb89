/*
 * Serializable GamePlayAction binding, skipped by InputKeyboardMapper when isEnabled is false.
 */
using System;
using UnityEngine;

[Serializable]
public class InputKeyboardGamePlayActionMap : IKeyboardActionMap<GamePlayAction>
{
    public GamePlayAction action;
    public KeyCode key;

    public bool isEnabled = true;

    public bool IsEnabled => isEnabled;
    public GamePlayAction Action => action;
    public KeyCode Key => key;
}
