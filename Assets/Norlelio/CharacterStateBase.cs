/*
 * Runs one character state inside the StateBase machine, driven entirely by an
 * ICharacterStateSettings object. On entry it applies physics, grounding, velocity, input flags
 * and animation from the settings, and subscribes to input, hit box and Spine animation events
 * through StateBaseExtensions.AddTo(..., this). On each physics tick it moves the actor by root
 * motion, by a spline, or by a curve-driven velocity combined with gravity, drag and external
 * forces. On exit it reverts the flag overrides and resets per-state variables. Initialize must
 * run before the first entry, because entry, tick and exit all read the settings and the override
 * list it stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;
using DG.Tweening;
using Lightbug.CharacterControllerPro.Core;
using Lightbug.CharacterControllerPro.Implementation;
using Lofelt.NiceVibrations;
using R3;
using Spine;
using Spine.Unity;
using UnityEngine;
using VContainer;
using Event = Spine.Event;
using Random = UnityEngine.Random;

public class CharacterStateBase : StateBase<CharacterStateData, CharacterEvent>
{
    /// <summary>
    /// Colliders hit by this state's Damage trigger. When CanOnlyHitOnce is set they are excluded
    /// from later triggers, and on exit they are copied into state.hitFromPreviousState.
    /// </summary>
    private HashSet<Collider> hitObjects = new();
    private CharacterStateTransitionObserver stateTransitionObserver;
    private ICharacterStateSettings stateSettings;
    private VContainer.IObjectResolver objectResolver;
    private CharacterAudioManager audioManager;
    private Damage damageTaken;
    /// <summary>
    /// Velocity implied by the most recent root-motion step in FixedUpdateState. On exit it is
    /// written into state.variables.velocity when preserveRootMotionVelocityOnExit is set.
    /// </summary>
    private Vector3 rootMotionVelocity;
    /// <summary>
    /// Fixed time of the first FixedUpdateState call. It stays null until that call, and
    /// CalculateSpline reads .Value, so spline evaluation depends on the tick having set it first.
    /// </summary>
    private float? startTimeFixedUpdate;
    /// <summary>
    /// Pairs each state variable with its settings value. On enter they are applied in list order
    /// and on exit reverted in the same order.
    /// </summary>
    private List<SettingTransformation<bool>> settingTransformations;

    /// <summary>
    /// Stores the collaborators used by enter, tick and exit, and builds the flag override list
    /// from the given settings.
    /// </summary>
    public void Initialize(CharacterStateData data, CharacterState stateEnum, ICharacterStateSettings stateSettings,
        CharacterStateTransitionObserver stateTransitionObserver, VContainer.IObjectResolver objectResolver,
        CharacterAudioManager audioManager)
    {
        // This runs before the list below is built, because the list dereferences state.variables.
        this.Initialize(data, stateEnum);
        this.stateTransitionObserver = stateTransitionObserver;
        this.stateSettings = stateSettings;
        this.objectResolver = objectResolver;
        this.audioManager = audioManager;
        // Every flag listed here is set from the settings on enter and reverted on exit, so no
        // code elsewhere in this class needs to restore these flags.
        settingTransformations = new List<SettingTransformation<bool>>()
        {
            new(state.variables.isAffectedByGravity, stateSettings.IsAffectedByGravity, false),
            new(state.variables.isDirectionInputEnabled, stateSettings.IsDirectionInputEnabled, false),
            new(state.variables.isJumpInputEnabled, stateSettings.IsJumpInputEnabled, false),
            new(state.variables.canFlipFromInput, stateSettings.CanFlipFromInput, false),
            new(state.variables.ignoreFallEvent, stateSettings.IgnoreFallEvents, false),
            new(state.variables.canPassThrough, stateSettings.CanPassThrough, true),
            new(state.variables.canFallOffLedge, stateSettings.CanFallOffLedge, false),
            new(state.variables.blockInterruptible, stateSettings.BlockInterruptible, false),
            new(state.variables.ignoreHit, stateSettings.IgnoreHit, false),
            new(state.variables.invulnerable.Value.CharacterStateData, stateSettings.Invulnerable, false),
            new(state.variables.canPushDynamicRigidbodies, stateSettings.CanPushDynamicRigidbodies, false),
            new(state.variables.canBeStaggered, stateSettings.CanBeStaggered, false),
            new(state.variables.canBeAirStaggered, stateSettings.CanBeAirStaggered, false),
            new(state.variables.showInvulnerableSprite, stateSettings.ShowInvulnerableSprite, false),
            new(state.variables.canBeJuggled, stateSettings.canBeJuggled, false),
            new(state.variables.applyRootMotion, stateSettings.ApplyRootMotion, false),
            new(state.variables.ignoreAttackHoldSuccessAndFailure, stateSettings.ignoreAttackHoldSuccessAndFailure, false)
            ,
            new(state.variables.ignoreAttackInterruptible, stateSettings.ignoreAttackInterruptible, false),
            new(state.variables.canFallOfLedgeBothDirection, stateSettings.canFallOfLedgeBothDirection, false),
            new(state.variables.reverseLedgeMovementLogic, stateSettings.reverseLedgeMovementLogic, false),
        };
    }

    public override void OnEnterState()
    {
        base.OnEnterState();

        // Announces the start of healing to the health component. OnExitState sends the matching
        // HealEnded.
        if (stateEnum.Equals(CharacterState.Healing))
        {
            state.healthComponent.HealStarted.OnNext(Unit.Default);
        }

        // On every transition reported by the observer, plays the destination state's animation on
        // track 0 with this state's looping setting. It passes whether the source state is listed
        // in ContinueStates, then forces an immediate animation update.
        StateBaseExtensions.AddTo(stateTransitionObserver.StateChanged().Subscribe(stateChange =>
        {
            var prevState = stateChange.FromState;
            // This local shadows the field, which is why the lines below use this.state for the
            // character.
            var state = stateChange.ToState;
            var continuePrevAnimation = stateSettings.ContinueStates.Contains(prevState);
            this.state.animationHandler.PlayAnimationForState(state, 0, stateSettings.IsLooping,
                continuePrevAnimation);
            this.state.animationHandler.ForceUpdate();
        }), this);

        // A duration of zero turns the hold check off. Otherwise, holding primary attack for that
        // long first notifies AttackHeldInAttackHold1 if the current state is AttackHold1, then
        // sets attackHeld, and only then raises AttackHeld.
        if (stateSettings.attackHoldSuccessDurationSeconds != 0)
        {
            StateBaseExtensions.AddTo(state.input[GamePlayAction.PrimaryAttack].HeldForDuration(stateSettings.attackHoldSuccessDurationSeconds).Select(_ => CharacterEvent.AttackHeld).Do(_ =>
            {
                if (this.state.StateMachine.CurrentState.CurrentValue == CharacterState.AttackHold1)
                {
                    this.state.CharacterEvents.AttackHeldInAttackHold1.OnNext(Unit.Default);
                }
            }).Do(_ => this.state.variables.attackHeld.Value = true).Subscribe(TriggerEvent), this);
        }

        stateSettings.OnEnter?.Invoke();

        if (stateSettings.TeleportToBarSpinOnEnter)
        {
            // Re-aligns to the bar spin point whenever barSpinPosition emits. Unlike the grip
            // subscription below, no first emission is skipped here.
            StateBaseExtensions.AddTo(this.state.variables.targetBarSpin.Value.barSpinPosition.AsUnitObservable().Subscribe(_ => TeleportToBarSpin()), this);
            this.state.variables.targetBarSpin.Value.OnEnter?.Invoke();
        }

        foreach (var audioClip in stateSettings.OnEnterSounds)
        {
            audioManager.PlayAudioClipWithDelay(audioClip);
        }

        // Clears the reference bone tracking so the first root-motion delta of this state starts
        // from zero. OnExitState turns trackDelta off again.
        if (this.state.variables.applyRootMotion.Value)
        {
            this.state.animationHandler.referenceOverride.referenceBonePreviousFramePosition = Vector3.zero;
            this.state.animationHandler.referenceOverride.delta = Vector3.zero;
            this.state.animationHandler.referenceOverride.trackDelta = true;
        }

        // Clearing the grip here means the grip block further down only runs when the settings
        // keep the grip.
        if (!stateSettings.KeepGripOnEnter)
        {
            this.state.variables.targetGrip.Value = null;
        }

        if (!stateSettings.DontFlipToHorizontalInputOnEnter)
        {
            // RoundToInt turns analog input into a facing value. For example, 0.6 becomes 1, -0.7
            // becomes -1, and 0.3 becomes 0.
            this.state.animationHandler.SetFlip(Mathf.RoundToInt(this.state.HorizontalMovementInput.Value));
        }

        if (this.state.variables.targetGrip.Value != null)
        {
            // Facing comes from which side of the grip point the direction point lies. For
            // example, direction x 3 and grip x 5 give Sign(-2) = -1. Mathf.Sign(0) returns 1, so
            // equal x values face right.
            var horizontalAxis = Mathf.RoundToInt(Mathf.Sign(this.state.variables.targetGrip.Value.DirectionPoint.x -
                                                             this.state.variables.targetGrip.Value.GripPoint.x));

            if (stateSettings.FaceGripOnEnter)
            {
                this.state.animationHandler.SetFlip(horizontalAxis);
            }

            if (stateSettings.TeleportToGripOnEnter)
            {
                TeleportToGrip();
            }

            // Skip(1) drops the first emission, so only later grip moves cause a re-teleport. The
            // initial alignment is left to TeleportToGripOnEnter.
            StateBaseExtensions.AddTo(this.state.variables.targetGrip.Value.gripPosition.Skip(1).AsUnitObservable().Subscribe(_ => TeleportToGrip()), this);
        }

        if (stateSettings.ResetDashesOnEnter)
        {
            this.state.playableCharacterController.ResetDashes();
        }

        if (stateSettings.ResetJumpsOnEnter)
        {
            this.state.playableCharacterController.ResetJumps();
        }

        // A jump is used when the state jumps, and (after the coyote time) when it starts a fall from the ground (not a jump's).
        if (stateSettings.DecreaseJumpsLeftOnEnter && stateSettings.ApplyVerticalVelocity && stateSettings.VerticalVelocity > 0)
        {
            // Counts as a rise because this state launches the character upward; the positive
            // VerticalVelocity is applied further down under ApplyVerticalVelocity.
            this.state.playableCharacterController.DecreaseJumps(PlayableCharacterController.JumpMoment.Rise);
        }
        else if (stateSettings.DecreaseJumpsLeftOnEnter && this.state.characterActor.PreviousState != CharacterActorState.NotGrounded &&
                 this.state.characterActor.Velocity.y <= 0)
        {
            // Counts as a fall start only if the actor was not airborne in its previous physics
            // state and is not moving upward.
            this.state.playableCharacterController.DecreaseJumps(PlayableCharacterController.JumpMoment.FallStart);
        }

        // Effects delivered to this character's hit box are forwarded to its EffectManager.
        StateBaseExtensions.AddTo(this.state.hitBox.EffectToApply.Subscribe(ApplyEffect), this);

        // Playing the particles requires all three: the setting, an existing particle component,
        // and at least one collector.
        if (stateSettings.PlayCollectableParticlesOnEnter && this.state.collectableParticles != null &&
            this.state.collectableParticles.HasAnyCollector())
        {
            this.state.collectableParticles.Play();
        }

        // Scales the current vertical velocity, so a factor of 0.5 turns 8 into 4. This runs
        // before ApplyVerticalVelocity and SetYVelocityToZeroOnEnter, either of which overwrites
        // the result.
        if (stateSettings.ApplyJumpInterruptFactorOnEnter)
        {
            state.characterActor.VerticalVelocity =
                state.characterActor.VerticalVelocity * stateSettings.JumpInterruptFactorOnEnter;
        }

        // Each position axis is explicitly set or cleared on every entry, so a lock from the
        // previous state never carries over. Rotation constraint bits are left untouched.
        if (state.rb)
        {
            if (stateSettings.LockX)
            {
                state.rb.constraints |= RigidbodyConstraints.FreezePositionX;
            }
            else
            {
                state.rb.constraints &= ~RigidbodyConstraints.FreezePositionX;
            }

            if (stateSettings.LockY)
            {
                state.rb.constraints |= RigidbodyConstraints.FreezePositionY;
            }
            else
            {
                state.rb.constraints &= ~RigidbodyConstraints.FreezePositionY;
            }

            if (stateSettings.LockZ)
            {
                state.rb.constraints |= RigidbodyConstraints.FreezePositionZ;
            }
            else
            {
                state.rb.constraints &= ~RigidbodyConstraints.FreezePositionZ;
            }
        }

        // Dropping through only happens when the ground beneath the actor is a one-way platform.
        if (stateSettings.JumpDownOnEnter && state.characterActor.IsGroundAOneWayPlatform)
        {
            JumpDown();
        }

        // This replaces any vertical velocity set earlier in this method, including the jump
        // interrupt scaling.
        if (stateSettings.ApplyVerticalVelocity)
        {
            state.characterActor.VerticalVelocity = Vector3.up * stateSettings.VerticalVelocity;
        }

        this.state.gravityScale.Value = stateSettings.GravityScale;

        // Overrides each flag with this state's settings value. OnExitState reverts them in the
        // same order.
        foreach (var setting in settingTransformations)
        {
            setting.Apply();
        }

        this.state.characterActor.alwaysNotGrounded = stateSettings.AlwaysNotGrounded;

        if (stateSettings.ForceGrounded)
        {
            this.state.characterActor.ForceGrounded();
        }

        if (stateSettings.ForceNotGrounded)
        {
            this.state.characterActor.ForceNotGrounded(1);
        }

        // The zeroing steps run after ApplyVerticalVelocity, so SetYVelocityToZeroOnEnter wins
        // when both are set.
        if (stateSettings.SetXVelocityToZeroOnEnter)
        {
            this.state.SetVelocityX(0);
        }

        if (stateSettings.SetYVelocityToZeroOnEnter)
        {
            this.state.characterActor.VerticalVelocity = Vector3.zero;
        }

        if (stateSettings.Damage != null)
        {
            // Enables the damage trigger for the whole state. Hits are only resolved on each
            // activateAttackColliderEvent in the animation, and OnExitState disables the trigger
            // again.
            stateSettings.Damage.EnableTrigger();
            StateBaseExtensions.AddTo(this.state.animationHandler.OnAnimationEventUnitObservable(this.state.spineEvents
                .activateAttackColliderEvent).Subscribe(_ =>
            {
                // The exclusion set is rebuilt on every attack event. It can include colliders hit
                // in the previous state, colliders already hit in this state, or both.
                var excludedColliders = new HashSet<Collider>();

                if (stateSettings.IgnoreHitFromPreviousState)
                {
                    excludedColliders.UnionWith(this.state.hitFromPreviousState);
                }

                if (stateSettings.CanOnlyHitOnce)
                {
                    excludedColliders.UnionWith(hitObjects);
                }

                var result = stateSettings.Damage.Trigger(excludedColliders.ToList());

                // Dealt-damage notification and hit recording only happen when at least one target
                // produced a result.
                if (result.TakeDamageResults.Length > 0)
                {
                    this.state.dealtDamageReactiveProperty.OnNext(result);
                    hitObjects.UnionWith(result.Hits);
                }

                // hasAttacked is set even when nothing was hit. OnExitState resets it when the
                // state has Damage.
                this.state.variables.hasAttacked.Value = true;

                // A single blocked result is enough to raise AttackBlocked for the whole swing.
                if (result.TakeDamageResults.Any(result => result.type == TakeDamageResultType.Blocked))
                {
                    this.TriggerEvent(CharacterEvent.AttackBlocked);
                }

                this.state.CharacterEvents.Attack.OnNext(result.TakeDamageResults);

                // Energy equals gainEnergy times the number of unblocked results whose target can
                // give energy. For example, with gainEnergy 5 and three results of which two are
                // unblocked and energy-giving, 10 energy is granted.
                var givenEnergy = result.TakeDamageResults.Where(result =>
                        result.type == TakeDamageResultType.NotBlocked && result.damageable.CanGiveEnergy)
                    .Count();
                this.state.energyComponent.GiveEnergy(stateSettings.Damage.GetDamage().gainEnergy * givenEnergy);
            }), this);
        }

        if (stateSettings.TriggerEventOnAnimationComplete)
        {
            // Take(1) means only the first completion of this state's animation raises the
            // configured event.
            StateBaseExtensions.AddTo(this.state.animationHandler.WhenAnimationComplete((CharacterState)stateEnum).Take(1).Subscribe(_ =>
            {
                TriggerEvent(stateSettings.EventToTriggerOnAnimationComplete);
            }), this);
        }

        if (stateSettings.ApplyHorizontalMovementInput)
        {
            // Recomputes horizontal velocity whenever the input changes. For example, a movement
            // speed x of 6 and an input of -0.5 give -3.
            StateBaseExtensions.AddTo(this.state.HorizontalMovementInput.Subscribe(_ =>
            {
                this.state.SetVelocityX(this.state.movementSpeed.Value.x *
                                        this.state.HorizontalMovementInput.Value);
            }), this);
        }

        // Only an airborne entry consumes a dash. A grounded entry leaves dashLeft unchanged.
        if (stateSettings.DecreaseDashesLeftOnEnter && !this.state.variables.isGrounded.Value)
        {
            this.state.variables.dashLeft.Value--;
        }

        // Buffers an attack press. When the attackInterruptibleEvent arrives, a buffered press
        // raises StartAttack, and OnExitState clears the buffer.
        StateBaseExtensions.AddTo(this.state.input[GamePlayAction.PrimaryAttack].Pressed().Subscribe(_ =>
        {
            this.state.variables.wasAttackPressed.Value = true;
        }), this);

        // Every release of primary attack is raised as AttackReleased while this state is active.
        StateBaseExtensions.AddTo(this.state.input[GamePlayAction.PrimaryAttack].Released()
            .Select(_ => CharacterEvent.AttackReleased).Subscribe(this.TriggerEvent), this);

        // The attackInterruptibleEvent has three subscriptions: this one sets the flag, the
        // next-but-two raises StartAttack only if a press was buffered, and the last raises
        // AttackInterruptible.
        StateBaseExtensions.AddTo(this.state.animationHandler
            .OnAnimationEventUnitObservable(this.state.spineEvents.attackInterruptibleEvent)
            .Subscribe(_ => this.state.variables.attackInterruptible.Value = true), this);

        StateBaseExtensions.AddTo(this.state.animationHandler
            .OnAnimationEventUnitObservable(this.state.spineEvents.jumpInterruptibleEvent)
            .Subscribe(_ => this.state.variables.jumpInterruptible.Value = true), this);

        // The movementInterruptible event both sets the flag here and raises MovementInterruptible
        // in the next subscription.
        StateBaseExtensions.AddTo(this.state.animationHandler
            .OnAnimationEventUnitObservable(this.state.spineEvents.movementInterruptible)
            .Subscribe(_ => this.state.variables.movementInterruptible.Value = true), this);

        StateBaseExtensions.AddTo(this.state.animationHandler
            .OnAnimationEventUnitObservable(this.state.spineEvents.movementInterruptible)
            .Select(_ => CharacterEvent.MovementInterruptible).Subscribe(this.TriggerEvent), this);

        StateBaseExtensions.AddTo(this.state.animationHandler
            .OnAnimationEventUnitObservable(this.state.spineEvents.attackInterruptibleEvent)
            .Where(_ => this.state.variables.wasAttackPressed.Value)
            .Select(_ => CharacterEvent.StartAttack).Subscribe(TriggerEvent), this);

        StateBaseExtensions.AddTo(this.state.animationHandler
            .OnAnimationEventUnitObservable(this.state.spineEvents.attackInterruptibleEvent)
            .Select(_ => CharacterEvent.AttackInterruptible).Subscribe(this.TriggerEvent), this);

        // Animation events can switch pass-through off and back on mid-state. Exit still reverts
        // the flag through the override list.
        StateBaseExtensions.AddTo(this.state.animationHandler
            .OnAnimationEventUnitObservable(this.state.spineEvents.canPassThroughDeactivate)
            .Subscribe(_ => this.state.variables.canPassThrough.Value = false), this);

        StateBaseExtensions.AddTo(this.state.animationHandler
            .OnAnimationEventUnitObservable(this.state.spineEvents.canPassThroughActivate)
            .Subscribe(_ => this.state.variables.canPassThrough.Value = true), this);

        // The animation decides the block window. OnExitState records lastBlockTime if the window
        // is still open, then closes it.
        StateBaseExtensions.AddTo(this.state.animationHandler
            .OnAnimationEventUnitObservable(this.state.spineEvents.activateBlockColliderEvent).Subscribe(_ =>
                this.state.hitBox.IsBlocking = true), this);

        StateBaseExtensions.AddTo(this.state.animationHandler
            .OnAnimationEventUnitObservable(this.state.spineEvents.deactivateBlockColliderEvent).Subscribe(_ =>
                this.state.hitBox.IsBlocking = false), this);

        StateBaseExtensions.AddTo(this.state.animationHandler
            .OnAnimationEventUnitObservable(this.state.spineEvents.flipToTarget).Subscribe(_ => FaceTarget()), this);

        StateBaseExtensions.AddTo(this.state.animationHandler
            .OnAnimationEventUnitObservable(this.state.spineEvents.enableGravity).Subscribe(_ => EnableGravity()), this);

        StateBaseExtensions.AddTo(this.state.animationHandler
            .OnAnimationEventUnitObservable(this.state.spineEvents.disableRootMotion)
            .Subscribe(_ => DisableRootMotion()), this);

        StateBaseExtensions.AddTo(this.state.animationHandler
            .OnAnimationEventUnitObservable(this.state.spineEvents.disableAlwaysNotGrounded)
            .Subscribe(_ => DisableAlwaysNotGrounded()), this);

        // The drainEnergy event carries its amount in the event's Int payload.
        StateBaseExtensions.AddTo(this.state.animationHandler.OnAnimationEvent(this.state.spineEvents.drainEnergy).Subscribe((EventData data) =>
                this.state.energyComponent.TakeEnergy(data.Int)),
            this);

        // Heals by healAmount on each startHeal event. Healing ends when there is not enough
        // energy for another heal or when health is full.
        StateBaseExtensions.AddTo(this.state.animationHandler.OnAnimationEventUnitObservable(this.state.spineEvents.startHeal).Subscribe(_ =>
        {
            this.state.healthComponent.Heal(this.state.variables.healAmount.Value);
            if (!this.state.energyComponent.EnoughEnergyForHeal || this.state.healthComponent.IsHealthFull)
            {
                TriggerEvent(CharacterEvent.EndHeal);
            }
        }), this);

        // Publishes this state's spawners, which may be null, so other code sees the current set.
        state.currentProjectileSpawners.Value = stateSettings.ProjectileSpawners;

        if (stateSettings.ProjectileSpawners != null && stateSettings.ProjectileSpawners.Count > 0)
        {
            // Each spawner at index n listens to the spawn event name with suffix _n. For example,
            // three spawners use suffixes _0, _1 and _2. Each iteration captures its own n.
            foreach (var n in stateSettings.ProjectileSpawners.Select((value, index) => index))
            {
                string eventToSubscribeTo = $"{state.spineEvents.spawnProjectileEvent}_{n}";
                StateBaseExtensions.AddTo(state.animationHandler.OnAnimationEventUnitObservable(eventToSubscribeTo).Subscribe(_ =>
                {
                    SpawnProjectile(n);
                }), this);
            }
        }

        if (stateSettings.EnableAIOnEnter)
        {
            this.state.isAI.Value = true;
        }

        // This is checked after EnableAIOnEnter, so if both are set the AI ends up disabled.
        if (stateSettings.DisableAIOnEnter)
        {
            this.state.isAI.Value = false;
        }

        this.state.characterActor.canPushDynamicRigidbodies = stateSettings.CanPushDynamicRigidbodies;
        // Turns the character toward the attacker on a hit, but only when ignoreHit is off, the
        // settings allow it, and the damage allows flipping. An attacker to the right gives a
        // facing of 1, otherwise -1.
        StateBaseExtensions.AddTo(this.state.hitBox.Hit.Where(_ => !this.state.variables.ignoreHit.Value).Subscribe(damage =>
        {
            if (!stateSettings.CanFlipCharacterOnHit)
            {
                return;
            }

            var canFlip = damage.GetFlipDamageDirection();

            if (!canFlip)
            {
                return;
            }

            var flip = damage.fromCollider.transform.position.x > this.state.spineGameObjectTransform.position.x
                ? 1
                : -1;
            this.state.animationHandler.SetFlip(flip);
        }), this);

        // This subscription is not filtered by ignoreHit. It starts a juggle only when both the
        // damage and the settings allow it, and copies the damage's juggle curves and multipliers
        // into the variables used by root motion.
        StateBaseExtensions.AddTo(this.state.hitBox.Hit.Subscribe(damage =>
        {
            if (damage.startJuggle && stateSettings.canBeJuggled)
            {
                var flip = damage.fromCollider.transform.position.x > this.state.spineGameObjectTransform.position.x
                    ? 1
                    : -1;
                this.state.animationHandler.SetFlip(flip);

                this.state.variables.juggleAnimationCurveX.Value = damage.juggleAnimationCurvex;
                this.state.variables.juggleAnimationCurveYmultiplier.Value = damage.juggleAnimationCurveYmultiplier;
                this.state.variables.juggleAnimationCurveY.Value = damage.juggleAnimationCurveY;
                this.state.variables.juggleAnimationCurveXmultiplier.Value = damage.juggleAnimationCurveXmultiplier;
                this.state.variables.juggleAnimationCurveX.Value = damage.juggleAnimationCurvex;
            }
        }), this);

        // Only attaches a collector when addCollectorOnHit is on and the damage carries a
        // collector.
        StateBaseExtensions.AddTo(this.state.hitBox.Hit.Where(_ => this.state.addCollectorOnHit.Value).Subscribe(damage =>
        {
            var collector = damage.collectableParticleCollector;
            if (!collector)
            {
                return;
            }

            this.state.collectableParticles.AddCollector(collector);
        }), this);

        if (stateSettings.FaceTargetOnEnter)
        {
            FaceTarget();
        }

        // OnHit and OnBlock are subscribed without an ignoreHit filter.
        StateBaseExtensions.AddTo(this.state.hitBox.Hit.Subscribe(OnHit), this);
        StateBaseExtensions.AddTo(this.state.hitBox.Block.Subscribe(OnBlock), this);

        if (stateSettings.EnableBehaviourTreeOnEnter)
        {
            this.state.behaviourTree.enabled = true;
        }

        if (stateSettings.DisableBehaviourTreeOnEnter)
        {
            // Checked after the enable setting, so the tree ends disabled if both are set.
            this.state.behaviourTree.enabled = false;
        }

        if (stateSettings.SetTrueCanAttackAirOnEnter)
        {
            this.state.variables.canAttackAir.Value = true;
        }

        if (stateSettings.SetFalseCanAttackAirOnEnter)
        {
            // Checked after the set-true setting, so canAttackAir ends false if both are set.
            this.state.variables.canAttackAir.Value = false;
        }

        // The token is released only if both the combat director and the playable controller
        // resolve from the container. Otherwise the step is skipped without notice.
        if (stateSettings.ReleaseAttackTokenOnEnter && objectResolver.TryResolve(out CombatDirector combatDirector) && objectResolver.TryResolve(out PlayableCharacterController playableCharacterController))
        {
            combatDirector.ReleaseAttackToken(playableCharacterController);
        }

        if (stateSettings.ReleaseAttackRangeTokenOnEnter && objectResolver.TryResolve(out CombatDirector combatDirector1) && objectResolver.TryResolve(out PlayableCharacterController playableCharacterController1))
        {
            combatDirector1.ReleaseAttackRangeToken(playableCharacterController1);
        }
    }

    public override void OnExitState()
    {
        base.OnExitState();

        if (stateEnum.Equals(CharacterState.Healing))
        {
            state.healthComponent.HealEnded.OnNext(Unit.Default);
        }

        // Hands the last root-motion step's velocity to the ordinary velocity, so movement
        // continues after a root-motion state ends.
        if (stateSettings.preserveRootMotionVelocityOnExit)
        {
            state.variables.velocity.Value = rootMotionVelocity;
        }

        state.variables.wasAttackPressed.Value = false;

        // Resets the multipliers to 1 and the curves to a constant 1 over [0,1], so the next
        // root-motion state plays the raw animation motion.
        if (stateSettings.clearRootMotionMultipliersOnExit)
        {
            state.variables.juggleAnimationCurveYmultiplier.Value = 1;
            state.variables.juggleAnimationCurveY.Value = AnimationCurve.Constant(0, 1, 1);
            state.variables.juggleAnimationCurveXmultiplier.Value = 1;
            state.variables.juggleAnimationCurveX.Value = AnimationCurve.Constant(0, 1, 1);
        }

        if (this.state.variables.applyRootMotion.Value)
        {
            this.state.animationHandler.referenceOverride.referenceBonePreviousFramePosition = Vector3.zero;
            this.state.animationHandler.referenceOverride.delta = Vector3.zero;
            this.state.animationHandler.referenceOverride.trackDelta = false;
        }

        stateSettings.OnExit?.Invoke();

        if (stateSettings.PlayCollectableParticlesOnExit)
        {
            this.state.collectableParticles.Play();
        }

        // Scales the vertical velocity on the way out. For example, 6 with a factor of 0.5 becomes
        // 3.
        if (stateSettings.ApplyJumpInterruptFactorOnExit)
        {
            state.characterActor.VerticalVelocity =
                state.characterActor.VerticalVelocity * stateSettings.JumpInterruptFactorOnExit;
        }

        // Restores every flag that was overridden on enter.
        foreach (var setting in settingTransformations)
        {
            setting.Revert();
        }

        if (stateSettings.Damage != null)
        {
            stateSettings.Damage.DisableTrigger();
            state.variables.hasAttacked.Value = false;
        }

        state.variables.attackHeld.Value = false;

        if (stateSettings.SetXVelocityToZeroOnExit)
        {
            this.state.SetVelocityX(0);
        }

        if (stateSettings.SetYVelocityToZeroOnExit)
        {
            this.state.characterActor.VerticalVelocity = Vector3.zero;
        }

        if (stateSettings.RecordLastDashTimeOnExit)
        {
            state.variables.lastDashTime.Value = Time.time;
        }

        if (stateSettings.EnableAIOnExit)
        {
            this.state.isAI.Value = true;
        }

        if (stateSettings.DisableAIOnExit)
        {
            this.state.isAI.Value = false;
        }

        // Clears all interruptible flags, so the next state stays non-interruptible until its own
        // animation events fire.
        this.state.variables.attackInterruptible.Value = false;
        this.state.variables.jumpInterruptible.Value = false;
        this.state.variables.movementInterruptible.Value = false;

        // The block time is recorded only if the block window was still open at exit, and it must
        // be read before IsBlocking is cleared below.
        if (state.hitBox.IsBlocking)
        {
            this.state.variables.lastBlockTime.Value = Time.time;
        }

        state.hitBox.IsBlocking = false;

        this.state.characterActor.canPushDynamicRigidbodies = stateSettings.CanPushDynamicRigidbodies;
        // Knockback resets to 0. ApplyCurveToVelocity multiplies by it when
        // ApplyKnockbackMultiplier is set, so such a state moves only after OnHit stores a
        // knockback.
        this.state.variables.knockbackMultiplier.Value = 0;

        if (stateSettings.FaceTargetOnExit)
        {
            FaceTarget();
        }

        // Passes this state's hit set to the next state, which can exclude those colliders through
        // IgnoreHitFromPreviousState.
        this.state.hitFromPreviousState = hitObjects.ToList();

        // Healing to full also clears the dead flag that OnHit may have set.
        if (stateSettings.HealTtoFullOnExit)
        {
            this.state.healthComponent.HealToFull();
            this.state.variables.isDead.Value = false;
        }

        // The tree is only toggled when it has a behaviour source with a root task.
        if (stateSettings.EnableBehaviourTreeOnExit && state.behaviourTree.GetBehaviorSource() != null && state.behaviourTree.GetBehaviorSource().RootTask != null)
        {
            state.behaviourTree.enabled = true;
        }

        if (stateSettings.DisableBehaviourTreeOnExit && state.behaviourTree.GetBehaviorSource() != null && state.behaviourTree.GetBehaviorSource().RootTask != null)
        {
            state.behaviourTree.enabled = false;
        }

        // Fires the bar spin's exit callback when currentCharacterStateSettings reports BarSpin.
        if (state.currentCharacterStateSettings.State == CharacterState.BarSpin)
        {
            state.variables.targetBarSpin.Value.OnExit?.Invoke();
        }

        if (stateSettings.AcquireAttackTokenOnExit && objectResolver.TryResolve(out CombatDirector combatDirector) && objectResolver.TryResolve(out PlayableCharacterController playableCharacterController))
        {
            combatDirector.ForceAcquireAttackToken(playableCharacterController);
        }

        if (stateSettings.AcquireAttackRangeTokenOnExit && objectResolver.TryResolve(out CombatDirector combatDirector1) && objectResolver.TryResolve(out PlayableCharacterController playableCharacterController1))
        {
            combatDirector1.ForceAcquireAttackRangeToken(playableCharacterController1);
        }
    }

    /// <summary>
    /// Maps elapsed time since the first tick onto the spline. For example, a start of 2.0, a time
    /// of 2.5 and an animation duration of 1 give 0.5, which is clamped to [0,1], remapped through
    /// SplineCurve, and evaluated on the spline, with x mirrored by the facing.
    /// </summary>
    public Vector3 CalculateSpline(float time)
    {
        var trackEntry = state.animationHandler.GetCurrentTrackEntry();
        var normalizedTime = (time - startTimeFixedUpdate.Value) / trackEntry.Animation.Duration;
        normalizedTime = Mathf.Clamp(normalizedTime, 0, 1);
        var t = stateSettings.SplineCurve.Evaluate(normalizedTime);
        return ((Vector3)UnityEngine.Splines.SplineUtility.EvaluatePosition(stateSettings.Spline.Spline, t))
            .ComponentWiseMultiply(new Vector3(state.animationHandler.GetFlip(), 1, 1));
    }

    /// <summary>
    /// Movement modes are chosen in priority order: root motion first, then spline movement, then
    /// curve-driven velocity followed by ApplyVelocity.
    /// </summary>
    public override void FixedUpdateState()
    {
        base.FixedUpdateState();
        this.state.variables.isGroundOWP.Value = this.state.characterActor.IsGroundAOneWayPlatform;
        // ??= sets the start time only on the first tick, which fixes the time origin used by root
        // motion and CalculateSpline.
        startTimeFixedUpdate ??= Time.fixedTime;

        if (state.variables.applyRootMotion.Value)
        {
            // The previous time is one fixed step back, clamped at zero. For example, with a start
            // of 10.0, a fixedTime of 10.0 and a step of 0.02, previousTime and time are both 0,
            // so the first tick moves nothing.
            var previousTime = Mathf.Clamp(Time.fixedTime - startTimeFixedUpdate.Value -
                                           Time.fixedDeltaTime, 0, float.MaxValue);
            var time = Time.fixedTime - startTimeFixedUpdate.Value;
            var animation = state.animationHandler.GetCurrentAnimation();
            var curveYEvaluatedAtPreviousTime =
                state.variables.juggleAnimationCurveY.Value.Evaluate(previousTime / animation.Duration) *
                state.variables.juggleAnimationCurveYmultiplier.Value;
            var curveYEvaluatedAtTime =
                state.variables.juggleAnimationCurveY.Value.Evaluate(time / animation.Duration) *
                state.variables.juggleAnimationCurveYmultiplier.Value;

            var curveXEvaluatedAtPreviousTime =
                state.variables.juggleAnimationCurveX.Value.Evaluate(previousTime / animation.Duration) *
                state.variables.juggleAnimationCurveXmultiplier.Value;
            var curveXEvaluatedAtTime =
                state.variables.juggleAnimationCurveX.Value.Evaluate(time / animation.Duration) *
                state.variables.juggleAnimationCurveXmultiplier.Value;

            // Averaging each curve at both ends of the step gives the multiplier used for that
            // step's animation motion.
            var curveYAverage = 0.5f * (curveYEvaluatedAtPreviousTime + curveYEvaluatedAtTime);
            var curveXAverage = 0.5f * (curveXEvaluatedAtPreviousTime + curveXEvaluatedAtTime);

            var animDeltaPosition =
                state.animationHandler.skeletonRootMotion.GetAnimationRootMotion(previousTime, time, animation);
            // x is mirrored by the facing, y is scaled by the Y curve, and z is multiplied by 1 so
            // the animation's z passes through unchanged.
            var curveDeltaPosition = new Vector3(curveXAverage * state.animationHandler.GetFlip(), curveYAverage, 1);
            var deltaPosition = ((Vector3)animDeltaPosition).ComponentWiseMultiply(curveDeltaPosition);

            // The position terms cancel, so this equals deltaPosition divided by the frame time.
            // For example, a delta of 0.1 over 0.02 gives 5. Inside FixedUpdate, Time.deltaTime
            // returns the fixed step.
            rootMotionVelocity = (state.characterActor.Position + deltaPosition - state.characterActor.Position) / Time.deltaTime;

            state.characterActor.Move(state.characterActor.Position + deltaPosition);
        }
        else if (stateSettings.ApplySplineMovement)
        {
            // Moves by the spline's change over one fixed step. Both samples go through
            // CalculateSpline's clamping, so the motion stops once normalized time reaches 1.
            var previousPosition = CalculateSpline(Time.fixedTime - Time.fixedDeltaTime);
            var position = CalculateSpline(Time.fixedTime);
            var deltaPosition = position - previousPosition;

            state.characterActor.Move(state.characterActor.Position + deltaPosition);
        }
        else
        {
            if (stateSettings.ApplyCurve)
            {
                // The curve is sampled at the animation track's own normalized time and writes
                // state.variables.velocity. ApplyVelocity then turns that into actor velocity.
                var trackEntry = state.animationHandler.GetCurrentTrackEntry();
                var normalizedTime = trackEntry.TrackTime / trackEntry.Animation.Duration;
                ApplyCurveToVelocity(stateSettings.Curve, stateSettings.Speed, normalizedTime, state.variables.velocity, state.animationHandler.GetFlip());
            }

            ApplyVelocity();
        }
    }

    /// <summary>
    /// Drops the actor through a one-way platform. It forces not-grounded, moves the actor down by
    /// the collider's minimum bottom offset plus 0.1, and sets a downward velocity of 0.1.
    /// </summary>
    protected void JumpDown()
    {
        float desiredFallVelocity = 0.1f;
        float safetyReserve = 0f;
        Vector3 displacement =
            state.characterActor.GroundVelocity *
            Time.fixedDeltaTime; //compensates the character movements since the last move. this is because the floating collider can go beneath the ground
        state.characterActor.ForceNotGrounded(3);
        state.characterActor.Position = state.characterActor.Position -
                                        state.characterActor.Up *
                                        (Lightbug.CharacterControllerPro.Core.CharacterConstants.ColliderMinBottomOffset + desiredFallVelocity +
                                         safetyReserve);
        state.characterActor.VerticalVelocity = -state.characterActor.Up * desiredFallVelocity;
    }

    /// <summary>
    /// Builds this tick's actor velocity in order: drag, then gravity, then horizontal speed from
    /// the state variable, then external forces and the horizontal clamp.
    /// </summary>
    private void ApplyVelocity()
    {
        if (stateSettings.ApplyDrag)
        {
            // Drag shrinks x each tick. For example, 10 with a drag of 0.1 becomes 9. Going
            // through Vector2 writes z back as 0.
            var velocity = (Vector2)state.variables.velocity.Value;
            velocity.x *= 1 - state.drag.Value;
            state.variables.velocity.Value = velocity;
        }

        // Gravity only builds up while airborne with gravity enabled. For example, -9.81 times
        // 0.02 times a scale of 2 adds -0.3924 per tick, and y is clamped to the min and max
        // constants.
        if (!state.variables.isGrounded.Value && state.variables.isAffectedByGravity.Value)
        {
            var unclampedVelocity = state.characterActor.VerticalVelocity;
            var deltaVelocity = Physics.gravity * Time.fixedDeltaTime * state.gravityScale.Value;
            unclampedVelocity += deltaVelocity;
            state.characterActor.VerticalVelocity = new Vector3(unclampedVelocity.x,
                Mathf.Clamp(unclampedVelocity.y, state.constants.minVerticalVelocity.Value,
                    state.constants.maxVerticalVelocity.Value), unclampedVelocity.z);
        }

        var unclampledVelocity = state.characterActor.Velocity;
        // Horizontal speed comes from state.variables.velocity times speedModifer, while y and z
        // keep the actor's current values.
        unclampledVelocity.x = state.variables.velocity.Value.x * state.variables.speedModifer.Value;

        // A NaN component makes this tick skip external forces and the final assignment, so the
        // actor keeps whatever velocity it already had.
        if (float.IsNaN(unclampledVelocity.x) || float.IsNaN(unclampledVelocity.y) || float.IsNaN(unclampledVelocity.z))
        {
            return;
        }
        state.variables.externalForce.Value = state.externalForcesSystem.Run(Time.time, state.characterActor.Position);
        // External forces are added after the gravity clamp. Only x is clamped again, so forces
        // can push y outside the vertical limits.
        var combinedVelocity = unclampledVelocity + state.variables.externalForce.Value;
        combinedVelocity.x = Mathf.Clamp(combinedVelocity.x, state.constants.minHorizontalVelocity.Value, state.constants.maxHorizontalVelocity.Value);
        state.characterActor.Velocity = combinedVelocity;

        // zeroVelocityY cancels vertical motion after all of the above.
        if (stateSettings.zeroVelocityY)
        {
            state.characterActor.Velocity = new Vector3(state.characterActor.Velocity.x, 0, state.characterActor.Velocity.z);
        }
    }

    /// <summary>
    /// Sets x to speed times curve(t) times the knockback-or-1 factor times the facing. For
    /// example, a speed of 4, a curve value of 0.5, a knockback of 2 and a facing of -1 give -4.
    /// </summary>
    protected void ApplyCurveToVelocity(AnimationCurve curve, float speed, float normalizedTime,
        SerializableReactiveProperty<Vector3> velocity, int flip)
    {
        var curveMultiplierValue =
            curve.Evaluate(normalizedTime) * (stateSettings.ApplyKnockbackMultiplier ? state.variables.knockbackMultiplier.Value : 1);

        var newVelocity = velocity.Value;
        var isHit = this.stateEnum.Equals(CharacterState.Hit);
        // The ?. operator makes hitDirection null when no damage has been taken yet, in which case
        // the facing is used instead.
        var hitDirection = state.tookDamageReactiveProperty.Value?.GetDirection();

        if (isHit && hitDirection != null)
        {
            // In the Hit state the character moves opposite to the damage direction, regardless of
            // which way it faces.
            newVelocity.x = -speed * curveMultiplierValue * (float)hitDirection;
        }
        else
        {
            newVelocity.x = speed * curveMultiplierValue * flip;
        }

        velocity.Value = newVelocity;
    }

    private void SpawnProjectile(int n)
    {
        // n is the index that was used to build the spawn event name in OnEnterState.
        stateSettings.ProjectileSpawners[n].SpawnProjectile();
    }

    private void FaceTarget()
    {
        // Without a target, the facing is left unchanged.
        if (state.target.Value == null)
        {
            return;
        }

        var flip = state.target.Value.position.x > state.spineGameObjectTransform.position.x ? 1 : -1;
        state.animationHandler.SetFlip(flip);
    }

    private void EnableGravity()
    {
        state.variables.isAffectedByGravity.Value = true;
    }

    private void DisableRootMotion()
    {
        state.variables.applyRootMotion.Value = false;
    }

    private void DisableAlwaysNotGrounded()
    {
        state.characterActor.alwaysNotGrounded = false;
    }

    public void OnBlock(Damage damage)
    {
        // Blocked damage is only republished here, with no health change.
        state.blockedDamageReactiveProperty.OnNext(damage);
    }

    public void OnHit(Damage damage)
    {
        // Applies a hit in order: health, flash, particles, slow, damage notification, death or
        // instant-kill event, external force, hit event, and finally the stored knockback.
        state.debugInfo.logger.Log($"{state.gameObject.name} took {damage.damage} damage");
        var knockback = damage.GetKnockback();
        // Instant kills add 1,000,000 to the amount, but only for characters that are not the main
        // character.
        var amount = damage.GetAmount() + (!state.IsMainCharacter.Value && damage.isInstantKill ? 1_000_000 : 0);
        var prevHealth = state.healthComponent.currentHealth.Value;
        state.healthComponent.TakeDamage(amount);
        state.hitFlashEffect.PlayHitFlash();
        if (state.spawnHitParticleTransform != null)
        {
            GameObject.Instantiate(state.hitParticlePrefab, state.spawnHitParticleTransform.position,
                Quaternion.identity);
        }
        else
        {
            state.debugInfo.logger.LogWarning("spawnHitParticleTransform is null");
        }

        if (damage.applySlowEffect)
        {
            state.EffectManager.AddSlow(damage.slowDuration, damage.slowAmount);
        }

        state.tookDamageReactiveProperty.OnNext(damage);
        // isDead is recomputed from health after every hit.
        state.variables.isDead.Value = state.healthComponent.currentHealth.Value <= 0;

        // Death is raised only on the transition from positive health to zero or below, so later
        // hits on a dead character do not repeat it.
        if (prevHealth > 0 && state.variables.isDead.Value)
        {
            state.CharacterEvents.Death.OnNext(Unit.Default);
        }
        else if (damage.isInstantKill)
        {
            state.CharacterEvents.InstantKill.OnNext(Unit.Default);
        }

        if (damage.applyExternalForce)
        {
            state.externalForcesSystem.AddExternalForce(damage.externalForce);
        }

        state.CharacterEvents.Hit.OnNext(damage);
        // The knockback is stored last; ApplyCurveToVelocity reads it when
        // ApplyKnockbackMultiplier is set, and OnExitState resets it to 0.
        state.variables.knockbackMultiplier.Value = knockback;
    }

    private void ApplyEffect(IEffect effect)
    {
        state.EffectManager.AddEffect(effect);
    }

    /// <summary>
    /// Places the actor so that its mirrored grip point sits on the target grip. The result works
    /// out to GripPoint minus the mirrored gripPoint. For example, gripPoint (0.5,1,0), a facing of
    /// -1 and GripPoint (10,4,0) give (10.5,3,0).
    /// </summary>
    private void TeleportToGrip()
    {
        var prevPosition = state.characterActor.Position;
        var gripOffset = state.characterActor.Position + (state.gripPoint.ComponentWiseMultiply(new Vector3(state.animationHandler.GetFlip(), 1, 1)));
        var newPosition = (state.characterActor.Position - gripOffset) + state.variables.targetGrip.Value.GripPoint;
        var offset = newPosition - prevPosition;
        state.CharacterTeleport.Teleport(newPosition);
        // The follow camera is moved by the negative of the teleport offset.
        state.followCamera.transform.position -= offset;
    }

    /// <summary>
    /// Places the actor at the bar spin point minus its own bar spin offset, with x mirrored by the
    /// facing. The follow camera is then moved by the negative of the offset, as in TeleportToGrip.
    /// </summary>
    private void TeleportToBarSpin()
    {
        var prevPosition = state.characterActor.Position;
        var flip = state.animationHandler.GetFlip();
        var barSpinPointMirrored = state.barSpinPoint.ComponentWiseMultiply(new Vector3(flip, 1, 1));
        var newPosition = state.variables.targetBarSpin.Value.BarSpinPoint - barSpinPointMirrored;

        var offset = newPosition - prevPosition;
        state.CharacterTeleport.Teleport(newPosition);
        state.followCamera.transform.position -= offset;
    }
}
