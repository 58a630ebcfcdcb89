/*
 * Two indexers expose read-only reactive Up/Down states per gameplay or debug action.
 */
using R3;

public interface ICharacterInput
{
    ReadOnlyReactiveProperty<ActionButtonState> this[GamePlayAction action] { get; }
    ReadOnlyReactiveProperty<ActionButtonState> this[DebugAction action]   { get; }

    void Poll();
}
