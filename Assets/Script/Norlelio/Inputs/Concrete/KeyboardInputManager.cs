/*
 * Discovers every enum marked with InputActionAttribute in the action assembly and builds three
 * things for each: a GenericActionStateHandler, its keyboard map read from the injected mapper,
 * and a closed GenericKeyboardPoller.PollActions. All three are stored under the enum's type.
 * Poll, PollWithForce and PollHandlerWithForce pass each map and handler to its poller, and do
 * nothing while IsInputEnabled is false. Turning input off resets every handler's states.
 * Initialize must run before polling or GetAction: until then the dictionaries are empty and
 * AnyInputAction is null.
 */
using R3;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VContainer;
using VContainer.Unity;

public class KeyboardInputManager : IInputManager, IDisposable, IInitializable
{
    /// <summary>
    /// Values are GenericActionStateHandler instances created by reflection, which GetAction casts
    /// back to the closed type.
    /// </summary>
    private readonly Dictionary<Type, IGenericActionStateHandler> _handlers = new();
    /// <summary>
    /// Held as object because the map's type differs per enum; it is only passed through to the
    /// poller.
    /// </summary>
    private readonly Dictionary<Type, object> _maps = new();
    private readonly CompositeDisposable _disposables = new();
    /// <summary>
    /// Starts true; setting it false triggers ResetAllStates via the Initialize subscription.
    /// </summary>
    public ReactiveProperty<bool> IsInputEnabled { get; } = new(true);
    [Inject]
    public InputKeyboardMapper keyboardMapper;
    public Observable<ActionButtonState> AnyInputAction
    {
        get; private set;
    }

    /// <summary>
    /// Closed once per enum in Initialize, so polling does not call MakeGenericMethod each frame.
    /// </summary>
    private readonly Dictionary<Type, MethodInfo> _pollActionsClosed = new();

    /// <summary>
    /// The open generic GenericKeyboardPoller.PollActions method, closed per enum type during initialization.
    /// </summary>
    private static readonly MethodInfo _pollActionsOpenGeneric =
        typeof(GenericKeyboardPoller)
            .GetMethods(BindingFlags.Public | BindingFlags.Static)
            .First(m => m.Name == nameof(GenericKeyboardPoller.PollActions)
                        && m.IsGenericMethodDefinition);

    /// <summary>
    /// All three dictionaries get the same keys here, which PollInternal relies on when it indexes
    /// _maps and _pollActionsClosed directly.
    /// </summary>
    public void Initialize()
    {
        foreach (var enumType in EnumExt.AllEnumsWithAttribute<InputActionAttribute>("Assembly-Norlelio.Input.Actions"))
        {
            var handlerType = typeof(GenericActionStateHandler<>).MakeGenericType(enumType);
            // CreateInstance needs a public parameterless constructor on the closed handler type.
            var handler = (IGenericActionStateHandler)Activator.CreateInstance(handlerType);
            _handlers[enumType] = handler;

            // Throws MissingMemberException if the mapper lacks a matching member, which aborts
            // Initialize part way.
            var map = GetKeyboardMapForEnum(keyboardMapper, enumType);
            _maps[enumType] = map;

            _pollActionsClosed[enumType] = _pollActionsOpenGeneric.MakeGenericMethod(enumType);
        }

        // Reset all action states when input is toggled
        IsInputEnabled
            .Where(enabled => !enabled)
            .Subscribe(_ => ResetAllStates())
            .AddTo(_disposables);

        // Falls back to an empty observable when no action enums were found; otherwise a signal
        // from any handler is forwarded.
        AnyInputAction = _handlers.Count == 0 ? Observable.Empty<ActionButtonState>() : Observable.Merge(_handlers.Values.Select(h => h.AnyAction));
    }

    /// <summary>
    /// Finds the keyboard action map on the mapper instance for a particular enum type.
    /// </summary>
    private static object GetKeyboardMapForEnum(InputKeyboardMapper mapper, Type enumType)
    {
        // Compose the expected property or field name
        string baseName = enumType.Name;
        // For DebugAction this gives "DebugActionMap", which InputKeyboardMapper exposes as a
        // public property.
        string propName = $"{baseName}Map";

        var mapperType = mapper.GetType();

        // Try PUBLIC or PRIVATE instance property by exact name
        var prop = mapperType.GetProperty(propName,
            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        // A property that exists but returns null falls through to the field check instead of
        // failing.
        if (prop != null)
        {
            var propValue = prop.GetValue(mapper);
            if (propValue != null)
                return propValue;
        }

        // Try PUBLIC or PRIVATE instance field by exact name
        string fieldName = char.ToLowerInvariant(propName[0]) + propName.Substring(1);
        // For DebugAction the fallback field is "debugActionMap", i.e. the property name with a
        // lower-case first letter.
        var field = mapperType.GetField(fieldName,
            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        if (field != null)
        {
            var fieldValue = field.GetValue(mapper);
            if (fieldValue != null)
                return fieldValue;
        }

        throw new MissingMemberException(
            $"{mapperType.Name} must expose either property '{propName}' " +
            $"or field '{fieldName}' for enum {enumType.Name}."
        );
    }

    public ReadOnlyReactiveProperty<ActionButtonState> GetAction<TEnum>(TEnum action) where TEnum : struct, Enum
    {
        // No handler exists before Initialize or for enums outside the scanned assembly.
        if (!_handlers.TryGetValue(typeof(TEnum), out var handler))
        {
            throw new KeyNotFoundException($"No handler registered for {typeof(TEnum).Name}");
        }

        // The cast holds because Initialize created this handler for exactly TEnum.
        return ((GenericActionStateHandler<TEnum>)handler)[action];
    }

    public void Poll()
    {
        PollInternal(false);
    }

    public void PollWithForce()
    {
        PollInternal(true);
    }

    /// <summary>
    /// Forces one action enum only; types that were never registered are ignored instead of
    /// throwing.
    /// </summary>
    public void PollHandlerWithForce(Type enumType)
    {
        if (!IsInputEnabled.Value)
        {
            return;
        }

        // Retrieve the map object and handler from the dictionaries:
        if (!_maps.TryGetValue(enumType, out var map) ||
            !_handlers.TryGetValue(enumType, out var handler))
        {
            return;
        }

        // PollActions is static, so the target is null; the arguments are map, handler and the
        // force flag.
        _pollActionsClosed[enumType].Invoke(null, new object[] { map, handler, true });
    }

    private void PollInternal(bool force)
    {
        if (!IsInputEnabled.Value)
        {
            return;
        }

        // Call the closed generic helper
        foreach (var enumType in _handlers.Keys)
        {
            // Retrieve the map object and handler from the dictionaries:
            var map = _maps[enumType];
            var handler = _handlers[enumType];

            _pollActionsClosed[enumType].Invoke(null, new object[] { map, handler, force });
        }

        if (force)
        {
            // Logged once per forced poll, after every handler has run.
            _Logger.Log("Forcing keyboard input notifications for all action types", _Logger.LogCategory.DefaultLog, true);
        }
    }

    /// <summary>
    /// The method is found by name at call time; a handler type without a public ResetStates is
    /// skipped by the null check.
    /// </summary>
    private void ResetAllStates()
    {
        foreach (var handler in _handlers.Values)
        {
            // Use reflection to find the ResetStates method
            var handlerType = handler.GetType();
            var resetMethod = handlerType.GetMethod("ResetStates", BindingFlags.Public | BindingFlags.Instance);
            resetMethod?.Invoke(handler, null);
        }
    }

    /// <summary>
    /// The toggle subscription is disposed first, then each handler, then the property itself.
    /// </summary>
    public void Dispose()
    {
        _disposables.Dispose();
        foreach (var handler in _handlers.Values)
        {
            handler?.Dispose();
        }
        IsInputEnabled.Dispose();
    }
}
