using System;

/// <summary>Marks an enum as a group of input actions (found by KeyboardInputManager/JoystickInputManager).</summary>
[AttributeUsage(AttributeTargets.Enum)]
public class InputActionAttribute : Attribute
{
}
