/*
 * Implements ICharacterInput with no behaviour: both indexers return one shared property holding
 * ActionButtonState.Up, Poll and PlaybackInput do nothing, and RecordInput is only stored.
 */
using R3;
using UnityEngine;

/// <summary>
/// Stand-in character input that reports every action as released.
/// </summary>
public class MockCharacterInput : ICharacterInput
{
    public ReactiveProperty<bool> IsInputEnabled { get; set; } = new ReactiveProperty<bool>(false);
    /// <summary>
    /// Static, so every instance and action shares it and it never changes.
    /// </summary>
    private static readonly ReadOnlyReactiveProperty<ActionButtonState> _emptyAction = new ReactiveProperty<ActionButtonState>(ActionButtonState.Up);

    public ReadOnlyReactiveProperty<ActionButtonState> this[GamePlayAction action] => _emptyAction;
    public ReadOnlyReactiveProperty<ActionButtonState> this[DebugAction action] => _emptyAction;

    public bool RecordInput { get; set; }

    public void Poll()
    {
    }

    public void PlaybackInput()
    {
    }
}
