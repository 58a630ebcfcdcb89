using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

/// <summary>
/// Condition that checks if the AI is currently in an attack state.
/// </summary>
public class IsCurrentBehaviourAttack : BaseCondition
{
    protected override string Name { get; } = "Is Current Behaviour Attack";

    public override TaskStatus OnUpdate()
    {
        // The attack test is CharacterStateData's; success means the current state counts as
        // attacking there.
        if (!CharacterStateData.isCurrentStateAttacking())
            return TaskStatus.Failure;

        return TaskStatus.Success;
    }
}
