/*
 * Moves the object back and forth between two transforms forever, with each leg timed by duration
 * and shaped by its own curve, and fires events on arrival. OnEnable and RestartToStartPosition
 * snap the object to the start point and restart the single Move loop. That loop alternates legs
 * through movingToEnd and waits on MoveToPoint and on the delayed end event as nested coroutines.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class MoveBetweenPointsWithCurves : MonoBehaviour
{
	public Transform startPoint;
	public Transform endPoint;
	public float duration = 2f;
	public float waitTimeAtEnd = 1f;
	public float waitTimeAtStart = 0f;
    [SerializeField] private UnityEvent OnEnableEvent;
    [SerializeField] private UnityEvent OnReachEndPoint;
    [Header("Curves")]
    [SerializeField] private AnimationCurve curveToEnd = AnimationCurve.Linear(0,0,1,1);
    [SerializeField] private AnimationCurve curveToStart = AnimationCurve.Linear(0,0,1,1);
    [SerializeField] private float delayBeforeNextAction = 1f;
    [SerializeField] private UnityEvent OnReachEndPointAfterDelay;
    [SerializeField] private UnityEvent OnReachStartPoint;

    private bool movingToEnd = true;

    void OnEnable()
    {
            OnEnableEvent?.Invoke();
            RestartToStartPosition();
    }

    public void RestartToStartPosition()
    {
        // Stopping the running loop, with its nested legs and delays, keeps two loops from driving
        // the position at once.
        StopAllCoroutines();

        // Move to start immediately (no smooth movement here)
        transform.position = startPoint.position;

        movingToEnd = true;
        StartCoroutine(Move());
    }

    IEnumerator Move()
	{
		while (true)
		{
			if (movingToEnd)
			{
                yield return new WaitForSeconds(waitTimeAtStart);

				yield return StartCoroutine(MoveToPoint(endPoint.position, curveToEnd));

                OnReachEndPoint?.Invoke();

                // An arrival handler may deactivate the object, and Unity refuses to start
                // coroutines on an inactive object, so the delayed event is skipped in that case.
                if (gameObject.activeInHierarchy)
                    yield return StartCoroutine(InvokeOnReachEndPointAfterDelay());

				yield return new WaitForSeconds(waitTimeAtEnd);

				movingToEnd = false;
			}
			else
			{
				yield return StartCoroutine(MoveToPoint(startPoint.position, curveToStart));

                OnReachStartPoint?.Invoke();

				// The return leg also waits waitTimeAtEnd; waitTimeAtStart is waited only before
				// each outbound leg.
				yield return new WaitForSeconds(waitTimeAtEnd);

				movingToEnd = true;
			}
		}
	}

	IEnumerator MoveToPoint(Vector3 target, AnimationCurve curve)
	{
        Vector3 initialPos = transform.position;
		float elapsed = 0f;

		while (elapsed < duration)
		{
			elapsed += Time.deltaTime;
			float t = Mathf.Clamp01(elapsed / duration);
			float curvedT = curve.Evaluate(t);

			transform.position = Vector3.Lerp(initialPos, target, curvedT);

			yield return null;
		}

		transform.position = target;
	}

    IEnumerator InvokeOnReachEndPointAfterDelay()
    {
        yield return new WaitForSeconds(delayBeforeNextAction);
        OnReachEndPointAfterDelay?.Invoke();
    }
}
