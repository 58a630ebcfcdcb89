/*
 * Keeps one reactive state per value of an action enum and fills it in two stages. SetFrameState
 * latches presses into a per-frame buffer, and ApplyFrameStates copies that buffer into the
 * observable properties. The Enum overloads let callers that hold only an Enum reach the typed
 * members, and they reject values of other enum types. Applying does not empty the buffer, so
 * ClearFrameStates must run between frames for a released action to return to Up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using R3;

public class GenericActionStateHandler<TAction> : IGenericActionStateHandler where TAction : struct, Enum
{
    private readonly Dictionary<TAction, ReactiveProperty<ActionButtonState>> _actionStates;
    private readonly Dictionary<TAction, ActionButtonState> _frameStates;

    public Type ActionEnumType => typeof(TAction);

    public Observable<ActionButtonState> AnyAction { get; }

    public ReadOnlyReactiveProperty<ActionButtonState> this[TAction action] => _actionStates[action];

    public GenericActionStateHandler()
    {
        var actions = Enum.GetValues(typeof(TAction)).Cast<TAction>().ToArray();
        _actionStates = actions.ToDictionary(a => a, _ => new ReactiveProperty<ActionButtonState>(ActionButtonState.Up));
        _frameStates = actions.ToDictionary(a => a, _ => ActionButtonState.Up);

        AnyAction = _actionStates.Values
            .Select(rp => rp.AsObservable())
            .Merge();
    }

    public ReadOnlyReactiveProperty<ActionButtonState> Get(Enum action)
    {
        if (action is TAction typedAction)
            return this[typedAction];
        throw new ArgumentException($"Action must be of type {typeof(TAction).Name}.", nameof(action));
    }

    public void SetFrameState(TAction action, ActionButtonState state)
    {
        // Latches Down for the frame: once any report is Down, later Up reports leave it Down; for
        // example, Down then Up yields Down.
        _frameStates[action] = (_frameStates[action] == ActionButtonState.Down || state == ActionButtonState.Down)
            ? ActionButtonState.Down
            : ActionButtonState.Up;
    }

    public void SetFrameState(Enum action, ActionButtonState state)
    {
        if (action is TAction typedAction)
            SetFrameState(typedAction, state);
        else
            throw new ArgumentException($"Action must be of type {typeof(TAction).Name}.", nameof(action));
    }

    /// <summary>
    /// With forceNotify, subscribers hear every action's value even when it did not change.
    /// </summary>
    public void ApplyFrameStates(bool forceNotify = false)
    {
        // Iterates a snapshot, so a subscriber that calls SetFrameState during a notification does
        // not alter the dictionary being enumerated.
        foreach (var (action, state) in _frameStates.ToArray())
        {
            UpdateState(action, state, forceNotify);
        }
    }

    public void ClearFrameStates()
    {
        foreach (var key in _frameStates.Keys.ToArray())
        {
            _frameStates[key] = ActionButtonState.Up;
        }
    }

    /// <summary>
    /// Unlike ClearFrameStates, this also drops the observable states to Up, which notifies
    /// subscribers of any action that was Down.
    /// </summary>
    public void ResetStates()
    {
        foreach (var state in _actionStates.Values)
        {
            state.Value = ActionButtonState.Up;
        }

        foreach (var key in _frameStates.Keys.ToArray())
        {
            _frameStates[key] = ActionButtonState.Up;
        }
    }

    public void Dispose()
    {
        foreach (var state in _actionStates.Values)
        {
            state.Dispose();
        }
        _actionStates.Clear();
        _frameStates.Clear();
    }

    /// <summary>
    /// Example with the property at Up: newState Up without force returns early; with force, the
    /// assignment does not notify, so ForceNotify emits Up once; newState Down notifies through the
    /// assignment alone.
    /// </summary>
    private void UpdateState(TAction action, ActionButtonState newState, bool forceNotify)
    {
        var stateProperty = _actionStates[action];
        if (!forceNotify && stateProperty.Value == newState)
            return;

        bool changed = stateProperty.Value != newState;
        stateProperty.Value = newState;
        if (forceNotify && !changed) // a new value already notifies
            stateProperty.ForceNotify();
    }
}
