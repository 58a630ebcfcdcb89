/*
 * Serializable binding of one DebugAction to either a gamepad button or a stick direction, chosen
 * by inputType; the assigned flag backs both IsEnabled and Assigned.
 */
using System;

[Serializable]
public class InputJoystickDebugActionMap : IJoystickActionMap<DebugAction>, IActionMap<DebugAction>
{
    public bool assigned = true;
    public bool IsEnabled => assigned;
    public bool Assigned => assigned;

    public DebugAction action;
    public JoystickInputType inputType;
    public ButtonInputMap button;
    public StickInputMap stick;

    public DebugAction Action => action;
    public JoystickInputType InputType => inputType;
    public ButtonInputMap Button => button;
    public StickInputMap Stick => stick;
}
