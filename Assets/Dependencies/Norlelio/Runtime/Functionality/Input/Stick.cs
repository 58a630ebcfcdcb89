/// <summary>
/// Identifies the left or right stick, as used by stick sprite mappings.
/// </summary>
public enum Stick
{
    Left,
    Right
}
