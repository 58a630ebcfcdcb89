using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using VContainer;

public class IsHealthAboveThresholdCondition : Conditional
{
    [Inject] public CharacterStateData CharacterStateData;
    [Range(0, 1)] [SerializeField] private float healthPercentThreshold;

    public override TaskStatus OnUpdate()
    {
        var health = CharacterStateData.healthComponent;
        var healthPercent = (float)health.currentHealth.Value / (float)health.maxHealth.Value;
        if (!(healthPercent > healthPercentThreshold))
            return TaskStatus.Failure;
        return TaskStatus.Success;
    }
}
