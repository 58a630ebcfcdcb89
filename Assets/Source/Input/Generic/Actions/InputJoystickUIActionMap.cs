/*
 * Serializable binding of one UIAction to either a gamepad button or a stick direction, chosen by
 * inputType; the assigned flag backs both IsEnabled and Assigned.
 */
using System;

[Serializable]
public class InputJoystickUIActionMap : IJoystickActionMap<UIAction>, IActionMap<UIAction>
{
    public bool assigned = true;
    public bool IsEnabled => assigned;
    public bool Assigned => assigned;
    
    public UIAction action;
    public JoystickInputType inputType;
    public ButtonInputMap button;
    public StickInputMap stick;
    public UIAction Action => action;
    public JoystickInputType InputType => inputType;
    public ButtonInputMap Button => button;
    public StickInputMap Stick => stick;
}
