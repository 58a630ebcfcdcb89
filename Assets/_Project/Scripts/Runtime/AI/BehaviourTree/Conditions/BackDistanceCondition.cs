/*
 * Fixes the inherited directional distance check to the Back direction.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

public class BackDistanceCondition : DirectionDistanceCondition
{
    [HideInInspector]
    protected override Direction direction => Direction.Back;
}
