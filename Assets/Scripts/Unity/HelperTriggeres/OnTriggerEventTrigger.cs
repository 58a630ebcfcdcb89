/*
 * Filters 3D trigger enters and exits by tag. Each accepted collider goes first to an R3 subject,
 * then to a collider-typed UnityEvent, then to a plain UnityEvent. The set of accepted colliders
 * that are inside is also tracked. On Awake, the single chooseTag is merged into the tags list.
 * With onlyOnce set, only the first accepted enter is relayed, while exits are never limited.
 */
using R3;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class OnTriggerEventTrigger : MonoBehaviour
{
    [SerializeField]
    private bool useTag = true;

    [SerializeField, HideInInspector]
    private string chooseTag;

    [SerializeField]
    private List<string> tags;

    [FormerlySerializedAs("callback")]
    [SerializeField]
    private UnityEvent OnEnter;

    [SerializeField]
    private UnityEvent OnExit;

    [SerializeField]
    private UnityEvent<Collider> OnEnterWithCollider;
    [SerializeField]
    private UnityEvent<Collider> OnExitWithCollider;


    [SerializeField]
    private bool onlyOnce = false;


    public Subject<Collider> OnEnterObservable = new();
    public Subject<Collider> OnExitObservable = new();

    private bool _hasTriggered = false;
    /// <summary>
    /// Filled on accepted enters and emptied on matching exits, so it holds the qualifying
    /// colliders currently overlapping.
    /// </summary>
    private HashSet<Collider> _collidersInside = new HashSet<Collider>();

    public void InvokeCallback()
    {
    }

    private void Awake()
    {
        if (!string.IsNullOrEmpty(chooseTag))
        {
            tags.Add(chooseTag);
        }
    }

    private void OnTriggerEnter(Collider other)
    {

        // With useTag off, every collider passes. With it on, a tag missing from tags is rejected
        // here and also in OnTriggerExit.
        if(useTag && !tags.Contains(other.tag))
        {
            return;
        }

        if (onlyOnce && _hasTriggered)
        {
            return;
        }

        _collidersInside.Add(other);

        OnEnterObservable.OnNext(other);

        OnEnterWithCollider.Invoke(other);
        OnEnter.Invoke();
        
        // This becomes true after the first accepted enter only when onlyOnce is set, and
        // otherwise stays false.
        _hasTriggered = onlyOnce || _hasTriggered;
    }

    private void OnTriggerExit(Collider other)
    {

        if (useTag && !tags.Contains(other.tag))
        {
            return;
        }

        _collidersInside.Remove(other);

        OnExitObservable.OnNext(other);
        OnExitWithCollider.Invoke(other);
        OnExit.Invoke();
    }
}
