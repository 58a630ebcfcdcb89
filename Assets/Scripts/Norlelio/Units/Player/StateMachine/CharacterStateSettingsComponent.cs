/*
 * Holds one character state's tunable options as inspector-serialized auto-properties on a
 * MonoBehaviour and exposes them through ICharacterStateSettings. The component acts on none of
 * them itself: the factory and the transition observer find it in the injected settings list by
 * its State value, and the observer also reads IsLooping. Every boolean starts false and unset
 * numbers start at 0, so a fresh component enables nothing. All properties have public setters,
 * and states are handed this same component object, so a runtime change is visible through any
 * reference they keep. CanFlipFromInput loads data saved under the backing-field name of a CanFlip
 * property through FormerlySerializedAs; removing that attribute resets such assets to false.
 */
using VContainer;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using System.Collections.Generic;
using UnityEngine.Splines;
using Lofelt.NiceVibrations;


public class CharacterStateSettingsComponent : MonoBehaviour, ICharacterStateSettings
{
    /// <summary>
    /// The observer turns this into a timed flag and then negates it back, so the metadata's
    /// isLooping ends up equal to this value.
    /// </summary>
    [field: SerializeField] public bool IsLooping { get; set; } = false;
    /// <summary>
    /// This is the lookup key: the factory and the observer take the first list entry whose State
    /// matches, so a second component with the same State goes unused, and a state with no
    /// component makes the factory return null and the observer throw.
    /// </summary>
    [field: SerializeField] public CharacterState State { get; set; }

    /// ------------------------------ GRAVITY / VERTICAL MOVEMENT ------------------------------ ///

    [field: Header("GRAVITY & VERTICAL MOVEMENT")]
    [field: SerializeField] public bool IsAffectedByGravity { get; set; } = false;
    /// <summary>
    /// This has no initializer, so it stays 0 until set in the inspector; the same holds for
    /// VerticalVelocity and both jump interrupt factors.
    /// </summary>
    [field: SerializeField] public float GravityScale { get; set; }
    [field: SerializeField] public bool ApplyVerticalVelocity { get; set; } = false;
    [field: SerializeField] public float VerticalVelocity { get; set; }
    /// <summary>
    /// The enter and exit interrupt factors are separate pairs of flag and value, so enabling one
    /// does not enable the other.
    /// </summary>
    [field: SerializeField] public bool ApplyJumpInterruptFactorOnEnter { get; set; } = false;
    [field: SerializeField, Tooltip("This value is multiplied by the current vertical velocity of the character when the state is exited.")] public float JumpInterruptFactorOnEnter { get; set; }
    [field: SerializeField] public bool ApplyJumpInterruptFactorOnExit { get; set; } = false;
    [field: SerializeField, Tooltip("This value is multiplied by the current vertical velocity of the character when the state is exited.")] public float JumpInterruptFactorOnExit { get; set; }

    /// ------------------------------ INPUT CONTROL ------------------------------ ///

    [field: Header("INPUT CONTROL")]
    [field: SerializeField] public bool IsDirectionInputEnabled { get; set; } = false;
    /// <summary>
    /// Both input flags default to false, so a state must opt in to direction and jump input
    /// explicitly.
    /// </summary>
    [field: SerializeField] public bool IsJumpInputEnabled { get; set; } = false;

    /// ------------------------------ MOVEMENT CONSTRAINTS ------------------------------ ///

    [field: Header("MOVEMENT CONSTRAINTS")]
    [field: SerializeField] public bool FreezeMovement { get; set; } = false;
    /// <summary>
    /// Each axis lock is an independent flag, and FreezeMovement is stored separately rather than
    /// derived from them.
    /// </summary>
    [field: SerializeField] public bool LockX { get; set; } = false;
    [field: SerializeField] public bool LockY { get; set; } = false;
    [field: SerializeField] public bool LockZ { get; set; } = false;
    [field: SerializeField] public bool IgnoreFallEvents { get; set; } = false;
    [field: SerializeField] public bool AlwaysNotGrounded { get; set; } = false;
    /// <summary>
    /// ForceGrounded, ForceNotGrounded and AlwaysNotGrounded are independent, and nothing here
    /// stops opposite ones from being set together; which one prevails is decided where they are
    /// read.
    /// </summary>
    [field: SerializeField] public bool ForceGrounded { get; set; } = false;
    [field: SerializeField] public bool ForceNotGrounded { get; set; } = false;
    [field: SerializeField] public bool CanPassThrough { get; set; } = false;
    /// <summary>
    /// The both-direction and reversed ledge flags sit beside CanFallOffLedge as separate values
    /// rather than as modes of it.
    /// </summary>
    [field: SerializeField] public bool CanFallOffLedge { get; set; } = false;
    [field: SerializeField] public bool canFallOfLedgeBothDirection { get; set; } = false;
    [field: SerializeField, Tooltip("Reverses ledge movement logic: freezes movement when trying to move backwards from ledge instead of forwards")] public bool reverseLedgeMovementLogic { get; set; } = false;

    /// ------------------------------ VELOCITY CONTROL ------------------------------ ///

    [field: Header("VELOCITY CONTROL")]
    [field: SerializeField] public bool SetXVelocityToZeroOnEnter { get; set; } = false;
    /// <summary>
    /// Entry and exit zeroing are stored as four separate flags, one per axis and moment, so each
    /// must be ticked on its own.
    /// </summary>
    [field: SerializeField] public bool SetYVelocityToZeroOnEnter { get; set; } = false;
    [field: SerializeField] public bool SetXVelocityToZeroOnExit { get; set; } = false;
    [field: SerializeField] public bool SetYVelocityToZeroOnExit { get; set; } = false;
    [field: SerializeField] public bool clearRootMotionMultipliersOnExit { get; set; } = false;
    [field: SerializeField] public bool zeroVelocityY { get; set; } = false;
    [field: SerializeField] public bool preserveRootMotionVelocityOnExit { get; set; } = false;

    /// ------------------------------ JUMP / DASH STATE ------------------------------ ///

    [field: Header("JUMP / DASH STATE")]
    [field: SerializeField] public bool DecreaseJumpsLeftOnEnter { get; set; } = false;
    /// <summary>
    /// The decrease and reset flags for jumps and dashes are independent, so one state can have
    /// both set for the same counter.
    /// </summary>
    [field: SerializeField] public bool DecreaseDashesLeftOnEnter { get; set; } = false;
    [field: SerializeField] public bool ResetJumpsOnEnter { get; set; } = false;
    [field: SerializeField] public bool ResetDashesOnEnter { get; set; } = false;
    [field: SerializeField] public bool RecordLastDashTimeOnExit { get; set; } = false;
    [field: SerializeField] public bool JumpDownOnEnter { get; set; } = false;

    /// ------------------------------ FLIP / FACING ------------------------------ ///

    [field: Header("FLIP / FACING")]
    [field: SerializeField, FormerlySerializedAs("<CanFlip>k__BackingField")] public bool CanFlipFromInput { get; set; } = false;
    [field: SerializeField] public bool FaceTargetOnEnter { get; set; } = false;
    [field: SerializeField] public bool FaceTargetOnExit { get; set; } = false;
    [field: SerializeField] public bool DontFlipToHorizontalInputOnEnter { get; set; } = false;
    [field: SerializeField] public bool CanFlipCharacterOnHit { get; set; } = false;

    /// ------------------------------ AI TOGGLE ------------------------------ ///

    [field: Header("AI TOGGLE")]
    [field: SerializeField] public bool EnableAIOnEnter { get; set; } = false;
    /// <summary>
    /// The AI and behaviour tree toggles are eight independent booleans covering enable and disable
    /// on enter and on exit; contradictory pairs are not rejected here.
    /// </summary>
    [field: SerializeField] public bool DisableAIOnEnter { get; set; } = false;
    [field: SerializeField] public bool EnableAIOnExit { get; set; } = false;
    [field: SerializeField] public bool DisableAIOnExit { get; set; } = false;
    [field: SerializeField] public bool EnableBehaviourTreeOnEnter { get; set; } = false;
    [field: SerializeField] public bool DisableBehaviourTreeOnEnter { get; set; } = false;
    [field: SerializeField] public bool EnableBehaviourTreeOnExit { get; set; } = false;
    [field: SerializeField] public bool DisableBehaviourTreeOnExit { get; set; } = false;

    /// ------------------------------ COMBAT TOKENS ------------------------------ ///

    [field: Header("COMBAT TOKENS")]
    [field: SerializeField, Tooltip("Force acquire attack token when exiting this state, bypassing queue and fairness")] public bool AcquireAttackTokenOnExit { get; set; } = false;
    [field: SerializeField, Tooltip("Force acquire attack range token when exiting this state, bypassing queue and fairness")] public bool AcquireAttackRangeTokenOnExit { get; set; } = false;
    [field: SerializeField, Tooltip("Release attack token when entering this state")] public bool ReleaseAttackTokenOnEnter { get; set; } = false;
    [field: SerializeField, Tooltip("Release attack range token when entering this state")] public bool ReleaseAttackRangeTokenOnEnter { get; set; } = false;

    /// ------------------------------ EVENTS ------------------------------ ///

    [field: Header("EVENTS")]
    [field: SerializeField] public bool TriggerEventOnAnimationComplete { get; set; } = false;
    /// <summary>
    /// This keeps its value while TriggerEventOnAnimationComplete is off, so turning that flag off
    /// does not lose the chosen event.
    /// </summary>
    [field: SerializeField] public CharacterEvent EventToTriggerOnAnimationComplete { get; set; }
    /// <summary>
    /// Listeners are wired in the inspector and serialized with the component; this class itself
    /// never invokes OnEnter or OnExit.
    /// </summary>
    [field: SerializeField] public UnityEvent OnEnter { get; set; }
    [field: SerializeField] public UnityEvent OnExit { get; set; }

    /// ------------------------------ EFFECTS ------------------------------ ///

    [field: Header("EFFECTS")]
    [field: SerializeField] public bool PlayCollectableParticlesOnEnter { get; set; } = false;
    [field: SerializeField] public bool PlayCollectableParticlesOnExit { get; set; } = false;
    [field: SerializeField] public bool HealTtoFullOnExit { get; set; } = false;
    [field: SerializeField] public bool ShowInvulnerableSprite { get; set; } = false;

    /// ------------------------------ MOVEMENT ------------------------------ ///

    [field: Header("MOVEMENT")]
    [field: SerializeField] public bool ApplyCurve { get; set; } = false;
    [field: SerializeField] public AnimationCurve Curve { get; set; }
    [field: SerializeField] public float Speed { get; set; } = 0f;
    [field: SerializeField, Tooltip("▶️ If ApplyRootMotion is enabled, Apply Curve is disabled.")] public bool ApplyRootMotion { get; set; } = false;
    [field: SerializeField] public bool ApplySplineMovement { get; set; } = false;
    [field: SerializeField] public AnimationCurve SplineCurve { get; set; }
    /// <summary>
    /// This is a scene object reference and stays null until one is assigned, whatever
    /// ApplySplineMovement is set to.
    /// </summary>
    [field: SerializeField] public SplineContainer Spline { get; set; }
    [field: SerializeField] public bool ApplyHorizontalMovementInput { get; set; } = false;

    /// ------------------------------ COMBAT ------------------------------ ///

    [field: Header("COMBAT")]
    [field: SerializeField] public DamageComponentBase Damage { get; set; }
    /// <summary>
    /// The combat flags are independent booleans; IgnoreHit and Invulnerable are stored separately
    /// and neither implies the other here.
    /// </summary>
    [field: SerializeField] public bool CanOnlyHitOnce { get; set; } = false;
    [field: SerializeField] public bool CanBeStaggered { get; set; } = false;
    [field: SerializeField] public bool CanBeAirStaggered { get; set; } = false;
    [field: SerializeField] public bool BlockInterruptible { get; set; } = false;
    [field: SerializeField] public bool IgnoreHit { get; set; } = false;
    [field: SerializeField] public bool IgnoreHitFromPreviousState { get; set; } = false;
    [field: SerializeField] public bool Invulnerable { get; set; } = false;
    /// <summary>
    /// The set-true and set-false flags for CanAttackAir are separate, so both can be ticked on one
    /// state.
    /// </summary>
    [field: SerializeField] public bool SetTrueCanAttackAirOnEnter { get; set; } = false;
    [field: SerializeField] public bool SetFalseCanAttackAirOnEnter { get; set; } = false;
    [field: SerializeField] public bool canBeJuggled { get; set; } = false;

    /// ------------------------------ PHYSICS ------------------------------ ///

    [field: Header("PHYSICS")]
    [field: SerializeField] public bool ApplyDrag { get; set; } = false;
    [field: SerializeField] public bool CanPushDynamicRigidbodies { get; set; } = false;
    [field: SerializeField, Tooltip("▶️ If ApplyKnockbackMultiplier is enabled, Apply Curve will not work.")] public bool ApplyKnockbackMultiplier { get; set; } = false;

    /// ------------------------------ GRIP / BARSPIN ------------------------------ ///

    [field: Header("GRIP / BARSPIN")]
    [field: SerializeField] public bool KeepGripOnEnter { get; set; } = false;
    /// <summary>
    /// The grip and bar-spin entry flags are stored separately, so each one is ticked on its own.
    /// </summary>
    [field: SerializeField] public bool FaceGripOnEnter { get; set; } = false;
    [field: SerializeField] public bool TeleportToGripOnEnter { get; set; } = false;
    [field: SerializeField] public bool TeleportToBarSpinOnEnter { get; set; } = false;

    /// ------------------------------ ATTACK ------------------------------ ///

    [field: Header("ATTACK")]
    [field: SerializeField] public float attackHoldSuccessDurationSeconds { get; set; }
    /// <summary>
    /// attackHoldSuccessDurationSeconds has no initializer and reads 0 seconds until set; the two
    /// ignore flags beside it are independent of it and of each other.
    /// </summary>
    [field: SerializeField] public bool ignoreAttackHoldSuccessAndFailure { get; set; } = false;
    [field: SerializeField] public bool ignoreAttackInterruptible { get; set; } = false;

    /// ------------------------------ PROJECTILES ------------------------------ ///

    [field: Header("PROJECTILES")]
    [field: SerializeField] public List<AbstractProjectileSpawner> ProjectileSpawners { get; set; }

    /// ------------------------------ STATE TRANSITION ------------------------------ ///

    [field: Header("STATE TRANSITION")]
    [field: SerializeField] public List<CharacterState> ContinueStates { get; set; }

    /// ------------------------------ SOUND EFFECTS ------------------------------ ///

    [field: Header("SOUND EFFECTS")]
    [field: SerializeField] public List<AudioClipWithDelay> OnEnterSounds { get; set; }
}
