using System;
/// <summary>
/// Button and Stick are both exposed; InputType tells which one applies.
/// </summary>
public interface IJoystickActionMap<TAction> : IActionMap<TAction> where TAction : Enum
{
    /// <summary>Whether the action has been assigned a binding.</summary>
    bool Assigned { get; }

    /// <summary>Whether this maps to a button or a stick.</summary>
    JoystickInputType InputType { get; }

    /// <summary>The button input map.</summary>
    ButtonInputMap Button { get; }

    /// <summary>The stick input map.</summary>
    StickInputMap Stick { get; }
}
