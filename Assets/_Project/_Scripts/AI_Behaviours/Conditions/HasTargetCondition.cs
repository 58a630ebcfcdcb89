using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

/// <summary>
/// Condition that checks if the AI has a target.
/// </summary>
public class HasTargetCondition : BaseCondition
{
    protected override string Name { get; } = "Has Target";

    public override TaskStatus OnUpdate()
    {
        // Only a null target fails; its distance and state are not checked.
        if (CharacterStateData.target.Value == null)
            return TaskStatus.Failure;

        return TaskStatus.Success;
    }
}
