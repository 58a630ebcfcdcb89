/*
 * Invokes the serialized UnityEvent once, from Unity's Start callback.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnStartEventTrigger : MonoBehaviour
{
    [SerializeField]
    private UnityEvent @event;
    private void Start()
    {
        @event.Invoke();
    }
}
