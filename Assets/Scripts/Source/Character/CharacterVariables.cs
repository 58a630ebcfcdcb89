/*
 * Holds one character's flags, counters, timings and physics values as R3 reactive properties, so
 * other components can read, set and subscribe to them from one place. Most fields use
 * SerializableReactiveProperty, so they show in the Inspector and are saved with the scene or
 * prefab. The two state-time dictionaries use plain ReactiveProperty and are not serialized. The
 * class has no logic of its own, and every default comes from a field initializer.
 */
using Lofelt.NiceVibrations;
using R3;
using UnityEngine;
using UnityEngine.Serialization;

public class CharacterVariables : MonoBehaviour
{
    /// <summary>
    /// The constructor argument is only the starting Value, and a value saved in the Inspector
    /// replaces it when the object loads.
    /// </summary>
    public SerializableReactiveProperty<bool> canAttackAir = new(true);
    public SerializableReactiveProperty<bool> isAffectedByGravity = new(true);

    public SerializableReactiveProperty<bool> isDirectionInputEnabled = new(true);
    public SerializableReactiveProperty<bool> isJumpInputEnabled = new(true);
    /// <summary>
    /// FormerlySerializedAs lets data saved under the old name "canFlip" load into this field, so
    /// the rename does not reset existing scenes and prefabs.
    /// </summary>
    [FormerlySerializedAs("canFlip")] public SerializableReactiveProperty<bool> canFlipFromInput = new(true);
    public SerializableReactiveProperty<bool> canBeStaggered = new(false);
    public SerializableReactiveProperty<bool> canBeAirStaggered = new(false);
    public SerializableReactiveProperty<bool> freezeMovement = new(false);
    public SerializableReactiveProperty<bool> ignoreFallEvent = new(false);
    public SerializableReactiveProperty<bool> canPassThrough = new(false);
    public SerializableReactiveProperty<bool> canFallOffLedge = new(true);
    public SerializableReactiveProperty<bool> isDead = new(false);
    public SerializableReactiveProperty<bool> ignoreHit = new(false);
    public SerializableReactiveProperty<bool> showInvulnerableSprite = new(false);
    public SerializableReactiveProperty<CharacterInvulnerableStates> invulnerable = new(
        new CharacterInvulnerableStates());

    /// <summary>
    /// A plain float that starts at 1, so it leaves values unchanged wherever a caller multiplies
    /// by it.
    /// </summary>
    public SerializableReactiveProperty<float> speedModifer = new(1);
    public SerializableReactiveProperty<bool> canPushDynamicRigidbodies = new(true);
    /// <summary>
    /// Starts at 0, so a caller that multiplies by it gets no knockback until something raises it.
    /// </summary>
    public SerializableReactiveProperty<float> knockbackMultiplier = new(0);
    public SerializableReactiveProperty<int> successfulBlocks = new(0);
    public SerializableReactiveProperty<int> spawnedEnemies = new(0);
    public SerializableReactiveProperty<bool> canBeJuggled = new(false);
    public SerializableReactiveProperty<bool> applyRootMotion = new(false);
    public SerializableReactiveProperty<int> healAmount = new(30);
    public SerializableReactiveProperty<int> energyNeededForHoldAttack = new(33);
    public SerializableReactiveProperty<bool> ignoreAttackHoldSuccessAndFailure = new(false);
    public SerializableReactiveProperty<bool> ignoreAttackInterruptible = new(false);

    public SerializableReactiveProperty<bool> canFallOfLedgeBothDirection = new(false);
    public SerializableReactiveProperty<bool> reverseLedgeMovementLogic = new(false);

    // Attack Buffer
    public SerializableReactiveProperty<bool> wasAttackPressed = new(false);
    /// <summary>
    /// Value holds one Dictionary created with the component. Adding or changing entries never
    /// assigns Value, so subscribers hear nothing unless a different dictionary is assigned.
    /// </summary>
    public ReactiveProperty<System.Collections.Generic.Dictionary<CharacterState, float>> lastExitStateTime = new(
        new System.Collections.Generic.Dictionary<CharacterState, float>());

    /// <summary>
    /// Same in-place rule as lastExitStateTime: entry changes send no notification.
    /// </summary>
    public ReactiveProperty<System.Collections.Generic.Dictionary<CharacterState, float>> lastEnterStateTime = new(
        new System.Collections.Generic.Dictionary<CharacterState, float>());

    /// <summary>
    /// Starts at 0, so scaling the Y curve by it gives zero until it is set.
    /// </summary>
    public SerializableReactiveProperty<float> juggleAnimationCurveYmultiplier = new(0);

    /// <summary>
    /// AnimationCurve.Constant(0, 1, 1f) evaluates to 1 at every time from 0 to 1.
    /// </summary>
    public SerializableReactiveProperty<AnimationCurve> juggleAnimationCurveY = new(
        AnimationCurve.Constant(0, 1, 1f));

    public SerializableReactiveProperty<float> juggleAnimationCurveXmultiplier = new(0);

    public SerializableReactiveProperty<AnimationCurve> juggleAnimationCurveX =
        new(AnimationCurve.Constant(0, 1, 1f));

    //Jump
    public SerializableReactiveProperty<int> jumpsLeft = new(2);
    public SerializableReactiveProperty<float> coyoteTimeSeconds = new(0.15f);

    //Dash
    public SerializableReactiveProperty<int> dashLeft = new(2);
    /// <summary>
    /// Default 0, separate from the jumpsLeft and dashLeft counters above.
    /// </summary>
    public SerializableReactiveProperty<int> extraJumps = new(0);
    public SerializableReactiveProperty<int> extraDashes = new(0);
    public SerializableReactiveProperty<float> lastDashTime = new(0);
    public SerializableReactiveProperty<float> lastBlockTime = new(0);
    public SerializableReactiveProperty<bool> isCrouchInputDown = new(false);
    public SerializableReactiveProperty<bool> isGroundOWP = new(false);
    /// <summary>
    /// The parameterless constructor starts Value at default(T): Vector3.zero here, and false for
    /// the bool fields that follow.
    /// </summary>
    public SerializableReactiveProperty<Vector3> externalForce = new();
    public SerializableReactiveProperty<bool> blockInterruptible = new(true);
    public SerializableReactiveProperty<bool> hasAttacked = new();
    public SerializableReactiveProperty<bool> attackHeld = new();
    public SerializableReactiveProperty<Vector3> velocity = new();
    public SerializableReactiveProperty<bool> isGrounded = new();
    public SerializableReactiveProperty<bool> isLeftFootOnEdge = new();
    public SerializableReactiveProperty<bool> isRightFootOnEdge = new();
    public SerializableReactiveProperty<bool> isLeftFootOnEnvironment = new();
    public SerializableReactiveProperty<bool> isRightFootOnEnvironment = new();

    //Character State Machine
    public SerializableReactiveProperty<bool> attackInterruptible = new(false);
    public SerializableReactiveProperty<bool> jumpInterruptible = new(false);
    public SerializableReactiveProperty<bool> movementInterruptible = new(false);
    /// <summary>
    /// The unlock counters for normal, crouched and hold attacks all start at 0.
    /// </summary>
    public SerializableReactiveProperty<int> attacksUnlocked = new(0);
    public SerializableReactiveProperty<int> attacksCrouchedUnlocked = new(0);
    public SerializableReactiveProperty<int> attacksHoldUnlocked = new(0);
    public SerializableReactiveProperty<bool> airDashUnlocked = new(false);
    public SerializableReactiveProperty<CharacterStateData.LookingDirection> lookingDirection =
        new(CharacterStateData.LookingDirection.Straight);

    /// <summary>
    /// A null GameObject until something assigns it.
    /// </summary>
    public SerializableReactiveProperty<GameObject> ground = new();
    /// <summary>
    /// Unlike every other field, targetGrip and targetBarSpin have no initializer, so any value
    /// must come from serialization or a later assignment.
    /// </summary>
    public SerializableReactiveProperty<Grip> targetGrip;
    public SerializableReactiveProperty<BarSpin> targetBarSpin;
}
