/*
 * Heals the main character injected through VContainer, not the object this component sits on, by
 * forwarding to that character's HealthComponent either by an amount or to full.
 */
using R3;
using UnityEngine;
using UnityEngine.Events;
using VContainer;

public class HealComponent : MonoBehaviour
{
    [Inject] public MainCharacterPlayableCharacterController MainCharacterPlayableCharacterController;

    public void Heal(int amount)
    {
        MainCharacterPlayableCharacterController.PlayableCharacterController.healthComponent.Heal(amount);
    }
    
    public void HealFull()
    {
        MainCharacterPlayableCharacterController.PlayableCharacterController.healthComponent.HealToFull();
    }
}
