/*
 * Holds one character's shared state for its states, conditions and handlers: serialized scene
 * references, injected services, tuning values, reactive properties for damage, projectiles and
 * input, and the observables that trigger state events. It computes little itself: the current
 * state's settings, whether that state attacks, an x-only velocity setter, and the rule views at
 * the end. Those views all read through one CharacterConditions that is created on first use with
 * Data set to this object, so that object needs no injection.
 */
using System.Collections.Generic;
using Spine.Unity;
using VContainer;
using BehaviorDesigner.Runtime;
using Cysharp.Threading.Tasks;
using Lightbug.CharacterControllerPro.Core;
using Lightbug.CharacterControllerPro.Implementation;
using R3;
using UnityEngine;
using UnityEngine.Events;

public class CharacterStateData : MonoBehaviour
{
    /// <summary>
    /// The underlying values 0, 1 and 2 are fixed explicitly rather than left to member order.
    /// </summary>
    public enum LookingDirection
    {
        Straight = 0,
        Up = 1,
        Down = 2
    }

    [SerializeField] public float followCameraOffsetUp = 2.5f;
    [SerializeField] public float followCameraOffsetDown = 3.5f;

    [SerializeField]
    public SerializableReactiveProperty<bool> CanCollectParticles = new SerializableReactiveProperty<bool>(true);
    [SerializeField]
    public SerializableReactiveProperty<bool> addCollectorOnHit = new SerializableReactiveProperty<bool>(true);

    public float DelayEndAttackSpawnEnemiesSeconds = 0.5f;
    
    public SerializableReactiveProperty<bool> collectParticles = new SerializableReactiveProperty<bool>(true);
    public CharacterDebugInfo debugInfo;

    public SerializableReactiveProperty<CapsuleCollider> capsuleCollider =
        new SerializableReactiveProperty<CapsuleCollider>();

    public SerializableReactiveProperty<bool> isAI = new SerializableReactiveProperty<bool>(true);

    [SpaceAttribute]
    public UnityEngine.Rigidbody rb;

    public Vector3 gripPoint = new Vector3(1.384f, 3.059f, 0);
    public Vector3 barSpinPoint = new Vector3(1.384f, 3.059f, 0);

    public PlayableCharacterController playableCharacterController;

    public BehaviorTree behaviourTree;

    public CharacterState initialState;

    /// <summary>
    /// In R3 a ReactiveProperty skips notifying when set to a value equal to its current one and
    /// replays its current value to new subscribers. The Subject for blocked damage below notifies
    /// on every OnNext and replays nothing.
    /// </summary>
    public ReactiveProperty<DamageComponentTriggerInfo> dealtDamageReactiveProperty =
        new ReactiveProperty<DamageComponentTriggerInfo>();

    public ReactiveProperty<Damage> tookDamageReactiveProperty = new ReactiveProperty<Damage>();

    public Subject<Damage> blockedDamageReactiveProperty = new Subject<Damage>();

    [SerializeField] public Transform colliders;

    public SerializableReactiveProperty<List<AbstractProjectileSpawner>> currentProjectileSpawners =
        new SerializableReactiveProperty<List<AbstractProjectileSpawner>>();

    public List<Collider> hitFromPreviousState = new List<Collider>();
    
    [VContainer.Inject] public VContainer.IObjectResolver ObjectResolver;
    [VContainer.Inject] public GamePlaySceneManager GamePlaySceneManager;
    [VContainer.Inject] public EffectManager EffectManager;
    [VContainer.Inject] public CharacterStateMachine StateMachine;
    [VContainer.Inject] public CharacterEvents CharacterEvents;
    [VContainer.Inject] public CharacterTeleport CharacterTeleport;
    [VContainer.Inject] public List<ICharacterStateSettings> StateSettings;
    [VContainer.Inject] public EnemiesRegistry EnemiesRegistry;
    [VContainer.Inject] public CharacterLifetimeScope.IsMainCharacter IsMainCharacter;
    [VContainer.Inject] public IReadOnlyList<EnemySpawner> EnemySpawners;
    [VContainer.Inject] public CharacterAudioManager CharacterAudioManager;
    [VContainer.Inject] public TimeScale TimeScale;

    [Header("Controllers")] [VContainer.Inject] public ICharacterInput input;
    public CharacterActor characterActor;
    public HealthComponent healthComponent;
    public EnergyComponent energyComponent;
    public HitBox hitBox;
    public TargetZone targetZone;
    public PatrolPoints patrolPoints;
    public TeleportPoints teleportPoints;
    public GripCollider gripCollider;
    public BarSpinCollider barSpinCollider;
    [SerializeField] public SpriteRenderer invulnerableSpriteRenderer;
    [SerializeField] public ParticleSystem slowEffectParticleSystem;
    [SerializeField] public ParticleSystem healingEffectParticleSystem;
    [SerializeField] public Follow followCamera;
    [SerializeField] public Collider activatorCollider;
    [SerializeField] public CollectableParticleCollector collectableParticleCollector;
    [SerializeField] public CollectableParticles collectableParticles;
    [SerializeField] public SpineAttachmentComponent eyesSpineAttachmentComponent;
    [VContainer.Inject] public IReadOnlyList<DamageComponentBase> damageComponents;
    public CharacterConstants constants;
    public CharacterVariables variables;
    [VContainer.Inject] public ExternalForcesSystem.Data externalForcesSystemData;
    [VContainer.Inject] public ExternalForcesSystem externalForcesSystem;

    /// <summary>
    /// Replaces the whole Vector3 with only x changed: a velocity of (3, -2, 0) followed by
    /// SetVelocityX(5) gives (5, -2, 0). Writing through Value lets the property notify its
    /// subscribers, which editing a copy of the struct would not do.
    /// </summary>
    public void SetVelocityX(float x)
    {
        variables.velocity.Value =
            new Vector3(x, variables.velocity.Value.y, variables.velocity.Value.z);
    }

    public SerializableReactiveProperty<float> startHealingDelaySeconds;

    [Header("Follow Behaviour")]
    public SerializableReactiveProperty<Transform> target = new SerializableReactiveProperty<Transform>();

    public SerializableReactiveProperty<float> gravityScale;

    /// <summary>
    /// Read by CharacterConditions.HardFall; a vertical velocity below this value counts as a hard
    /// fall.
    /// </summary>
    public SerializableReactiveProperty<float> hardLandVelocityThreshold = new SerializableReactiveProperty<float>(-10);

    public SerializableReactiveProperty<Vector2> movementSpeed;

    public SerializableReactiveProperty<float> drag;
    public SerializableReactiveProperty<float> lookUpDownDelay;

    /// <summary>
    /// This is an int, so the conditions test it with != 0 and with Math.Sign.
    /// </summary>
    public SerializableReactiveProperty<int> HorizontalMovementInput;

    /// <summary>
    /// List.Find walks StateSettings on every read and returns the first entry whose State equals
    /// the current state, or null when none does.
    /// </summary>
    public ICharacterStateSettings currentCharacterStateSettings => StateSettings.Find(settings =>
        settings.State == StateMachine.CurrentState.CurrentValue);

    /// <summary>
    /// A state counts as attacking if its settings carry Damage or at least one projectile spawner;
    /// when there are no settings, it does not.
    /// </summary>
    public bool isCurrentStateAttacking()
    {
        var settings = currentCharacterStateSettings;
        return settings != null && (settings.Damage != null || settings.ProjectileSpawners.Count > 0);
    }
    
    public SpineSlopeRotation spineSlopeRotation;
    public SpineJuggleFallRotate spineJuggleFallRotate;

    [Header("Ledge Detection")]
    public LedgeDetection ledgeDetection;

    // Flash Effect
    public HitFlashEffect hitFlashEffect;
    
    // Spine Events
    public CharacterSpineEvents spineEvents;
    
    public CharacterSkeletonAnimationHandler animationHandler;
    
    public Transform spineGameObjectTransform;

    public Transform footStepTrailSpawner;
    public Transform projectileSpawnerTransform;
    public Transform spawnHitParticleTransform;
    public GameObject footStepTrailPrefab;
    public GameObject jumpTrailPrefab;
    public GameObject hitParticlePrefab;

    public UnityEvent lookUp;
    public UnityEvent lookDown;
    public UnityEvent lookStraight;

    public Observable<CharacterEvent> landEventTrigger;

    public Observable<CharacterEvent> fallEventTrigger;

    public Observable<CharacterEvent> startRunningEventTrigger;

    public Observable<CharacterEvent> stopMovementEventTrigger;

    public Observable<CharacterEvent> stopJumpEventTrigger;

    public Observable<CharacterEvent> startAttackEventTrigger;

    public Observable<CharacterEvent> startBlockEventTrigger;

    public Observable<CharacterEvent> startDashEventTrigger;

    public Observable<CharacterEvent> startAttackComboSpecialEventTrigger;

    public Observable<CharacterEvent> startDeadEventTrigger;

    // What the transition rules (TransitionsTableFactory) read, over the variables, constants, input and components above.
    private CharacterConditions rulesConditions;
    /// <summary>
    /// Created once, on first use, with Data set directly, so it never waits for injection; every
    /// rule view below shares this one object.
    /// </summary>
    private CharacterConditions RulesConditions => rulesConditions ??= new CharacterConditions { Data = this };
    /// <summary>
    /// velocity and data are short aliases for the variables' velocity and for the constants
    /// component.
    /// </summary>
    public Vector3 velocity => variables.velocity.Value;
    public CharacterConstants data => constants;
    /// <summary>
    /// Each read returns a new wrapper, but all of them wrap the same conditions object, so any
    /// instance gives the same answers.
    /// </summary>
    public CharacterMovement movement => new CharacterMovement(RulesConditions);
    public CharacterGameInput gInput => new CharacterGameInput(RulesConditions);
    public CharacterStatsHandler statsHandler => new CharacterStatsHandler(RulesConditions);
    public CharacterAttacking attacking => new CharacterAttacking(RulesConditions);
    public CharacterHealService healService => new CharacterHealService(RulesConditions);
}
