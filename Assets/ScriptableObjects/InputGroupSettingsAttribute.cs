/*
 * Field attribute that builds an InputGroupSettings from five flags; InputModeExtensions reads it
 * back from InputMode enum members through reflection.
 */
using System;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class InputGroupSettingsAttribute:  Attribute {
    public InputGroupSettings InputGroupSettings { get; }

    public InputGroupSettingsAttribute(
        bool GamePlay, bool UI, bool System, bool Debug, bool GamePlaySystem) {
        InputGroupSettings = new InputGroupSettings {
            enableGamePlayActions = GamePlay,
            enableUIActions = UI,
            enableSystemActions = System,
            enableDebugActions = Debug,
            enableGamePlaySystemActions = GamePlaySystem
        };
    }
}
