using R3;
using VContainer.Unity;
using System;

using UnityEngine.InputSystem;

public class DeviceJoystickTypeWatcher : IStartable, IDisposable
{
    private CompositeDisposable _disposable = new();
    
    public ReactiveProperty<DeviceJoystickType?> CurrentDeviceType { get; } = new();
    
    public void Start()
    {
        InputSystem.onDeviceChange += OnInputDeviceChange;
        
        Observable.Interval(TimeSpan.FromSeconds(2))
            .Subscribe(_ => CurrentDeviceType.Value = DetectCurrentDeviceType())
            .AddTo(_disposable);
    }
    
    private void OnInputDeviceChange(InputDevice device, InputDeviceChange change)
    {
        if (device is not Gamepad)
            return;
        
        switch (change)
        {
            case InputDeviceChange.Added:
            case InputDeviceChange.Removed:
            case InputDeviceChange.Disconnected:
            case InputDeviceChange.Reconnected:
                CurrentDeviceType.Value = DetectCurrentDeviceType();
                break;
        }
    }
    
    public DeviceJoystickType? DetectCurrentDeviceType()
    {
        var gamepads = Gamepad.all;
        
        var activeGamepad = Gamepad.current ?? (gamepads.Count > 0 ? gamepads[0] : null);
        
        if (activeGamepad == null)
            return null;

        var deviceName = activeGamepad.name.ToLower();
        
        var descriptionProduct = activeGamepad.description.product?.ToLower() ?? "";
        
        if (deviceName.Contains("playstation") || 
            deviceName.Contains("sony") || 
            deviceName.Contains("dualshock") || 
            deviceName.Contains("dualsense") ||
            descriptionProduct.Contains("playstation") || 
            descriptionProduct.Contains("sony") || 
            descriptionProduct.Contains("dualshock") || 
            descriptionProduct.Contains("dualsense"))
        {
            return DeviceJoystickType.PlayStation;
        }
        
        if (deviceName.Contains("xbox") || 
            deviceName.Contains("microsoft") || 
            deviceName.Contains("windows") ||
            descriptionProduct.Contains("xbox") || 
            descriptionProduct.Contains("microsoft") || 
            descriptionProduct.Contains("windows"))
        {
            return DeviceJoystickType.Xbox;
        }
        
        return DeviceJoystickType.PlayStation;
    }
    
    public void Dispose()
    {
        InputSystem.onDeviceChange -= OnInputDeviceChange;
        _disposable.Dispose();
    }
}
