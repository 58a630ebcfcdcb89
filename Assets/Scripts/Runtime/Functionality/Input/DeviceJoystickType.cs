/// <summary>
///     Represents the type of joystick currently in use.
/// </summary>
public enum DeviceJoystickType
{
    /// <summary>
    /// PlayStation is 0, so it is the default for an unset field.
    /// </summary>
    PlayStation,
    Xbox,
    Switch
}
