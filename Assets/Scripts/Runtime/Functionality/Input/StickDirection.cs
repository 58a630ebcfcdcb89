/// <summary>
/// One of four stick directions, combined with a stick in sprite mappings.
/// </summary>
public enum StickDirection
{
    Up,
    Down,
    Left,
    Right
}
