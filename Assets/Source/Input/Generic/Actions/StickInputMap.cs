/*
 * Names one direction of one stick for a joystick binding.
 */
using System;

[Serializable]
public class StickInputMap
{
    public Stick stick;
    public StickDirection stickDirection;
}
