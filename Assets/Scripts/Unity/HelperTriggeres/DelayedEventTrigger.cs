/*
 * Fires the serialized event once, delaySeconds after Start, through an R3 timer whose
 * subscription AddTo disposes when this component is destroyed.
 */
using System;
using R3;
using UnityEngine;
using UnityEngine.Events;

public class DelayedEventTrigger : MonoBehaviour
{
    [SerializeField]
    private UnityEvent @event;

    [SerializeField]
    private bool ignoreFirstStart = false;

    [SerializeField]
    private float delaySeconds = 1f;
    public void Start()
    {
        if (ignoreFirstStart)
        {
            // Cleared so that a later public call to Start schedules the event.
            ignoreFirstStart = false;
            return;
        }

        Observable
            .Timer(TimeSpan.FromSeconds(delaySeconds))
            .Subscribe(_ => {
                @event.Invoke();
            })
            .AddTo(this);
    }
}
