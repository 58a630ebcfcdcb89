using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// Calls onSpineEvent only for Spine events whose name exactly matches targetEventName, a
/// case-sensitive comparison.
/// </summary>
[RequireComponent(typeof(SkeletonGraphic))]
public class UIEventCatcherWithFilter : MonoBehaviour
{
    private SkeletonGraphic skeletonGraphic;

    public string targetEventName; // Име на Spine Event, което търсиме
    public UnityEngine.Events.UnityEvent onSpineEvent; // Метод, който ще се задейства

    void Awake()
    {
        skeletonGraphic = GetComponent<SkeletonGraphic>();

        // Subscription happens only here. If AnimationState is null at this point, the handler is
        // never attached.
        if (skeletonGraphic != null && skeletonGraphic.AnimationState != null)
        {
            skeletonGraphic.AnimationState.Event += HandleSpineEvent;
        }
    }

    void OnDestroy()
    {
        if (skeletonGraphic != null && skeletonGraphic.AnimationState != null)
        {
            // Unsubscribing stops the AnimationState from calling into a destroyed component.
            skeletonGraphic.AnimationState.Event -= HandleSpineEvent;
        }
    }

    private void HandleSpineEvent(TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name == targetEventName) // Филтриране на събитието
        {
            onSpineEvent?.Invoke(); // Извикваме метода, ако събитието е правилното
        }
    }
}
