/*
 * Invokes the serialized UnityEvent from Unity's OnDestroy callback as the component is destroyed.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnDestroyEventTrigger : MonoBehaviour
{
    [SerializeField]
    private UnityEvent @event;
    private void OnDestroy()
    {
        @event.Invoke();
    }
}
