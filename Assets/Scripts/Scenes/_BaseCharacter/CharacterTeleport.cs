/*
 * Moves a character to a position, sets every transform in other to that same point, and then
 * raises Teleported on the character's events.
 */
using VContainer;
using Lightbug.CharacterControllerPro.Core;
using R3;
using UnityEngine;

public class CharacterTeleport : MonoBehaviour
{
    public CharacterActor characterActor;
    [Inject] public CharacterEvents characterEvents;

    public Transform[] other;
    public void Teleport(Vector3 position)
    {
        characterActor.Teleport(position);
        // Pushes the moved transform to the physics engine now rather than at the next simulation
        // step, so SyncBody reads the updated pose.
        Physics.SyncTransforms();
        characterActor.SyncBody();
        TeleportAll(position);
        characterEvents.Teleported.OnNext(Unit.Default);
    }

    private void TeleportAll(Vector3 position)
    {
        foreach (var trans in other)
        {
            trans.position = position;
        }
    }
}
