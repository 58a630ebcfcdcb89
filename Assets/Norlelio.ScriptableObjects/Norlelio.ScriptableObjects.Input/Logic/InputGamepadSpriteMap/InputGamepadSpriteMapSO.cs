/*
 * Turns an action path such as "GamePlayActions.Jump", a GamepadButton, a custom button or a stick
 * direction into a sprite name for one gamepad layout. Five serialized lists, one per action
 * group, are flattened into fixed-size string arrays indexed by button slot or stick combination.
 * Merged "any" arrays are built from those, with later groups overwriting earlier ones. Lookups
 * try the named group's array first, fall back to the merged array, and return the string "Error"
 * when neither has a sprite. Caches are built in OnEnable or lazily on the first lookup, so list
 * edits made afterward are not seen until RebuildCaches runs again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem.LowLevel;
using GamepadButton = UnityEngine.InputSystem.LowLevel.GamepadButton;
using Logger = global::_Logger;

[CreateAssetMenu(
    fileName = "InputGamepadSpriteMap",
    menuName = "ScriptableObjects/Input/InputGamepadSpriteMap")]
public class InputGamepadSpriteMapSO : ScriptableObject
{
    /// <summary>
    /// Used only by the string overload of FindSpriteName; when it is unassigned, that overload's
    /// KeyCode stays None, so every string lookup logs and returns Error.
    /// </summary>
    [Header("Optional: resolves \"GamePlayActions.Jump\" -> GamepadButton/Stick")]
    [SerializeField]
    private InputJoystickMapper joystickMapper;

    /// <summary>
    /// Each list is one action group; entries with an empty spriteName are ignored, and when two
    /// entries in one list target the same slot the later one wins.
    /// </summary>
    [Header("Gamepad Button Sprite Maps")]
    public List<InputGamepadButtonSpriteMap> DebugButtons = new List<InputGamepadButtonSpriteMap>();
    public List<InputGamepadButtonSpriteMap> GamePlayButtons = new List<InputGamepadButtonSpriteMap>();
    public List<InputGamepadButtonSpriteMap> GamePlaySystemButtons = new List<InputGamepadButtonSpriteMap>();
    public List<InputGamepadButtonSpriteMap> SystemButtons = new List<InputGamepadButtonSpriteMap>();
    public List<InputGamepadButtonSpriteMap> UIButtons = new List<InputGamepadButtonSpriteMap>();

    [Header("Gamepad Stick Sprite Maps")]
    public List<InputGamepadStickSpriteMap> DebugSticks = new List<InputGamepadStickSpriteMap>();
    public List<InputGamepadStickSpriteMap> GamePlaySticks = new List<InputGamepadStickSpriteMap>();
    public List<InputGamepadStickSpriteMap> GamePlaySystemSticks = new List<InputGamepadStickSpriteMap>();
    public List<InputGamepadStickSpriteMap> SystemSticks = new List<InputGamepadStickSpriteMap>();
    public List<InputGamepadStickSpriteMap> UISticks = new List<InputGamepadStickSpriteMap>();

    // ------------- caches -------------
    string[] _debugButtons, _gameplayButtons, _gameplaySystemButtons, _systemButtons, _uiButtons;
    /// <summary>
    /// Per-group arrays of length MaxCustomButton, filled only from entries whose useCustomButton
    /// flag is set; those entries never reach the regular button arrays.
    /// </summary>
    string[] _debugCustomButtons, _gameplayCustomButtons, _gameplaySystemCustomButtons, _systemCustomButtons, _uiCustomButtons;
    string[] _debugSticks, _gameplaySticks, _gameplaySystemSticks, _systemSticks, _uiSticks;
    /// <summary>
    /// Union of all groups per slot, read when the requested group is unknown or has no sprite for
    /// that slot.
    /// </summary>
    string[] _anyButtons, _anyCustomButtons, _anySticks;

    const string Error = "Error";

    /// <summary>
    /// Covers slots 0 to 15 from GamepadButtonToArrayIndex and indices 0 to 19 from
    /// GamepadButtonKeyCodeToIndex, so every JoystickButton KeyCode has a slot.
    /// </summary>
    const int MaxGamepadButton = 20;
    const int MaxCustomButton = 5;
    // Stick (2) * StickDirection (4)
    const int MaxStickCombinations = 8;

    /// <summary>
    /// Unity calls this when the asset is loaded or enabled, so the caches are normally ready
    /// before the first lookup.
    /// </summary>
    void OnEnable() => RebuildCaches();

    /// <summary>
    /// Group arrays must exist before the merges below read them. Merge order sets precedence: if
    /// Debug maps South to "a" and UI maps South to "b", slot 0 of _anyButtons ends as "b".
    /// </summary>
    void RebuildCaches()
    {
        _debugButtons = BuildButtonIndex(DebugButtons, out _debugCustomButtons);
        _gameplayButtons = BuildButtonIndex(GamePlayButtons, out _gameplayCustomButtons);
        _gameplaySystemButtons = BuildButtonIndex(GamePlaySystemButtons, out _gameplaySystemCustomButtons);
        _systemButtons = BuildButtonIndex(SystemButtons, out _systemCustomButtons);
        _uiButtons = BuildButtonIndex(UIButtons, out _uiCustomButtons);

        _debugSticks = BuildStickIndex(DebugSticks);
        _gameplaySticks = BuildStickIndex(GamePlaySticks);
        _gameplaySystemSticks = BuildStickIndex(GamePlaySystemSticks);
        _systemSticks = BuildStickIndex(SystemSticks);
        _uiSticks = BuildStickIndex(UISticks);

        _anyButtons = new string[MaxGamepadButton];
        MergeInto(_anyButtons, _debugButtons);
        MergeInto(_anyButtons, _gameplayButtons);
        MergeInto(_anyButtons, _gameplaySystemButtons);
        MergeInto(_anyButtons, _systemButtons);
        MergeInto(_anyButtons, _uiButtons);

        _anyCustomButtons = new string[MaxCustomButton];
        MergeInto(_anyCustomButtons, _debugCustomButtons);
        MergeInto(_anyCustomButtons, _gameplayCustomButtons);
        MergeInto(_anyCustomButtons, _gameplaySystemCustomButtons);
        MergeInto(_anyCustomButtons, _systemCustomButtons);
        MergeInto(_anyCustomButtons, _uiCustomButtons);

        _anySticks = new string[MaxStickCombinations];
        MergeInto(_anySticks, _debugSticks);
        MergeInto(_anySticks, _gameplaySticks);
        MergeInto(_anySticks, _gameplaySystemSticks);
        MergeInto(_anySticks, _systemSticks);
        MergeInto(_anySticks, _uiSticks);
    }

    /// <summary>
    /// Always allocates both arrays, even for a null list, so a known group name never yields a
    /// null button or custom array.
    /// </summary>
    static string[] BuildButtonIndex(
        List<InputGamepadButtonSpriteMap> list,
        out string[] customButtons)
    {
        // Maps any button the user mapped regardless of originating device type
        string[] result = new string[MaxGamepadButton];
        customButtons = new string[MaxCustomButton];
        if (list == null) return result;

        for (int i = 0; i < list.Count; i++)
        {
            InputGamepadButtonSpriteMap m = list[i];
            if (string.IsNullOrEmpty(m.spriteName)) continue;

            if (m.useCustomButton)
            {
                int idx = CustomGamepadButtonToArrayIndex(m.customButton);
                // The unsigned cast turns -1 into a huge value, so one comparison drops both
                // unmapped buttons and out-of-range slots.
                if ((uint)idx < (uint)customButtons.Length)
                    customButtons[idx] = m.spriteName;
            }
            else
            {
                int idx = GamepadButtonToArrayIndex(m.button);
                if ((uint)idx < (uint)result.Length)
                    result[idx] = m.spriteName;
            }
        }

        return result;
    }

    /// <summary>
    /// None and any value without a case give -1, which every caller rejects through its unsigned
    /// bounds check.
    /// </summary>
    static int CustomGamepadButtonToArrayIndex(CustomGamepadButton button)
    {
        switch (button)
        {
            case CustomGamepadButton.None: return -1;
            case CustomGamepadButton.PlayStationTouchpadButton: return 0;
            default: return -1;
        }
    }

    /// <summary>
    /// Please do not ever fucking touch this shit function. Thank you.
    /// </summary>
    static int GamepadButtonToArrayIndex(GamepadButton button)
    {
        // These numbers are the slot layout shared by every button cache; for example LeftTrigger
        // goes to slot 14, and unlisted buttons give -1.
        switch (button)
        {
            case GamepadButton.South: return 0;
            case GamepadButton.East: return 1;
            case GamepadButton.West: return 2;
            case GamepadButton.North: return 3;
            case GamepadButton.LeftShoulder: return 4;
            case GamepadButton.RightShoulder: return 5;
            case GamepadButton.Select: return 6;
            case GamepadButton.Start: return 7;
            case GamepadButton.LeftStick: return 8;
            case GamepadButton.RightStick: return 9;
            case GamepadButton.DpadUp: return 10;
            case GamepadButton.DpadDown: return 11;
            case GamepadButton.DpadLeft: return 12;
            case GamepadButton.DpadRight: return 13;
            case GamepadButton.LeftTrigger: return 14;
            case GamepadButton.RightTrigger: return 15;
            default: return -1;
        }
    }

    static string[] BuildStickIndex(List<InputGamepadStickSpriteMap> list)
    {
        string[] result = new string[MaxStickCombinations];
        if (list == null) return result;

        for (int i = 0; i < list.Count; i++)
        {
            InputGamepadStickSpriteMap m = list[i];
            if (string.IsNullOrEmpty(m.spriteName)) continue;

            // For example a stick value of 1 and a direction value of 2 give 1 * 4 + 2 = 6; a
            // result outside the array is dropped by the check below.
            int idx = StickToIndex(m.stick, m.direction);
            if ((uint)idx < (uint)result.Length)
                result[idx] = m.spriteName;
        }

        return result;
    }

    // Stick * 4 + StickDirection, gives 0 to 7
    static int StickToIndex(Stick stick, StickDirection direction)
        => (int)stick * 4 + (int)direction;

    /// <summary>
    /// Copies only non-empty entries, so a group without a sprite for a slot keeps whatever an
    /// earlier group put there; Math.Min guards against arrays of different lengths.
    /// </summary>
    static void MergeInto(string[] dst, string[] src)
    {
        if (src == null) return;
        int n = Math.Min(dst.Length, src.Length);
        for (int i = 0; i < n; i++)
            if (!string.IsNullOrEmpty(src[i]))
                dst[i] = src[i];
    }

    // -------------------------------------------------------------
    // Public lookups
    // -------------------------------------------------------------

    // Main entry: "GamePlayActions.Jump" is thing to pass
    public string FindSpriteName(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            Logger.LogError("Error from here");
            return Error;
        }

        // Checking one array stands for all caches, because RebuildCaches assigns them together.
        if (_anyButtons == null) RebuildCaches();

        int lastDot = input.LastIndexOf('.');
        // Rejects input with no dot, a leading dot such as ".Jump", or a trailing dot such as
        // "UIActions.", since each leaves no group or no action name.
        if (lastDot <= 0 || lastDot >= input.Length - 1)
        {
            Logger.LogError("Error from here");
            return Error;
        }

        // The group is the segment just before the last dot: for "GamePlayActions.Jump" no earlier
        // dot exists, so groupStart becomes 0 and group is "GamePlayActions"; for
        // "Root.UIActions.Submit" it starts after the first dot, giving "UIActions".
        int groupStart = input.LastIndexOf('.', lastDot - 1);
        groupStart = groupStart < 0 ? 0 : groupStart + 1;
        string group = input.Substring(groupStart, lastDot - groupStart);

        // The whole input, not only the action name, goes to the mapper; without a mapper the
        // value stays at KeyCode.None.
        KeyCode keyCode = default;
        if (joystickMapper != null)
        {
            keyCode = joystickMapper.GetKeyCode(input);
        }

        if (keyCode == KeyCode.None)
        {
            Logger.LogError("Error from here");
            return Error;
        }

        // Button KeyCodes (330....349) vs Stick direction KeyCodes (350 and up)
        bool isButtonKeyCode = IsButtonKeyCode(keyCode);
        // Any KeyCode outside the JoystickButton range is treated as a stick direction: 356
        // becomes stick index 6, while a KeyCode below 350 gives a negative index that both checks
        // below reject.
        string[] attempt = isButtonKeyCode ? GetButtonArray(group) : GetStickArray(group);
        int idx = isButtonKeyCode ? GamepadButtonKeyCodeToIndex(keyCode) : StickKeyCodeToIndex(keyCode);

        if (attempt != null && (uint)idx < (uint)attempt.Length)
        {
            string s = attempt[idx];
            if (!string.IsNullOrEmpty(s)) return s;
        }

        string[] any = isButtonKeyCode ? _anyButtons : _anySticks;
        if ((uint)idx < (uint)any.Length)
        {
            string s = any[idx];
            if (!string.IsNullOrEmpty(s)) return s;
        }

        Logger.LogError("Error from here");
        return Error;
    }

    /// <summary>
    /// Skips string parsing; when group is null, empty or unknown, only the merged array is
    /// consulted.
    /// </summary>
    public string FindSpriteName(GamepadButton button, string group = null)
    {
        if (_anyButtons == null) RebuildCaches();

        int idx = GamepadButtonToArrayIndex(button);
        if ((uint)idx >= (uint)_anyButtons.Length)
        {
            Logger.LogError("Error from here");
            return Error;
        }

        if (!string.IsNullOrEmpty(group))
        {
            string[] g = GetButtonArray(group);
            if (g != null)
            {
                // No bounds check is needed here: every group button array has the same length as
                // _anyButtons, which idx was just checked against.
                string sg = g[idx];
                if (!string.IsNullOrEmpty(sg)) return sg;
            }
        }

        string s = _anyButtons[idx];
        if (!string.IsNullOrEmpty(s)) return s;

        // Unlike the failures above, a slot with no sprite anywhere returns Error without logging.
        return Error;
    }

    public string FindSpriteName(CustomGamepadButton customButton, string group = null)
    {
        if (_anyCustomButtons == null) RebuildCaches();

        int idx = CustomGamepadButtonToArrayIndex(customButton);
        if ((uint)idx >= (uint)_anyCustomButtons.Length)
        {
            Logger.LogError("Error from here");
            return Error;
        }

        if (!string.IsNullOrEmpty(group))
        {
            string[] g = GetCustomButtonArray(group);
            if (g != null)
            {
                string sg = g[idx];
                if (!string.IsNullOrEmpty(sg)) return sg;
            }
        }

        string s = _anyCustomButtons[idx];
        if (!string.IsNullOrEmpty(s)) return s;

        return Error;
    }

    public string FindSpriteName(Stick stick, StickDirection direction, string group = null)
    {
        if (_anySticks == null) RebuildCaches();

        int idx = StickToIndex(stick, direction);
        if ((uint)idx >= (uint)_anySticks.Length)
        {
            Logger.LogError("Error from here");
            return Error;
        }

        if (!string.IsNullOrEmpty(group))
        {
            string[] g = GetStickArray(group);
            if (g != null)
            {
                string sg = g[idx];
                if (!string.IsNullOrEmpty(sg)) return sg;
            }
        }

        string s = _anySticks[idx];
        if (!string.IsNullOrEmpty(s)) return s;

        return Error;
    }

    /// <summary>
    /// Accepts the plural and singular spelling of each group name; matching is exact and
    /// case-sensitive, and any other value gives null, so callers fall back to the merged arrays.
    /// </summary>
    string[] GetButtonArray(string group)
    {
        switch (group)
        {
            case "DebugActions": case "DebugAction": return _debugButtons;
            case "GamePlayActions": case "GamePlayAction": return _gameplayButtons;
            case "GamePlaySystemActions": case "GamePlaySystemAction": return _gameplaySystemButtons;
            case "SystemActions": case "SystemAction": return _systemButtons;
            case "UIActions": case "UIAction": return _uiButtons;
            default: return null;
        }
    }

    string[] GetCustomButtonArray(string group)
    {
        switch (group)
        {
            case "DebugActions": case "DebugAction": return _debugCustomButtons;
            case "GamePlayActions": case "GamePlayAction": return _gameplayCustomButtons;
            case "GamePlaySystemActions": case "GamePlaySystemAction": return _gameplaySystemCustomButtons;
            case "SystemActions": case "SystemAction": return _systemCustomButtons;
            case "UIActions": case "UIAction": return _uiCustomButtons;
            default: return null;
        }
    }

    string[] GetStickArray(string group)
    {
        switch (group)
        {
            case "DebugActions": case "DebugAction": return _debugSticks;
            case "GamePlayActions": case "GamePlayAction": return _gameplaySticks;
            case "GamePlaySystemActions": case "GamePlaySystemAction": return _gameplaySystemSticks;
            case "SystemActions": case "SystemAction": return _systemSticks;
            case "UIActions": case "UIAction": return _uiSticks;
            default: return null;
        }
    }

    // -------------------------------------------------------------
    // KeyCode helpers
    //
    // Gamepad buttons and stick directions expressed as KeyCodes from 330
    // -------------------------------------------------------------

    // KeyCode.JoystickButton0 (330) .. KeyCode.JoystickButton19 (349)
    static bool IsButtonKeyCode(KeyCode code) => code >= KeyCode.JoystickButton0 && code <= KeyCode.JoystickButton19;

    /// <summary>
    /// Called only after IsButtonKeyCode has confirmed the range, so results run from 0 to 19. The
    /// number indexes the same arrays GamepadButtonToArrayIndex fills, so JoystickButton3 reads
    /// slot 3, where North's sprite is stored.
    /// </summary>
    static int GamepadButtonKeyCodeToIndex(KeyCode code) => (int)code - (int)KeyCode.JoystickButton0;

    // Stick KeyCodes start at 350, offset by Stick * 4 + StickDirection
    static int StickKeyCodeToIndex(KeyCode code) => (int)code - 350;
}
