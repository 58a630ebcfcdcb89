/*
 * Exposes every action group's state by sending each lookup to the compositor registered for that
 * enum type, and polls all input managers on each VContainer tick. Group enabling is read and
 * written by reflection: public bool fields of InputGroupSettings marked with
 * InputForEnumAttribute map to the compositor of the named enum. _compositors and _inputManagers
 * must be filled before the first lookup or Tick, since Get throws for an unregistered enum and
 * Poll walks the manager list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VContainer;
using VContainer.Unity;
using R3;

public partial class ActionInput : IInput, ITickable, IDisposable, IPostInitializable
{
    [Inject] public KeyboardInputManager keyboardInputManager;
    [Inject] public JoystickInputManager joystickInputManager;
    
    private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();
    /// <summary>
    /// Keyed by action enum type; each entry must be a GenericActionCompositor of that same enum,
    /// because Get casts it.
    /// </summary>
    private readonly Dictionary<Type, IGenericActionCompositor> _compositors = new();
    private IReadOnlyList<IInputManager> _inputManagers;

    public Observable<ActionButtonState> AnyInputAction { get; private set;}

    private readonly ReactiveProperty<InputType> _lastInputType = new();
    
    #region IInput Interface Implementation
    
    public ReadOnlyReactiveProperty<ActionButtonState> GetAction<TEnum>(TEnum action) where TEnum : struct, Enum
    {
        return Get(action);
    }
    
    public ReadOnlyReactiveProperty<InputType> LastInputType => _lastInputType;
    
    // Direct indexers for each action type
    public ReadOnlyReactiveProperty<ActionButtonState> this[GamePlayAction a] => Get(a);
    public ReadOnlyReactiveProperty<ActionButtonState> this[UIAction a] => Get(a);
    public ReadOnlyReactiveProperty<ActionButtonState> this[DebugAction a] => Get(a);
    public ReadOnlyReactiveProperty<ActionButtonState> this[SystemAction a] => Get(a);
    
    #endregion
    
    /// <summary>
    /// Finds the compositor by the enum's static type, so a GamePlayAction value uses the entry
    /// keyed typeof(GamePlayAction); an unregistered type throws KeyNotFoundException instead of
    /// returning null.
    /// </summary>
    private ReadOnlyReactiveProperty<ActionButtonState> Get<TEnum>(TEnum action) where TEnum : struct, Enum
    {
        var enumType = typeof(TEnum);
        if (_compositors.TryGetValue(enumType, out var compositor))
        {
            return ((GenericActionCompositor<TEnum>)compositor)[action];
        }
        throw new KeyNotFoundException($"No compositor/recorder registered for enum {enumType.Name}.");
    }

    public void Tick()
    {
        Poll();
    }

    public void Poll()
    {
        foreach (var inputManager in _inputManagers)
        {
            inputManager.Poll();
        }
    }

    public void PollWithForce()
    {
        foreach (var inputManager in _inputManagers)
        {
            inputManager.PollWithForce();
        }
    }

    private void ResetAllStates()
    {
        foreach (var compositor in _compositors.Values)
        {
            compositor.ResetStates();
        }
    }

    /// <summary>
    /// For each public bool field, every InputForEnumAttribute on it applies the field's value to
    /// that enum's compositor; attributes that name unregistered enums are skipped.
    /// </summary>
    public void ApplyCustomSettings(InputGroupSettings settings)
    {
        var settingsType = typeof(InputGroupSettings);
        var flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        
        var boolFields = settingsType.GetFields(flags)
            .Where(f => f.FieldType == typeof(bool));

        foreach (var field in boolFields)
        {
            var value = (bool)field.GetValue(settings);
            
            var attributes = field.GetCustomAttributes(typeof(InputForEnumAttribute), false);
            foreach (InputForEnumAttribute attr in attributes)
            {
                var enumType = attr.EnumType;
                
                if (_compositors.TryGetValue(enumType, out var compositor))
                {
                    // Resetting first clears held states even when the group stays enabled;
                    // disabling also triggers the compositor's own reset.
                    compositor.ResetStates();
                    compositor.IsEnabled.Value = value;

                    // Only a group left enabled whose attribute requests it is force-polled,
                    // through every input manager, for that enum type.
                    if (compositor.IsEnabled.Value && attr.ForcePoll)
                    {
                        foreach (var inputManager in _inputManagers)
                        {
                            inputManager.PollHandlerWithForce(enumType);
                        }
                    }
                }
            }
        }
    }

    public InputGroupSettings GetCurrentSettings()
    {
        // A field with no registered compositor keeps the value it has in a new
        // InputGroupSettings.
        var settings = new InputGroupSettings();
        var settingsType = typeof(InputGroupSettings);
        var flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

        var boolFields = settingsType.GetFields(flags)
            .Where(f => f.FieldType == typeof(bool));

        foreach (var field in boolFields)
        {
            var attributes = field.GetCustomAttributes(typeof(InputForEnumAttribute), false);
            foreach (InputForEnumAttribute attr in attributes)
            {
                var enumType = attr.EnumType;
                
                if (_compositors.TryGetValue(enumType, out var compositor))
                {
                    field.SetValue(settings, compositor.IsEnabled.Value);
                    // A field tied to several enums reports the state of the first registered one,
                    // which can differ from the others.
                    break; // Use the first matching attribute
                }
            }
        }

        return settings;
    }

    public string GetInputGroupsStatus()
    {
        var statusParts = new List<string>();
        
        foreach (var (enumType, compositor) in _compositors)
        {
            // Strips a trailing "Action", so an enabled GamePlayAction gives "GamePlay:True"; the
            // parts are joined with ", " in dictionary order.
            var shortName = enumType.Name.EndsWith("Action") ? 
                enumType.Name.Substring(0, enumType.Name.Length - "Action".Length) : 
                enumType.Name;
                
            var isEnabled = compositor.IsEnabled.Value;
            statusParts.Add($"{shortName}:{isEnabled}");
        }
        return string.Join(", ", statusParts);
    }

    /// <summary>
    /// The shared subscriptions are disposed before the compositors.
    /// </summary>
    public void Dispose()
    {
        _compositeDisposable.Dispose();
        
        foreach (var compositor in _compositors.Values)
        {
            compositor.Dispose();
        }
        
        _lastInputType.Dispose();
    }
}
