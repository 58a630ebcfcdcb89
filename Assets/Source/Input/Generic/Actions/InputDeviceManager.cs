/*
 * Logs the input device changes reported by the Input System while the object is alive. Initialize
 * subscribes DeviceChanged to InputSystem.onDeviceChange and Dispose removes it, so the handler
 * fires only between those two calls; Start and the constructor do nothing. Each logged line names
 * the change kind followed by the device's name, short display name and display name.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using VContainer;
using VContainer.Unity;

public class InputDeviceManager : IInitializable, IStartable, System.IDisposable
{
    /// <summary>
    /// Injected by the container; it has to be set before the first device change arrives, since
    /// DeviceChanged dereferences it for every handled change.
    /// </summary>
    [Inject] public LoggerWithCategory Logger;

    public InputDeviceManager()
    {
    }

    public void Initialize()
    {
        InputSystem.onDeviceChange += DeviceChanged;
    }

    public void Start()
    {
    }

    public void DeviceChanged(InputDevice device, InputDeviceChange change)
    {
        // Change kinds not listed here fall through the switch and are not logged.
        switch (change)
        {
            case InputDeviceChange.Added:
                Logger.Log("InputAdded " + device.name + ", " + device.shortDisplayName + ", " + device.displayName);
                break;
            case InputDeviceChange.Removed:
                Logger.Log("InputRemoved " + device.name + ", " + device.shortDisplayName + ", " + device.displayName);
                break;
            case InputDeviceChange.Disconnected:
                Logger.Log("InputDisconnected " + device.name + ", " + device.shortDisplayName + ", " + device.displayName);
                break;
            case InputDeviceChange.Reconnected:
                Logger.Log("InputReconnected " + device.name + ", " + device.shortDisplayName + ", " + device.displayName);
                break;
            case InputDeviceChange.Enabled:
                Logger.Log("InputEnabled " + device.name + ", " + device.shortDisplayName + ", " + device.displayName);
                break;
            case InputDeviceChange.Disabled:
                Logger.Log("InputDisabled " + device.name + ", " + device.shortDisplayName + ", " + device.displayName);
                break;
            case InputDeviceChange.UsageChanged:
                Logger.Log("InputUsageChanged " + device.name + ", " + device.shortDisplayName + ", " + device.displayName);
                break;
            case InputDeviceChange.ConfigurationChanged:
                Logger.Log("InputConfigurationChanged " + device.name + ", " + device.shortDisplayName + ", " + device.displayName);
                break;
            case InputDeviceChange.SoftReset:
                Logger.Log("InputSoftReset " + device.name + ", " + device.shortDisplayName + ", " + device.displayName);
                break;
            case InputDeviceChange.HardReset:
                Logger.Log("InputHardReset " + device.name + ", " + device.shortDisplayName + ", " + device.displayName);
                break;
        }
    }

    public void Dispose()
    {
        // Removing the same method group detaches the delegate added in Initialize, so a disposed
        // instance stops receiving callbacks.
        InputSystem.onDeviceChange -= DeviceChanged;
    }
}
