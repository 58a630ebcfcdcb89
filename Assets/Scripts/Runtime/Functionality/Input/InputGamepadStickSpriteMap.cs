/*
 * Serializable entry pairing a stick and one direction with a sprite name.
 */
using System;

[Serializable]
public struct InputGamepadStickSpriteMap
{
    public Stick stick;
    public StickDirection direction;
    public string spriteName;
}
