using UnityEngine;

/// <summary>The character's collider that meets grips (CharacterStateData.gripCollider): touching a Grip makes it the
/// character's target grip and starts the wall grip.</summary>
public class GripCollider : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        var grip = other.GetComponentInParent<Grip>();
        if (grip == null)
        {
            return;
        }

        // Found on each entry; this collider has to be a child of a CharacterStateData.
        var data = GetComponentInParent<CharacterStateData>();
        // The grip is assigned first so the wall-grip state sees it when the event starts it.
        data.variables.targetGrip.Value = grip;
        data.StateMachine.TriggerEvent(CharacterEvent.StartWallGrip);
    }
}
