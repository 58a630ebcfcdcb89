/*
 * Base for conditions that read injected character state data and show their Name as the node
 * label.
 */
using BehaviorDesigner.Runtime.Tasks;
using VContainer;

public abstract class BaseCondition : Conditional
{
    [Inject]
    public CharacterStateData CharacterStateData;

    protected abstract string Name { get; }

    protected BaseCondition()
    {
        FriendlyName = Name;
    }

    public override void OnAwake()
    {
        FriendlyName = Name;
    }
}
