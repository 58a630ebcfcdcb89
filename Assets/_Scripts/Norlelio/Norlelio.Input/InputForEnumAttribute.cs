using System;

/// <summary>Ties a bool of InputGroupSettings to the action group (enum) it enables.</summary>
[AttributeUsage(AttributeTargets.Field)]
public class InputForEnumAttribute : Attribute
{
    public Type EnumType { get; }
    public bool ForcePoll { get; }

    public InputForEnumAttribute(Type enumType, bool forcePoll = false)
    {
        EnumType = enumType;
        ForcePoll = forcePoll;
    }
}
