/*
 * Defines the five input-group flags and the InputMode enum, whose members carry preset flag sets
 * through InputGroupSettingsAttribute.
 */
using UnityEngine;

[System.Serializable]
public class InputGroupSettings {
    [InputForEnum( typeof(GamePlayAction), true)]
    public bool enableGamePlayActions;
    [InputForEnum(typeof(UIAction))]
    public bool enableUIActions;
    [InputForEnum(typeof(SystemAction))]
    public bool enableSystemActions;
    [InputForEnum(typeof(DebugAction))]
    public bool enableDebugActions;
    [InputForEnum(typeof(GamePlaySystemAction))]
    public bool enableGamePlaySystemActions;

    /// <summary>
    /// Prints the flags alphabetically rather than in declaration order.
    /// </summary>
    public override string ToString() {
        return
            $"Debug:{enableDebugActions}, GamePlay:{enableGamePlayActions}, GamePlaySystem:{enableGamePlaySystemActions}, System:{enableSystemActions}, UI:{enableUIActions}";
    }
}

public enum InputMode {
    /// <summary>
    /// Debug actions are enabled in every mode; None enables nothing else.
    /// </summary>
    [InputGroupSettings( false, false, false, true, false)]
    None,
    /// <summary>
    /// Gameplay is the only preset that enables gameplay-system actions.
    /// </summary>
    [InputGroupSettings( true, false, true, true, true)]
    Gameplay,
    [InputGroupSettings( false, true, true, true, false)]
    Menu,
    [InputGroupSettings( false, true, true, true, false)]
    Overlay,
    [InputGroupSettings( false, true, true, true, false)]
    Pause,
    [InputGroupSettings( false, false, true, true, false)]
    Cutscene,
    
    /// <summary>
    /// SceneSettingsSO.GetInputSettings ignores this preset for Custom and returns its own
    /// inputSettings instead.
    /// </summary>
    [InputGroupSettings( true, true, true, true, false)]
    Custom,
}
