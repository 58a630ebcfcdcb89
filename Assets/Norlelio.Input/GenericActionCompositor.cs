/*
 * Merges one action enum's button states from several input managers into a single reactive state
 * per action. The constructor subscribes to each manager's stream for each action and records that
 * manager's latest state. From those records it computes a composite that is Down while any
 * manager reports Down and the compositor is enabled. Turning IsEnabled off forces every composite
 * back to Up, and Dispose tears down the subscriptions and properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using R3;

public class GenericActionCompositor<TAction> : IGenericActionCompositor where TAction : struct, Enum
{
    private readonly Dictionary<TAction, ReactiveProperty<ActionButtonState>> compositeStates;
    private readonly Dictionary<TAction, CompositeDisposable> actionDisposables;
    /// <summary>
    /// Holds the latest state each manager reported for each action; composites are rebuilt from
    /// it, so releasing one device does not lift a button still held on another.
    /// </summary>
    private readonly Dictionary<TAction, Dictionary<IInputManager, ActionButtonState>> inputManagerStates;

    public ReactiveProperty<bool> IsEnabled { get; }
    public Observable<ActionButtonState> AnyAction { get; }

    public GenericActionCompositor(IReadOnlyList<IInputManager> inputManagers)
    {
        IsEnabled = new ReactiveProperty<bool>(true);

        // Every enum value gets an entry, so the indexer finds every valid TAction; the enum needs
        // at least one value, because First below throws on an empty list.
        var actions = Enum.GetValues(typeof(TAction)).Cast<TAction>().ToList();
        compositeStates = actions.ToDictionary(a => a, _ => new ReactiveProperty<ActionButtonState>(ActionButtonState.Up));
        actionDisposables = actions.ToDictionary(a => a, _ => new CompositeDisposable());
        inputManagerStates = actions.ToDictionary(a => a, _ => new Dictionary<IInputManager, ActionButtonState>());

        var compositeDisposable = new CompositeDisposable();
        foreach (var action in actions)
        {
            foreach (var inputManager in inputManagers)
            {
                inputManagerStates[action][inputManager] = ActionButtonState.Up;

                var stateStream = GetActionObservable(inputManager, action);
                // A manager that returns null for an action is simply left out of that action's
                // composite.
                if (stateStream != null)
                {
                    stateStream
                        .Subscribe(state => UpdateCompositeState(action, inputManager, state))
                        .AddTo(actionDisposables[action]);
                }
            }
        }

        // Only the switch to false acts; after re-enabling, composites stay Up until a manager
        // next reports. The subscription is stored with the first action's disposables, so Dispose
        // releases it with the rest.
        IsEnabled
            .Where(enabled => !enabled)
            .Subscribe(_ => ResetStates())
            .AddTo(compositeDisposable);
        
        // here i just put it in the first action disposable
        actionDisposables[actions.First()].Add(compositeDisposable);

        // Emits whenever any action's composite changes, but does not say which action it was.
        AnyAction = compositeStates.Values
            .Select(rp => rp.AsObservable())
            .Merge();
    }

    public ReadOnlyReactiveProperty<ActionButtonState> this[TAction action] => compositeStates[action];

    public void ResetStates()
    {
        foreach (var state in compositeStates.Values)
        {
            state.Value = ActionButtonState.Up;
        }
    }


    /// <summary>
    /// Example: keyboard Down and joystick Up give Down; when the keyboard then reports Up, no
    /// manager is Down, so the composite becomes Up. While disabled, the per-manager record still
    /// updates but the composite stays Up.
    /// </summary>
    private void UpdateCompositeState(TAction action, IInputManager inputManager, ActionButtonState newState)
    {
        // Update the state for this specific input manager
        inputManagerStates[action][inputManager] = newState;
        
        // Check if any input manager has this action as Down
        var anyManagerActive = inputManagerStates[action].Values.Any(state => state == ActionButtonState.Down);
        
        compositeStates[action].Value = (IsEnabled.Value && anyManagerActive) ? ActionButtonState.Down : ActionButtonState.Up;
    }


    private ReadOnlyReactiveProperty<ActionButtonState> GetActionObservable(IInputManager inputManager, TAction action)
    {
        return inputManager.GetAction(action);
    }

    /// <summary>
    /// Subscriptions are disposed before the properties they write to, and IsEnabled goes last,
    /// after the reset subscription that listens to it.
    /// </summary>
    public void Dispose()
    {
        foreach (var disposable in actionDisposables.Values)
        {
            disposable.Dispose();
        }
        actionDisposables.Clear();
        
        foreach (var rp in compositeStates.Values)
        {
            rp.Dispose();
        }
        compositeStates.Clear();
        
        IsEnabled.Dispose();
    }
}
