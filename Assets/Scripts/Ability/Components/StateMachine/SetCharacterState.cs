/*
 * Passes a preset state or event to the character controller, so parameterless callbacks can drive
 * it.
 */
using UnityEngine;

public class SetCharacterState : MonoBehaviour
{
    [SerializeField] public PlayableCharacterController characterController;
    [SerializeField] public CharacterState state;
    [SerializeField] public CharacterEvent @event;

    public void StartState()
    {
        characterController.StartState(state);
    }

    public void TriggerEvent()
    {
        characterController.TriggerEvent(@event);
    }
}
