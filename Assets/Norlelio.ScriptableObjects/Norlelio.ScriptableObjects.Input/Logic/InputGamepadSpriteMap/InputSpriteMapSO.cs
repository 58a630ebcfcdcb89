/*
 * Maps keyboard action paths such as "GamePlayActions.Jump", or a KeyCode directly, to a sprite
 * name. Each group's list is flattened into a string array indexed by the KeyCode's integer value,
 * and a merged array collects every group, with later groups winning. Lookups try the named group
 * first, then the merged array, and return "Error" when nothing is found or the input cannot be
 * resolved.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maps from a string that looks like "GamePlayActions.Jump" or "GamePlayAction.Jump" to a specific sprite name
/// </summary>
public class InputSpriteMapSO : ScriptableObject
{
    /// <summary>
    /// When assigned, the string overload hands it the whole input; when null, the final path
    /// segment is parsed as a KeyCode enum name instead.
    /// </summary>
    [Header("Optional: resolves \"GamePlayActions.Jump\" -> KeyCode")]
    [SerializeField]
    private InputKeyboardMapper keyboardMapper;

    /// <summary>
    /// One list per action group; entries with KeyCode.None or an empty sprite name are skipped,
    /// and a later entry for the same key replaces an earlier one.
    /// </summary>
    public List<InputKeyboardGenericSpriteMap> DebugActions = new List<InputKeyboardGenericSpriteMap>();
    public List<InputKeyboardGenericSpriteMap> GamePlayActions = new List<InputKeyboardGenericSpriteMap>();
    public List<InputKeyboardGenericSpriteMap> GamePlaySystemActions = new List<InputKeyboardGenericSpriteMap>();
    public List<InputKeyboardGenericSpriteMap> SystemActions = new List<InputKeyboardGenericSpriteMap>();
    public List<InputKeyboardGenericSpriteMap> UIActions = new List<InputKeyboardGenericSpriteMap>();

    // Per-group arrays sized to cover the highest KeyCode value
    // so the numeric KeyCodes index directly.

    static readonly int KeyCodeArraySize = ComputeKeyCodeArraySize();

    /// <summary>
    /// All six arrays have length KeyCodeArraySize, which lets FindSpriteName(KeyCode) index a
    /// group array after checking only _any.
    /// </summary>
    string[] _debug, _gameplay, _gameplaySystem, _system, _ui, _any;

    const string Error = "Error";

    void OnEnable() => RebuildCaches();

    /// <summary>
    /// Scans the enum rather than fixing a limit, so the arrays cover every defined KeyCode; the +1
    /// makes the largest value a valid index.
    /// </summary>
    static int ComputeKeyCodeArraySize()
    {
        var maximumValue = 0;
        foreach (object value in Enum.GetValues(typeof(KeyCode)))
        {
            var intValue = (int) value;
            if (intValue > maximumValue) maximumValue = intValue;
        }

        return maximumValue + 1;
    }

    /// <summary>
    /// Debug is merged first and UI last, so UI's sprite wins in _any when several groups map the
    /// same key.
    /// </summary>
    void RebuildCaches()
    {
        _debug = BuildIndex(DebugActions);
        _gameplay = BuildIndex(GamePlayActions);
        _gameplaySystem = BuildIndex(GamePlaySystemActions);
        _system = BuildIndex(SystemActions);
        _ui = BuildIndex(UIActions);

        _any = new string[KeyCodeArraySize];
        MergeInto(_any, _debug);
        MergeInto(_any, _gameplay);
        MergeInto(_any, _gameplaySystem);
        MergeInto(_any, _system);
        MergeInto(_any, _ui);
    }

    /// <summary>
    /// A key's integer value is its slot; for example KeyCode.Space (32) writes result[32].
    /// </summary>
    static string[] BuildIndex(List<InputKeyboardGenericSpriteMap> list)
    {
        string[] result = new string[KeyCodeArraySize];
        if (list == null) return result;

        for (int i = 0; i < list.Count; i++)
        {
            var m = list[i];
            if (m.keyCode == KeyCode.None) continue;
            if (string.IsNullOrEmpty(m.spriteName)) continue;

            int idx = (int) m.keyCode;
            if ((uint) idx < (uint) result.Length)
                result[idx] = m.spriteName;
        }

        return result;
    }

    /// <summary>
    /// Empty entries never overwrite, so a group that lacks a key leaves the earlier group's sprite
    /// in place.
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
    // into this method
    public string FindSpriteName(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return Error;
        }

        if (_any == null) RebuildCaches();
        if (keyboardMapper == null) input = input.Replace(".KeyCode.", "."); // "Group.KeyCode.Name": the prefix is no group

        // 1. Peel off ".SuffixPart" w/ Last Dot
        int lastDot = input.LastIndexOf('.');
        // Rejects a missing, leading or trailing dot, as in "Jump", ".Jump" or "UIActions.".
        if (lastDot <= 0 || lastDot >= input.Length - 1)
        {
            return Error;
        }

        // 2. Group = "<start-of-prev-segment-or-0>..lastDot"
        int groupStart = input.LastIndexOf('.', lastDot - 1);
        groupStart = groupStart < 0 ? 0 : groupStart + 1;
        string group = input.Substring(groupStart, lastDot - groupStart);
        // Without a mapper, "GamePlayActions.KeyCode.Space" became "GamePlayActions.Space" above,
        // so group is "GamePlayActions" and key is "Space".
        string key = input.Substring(lastDot + 1); // final segment

        // 3. Resolve final segment to a KeyCode
        KeyCode keyCode = default;
        if (keyboardMapper != null)
        {
            // The mapper gets the whole path, including the group.
            keyCode = keyboardMapper.GetKeyCode(input);
        }
        else
        {
            // Plain enum name
            if (key.StartsWith("KeyCode.", StringComparison.Ordinal))
                key = key.Substring("KeyCode.".Length);
            // Case-sensitive parse of the enum name; on failure keyCode stays None, so
            // "GamePlayActions.Jump" without a mapper ends in Error.
            Enum.TryParse(key, false, out keyCode);
        }

        if (keyCode == KeyCode.None)
        {
            return Error;
        }

        // 4. Look up: group first, falling back to _any union
        int keyIdx = (int) keyCode;
        string[] arr;
        // Same plural and singular group names as the gamepad map; an unknown group leaves arr
        // null and goes to the merged fallback.
        switch (group)
        {
            case "DebugActions":
            case "DebugAction": arr = _debug; break;
            case "GamePlayActions":
            case "GamePlayAction": arr = _gameplay; break;
            case "GamePlaySystemActions":
            case "GamePlaySystemAction": arr = _gameplaySystem; break;
            case "SystemActions":
            case "SystemAction": arr = _system; break;
            case "UIActions":
            case "UIAction": arr = _ui; break;
            default: arr = null; break;
        }

        if (arr != null && (uint) keyIdx < (uint) arr.Length)
        {
            string s = arr[keyIdx];
            if (!string.IsNullOrEmpty(s)) return s;
        }

        if ((uint) keyIdx < (uint) _any.Length)
        {
            string s = _any[keyIdx];
            if (!string.IsNullOrEmpty(s)) return s;
        }

        return Error;
    }

    // -------------------------------------------------------------
    // Direct KeyCode lookups (skip string parsing).
    // -------------------------------------------------------------
    public string FindSpriteName(KeyCode key, string group = null)
    {
        // Builds lazily in case OnEnable has not filled the caches yet.
        if (_any == null) RebuildCaches();

        int idx = (int) key;
        // Any int can be cast to KeyCode, so values outside the array's range are rejected here.
        if ((uint) idx >= (uint) _any.Length)
        {
            return Error;
        }

        if (!string.IsNullOrEmpty(group))
        {
            string[] arr;
            switch (group)
            {
                case "DebugActions":
                case "DebugAction": arr = _debug; break;
                case "GamePlayActions":
                case "GamePlayAction": arr = _gameplay; break;
                case "GamePlaySystemActions":
                case "GamePlaySystemAction": arr = _gameplaySystem; break;
                case "SystemActions":
                case "SystemAction": arr = _system; break;
                case "UIActions":
                case "UIAction": arr = _ui; break;
                default: arr = null; break;
            }

            if (arr != null)
            {
                // No separate bounds check: every group array has _any's length, which idx passed
                // above.
                string s = arr[idx];
                if (!string.IsNullOrEmpty(s)) return s;
            }
        }

        string sAny = _any[idx];
        if (!string.IsNullOrEmpty(sAny)) return sAny;

        return Error;
    }
}
