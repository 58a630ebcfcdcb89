/*
 * Maps an InputMode value to the InputGroupSettings declared on its enum member.
 */
using System.Reflection;

public static class InputModeExtensions {
    public static InputGroupSettings InputGroupSettings(this InputMode mode) {
        // Undefined values such as (InputMode)99 have no matching field and yield null.
        var field = typeof(InputMode).GetField(mode.ToString());
        var attribute = field?.GetCustomAttribute<InputGroupSettingsAttribute>();
        return attribute?.InputGroupSettings;
    }
}
