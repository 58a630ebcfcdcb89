/*
 * Moves the injected main character to the serialized targetPosition when Teleport is called,
 * through its controller's CharacterTeleport.
 */
using UnityEngine;
using VContainer;

public class teleporttoboss : MonoBehaviour
{
    public Vector3 targetPosition;

    [Inject] private MainCharacterPlayableCharacterController mainCharacterPlayableCharacterController;
    public void Teleport()
    {
        mainCharacterPlayableCharacterController.PlayableCharacterController.CharacterTeleport.Teleport(targetPosition);
    }
}
