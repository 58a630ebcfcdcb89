/*
 * Forwards gameplay and debug action lookups and per-frame polling to the injected global input,
 * and keeps no state of its own.
 */
using R3;
using VContainer;

public class CharacterInput : ICharacterInput
{
    [Inject]
    public IInput GlobalInput;
    public ReadOnlyReactiveProperty<ActionButtonState> this[GamePlayAction action] => GlobalInput.GetAction(action);
    public ReadOnlyReactiveProperty<ActionButtonState> this[DebugAction action] => GlobalInput.GetAction(action);
    
    public void Poll()
    {
        GlobalInput.Poll();
    }
}
