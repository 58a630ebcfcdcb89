using System;
using R3;
public interface IInputManager
{
    ReadOnlyReactiveProperty<ActionButtonState> GetAction<TEnum>(TEnum action) where TEnum : struct, Enum;

    void Poll();
    void PollWithForce();

    /// <summary>
    ///     Polls a single IInput by enum type, forcing the poll.
    /// </summary>
    void PollHandlerWithForce(Type enumType);
}
