using System;
using R3;
public interface IGenericActionCompositor : IDisposable
{
    /// <summary>
    ///     Resets the state of all actions to their default values.
    /// </summary>
    void ResetStates();

    /// <summary>
    ///     Reactive property that indicates whether actions are enabled.
    /// </summary>
    ReactiveProperty<bool> IsEnabled { get; }

    /// <summary>
    ///     Observable stream of action state changes.
    /// </summary>
    Observable<ActionButtonState> AnyAction { get; }
}
