/*
 * Invokes the serialized event on each frame where the configured key is first pressed down.
 */
using UnityEngine;
using UnityEngine.Events;
public class TriggerOnKeyPress : MonoBehaviour
{
    [SerializeField]
    private KeyCode key;

    [SerializeField]
    private UnityEvent @event;
    private void Update()
    {
        if (Input.GetKeyDown(key))
        {
            @event.Invoke();
        }
    }
}
