using R3;
using UnityEngine;

/// <summary>A wall-grip point in a level: where the character holds on (GripPoint) and which way it faces (DirectionPoint);
/// gripPosition follows the point while it moves, so a gripping character keeps snapping to it.</summary>
public class Grip : MonoBehaviour
{
    public Transform gripPoint;
    public Transform directionPoint;
    public ReactiveProperty<Vector3> gripPosition = new();

    public Vector3 GripPoint => gripPoint.position;
    public Vector3 DirectionPoint => directionPoint.position;

    /// <summary>
    /// Set every frame; the property only notifies when the point has actually moved.
    /// </summary>
    private void Update() => gripPosition.Value = GripPoint;
}
