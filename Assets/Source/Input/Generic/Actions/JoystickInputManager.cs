/*
 * Polls the current gamepad for each action enum type listed at Initialize and exposes each
 * action's state as a read-only reactive property. Initialize creates one
 * GenericActionStateHandler per enum and fetches the matching binding list from the mapper by the
 * property name pattern <EnumName>Map; both are keyed by the enum type. Poll, PollWithForce and
 * PollHandlerWithForce then call GenericJoystickPoller.PollActions through reflection for each
 * type. Setting IsInputEnabled to false resets the handlers' states, and AnyInputAction merges the
 * handlers' AnyAction streams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using R3;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using VContainer;
using VContainer.Unity;

public class JoystickInputManager : IInputManager, IDisposable, IInitializable
{
    public ReactiveProperty<bool> IsInputEnabled { get; } = new(true);
    public Observable<ActionButtonState> AnyInputAction { get; private set; }

    /// <summary>
    /// Must be injected before Initialize runs, which reads its properties by reflection.
    /// </summary>
    [Inject] public InputJoystickMapper JoystickMapper = null!;

    private Gamepad _currentGamepad;
    private readonly Dictionary<Type, IGenericActionStateHandler> _handlers = new();
    private readonly Dictionary<Type, object> _maps = new();
    private readonly CompositeDisposable _disposables = new();
    /// <summary>
    /// Resolved once; closed with MakeGenericMethod per enum type at each poll.
    /// </summary>
    private static readonly MethodInfo _pollActionsOpenGeneric = typeof(GenericJoystickPoller)
        .GetMethods(BindingFlags.Public | BindingFlags.Static)
        .First(m => m.Name == "PollActions" && m.IsGenericMethodDefinition);

    public void Initialize()
    {
        // Map from your action enums to the corresponding per-enum map list on the SO
        var actionTypes = EnumExt.AllEnumsWithAttribute<InputActionAttribute>("Assembly-Norlelio.Input.Actions");
        foreach (var actionType in actionTypes)
        {
            var handlerType = typeof(GenericActionStateHandler<>).MakeGenericType(actionType);
            // Created through reflection because the enum types are known only at run time.
            var handler = (IGenericActionStateHandler)Activator.CreateInstance(handlerType);
            _handlers[actionType] = handler;

            // Property name convention: <EnumName>Map (e.g. GamePlayActionMap, UIActionMap, DebugActionMap, SystemActionMap)
            var propName = actionType.Name + "Map";
            var bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var prop = JoystickMapper.GetType().GetProperty(propName, bindingFlags);
            if (prop is null)
            {
                // A missing property fails the whole initialization instead of leaving that enum
                // without bindings.
                throw new MissingMemberException(
                    $"InputJoystickMapper is missing property '{propName}' for enum {actionType.Name}.");
            }

            var mapListObj = prop.GetValue(JoystickMapper)
                             ?? throw new InvalidOperationException($"{propName} returned null.");

            // Stored as object; at invoke time a list of concrete map classes is accepted as
            // IReadOnlyList of the interface through covariance.
            _maps[actionType] = mapListObj;
        }

        // Clear states when input is disabled
        IsInputEnabled
            .Where(isEnabled => !isEnabled)
            .Subscribe(_ => ResetAllStates())
            .AddTo(_disposables);

        // Assigned only here, so it is null until Initialize has run.
        AnyInputAction = _handlers.Count > 0
            ? Observable.Merge(_handlers.Values.Select(h => h.AnyAction))
            : Observable.Empty<ActionButtonState>();

        InputSystem.onEvent += OnInputEvent;
    }

    public ReadOnlyReactiveProperty<ActionButtonState> GetAction<TEnum>(TEnum action) where TEnum : struct, Enum
    {
        if (!_handlers.TryGetValue(typeof(TEnum), out var handlerObj))
        {
            throw new KeyNotFoundException($"No handler registered for {typeof(TEnum).Name}");
        }

        // The cast holds because Initialize creates the handler for a type with that same type
        // argument.
        return ((GenericActionStateHandler<TEnum>)handlerObj)[action];
    }

    /// <summary>
    /// Normal poll (change detection)
    /// </summary>
    public void Poll() => PollInternal(force: false);

    /// <summary>
    /// One-time force publish (UI refresh), still uses the same polling/state logic
    /// </summary>
    public void PollWithForce() => PollInternal(force: true);

    public void PollHandlerWithForce(Type enumType)
    {
        _currentGamepad = Gamepad.current;
        // Does nothing when no gamepad is current or input is disabled; enum types without a map
        // or handler also return silently below.
        if (_currentGamepad is null || !IsInputEnabled.Value)
        {
            return;
        }

        if (!_maps.TryGetValue(enumType, out var mapsObj))
        {
            return;
        }
        if (!_handlers.TryGetValue(enumType, out var handlerObj))
        {
            return;
        }

        // All five arguments are passed because MethodInfo.Invoke does not supply the optional
        // forceNotify default.
        _pollActionsOpenGeneric.MakeGenericMethod(enumType).Invoke(null, new object[]
        {
            mapsObj,
            handlerObj,
            _currentGamepad,
            JoystickMapper.DeadZone,
            true
        });
    }


    private void PollInternal(bool force)
    {
        _currentGamepad = Gamepad.current;
        if (_currentGamepad is null || !IsInputEnabled.Value)
        {
            return;
        }

        foreach (var enumType in _handlers.Keys)
        {
            var mapsObj = _maps[enumType];
            var handlerObj = _handlers[enumType];

            // Call the static generic poller via reflection
            _pollActionsOpenGeneric.MakeGenericMethod(enumType).Invoke(null, new object[]
            {
                mapsObj,
                handlerObj,
                _currentGamepad,
                JoystickMapper.DeadZone,
                force
            });
        }
    }

    private void ResetAllStates()
    {
        foreach (var h in _handlers.Values)
        {
            // Handlers without a public ResetStates method are skipped.
            var method = h.GetType().GetMethod("ResetStates", BindingFlags.Instance | BindingFlags.Public);
            method?.Invoke(h, null);
        }
    }

    public void Dispose()
    {
        // The IsInputEnabled subscription is removed before IsInputEnabled itself is disposed at
        // the end.
        _disposables.Dispose();
        InputSystem.onEvent -= OnInputEvent;

        foreach (var h in _handlers.Values)
        {
            h?.Dispose();
        }

        IsInputEnabled.Dispose();
    }

    private void OnInputEvent(InputEventPtr eventPtr, InputDevice device)
    {
        // Only state and delta-state events from gamepads reach the read; the value read from the
        // event is discarded.
        if (!eventPtr.IsA<StateEvent>() && !eventPtr.IsA<DeltaStateEvent>())
        {
            return;
        }

        if (device is not Gamepad gamepad)
        {
            return;
        }

        gamepad.leftStick.ReadValueFromEvent(eventPtr, out _);
    }
}
