using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

/// <summary>
/// Condition that checks if the AI's target is within the configured range.
/// </summary>
public class IsTargetInRangeCondition : BaseCondition
{
    public float range = 10.0f;

    protected override string Name { get; } = "Is Target In Range";

    public override TaskStatus OnUpdate()
    {
        // A null target fails before any distance is measured.
        if (CharacterStateData.target.Value == null)
            return TaskStatus.Failure;
        
        // Calculate the distance between the AI and its target
        float distance = Vector3.Distance(transform.position, CharacterStateData.target.Value.transform.position);
        
        // Return failure if the target is out of range, success if it's within range
        if (distance > range)
            return TaskStatus.Failure;
        
        return TaskStatus.Success;
    }
}
