/*
 * Invokes the serialized UnityEvent once, from Unity's Awake callback.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnAwakeEventTrigger : MonoBehaviour
{
    [SerializeField]
    private UnityEvent @event;
    private void Awake()
    {
        @event.Invoke();
    }
}
