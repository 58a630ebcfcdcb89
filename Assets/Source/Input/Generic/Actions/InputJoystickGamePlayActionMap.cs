/*
 * Serializable binding of one GamePlayAction to either a gamepad button or a stick direction,
 * chosen by inputType; assigned defaults to true and backs both IsEnabled and Assigned.
 */
using System;

[Serializable]
public class InputJoystickGamePlayActionMap : IJoystickActionMap<GamePlayAction>, IActionMap<GamePlayAction>
{
    public bool assigned = true;
    public bool IsEnabled => assigned;
    public bool Assigned => assigned;
    
    public GamePlayAction action;
    public JoystickInputType inputType;
    public ButtonInputMap button;
    public StickInputMap stick;
    public GamePlayAction Action => action;
    public JoystickInputType InputType => inputType;
    public ButtonInputMap Button => button;
    public StickInputMap Stick => stick;
}
