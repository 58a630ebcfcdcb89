/*
 * Spins the object about its Z axis at rotationSpeed degrees per second, in the direction set by
 * the method called, after an optional startDelay. Pause and resume toggle a flag without losing
 * the speed.
 */
using System.Collections;
using UnityEngine;

public class WheelRotator : MonoBehaviour
{
    [SerializeField] private float rotationSpeed = 100f;
    [SerializeField] private float startDelay; // Изчакване преди начало на завъртането
    private float currentSpeed;
    private bool isPaused = true;

    void Update()
    {
        if (!isPaused && currentSpeed != 0)
        {
            transform.Rotate(Vector3.forward, currentSpeed * Time.deltaTime);
        }
    }

    // **Методи за контрол**
    public void RotateClockwise()
    {
        StartCoroutine(StartRotation(Mathf.Abs(rotationSpeed)));
    }

    public void RotateCounterClockwise()
    {
        StartCoroutine(StartRotation(-Mathf.Abs(rotationSpeed)));
    }

    private IEnumerator StartRotation(float speed)
    {
        // The wheel stays paused during the delay until the new speed takes over. With startDelay
        // zero or less, the change is applied in the same frame.
        isPaused = true; // Поставяме във Wait State
        if (startDelay > 0)
        {
            yield return new WaitForSeconds(startDelay);
        }
        currentSpeed = speed;
        isPaused = false; // Стартираме завъртането
    }

    public void PauseRotation()
    {
        isPaused = true;
    }

    public void ResumeRotation()
    {
        isPaused = false;
    }
}
