/*
 * Moves the object along its local Y at moveSpeed per second after MoveUp or MoveDown. It starts
 * paused, pausing keeps the chosen direction for ResumeMovement, and resuming before any direction
 * is set leaves speed 0, so nothing moves.
 */
using UnityEngine;

public class VerticalMover : MonoBehaviour
{
    [SerializeField] private float moveSpeed = 5f;
    private float currentSpeed;
    private bool isPaused = true;

    void Update()
    {
        if (!isPaused && currentSpeed != 0)
        {
            transform.Translate(Vector3.up * currentSpeed * Time.deltaTime);
        }
    }

    // **Методи за контрол**
    public void MoveUp()
    {
        currentSpeed = Mathf.Abs(moveSpeed);
        isPaused = false;
    }

    public void MoveDown()
    {
        currentSpeed = -Mathf.Abs(moveSpeed);
        isPaused = false;
    }

    public void PauseMovement()
    {
        isPaused = true;
    }

    public void ResumeMovement()
    {
        isPaused = false;
    }
}
