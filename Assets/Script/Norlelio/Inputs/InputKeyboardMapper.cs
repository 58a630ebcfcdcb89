/*
 * Asset holding five serialized binding lists, one per action enum. Each list has a read-only
 * property whose name is the enum name plus "Map". Rebuild turns each list into two caches: a
 * KeyCode array indexed by the enum's integer value, and a table from enum member name to that
 * value. GetKeyCode parses a "Type.Member" string, picks that enum's table and array, and returns
 * the bound key. Anything unknown, out of range or unbound yields KeyCode.None.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "InputKeyboardMapper", menuName = "ScriptableObjects/Input/InputKeyboardMapper")]
public class InputKeyboardMapper : ScriptableObject
{
    /// <summary>
    /// Edited in the Inspector; null or disabled entries are dropped when the caches are built.
    /// </summary>
    [SerializeField] private List<InputKeyboardGamePlayActionMap> gamePlayActionMap = new List<InputKeyboardGamePlayActionMap>();
    [SerializeField] private List<InputKeyboardUIActionMap> uiActionMap = new List<InputKeyboardUIActionMap>();
    [SerializeField] private List<InputKeyboardDebugActionMap> debugActionMap = new List<InputKeyboardDebugActionMap>();
    [SerializeField] private List<InputKeyboardSystemActionMap> systemActionMap = new List<InputKeyboardSystemActionMap>();
    [SerializeField] private List<InputKeyboardGamePlaySystemActionMap> gamePlaySystemActionMap = new List<InputKeyboardGamePlaySystemActionMap>();

    /// <summary>
    /// KeyboardInputManager finds these by reflection, e.g. enum UIAction maps to property
    /// UIActionMap.
    /// </summary>
    public IReadOnlyList<InputKeyboardGamePlayActionMap> GamePlayActionMap => gamePlayActionMap;
    public IReadOnlyList<InputKeyboardUIActionMap> UIActionMap => uiActionMap;
    public IReadOnlyList<InputKeyboardDebugActionMap> DebugActionMap => debugActionMap;
    public IReadOnlyList<InputKeyboardSystemActionMap> SystemActionMap => systemActionMap;
    public IReadOnlyList<InputKeyboardGamePlaySystemActionMap> GamePlaySystemActionMap => gamePlaySystemActionMap;

    // Runtime caches (not serialized)
    [NonSerialized] private KeyCode[] _gameplayKeys;
    [NonSerialized] private KeyCode[] _uiKeys;
    [NonSerialized] private KeyCode[] _debugKeys;
    [NonSerialized] private KeyCode[] _systemKeys;
    [NonSerialized] private KeyCode[] _gameplaySystemKeys;

    /// <summary>
    /// Built with an ordinal comparer, so member-name lookups are case-sensitive.
    /// </summary>
    [NonSerialized] private Dictionary<string, int> _gameplayNameToValue;
    [NonSerialized] private Dictionary<string, int> _uiNameToValue;
    [NonSerialized] private Dictionary<string, int> _debugNameToValue;
    [NonSerialized] private Dictionary<string, int> _systemNameToValue;
    [NonSerialized] private Dictionary<string, int> _gameplaySystemNameToValue;

    /// <summary>
    /// The NonSerialized caches are null after loading until this runs.
    /// </summary>
    private void OnEnable()
    {
        // Rebuild cache each time the asset loads
        Rebuild();
    }

    /// <summary>
    /// Dictionaries are built first because BuildKeyArray sizes each array from its dictionary's
    /// largest value. List edits made after loading reach the caches only when Rebuild runs again.
    /// </summary>
    private void Rebuild()
    {
        // Build dictionaries of name→int for each enum
        _gameplayNameToValue = BuildNameToValue<GamePlayAction>();
        _uiNameToValue = BuildNameToValue<UIAction>();
        _debugNameToValue = BuildNameToValue<DebugAction>();
        _systemNameToValue = BuildNameToValue<SystemAction>();
        _gameplaySystemNameToValue = BuildNameToValue<GamePlaySystemAction>();

        // Build arrays of size (max enum value + 1), filled with default KeyCode (0)
        _gameplayKeys = BuildKeyArray<GamePlayAction, InputKeyboardGamePlayActionMap>(
            gamePlayActionMap, _gameplayNameToValue);
        _uiKeys = BuildKeyArray<UIAction, InputKeyboardUIActionMap>(
            uiActionMap, _uiNameToValue);
        _debugKeys = BuildKeyArray<DebugAction, InputKeyboardDebugActionMap>(
            debugActionMap, _debugNameToValue);
        _systemKeys = BuildKeyArray<SystemAction, InputKeyboardSystemActionMap>(
            systemActionMap, _systemNameToValue);
        _gameplaySystemKeys = BuildKeyArray<GamePlaySystemAction, InputKeyboardGamePlaySystemActionMap>(
            gamePlaySystemActionMap, _gameplaySystemNameToValue);
    }

    private static Dictionary<string, int> BuildNameToValue<TEnum>() where TEnum : struct, Enum
    {
        var type = typeof(TEnum);
        var names = Enum.GetNames(type);
        var values = Enum.GetValues(type);
        var dict = new Dictionary<string, int>(names.Length, StringComparer.Ordinal);
        // Enum.GetNames and Enum.GetValues list members in the same order, so index i pairs each
        // name with its own value. Aliased names map to the same int, and Convert.ToInt32 throws
        // for values beyond int range.
        for (int i = 0; i < names.Length; i++)
        {
            // Convert each enum to int
            dict[names[i]] = Convert.ToInt32(values.GetValue(i));
        }
        return dict;
    }

    /// <summary>
    /// Example: values 0, 1 and 4 give maxValue 4 and an array of length 5, with slots 2 and 3 left
    /// None. An enum with no members gives length 0, so every lookup returns None.
    /// </summary>
    private static KeyCode[] BuildKeyArray<TEnum, TMap>(
        List<TMap> list,
        Dictionary<string, int> nameToValue
    )
        where TEnum : struct, Enum
        where TMap : class, IKeyboardActionMap<TEnum>
    {
        // Find maximum enum value to size the array
        int maxValue = -1;
        foreach (var kvp in nameToValue)
        {
            if (kvp.Value > maxValue)
                maxValue = kvp.Value;
        }

        // Allocate array of KeyCode (all default to KeyCode.None = 0)
        var arr = new KeyCode[maxValue + 1];
        for (int i = 0; i < arr.Length; i++)
            arr[i] = KeyCode.None;

        // Fill array from list
        if (list == null)
            return arr;

        for (int i = 0; i < list.Count; i++)
        {
            var entry = list[i];
            if (entry == null || !entry.IsEnabled)
                continue;

            var enumVal = entry.Action;
            // A negative value becomes huge as uint and fails the bounds check below, so that
            // binding is dropped.
            int idx = Convert.ToInt32(enumVal);

            // Only assign if idx is within bounds (should always be true)
            if ((uint)idx < (uint)arr.Length)
                arr[idx] = entry.Key;
            // If there were duplicates, last one wins
        }
        return arr;
    }

    /// <summary>
    /// Only the last two dot-separated segments matter: "A.UIAction.B" gives type "UIAction" and
    /// member "B".
    /// </summary>
    public KeyCode GetKeyCode(string input)
    {
        if (string.IsNullOrEmpty(input))
            return KeyCode.None;

        // Covers calls made before OnEnable has filled the caches.
        if (_gameplayKeys == null)
            Rebuild();

        int lastDot = input.LastIndexOf('.');
        // Rejects input with no dot, a leading dot (lastDot 0) or a trailing dot.
        if (lastDot <= 0 || lastDot >= input.Length - 1)
            return KeyCode.None;

        int secondLastDot = input.LastIndexOf('.', lastDot - 1);
        // With only one dot the type segment starts at index 0, so "UIAction.B" yields type
        // "UIAction".
        secondLastDot = secondLastDot < 0 ? 0 : secondLastDot + 1;

        string typeName = input.Substring(secondLastDot, lastDot - secondLastDot);
        string enumName = input.Substring(lastDot + 1);

        Dictionary<string, int> nameToValueDict;
        KeyCode[] keysArray;

        // Singular and plural type names are both accepted; any other name returns None.
        switch (typeName)
        {
            case "GamePlayActions":
            case "GamePlayAction":
                nameToValueDict = _gameplayNameToValue;
                keysArray = _gameplayKeys;
                break;
            case "UIActions":
            case "UIAction":
                nameToValueDict = _uiNameToValue;
                keysArray = _uiKeys;
                break;
            case "DebugActions":
            case "DebugAction":
                nameToValueDict = _debugNameToValue;
                keysArray = _debugKeys;
                break;
            case "SystemActions":
            case "SystemAction":
                nameToValueDict = _systemNameToValue;
                keysArray = _systemKeys;
                break;
            case "GamePlaySystemActions":
            case "GamePlaySystemAction":
                nameToValueDict = _gameplaySystemNameToValue;
                keysArray = _gameplaySystemKeys;
                break;
            default:
                return KeyCode.None;
        }

        if (!nameToValueDict.TryGetValue(enumName, out int idx))
            return KeyCode.None;

        if ((uint)idx >= (uint)keysArray.Length)
            return KeyCode.None;

        // An action with no enabled binding still holds its initial KeyCode.None here.
        return keysArray[idx];
    }

}
