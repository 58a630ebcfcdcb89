using System;
using UnityEngine;
/// <summary>
/// Without a struct constraint, System.Enum itself also satisfies TAction.
/// </summary>
public interface IKeyboardActionMap<TAction> : IActionMap<TAction> where TAction : Enum
{
    /// <summary>The keyboard key bound to this action.</summary>
    KeyCode Key { get; }
}
