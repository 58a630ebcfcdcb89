/*
 * Condition that succeeds with probability currentChance. That chance resets to baseChance on
 * awake, on start and after any failure, and it shrinks after each success.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Random = UnityEngine.Random;
using TooltipAttribute = BehaviorDesigner.Runtime.Tasks.TooltipAttribute;

public class RandomChance : Conditional
{
    [Tooltip("Base chance of success (0 to 1)")]
    public float baseChance = 0.5f;

    [Tooltip("Decay factor for chance after a success (0 to 1)")]
    public float decayFactor = 0.1f;

    public float currentChance;

    public override void OnAwake()
    {
        currentChance = baseChance;
    }
    
    public override void OnStart()
    {
        currentChance = baseChance;
    }

    public override TaskStatus OnUpdate()
    {
        var success = Random.Range(0f, 1f) <= currentChance;

        if (success)
        {
            // With baseChance 0.5 and decayFactor 0.1, a success drops the chance to 0.05 and a
            // second success drops it to 0.01 by the floor below.
            currentChance *= decayFactor;
            currentChance = Mathf.Max(currentChance, 0.01f); // Minimum limit of 0.01
        }
        else
        {
            currentChance = baseChance;
        }

        if (!success)
            return TaskStatus.Failure;
        
        return TaskStatus.Success;
    }
}
