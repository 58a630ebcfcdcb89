using System;
using R3;
public interface IInput
{
    /// <summary>
    ///     Gets the reactive state for a specific action.
    /// </summary>
    /// <typeparam name="TEnum">The action enum type.</typeparam>
    /// <param name="action">The action to query.</param>
    /// <returns>Reactive actionState property for the queried action.</returns>
    ReadOnlyReactiveProperty<ActionButtonState> GetAction<TEnum>(TEnum action) where TEnum : struct, Enum;

    /// <summary>
    ///     Reactive property that indicates the last used input type (Keyboard or Joystick).
    /// </summary>
    ReadOnlyReactiveProperty<InputType> LastInputType { get; }

    /// <summary>
    ///     Polls input states.
    /// </summary>
    void Poll();

    /// <summary>
    ///     Applies a custom input settings profile.
    /// </summary>
    void ApplyCustomSettings(InputGroupSettings settings);

    /// <summary>
    ///     Returns the InputGroupSettings representing the current mappings.
    /// </summary>
    InputGroupSettings GetCurrentSettings();

    /// <summary>
    ///     Gets a read-only status string of the input groups.
    /// </summary>
    string GetInputGroupsStatus();
}
