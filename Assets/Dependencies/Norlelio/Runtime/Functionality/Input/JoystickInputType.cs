/// <summary>
/// Tells whether a joystick action binding targets a button or a stick.
/// </summary>
public enum JoystickInputType
{
    Button,
    Stick
}
