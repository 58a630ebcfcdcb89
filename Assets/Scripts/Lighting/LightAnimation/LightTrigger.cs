/*
 * Changes a directional light's intensity as the Player-tagged object enters or leaves this
 * trigger collider, easing along a curve over transitionDuration. At Start it snaps the light to
 * the value that matches where the player already is, because no enter event fires for a player
 * that starts inside.
 */
using System.Collections;
using UnityEngine;

public class LightTrigger : MonoBehaviour
{
	[Header("Light Reference")]
	[SerializeField] private Light directionalLight;
	[SerializeField] private AnimationCurve transitionCurve;

	[Header("Intensity Values")]
	[SerializeField] private float insideIntensity = 1.2f;
	[SerializeField] private float outsideIntensity = 0.6f;

	[Header("Transition")]
	[SerializeField] private float transitionDuration = 1.5f;

	private Coroutine transitionCoroutine;
    private Collider triggerCollider;

    void Awake()
    {
        triggerCollider = GetComponent<Collider>();
    }

        // Startup instant check
    void Start()
    {
        CheckInitialState();
    }

    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player")) return;

            StartTransition(insideIntensity);
    }

    void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Player")) return;

            StartTransition(outsideIntensity);
    }

    void CheckInitialState()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player == null) return;

        Collider playerCollider = player.GetComponent<Collider>();
        if (playerCollider == null) return;

            // The test compares axis-aligned bounds, so a player who overlaps only the box around
            // a non-box collider still counts as inside.
            if (triggerCollider.bounds.Intersects(playerCollider.bounds))
            {
                // Player is already inside - instantly set inside intensity
                directionalLight.intensity = insideIntensity;
            }
            else
            {
                // Player is outside
                directionalLight.intensity = outsideIntensity;
            }
    }

    private void StartTransition(float targetIntensity)
	{
		// Stopping the previous transition lets an exit interrupt an enter. The new transition
		// starts from the current intensity, so the reversal is smooth.
		if (transitionCoroutine != null)
			StopCoroutine(transitionCoroutine);

			transitionCoroutine = StartCoroutine(TransitionIntensity(targetIntensity));
	}

	private IEnumerator TransitionIntensity(float target)
	{
		float start = directionalLight.intensity;
		float time = 0f;

		while (time < transitionDuration)
		{
			time += Time.deltaTime;
			float t = Mathf.Clamp01(time / transitionDuration);

			// The curve output is used as the Lerp fraction, which Lerp clamps to 0..1; a linear
			// 0-to-1 curve gives an even change.
			float curveValue = transitionCurve.Evaluate(t);

			directionalLight.intensity = Mathf.Lerp(start, target, curveValue);

			yield return null;
		}

		directionalLight.intensity = target;
	}
}
