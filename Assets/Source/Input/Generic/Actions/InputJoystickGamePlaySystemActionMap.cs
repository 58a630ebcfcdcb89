/*
 * Serializable binding of one GamePlaySystemAction to either a gamepad button or a stick
 * direction, chosen by inputType; assigned defaults to true and backs both IsEnabled and Assigned.
 */
using System;

[Serializable]
public class InputJoystickGamePlaySystemActionMap : IJoystickActionMap<GamePlaySystemAction>, IActionMap<GamePlaySystemAction>
{
    public bool assigned = true;
    public bool IsEnabled => assigned;
    public bool Assigned => assigned;
    
    public GamePlaySystemAction action;
    public JoystickInputType inputType;
    public ButtonInputMap button;
    public StickInputMap stick;
    public GamePlaySystemAction Action => action;
    public JoystickInputType InputType => inputType;
    public ButtonInputMap Button => button;
    public StickInputMap Stick => stick;
}
