/*
 * Relays interactions to UnityEvents and publishes this object's name on the global interact
 * streams.
 */
using UnityEngine;
using UnityEngine.Events;
using VContainer;

public class Interactable : MonoBehaviour
{
    [Inject] public GlobalEvents globalEvents;
    
    public UnityEvent onInteract;
    public UnityEvent onInteractRelease;

    public bool InteractableOnlyOnce;
    
    private bool interacted;
    
    public void Interact()
    {
        // interacted is set on every call, even when the once flag is off, so turning the flag on
        // later blocks any further interaction; releases are never blocked.
        if (InteractableOnlyOnce && interacted)
            return;
        
        interacted = true;
        
        globalEvents.Interact.OnNext(gameObject.name);
        
        onInteract?.Invoke();
    }

    public void InteractRelease()
    {
        globalEvents.InteractRelease.OnNext(gameObject.name);
        onInteractRelease?.Invoke();
    }
}
