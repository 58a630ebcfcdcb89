using UnityEngine;

/// <summary>
/// Condition that checks the distance from an AI transform to a certain layer in a specified direction.
/// </summary>
public class FrontDistanceCondition : DirectionDistanceCondition
{
    /// <summary>
    /// Fixes the check to Front, along the transform's positive right axis.
    /// </summary>
    [HideInInspector]
    protected override Direction direction => Direction.Front;
}
