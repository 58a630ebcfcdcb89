/*
 * Glides the object toward one of two scene points, using SmoothDamp each frame. MoveLeft or
 * MoveRight starts the move, and it ends within 0.01 units of the target, where the object snaps
 * to the point and stops. GetPositionData and RestorePosition let other code read the position and
 * apply it again.
 */
using UnityEngine;

public class MoveBetweenPointsWithLimits : MonoBehaviour
{
    [Header("Points")]
    [SerializeField] private Transform leftPoint; 
    [SerializeField] private Transform rightPoint;

    [Header("Movement Settings")]
    [SerializeField] private float moveSpeed = 3f;
    [SerializeField] private float smoothStopTime = 0.5f;

    private Vector3 targetPosition;
    private bool isMoving = false;
    private Vector3 currentVelocity = Vector3.zero;

    private void Update()
    {
        if (!isMoving) return;

        // moveSpeed caps the speed in units per second, and currentVelocity carries SmoothDamp's
        // state from one frame to the next.
        transform.position = Vector3.SmoothDamp(
            transform.position,
            targetPosition,
            ref currentVelocity,
            smoothStopTime,
            moveSpeed
        );

        if (Vector3.Distance(transform.position, targetPosition) < 0.01f)
        {
            transform.position = targetPosition;
            StopMovement();
        }
    }

    public void MoveLeft()
    {
        if (leftPoint == null) return;
        // The point's position is copied now, so moving the point afterwards does not change this
        // target.
        targetPosition = leftPoint.position;
        isMoving = true;
    }

    public void MoveRight()
    {
        if (rightPoint == null) return;
        targetPosition = rightPoint.position;
        isMoving = true;
    }

    public void StopMovement()
    {
        isMoving = false;
        // Zeroing the velocity makes the next move start from rest.
        currentVelocity = Vector3.zero;
    }

    public Vector3 GetPositionData()
    {
        return transform.position;
    }

    public void RestorePosition(Vector3 savedPosition)
    {
        transform.position = savedPosition;
    }
}
