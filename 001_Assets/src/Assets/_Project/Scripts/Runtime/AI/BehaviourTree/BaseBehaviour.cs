using BehaviorDesigner.Runtime.Tasks;
using VContainer;

/// <summary>The base of the character's behaviour-tree tasks: its name, the character's state machine and logger
/// (injected from the character's scope).</summary>
public abstract class BaseBehaviour : Action
{
    [Inject] public CharacterStateMachine CharacterStateMachine;
    [Inject] public LoggerWithCategory Logger;

    protected abstract string Name { get; }
}
