/// <summary>
/// Two-state button value; Up is zero, so default(ActionButtonState) is Up.
/// </summary>
public enum ActionButtonState
{
    Up,
    Down
}
