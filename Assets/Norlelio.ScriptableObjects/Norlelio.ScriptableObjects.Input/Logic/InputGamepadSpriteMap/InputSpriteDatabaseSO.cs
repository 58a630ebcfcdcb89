/*
 * Picks the sprite name for an action path by the most recent input type. Keyboard input goes
 * through a KeyCode mapper into the keyboard map; joystick input goes to the gamepad map chosen by
 * the detected controller family. A missing asset, mapper or device type logs and returns the
 * string "Error".
 */
using UnityEngine;
using Logger = global::_Logger;

[CreateAssetMenu(fileName = "InputSpriteDatabaseSO", menuName = "ScriptableObjects/InputSpriteDatabaseSO")]
public class InputSpriteDatabaseSO : ScriptableObject
{
    /// <summary>
    /// A null map for the active device yields Error instead of a sprite.
    /// </summary>
    [SerializeField]
    public InputSpriteMapSO Keyboard;
    [SerializeField]
    public InputGamepadSpriteMapSO Xbox;
    [SerializeField]
    public InputGamepadSpriteMapSO Playstation;
    [SerializeField]
    public InputGamepadSpriteMapSO Switch;

    // ----------------------------------------------------------------
    public string GetSprite(string text, IInput input, DeviceJoystickTypeWatcher watcher, InputJoystickMapper inputJoystickMapper, InputKeyboardMapper inputKeyboardMapper)
    {
        if (string.IsNullOrEmpty(text))
        {
            Logger.LogError("Error from here");
            return "Error";
        }

        // May be null when text has no dot before its last segment; the keyboard map then skips
        // the group lookup and uses its merged array.
        string group = ExtractGroup(text);

        switch (input.LastInputType.CurrentValue)
        {
            case InputType.Keyboard:
                return GetKeyboardSprite(text, group, inputKeyboardMapper);

            case InputType.Joystick:
                return GetGamepadSprite(text, group, watcher, inputJoystickMapper);

            default:
                Logger.LogError("Input type not set");
                Logger.LogError("Error from here");
                return "Error";
        }
    }

    /// <summary>
    /// Resolves the KeyCode with the mapper passed in, not the keyboard map's own, then calls the
    /// KeyCode overload so the map does no string parsing.
    /// </summary>
    string GetKeyboardSprite(string text, string group, InputKeyboardMapper inputKeyboardMapper)
    {
        if (Keyboard == null)
        {
            Logger.LogError("Error from here");
            return "Error";
        }

        KeyCode keyCode = inputKeyboardMapper != null
            ? inputKeyboardMapper.GetKeyCode(text)
            : KeyCode.None;

        if (keyCode == KeyCode.None)
        {
            Logger.LogError("Error from here");
            return "Error";
        }

        return Keyboard.FindSpriteName(keyCode, group);
    }

    string GetGamepadSprite(string text, string group, DeviceJoystickTypeWatcher watcher, InputJoystickMapper inputJoystickMapper)
    {
        if (inputJoystickMapper == null)
        {
            Logger.LogError("Error from here");
            return "Error";
        }

        // The watcher's stored value is tried first; detection runs only when it is still null.
        DeviceJoystickType? t = watcher.CurrentDeviceType.Value;
        if (t == null)
        {
            t = watcher.DetectCurrentDeviceType();
        }

        if (t == null)
        {
            Logger.LogError("Device type not set");
            Logger.LogError("Error from here");
            return "Error";
        }

        InputGamepadSpriteMapSO gamepad;
        switch (t)
        {
            case DeviceJoystickType.PlayStation:
                gamepad = Playstation;
                break;
            case DeviceJoystickType.Xbox:
                gamepad = Xbox;
                break;
            case DeviceJoystickType.Switch:
                gamepad = Switch;
                break;
            default:
                gamepad = null;
                break;
        }

        if (gamepad == null)
        {
            Logger.LogError("Error from here");
            return "Error";
        }

        // Only text is passed: the gamepad map parses the group itself and resolves the action
        // through its own serialized mapper rather than inputJoystickMapper.
        return gamepad.FindSpriteName(text);
    }

    /// <summary>
    /// Returns the segment before the last dot, so "GamePlayActions.Jump" gives "GamePlayActions".
    /// Unlike the maps' parsers, a trailing dot is allowed, so "UIActions." gives "UIActions".
    /// </summary>
    static string ExtractGroup(string text)
    {
        int lastDot = text.LastIndexOf('.');
        if (lastDot <= 0) return null;
        int groupStart = text.LastIndexOf('.', lastDot - 1);
        groupStart = groupStart < 0 ? 0 : groupStart + 1;
        return text.Substring(groupStart, lastDot - groupStart);
    }
}
