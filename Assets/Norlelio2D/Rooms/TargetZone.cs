/*
 * Tracks which objects carrying targetTag are inside this trigger, and separately whether the one
 * assigned collider is inside. Trigger callbacks push to subjects, and Awake wires those subjects
 * into an ObservableList and two reactive booleans. IsTargetInsde follows whether the list is
 * non-empty, and Target emits the first listed object on each count change, or null once the list
 * is empty.
 */
using System.Linq;
using R3;
using UnityEngine;

using ObservableCollections;

public class TargetZone : MonoBehaviour
{
    public string targetTag = "Player";
    [SerializeField] private Collider yourCollider;

    private Subject<GameObject> targetEntered = new();
    private ReactiveProperty<bool> isTargetInside = new();
    private Subject<GameObject> targetExited = new();

    private Subject<GameObject> youEntered = new();
    private ReactiveProperty<bool> areYouInside = new();
    private Subject<GameObject> youExited = new();

    /// <summary>
    /// Holds one entry per enter event, so an object entering through two tagged colliders appears
    /// twice, and each exit removes one entry.
    /// </summary>
    private ObservableList<GameObject> targetsInside = new();

    public Observable<GameObject> TargetEntered => targetEntered;
    public ReadOnlyReactiveProperty<bool> IsTargetInsde => isTargetInside;
    public Observable<GameObject> TargetExited => targetExited;

    public Observable<GameObject> YouEntered => youEntered;
    public ReadOnlyReactiveProperty<bool> AreYouInside => areYouInside;
    public Observable<GameObject> YouExited => youExited;

    /// <summary>
    /// Each access builds a new observable over the same list.
    /// </summary>
    public Observable<GameObject> Target => targetsInside
        .ObserveCountChanged()
        .Select((count) => targetsInside.FirstOrDefault());

    void Awake()
    {
        targetEntered
            .Subscribe(target => targetsInside.Add(target))
            .AddTo(this);

        TargetExited
            .Subscribe(target => targetsInside.Remove(target))
            .AddTo(this);

        targetsInside
            .ObserveCountChanged()
            .Select((count) => count > 0)
            .Subscribe(isInside => isTargetInside.Value = isInside)
            .AddTo(this);

        youEntered
            .Subscribe(_ => areYouInside.Value = true)
            .AddTo(this);

        youExited
            .Subscribe(_ => areYouInside.Value = false)
            .AddTo(this);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(targetTag))
            targetEntered.OnNext(other.gameObject);

        // Checked independently of the tag, so a single collider can raise both kinds of event.
        if (other == yourCollider)
            youEntered.OnNext(other.gameObject);
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag(targetTag))
            targetExited.OnNext(other.gameObject);

        if (other == yourCollider)
            youExited.OnNext(other.gameObject);
    }
}
