/*
 * Fires designer-wired activation and deactivation events. When deactivationDelay is positive,
 * each activation also schedules the deactivation event automatically.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class EphemeralPlatformManager : MonoBehaviour
{
        public UnityEvent onActivate;
        public UnityEvent onDeactivate;

        public float deactivationDelay = 0f;  // Delay to auto-deactivate

        public void Activate()
        {
            onActivate?.Invoke();

            // Each call starts its own timer, so activating twice fires deactivation twice.
            if (deactivationDelay > 0f)
                StartCoroutine(DeactivateAfterDelay());
        }

        public void Deactivate()
        {
            onDeactivate?.Invoke();
        }

        private IEnumerator DeactivateAfterDelay()
        {
            yield return new WaitForSeconds(deactivationDelay);
            Deactivate();
        }
}
