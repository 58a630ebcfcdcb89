using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

/// <summary>
/// Condition that checks the distance from an AI transform to a certain layer in a specified direction.
/// </summary>
public class DirectionDistanceCondition : Conditional
{
    public enum Direction
    {
        Front,
        Back,
        Up,
        Down
    }

    /// <summary>
    /// A negative distance flips the cast to the opposite direction; the ray length is always the
    /// absolute value.
    /// </summary>
    [SerializeField] private float distance = 5f;
    [SerializeField] private Vector3 offset = Vector2.zero;
    [SerializeField] private LayerMask layerMask;
    /// <summary>
    /// With a null or empty list, any hit on layerMask succeeds. Otherwise only the nearest
    /// collider hit is tested, so a closer untagged collider hides a tagged one behind it.
    /// </summary>
    [SerializeField] private List<Tags> tags;

    /// <summary>
    /// Gets the direction to check.
    /// </summary>
    [SerializeField]
    protected virtual Direction direction => Direction.Front;    
    
    /// <summary>
    /// Succeeds only when CheckDirection finds a qualifying hit this frame.
    /// </summary>
    public override TaskStatus OnUpdate()
    {
        if (!CheckDirection())
            return TaskStatus.Failure;

        return TaskStatus.Success;
    }
    
    public override string OnDrawNodeText()
    {
        // Sets the node title, e.g. "Down Distance Condition 5".
        FriendlyName = $"{direction} Distance Condition {distance}";
        return string.Empty;
    }

    // Checks if there's a collision in a given direction and within the specified distance
    private bool CheckDirection()
    {
        // Without a transform the check fails, which also makes the gizmo red.
        if (transform == null)
            return false;

        var rayDirection = GetDirection(); // The direction in which the ray is cast
        var originPosition = transform.position + offset; // The origin position of the raycast
        var rayDistance = distance; // The distance to check for collision

        // Perform the raycast
        if (Physics.Raycast(originPosition, rayDirection * Mathf.Sign(rayDistance), out var hit, Mathf.Abs(rayDistance), layerMask))
        {
            // If there are no tags, return true immediately
            if (tags == null || tags.Count == 0)
                return true;
            
            // Check if the hit object has the expected tag
            foreach (var tag in tags)
                if (hit.collider.CompareTag(tag.Name()))
                    return true;
        }
        // Return false if no collision is detected or the hit object doesn't have the expected tag
        return false;
    }

    /// <summary>
    /// Draws Gizmos for visualizing the raycast.
    /// </summary>
    public override void OnDrawGizmos()
    {
        if (transform == null)
            return;

        // Set the Gizmo color to green if collision is detected, red otherwise
        Gizmos.color = CheckDirection() ? Color.green : Color.red;

        // Uses the same origin and signed length as the cast, so the drawn line matches the
        // checked ray.
        var rayDirection = GetDirection(); // The direction in which the ray is cast
        var originPosition = transform.position + offset; // The origin position of the Gizmo line
        var rayDistance = distance; // The distance of the Gizmo line

        // Draw the ray
        Gizmos.DrawRay(originPosition, rayDirection * rayDistance);
    }

    // Gets the direction vector based on the selected direction enum
    private Vector3 GetDirection()
    {
        // Front and Back use the transform's right axis, not forward.
        return direction switch
        {
            Direction.Back => -transform.right,
            Direction.Front => transform.right,
            Direction.Up => transform.up,
            Direction.Down => -transform.up,
            _ => throw new ArgumentOutOfRangeException()
        };
    }
}
