/*
 * Holds the Spine event names for the character as public string fields with default values. They
 * cover interruptibility windows, trail effects, attack and block colliders, projectiles,
 * pass-through, facing, gravity, root motion, energy and healing. Because they are fields, each
 * name can be changed per object in the inspector.
 */
using UnityEngine;

public class CharacterSpineEvents : MonoBehaviour
{
    /// <summary>
    /// The default text stands exactly as written; a name given here has to equal the event's name
    /// in the animation data, character for character.
    /// </summary>
    public string attackInterruptibleEvent = "attackInteruptable";
    public string jumpInterruptibleEvent = "jumpInterruptible";
    public string movementInterruptible = "movementInterruptible";

    public string footStepTrailEvent = "spawnRunEffect";
    public string jumpTrailEvent = "spawnJumpEffect";

    public string activateAttackColliderEvent = "activateAttackCollider";
    public string activateBlockColliderEvent = "activateBlockCollider";
    public string deactivateBlockColliderEvent = "deactivateBlockCollider";
    public string spawnProjectileEvent = "spawnProjectile";
    public string preSpawnProjectileEvent = "preSpawnProjectile";

    public string canPassThroughActivate = "canPassThroughActivate";
    public string canPassThroughDeactivate = "canPassThroughDeactivate";

    public string flipToTarget = "flipToTarget";
    public string enableGravity = "enableGravity";
    public string disableRootMotion = "disableRootMotion";
    public string disableAlwaysNotGrounded = "disableAlwaysNotGrounded";
    public string drainEnergy = "drainEnergy";
    
    public string startHeal = "startHeal";
    public string startCharge = "startCharge";
    public string healZoomOut = "healZoomOut";
}
