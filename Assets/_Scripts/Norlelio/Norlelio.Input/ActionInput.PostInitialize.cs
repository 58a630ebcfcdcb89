using System;
using System.Linq;
using R3;

public partial class ActionInput
{
    /// <summary>After the managers' Initialize: one compositor per action group over both managers.</summary>
    public void PostInitialize()
    {
        _inputManagers = new IInputManager[] { keyboardInputManager, joystickInputManager };

        foreach (var enumType in EnumExt.AllEnumsWithAttribute<InputActionAttribute>("Assembly-Norlelio.Input.Actions"))
        {
            var compositorType = typeof(GenericActionCompositor<>).MakeGenericType(enumType);
            _compositors[enumType] = (IGenericActionCompositor)Activator.CreateInstance(compositorType, _inputManagers);
        }

        AnyInputAction = Observable.Merge(_compositors.Values.Select(c => c.AnyAction));

        keyboardInputManager.AnyInputAction
            .Where(state => state == ActionButtonState.Down)
            .Subscribe(_ => _lastInputType.Value = InputType.Keyboard)
            .AddTo(_compositeDisposable);
        joystickInputManager.AnyInputAction
            .Where(state => state == ActionButtonState.Down)
            .Subscribe(_ => _lastInputType.Value = InputType.Joystick)
            .AddTo(_compositeDisposable);
    }
}
