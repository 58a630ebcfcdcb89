using System;
using R3;

public interface IGenericActionStateHandler : IDisposable
{
    /// <summary>
    ///     The enum type this handler manages.
    /// </summary>
    Type ActionEnumType { get; }

    /// <summary>
    ///     Observable that emits whenever any action state changes.
    /// </summary>
    Observable<ActionButtonState> AnyAction { get; }

    /// <summary>
    ///     Gets the state of a specific action.
    /// </summary>
    /// <param name="action">The action enum to query.</param>
    /// <returns>Reactive actionState property for the queried action.</returns>
    ReadOnlyReactiveProperty<ActionButtonState> Get(Enum action);

    /// <summary>
    ///     Resets all action states to their default inactive value.
    /// </summary>
    void ResetStates();

    /// <summary>
    ///     Stages a frame state for the specified action.
    /// </summary>
    /// <param name="action">The action enum value.</param>
    /// <param name="state">The raw input state.</param>
    void SetFrameState(Enum action, ActionButtonState state);

    /// <summary>
    ///     Applies all staged frame states to the reactive properties.
    /// </summary>
    /// <param name="forceNotify">
    ///     If true, notifications fire for all properties that were staged,
    ///     regardless of whether the value changed.
    /// </param>
    void ApplyFrameStates(bool forceNotify = false);

    /// <summary>
    ///     Clears all staged frame states without modifying ReactiveProperty values.
    /// </summary>
    void ClearFrameStates();
}
