/*
 * Holds the dead zone and per-enum lists of joystick bindings as an asset, and answers which glyph
 * KeyCode represents a named action. Rebuild, run from OnEnable or lazily on first lookup, builds
 * for each enum a name-to-value dictionary and a dense KeyCode array indexed by enum value.
 * GetKeyCode splits a dotted string into a category segment and a value name, picks the matching
 * dictionary and array pair, and indexes the array. Buttons map to JoystickButton key codes, stick
 * directions to computed key codes, and anything unbound to KeyCode.None.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem.LowLevel;

[CreateAssetMenu(fileName = "InputJoystickMapper", menuName = "ScriptableObjects/Input/InputJoystickMapper")]
public class InputJoystickMapper : ScriptableObject
{
    /// <summary>
    /// Exposed as DeadZone and used by the poller as a strict lower bound on d-pad and stick
    /// magnitudes.
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float deadZone = 0.1f;

    [SerializeField] private List<InputJoystickGamePlayActionMap> gamePlayActionMap = new();
    [SerializeField] private List<InputJoystickUIActionMap> uiActionMap = new();
    [SerializeField] private List<InputJoystickDebugActionMap> debugActionMap = new();
    [SerializeField] private List<InputJoystickSystemActionMap> systemActionMap = new();
    [SerializeField] private List<InputJoystickGamePlaySystemActionMap> gamePlaySystemActionMap = new();

    // Fast lookup tables (built lazily or in OnEnable)
    private Dictionary<string, int> _gameplayNameToValue;
    private Dictionary<string, int> _uiNameToValue;
    private Dictionary<string, int> _debugNameToValue;
    private Dictionary<string, int> _systemNameToValue;
    private Dictionary<string, int> _gameplaySystemNameToValue;

    // Value-index -> glyph KeyCode, dense arrays so lookup is simple indexing
    private KeyCode[] _gameplayKeys;
    private KeyCode[] _uiKeys;
    private KeyCode[] _debugKeys;
    private KeyCode[] _systemKeys;
    private KeyCode[] _gameplaySystemKeys;

    public IReadOnlyList<InputJoystickGamePlayActionMap> GamePlayActionMap => gamePlayActionMap;
    public IReadOnlyList<InputJoystickUIActionMap> UIActionMap => uiActionMap;
    public IReadOnlyList<InputJoystickDebugActionMap> DebugActionMap => debugActionMap;
    public IReadOnlyList<InputJoystickSystemActionMap> SystemActionMap => systemActionMap;
    public IReadOnlyList<InputJoystickGamePlaySystemActionMap> GamePlaySystemActionMap =>
        gamePlaySystemActionMap;

    public float DeadZone => deadZone;

    private void OnEnable()
    {
        Rebuild();
    }

    private void Rebuild()
    {
        // Both tables must be rebuilt together; GetKeyCode checks only _gameplayKeys to decide
        // whether a rebuild is needed.
        _gameplayNameToValue = BuildNameToValue<GamePlayAction>();
        _uiNameToValue = BuildNameToValue<UIAction>();
        _debugNameToValue = BuildNameToValue<DebugAction>();
        _systemNameToValue = BuildNameToValue<SystemAction>();
        _gameplaySystemNameToValue = BuildNameToValue<GamePlaySystemAction>()
    ;

        _gameplayKeys = BuildKeyArray<GamePlayAction, InputJoystickGamePlayActionMap>(gamePlayActionMap);
        _uiKeys = BuildKeyArray<UIAction, InputJoystickUIActionMap>(uiActionMap);
        _debugKeys = BuildKeyArray<DebugAction, InputJoystickDebugActionMap>(debugActionMap);
        _systemKeys = BuildKeyArray<SystemAction, InputJoystickSystemActionMap>(systemActionMap);
        _gameplaySystemKeys = BuildKeyArray<GamePlaySystemAction, InputJoystickGamePlaySystemActionMap>(gamePlaySystemActionMap);
    }

    private static Dictionary<string, int> BuildNameToValue<TEnum>()
        where TEnum : struct, Enum
    {
        var type = typeof(TEnum);
        // GetNames and GetValues return entries in the same value order, so index i pairs each
        // name with its value; aliases with equal values each get their own key.
        var names = Enum.GetNames(type);
        var values = Enum.GetValues(type);
        // Ordinal comparison makes lookups case-sensitive, so the value segment must match the
        // enum name exactly.
        var dict = new Dictionary<string, int>(names.Length, StringComparer.Ordinal);
        for (var i = 0; i < names.Length; i++)
        {
            dict[names[i]] = Convert.ToInt32(values.GetValue(i));
        }
        return dict;
    }

    private static KeyCode[] BuildKeyArray<TAction, TMap>(List<TMap> map)
        where TAction : struct, Enum
        where TMap : class, IJoystickActionMap<TAction>
    {
        // Find max enum value to size the array (+1 so index == value is safe).
        var max = -1;
        foreach (TAction v in Enum.GetValues(typeof(TAction)))
        {
            var i = Convert.ToInt32(v);
            if (i > max)
            {
                max = i;
            }
        }

        // Sized so every non-negative enum value is a valid index: an enum with values 0, 1 and 5
        // gives length 6, and an enum with no values gives length 0.
        var keys = new KeyCode[max + 1];

        // Default everything to None. Unbound entries return None.
        for (var i = 0; i < keys.Length; i++)
        {
            keys[i] = KeyCode.None;
        }

        if (map is null)
        {
            return keys;
        }

        // When several entries name the same action, the later one in the list overwrites the
        // earlier key.
        for (var i = 0; i < map.Count; i++)
        {
            var entry = map[i];
            if (entry is null || !entry.Assigned)
            {
                continue;
            }

            var valueIndex = Convert.ToInt32(entry.Action);
            // The unsigned cast rejects negative values and values past the end in one comparison.
            if ((uint)valueIndex >= (uint)keys.Length)
            {
                continue;
            }

            keys[valueIndex] = ToGlyphKey(entry);
        }

        return keys;
    }

    private static KeyCode ToGlyphKey<TAction>(IJoystickActionMap<TAction> m)
        where TAction : struct, Enum
    {
        // An InputType outside Button and Stick yields KeyCode.None.
        return m.InputType switch
        {
            JoystickInputType.Button => MapGamepadButtonToKeyCode(m.Button.button),
            JoystickInputType.Stick => MapStickToVirtualKeyCode(m.Stick.stick, m.Stick.stickDirection),
            _ => KeyCode.None
        };
    }

    /// <summary>
    /// GamepadButton values not listed here map to KeyCode.None.
    /// </summary>
    private static KeyCode MapGamepadButtonToKeyCode(GamepadButton b) => b switch
    {
        GamepadButton.A => KeyCode.JoystickButton0,
        GamepadButton.B => KeyCode.JoystickButton1,
        GamepadButton.X => KeyCode.JoystickButton2,
        GamepadButton.Y => KeyCode.JoystickButton3,

        GamepadButton.LeftShoulder => KeyCode.JoystickButton4,
        GamepadButton.RightShoulder => KeyCode.JoystickButton5,
        GamepadButton.Select => KeyCode.JoystickButton6,
        GamepadButton.Start => KeyCode.JoystickButton7,

        GamepadButton.LeftStick => KeyCode.JoystickButton8,
        GamepadButton.RightStick => KeyCode.JoystickButton9,

        GamepadButton.DpadUp => KeyCode.JoystickButton10,
        GamepadButton.DpadDown => KeyCode.JoystickButton11,
        GamepadButton.DpadLeft => KeyCode.JoystickButton12,
        GamepadButton.DpadRight => KeyCode.JoystickButton13,

        GamepadButton.LeftTrigger => KeyCode.JoystickButton14,
        GamepadButton.RightTrigger => KeyCode.JoystickButton15,

        _ => KeyCode.None
    };

    // Virtual KeyCodes for left/right stick directions.
    private static KeyCode MapStickToVirtualKeyCode(Stick stick, StickDirection dir)
    {
        // Codes are laid out four per stick from 350 upward: stick value 1 with direction value 2
        // gives 350 + 4 + 2 = 356.
        const int baseValue = 350;
        var stickIndex = (int)stick * 4; // 0, 4
        var dirIndex = (int)dir; // 0..3

        return (KeyCode)(baseValue + stickIndex + dirIndex);
    }

    // O(1) hot path.
    public KeyCode GetKeyCode(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return KeyCode.None;
        }

        // Covers lookups made before OnEnable has filled the tables.
        if (_gameplayKeys is null)
        {
            Rebuild();
        }

        var lastDot = input.LastIndexOf('.');
        // Rejects strings with no dot, with the last dot at index 0, or with a trailing dot, since
        // each leaves an empty category or value.
        if (lastDot <= 0 || lastDot >= input.Length - 1)
        {
            return KeyCode.None;
        }

        // Only the segment between the last two dots is the category, so "A.UIAction.Name" gives
        // category UIAction and value Name; with a single dot the category starts at index 0.
        var categoryStart = input.LastIndexOf('.', lastDot - 1);
        categoryStart = categoryStart < 0 ? 0 : categoryStart + 1;

        var categorySegment = input.Substring(categoryStart, lastDot - categoryStart);
        var valueSegment = input.Substring(lastDot + 1);

        Dictionary<string, int> nameToValue;
        KeyCode[] keys;

        // Singular and plural spellings of each category select the same tables; any other
        // category returns None.
        switch (categorySegment)
        {
            case "GamePlayActions":
            case "GamePlayAction":
                nameToValue = _gameplayNameToValue;
                keys = _gameplayKeys;
                break;

            case "UIActions":
            case "UIAction":
                nameToValue = _uiNameToValue;
                keys = _uiKeys;
                break;

            case "DebugActions":
            case "DebugAction":
                nameToValue = _debugNameToValue;
                keys = _debugKeys;
                break;

            case "SystemActions":
            case "SystemAction":
                nameToValue = _systemNameToValue;
                keys = _systemKeys;
                break;

            case "GamePlaySystemActions":
            case "GamePlaySystemAction":
                nameToValue = _gameplaySystemNameToValue;
                keys = _gameplaySystemKeys;
                break;

            default:
                return KeyCode.None;
        }

        // Names not defined in the chosen enum return None.
        if (!nameToValue.TryGetValue(valueSegment, out var idx))
        {
            return KeyCode.None;
        }

        // Safety, in case values shrink at runtime
        if ((uint)idx >= (uint)keys.Length)
        {
            return KeyCode.None;
        }

        // Actions with no assigned binding still hold the None default written by BuildKeyArray.
        return keys[idx];
    }
}
