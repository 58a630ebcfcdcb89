/*
 * Turns player input, physics contacts and animation events into events for the character state
 * machine, and keeps the shared `variables` reactive state in step with the actor each frame.
 * WireInput builds R3 chains that map button states to CharacterEvent values and send them to
 * StateMachine.TriggerEvent, and InitializeStateEventTriggers adds a second set built from
 * grounding, vertical velocity and button presses. Start calls WireParts, takes the parent
 * Rigidbody and capsule, and subscribes to animation, hit, block and freeze streams, while Update
 * refreshes the ledge rays, spine rotation and grounding flags that those chains read. Jump and
 * dash counters also live here, including a coyote-time delay before walking off a ledge spends a
 * jump. Each R3 subscription is tied to this component's lifetime with AddTo(this).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;
using DG.Tweening;
using Lightbug.CharacterControllerPro.Core;
using Lightbug.Utilities;
using ObservableCollections;
using R3;
using R3.Triggers;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using VContainer;
using VContainer.Unity;
using Random = UnityEngine.Random;

public partial class PlayableCharacterController : CharacterStateData
{
    public SkeletonAnimation skeletonAnimationSpineBoy;

    /// <summary>
    /// Maps each shield collider now inside the activator trigger to the subscription that will
    /// remove it, so the map holds at most one entry per collider.
    /// </summary>
    private ObservableDictionary<Collider, IDisposable> shieldCollidersDictionary = new();

    /// <summary>
    /// Tracks ShieldTag colliders while they stay inside activatorCollider's trigger.
    /// </summary>
    private void TrackShieldColliders()
    {
        var onTriggerEventTrigger = activatorCollider.GetComponent<OnTriggerEventTrigger>();

        onTriggerEventTrigger.OnEnterObservable
            .Where(other => other.GetComponent<ShieldTag>() != null)
            .Subscribe(shieldCollider =>
            {
                // A second enter for a collider that is already tracked is ignored, so no
                // duplicate key is added.
                if (shieldCollidersDictionary.ContainsKey(shieldCollider))
                {
                    return;
                }

                // The entry ends on the first of three signals: the collider is destroyed, it is
                // disabled, or it leaves the trigger. Take(1) then completes the stream, so the
                // removal runs once.
                var disposable = Observable.Merge(
                        shieldCollider.OnDestroyAsObservable().AsUnitObservable(),
                        shieldCollider.OnDisableAsObservable().AsUnitObservable(),
                        onTriggerEventTrigger.OnExitObservable.Where(c => c == shieldCollider).AsUnitObservable()
                    )
                    .Take(1)
                    .Subscribe(_ =>
                    {
                        // The subscription disposes itself and removes its key, so the same
                        // collider can be tracked again when it re-enters.
                        if (shieldCollidersDictionary.TryGetValue(shieldCollider, out var d))
                        {
                            d.Dispose();
                            shieldCollidersDictionary.Remove(shieldCollider);
                        }
                    });

                shieldCollidersDictionary.Add(shieldCollider, disposable);

                // Also bound to this component, so pending watchers are released when the
                // character is destroyed.
                disposable.AddTo(this);
            })
            .AddTo(this);
    }

    public bool isCurrentStateDash;

    public int shieldColliders;

    public SpriteRenderer _maskSpriteRenderer;

    private Tween _maskSpriteRendererTween;
    public float duration = .15f;
    public Ease _ease;

    /// <summary>
    /// Fades the mask sprite to opaque when toggled on and to transparent when off, over `duration`
    /// seconds with `_ease`.
    /// </summary>
    public void ToggleDimension(bool isToggled)
    {
        // The running fade is killed first, so a quick on-off-on sequence can't leave two tweens
        // driving the same alpha.
        _maskSpriteRendererTween?.Kill();
        if (isToggled)
        {
            // SetLink ties the tween to this GameObject, so DOTween kills it when the object is
            // destroyed.
            _maskSpriteRendererTween = _maskSpriteRenderer.DOFade(1, duration).SetEase(_ease).SetLink(gameObject);
        }
        else
        {
            _maskSpriteRendererTween = _maskSpriteRenderer.DOFade(0, duration).SetEase(_ease).SetLink(gameObject);
        }
    }

    public void EnableAI(bool isEnabled)
    {
        isAI.Value = isEnabled;
    }

    /// <summary>
    /// Maps a state to its name string. Dead and InstantDeath share "death", Rise, Fall and
    /// DashDown share "jump", and any state not listed falls back to "idle".
    /// </summary>
    public static string ToName(CharacterState state)
    {
        return state switch
        {
            CharacterState.Dead => "death",
            CharacterState.InstantDeath => "death",
            CharacterState.Hit => "run-to-idle",
            CharacterState.Idle => "idle",
            CharacterState.Rise => "jump",
            CharacterState.Fall => "jump",
            CharacterState.Run => "run",
            CharacterState.AttackRanged => "shoot",
            CharacterState.DashDown => "jump",
            CharacterState.GroundDash => "idle-turn",
            CharacterState.Cutscene => "portal",
            _ => "idle"
        };
    }

    public void StartCharacterCutScene()
    {
        StateMachine.ChangeState(CharacterState.Cutscene);
    }

    void WireInput()
    {
        // Jump going down while Down is held raises StartDashDown. The Jump chain below sees the
        // same press, so the state machine can receive both events for one press.
        input[GamePlayAction.Jump].Select(keyState => keyState == ActionButtonState.Down && input[GamePlayAction.Down].CurrentValue == ActionButtonState.Down)
            .WhereTrue()
            .AsUnitObservable()
            .Select(_ => CharacterEvent.StartDashDown)
            .Subscribe(StateMachine.TriggerEvent)
            .AddTo(this);

        // Presses count only while jump input is enabled, and the checks run in order, so the
        // first one that matches picks the event.
        input[GamePlayAction.Jump].Pressed().Where(_ => variables.isJumpInputEnabled.Value)
            .Select(_ =>
            {
                // Holding Down on a one-way platform, with neither foot ray touching environment,
                // drops through the platform instead of jumping.
                if (input[GamePlayAction.Down].CurrentValue == ActionButtonState.Down && characterActor.IsGroundAOneWayPlatform &&
                    !variables.isLeftFootOnEnvironment.Value && !variables.isRightFootOnEnvironment.Value)
                {
                    return CharacterEvent.StartFall;
                }

                // Holding Down while gripping a wall lets go of the grip.
                if (input[GamePlayAction.Down].CurrentValue == ActionButtonState.Down && variables.targetGrip.Value != null)
                {
                    return CharacterEvent.EndWallGrip;
                }

                if (input[GamePlayAction.Down].CurrentValue == ActionButtonState.Down && !characterActor.IsGrounded)
                {
                    // Holding Down in the air maps to null, and the Where below drops it, so the
                    // press does nothing.
                    return (CharacterEvent?)null;
                }

                return CharacterEvent.StartJump;
            })
            .Where(x => x != null)
            .Select(x => x!.Value)
            .Subscribe(StateMachine.TriggerEvent)
            .AddTo(this);

        // HorizontalMovementInput is -1, 0 or 1. Input opposite to the facing starts the wall side
        // look: with flip 1 and input -1, -1 * -1 = 1 matches. ForceNotify below makes this chain
        // see repeated equal values as well.
        HorizontalMovementInput
            .Where(input => input * -1 == animationHandler.GetFlip())
            .Select(_ => CharacterEvent.StartWallSideLook)
            .Subscribe(StateMachine.TriggerEvent)
            .AddTo(this);

        // Releasing the direction (0), or pressing toward the facing, ends the side look.
        HorizontalMovementInput
            .Where(input => input == 0 || input == animationHandler.GetFlip())
            .Select(_ => CharacterEvent.EndWallSideLook)
            .Subscribe(StateMachine.TriggerEvent)
            .AddTo(this);

        input[GamePlayAction.Down].IsDownObservable()
            .Subscribe(isCrouchInputDown => { variables.isCrouchInputDown.Value = isCrouchInputDown; })
            .AddTo(this);

        // Crouch starts and ends only while grounded. A press or release in the air changes only
        // isCrouchInputDown.
        input[GamePlayAction.Down].Pressed()
            .Where(_ => variables.isGrounded.Value)
            .Select(_ => CharacterEvent.StartCrouch)
            .Subscribe(StateMachine.TriggerEvent)
            .AddTo(this);

        input[GamePlayAction.Down].Released()
            .Where(_ => variables.isGrounded.Value)
            .Select(_ => CharacterEvent.EndCrouch)
            .Subscribe(StateMachine.TriggerEvent)
            .AddTo(this);

        // Prepend gives CombineLatest a first value from each source, so the look logic runs
        // before any look key is touched.
        var isUpInputDown = input[GamePlayAction.LookUp].IsDownObservable().Prepend(false);
        var isDownInputDown = input[GamePlayAction.LookDown].IsDownObservable().Prepend(false);
        // Held time of each look key, starting at 0, which is compared with lookUpDownDelay below.
        var upHoldDuration = isUpInputDown.HeldSeconds(true).Prepend(0);
        var downHoldDuration = isDownInputDown.HeldSeconds(true).Prepend(0); 

        var isUpHeld = upHoldDuration.Select(t => t >= lookUpDownDelay.Value);
        var isDownHeld = downHoldDuration.Select(t => t >= lookUpDownDelay.Value);

        // Runs again whenever any of the four values changes and picks the new look direction from
        // the previous one.
        Observable.CombineLatest(isUpInputDown, isDownInputDown, isUpHeld, isDownHeld).Subscribe(t =>
        {
            var isUpInputDown_ = t[0];
            var isDownInputDown_ = t[1];
            var isUpHeld_ = t[2];
            var isDownHeld_ = t[3];

            var previousLookDirection = variables.lookingDirection.Value;

            // Check if enough time has passed since the last non-straight look direction
            var timeSinceLastNonStraightLook = Time.time - lastNonStraightLookTime;
            // True if the character last looked up or down no more than lookUpDownDelay ago. With
            // a delay of 0.3 and the last such look at 10.0, a press at 10.2 gives 0.2 <= 0.3, so
            // it is within the window. At start the value is false, because the last time is
            // negative infinity.
            var isWithinDelay = timeSinceLastNonStraightLook <= lookUpDownDelay.Value;

            LookingDirection newLookingDirection;

            if (isUpInputDown_ && isDownInputDown_) // Both keys pressed, no change
            {
                newLookingDirection = previousLookDirection;
            }
            else if (previousLookDirection == LookingDirection.Straight)
            {
                // From Straight, a bare press switches at once only inside the window. Outside it,
                // the key must be held for lookUpDownDelay, and only while the opposite key is up.
                if (isWithinDelay)
                {
                    // Allow immediate switches within a delay window
                    if (isDownInputDown_) // Switching to Down
                    {
                        newLookingDirection = LookingDirection.Down;
                    }
                    else if (isUpInputDown_) // Switching to Up
                    {
                        newLookingDirection = LookingDirection.Up;
                    }
                    else if (isDownHeld_) // Holding Down
                    {
                        newLookingDirection = LookingDirection.Down;
                    }
                    else if (isUpHeld_) // Holding Up
                    {
                        newLookingDirection = LookingDirection.Up;
                    }
                    else
                    {
                        newLookingDirection = LookingDirection.Straight;
                    }
                }
                else if (isDownHeld_ && !isUpInputDown_) // Holding down
                {
                    newLookingDirection = LookingDirection.Down;
                }
                else if (isUpHeld_ && !isDownInputDown_) // Holding up
                {
                    newLookingDirection = LookingDirection.Up;
                }
                else
                {
                    newLookingDirection = LookingDirection.Straight;
                }
            }
            else if (isDownInputDown_) // Still holding down, no change
            {
                newLookingDirection = LookingDirection.Down;
            }
            else if (isUpInputDown_) // Still holding up, no change
            {
                newLookingDirection = LookingDirection.Up;
            }
            else if (isDownHeld_)
            {
                newLookingDirection = LookingDirection.Down;
            }
            else if (isUpHeld_)
            {
                newLookingDirection = LookingDirection.Up;
            }
            else
            {
                newLookingDirection = LookingDirection.Straight;
            }

            // Once the character is looking up or down, it stays that way as long as the same key
            // is down. It returns to Straight only when neither key is down or held.
            variables.lookingDirection.Value = newLookingDirection;

            // Update lastNonStraightLookTime and record the direction
            if (newLookingDirection != LookingDirection.Straight)
            {
                // Refreshed on every emission that leaves the character looking up or down, so the
                // window counts from the last such emission.
                lastNonStraightLookTime = Time.time;
                lastNonStraightLookDirection = newLookingDirection;
            }

            // Set camera offset based on lookingDirection
            var followCameraOffsetY = (previousLookDirection != LookingDirection.Straight || isWithinDelay) && isDownInputDown_
                ? followCameraOffsetDown
                : (previousLookDirection != LookingDirection.Straight || isWithinDelay) && isUpInputDown_
                    ? followCameraOffsetUp
                    : newLookingDirection switch
                    {
                        LookingDirection.Up => followCameraOffsetUp,
                        LookingDirection.Down => followCameraOffsetDown,
                        _ => 0
                    };

            // A key pressed while already looking, or inside the window, moves the camera at once
            // even before the direction changes. Otherwise the offset follows the new direction,
            // and Straight gives 0.
            followCamera.SetOffsetY(followCameraOffsetY);
        }).AddTo(this);

        // Interact and InteractRelease query the overlap again on each call, so the two calls can
        // reach different objects if the character has moved.
        input[GamePlayAction.Interact].Pressed().Subscribe(Interact).AddTo(this);
        input[GamePlayAction.Interact].Released().Subscribe(InteractRelease).AddTo(this);

        // Right minus left gives -1, 0 or 1. Holding both gives 0.
        input[GamePlayAction.Left].Select(keyState => keyState == ActionButtonState.Down)
            .CombineLatest(input[GamePlayAction.Right].Select(keyState => keyState == ActionButtonState.Down),
                (left, right) => (right ? 1 : 0) - (left ? 1 : 0))
            .Subscribe(horizontalMovementInput =>
            {
                HorizontalMovementInput.Value = horizontalMovementInput;
                // Pushes the value even when it equals the current one, so the movement chains
                // also react to repeated equal values.
                HorizontalMovementInput.ForceNotify();
            })
            .AddTo(this);

        // Each press signals both the energy component and the health component, before any
        // hold-to-heal logic.
        input[GamePlayAction.Heal].Pressed().Subscribe(_ =>
        {
            energyComponent.tryUseEnergy.OnNext(Unit.Default);
            healthComponent.HealPressed.OnNext(Unit.Default);
        }).AddTo(this);

        // Holding Heal for startHealingDelaySeconds starts healing.
        input[GamePlayAction.Heal].HeldForDuration(startHealingDelaySeconds.Value).Select(_ => CharacterEvent.StartHeal)
            .Subscribe(StateMachine.TriggerEvent)
            .AddTo(this);

        // After every state entry, a Heal button that is still held while grounded starts healing
        // again.
        StateMachine.PostEnterState.Select(_ => CharacterEvent.StartHeal)
            .Where(_ => input[GamePlayAction.Heal].IsDown() && variables.isGrounded.Value)
            .Subscribe(StateMachine.TriggerEvent)
            .AddTo(this);

        input[GamePlayAction.Heal].Released().Select(_ => CharacterEvent.EndHeal).Subscribe(StateMachine.TriggerEvent).AddTo(this);

        // ThrowCard counts as a ranged attack only when held for less than the heal delay minus
        // 0.05 seconds. With a delay of 0.5, a hold must be shorter than 0.45 s.
        input[GamePlayAction.ThrowCard].HeldForLessThanDuration(startHealingDelaySeconds.Value - .05f)
            .Select(_ => CharacterEvent.StartAttackRanged)
            .Subscribe(StateMachine.TriggerEvent)
            .AddTo(this);

        input[GamePlayAction.AttackRanged].Pressed()
            .Select(_ => CharacterEvent.StartAttackRanged)
            .Subscribe(StateMachine.TriggerEvent)
            .AddTo(this);
    }

    public void StartState(CharacterState state)
    {
        StateMachine.ChangeState(state);
    }

    public void TriggerEvent(CharacterEvent @event)
    {
        StateMachine.TriggerEvent(@event);
    }

    /// <summary>
    /// Mirrors CanCollectParticles onto every damage component's collector flag. Collected particle
    /// values are added to the shared coin count only while collecting is allowed.
    /// </summary>
    void WireParticles()
    {
        CanCollectParticles.Subscribe(canCollect =>
        {
            foreach (var damageComponent in damageComponents)
            {
                damageComponent.addAsCollector.Value = canCollect;
            }
        }).AddTo(this);

        collectableParticleCollector.ParticleCollected.Where(_ => CanCollectParticles.Value).Subscribe(value => { GamePlaySceneManager.Coins.Value += value; })
            .AddTo(this);
    }

    /// <summary>
    /// Uses the collider's world bounds, with extents as half sizes, rotated by the collider's
    /// transform. It calls Interact on every overlapping collider that has an Interactable.
    /// </summary>
    public void Interact(Unit _)
    {
        var bounds = activatorCollider.bounds;
        var hitColliders = Physics.OverlapBox(bounds.center, bounds.extents, activatorCollider.transform.rotation);

        foreach (var hitCollider in hitColliders)
        {
            hitCollider.GetComponent<Interactable>()?.Interact();
        }
    }

    public void InteractRelease(Unit _)
    {
        var bounds = activatorCollider.bounds;
        var hitColliders = Physics.OverlapBox(bounds.center, bounds.extents, activatorCollider.transform.rotation);

        foreach (var hitCollider in hitColliders)
        {
            hitCollider.GetComponent<Interactable>()?.InteractRelease();
        }
    }

    /// <summary>
    /// Returns without healing on a non-positive amount, at full health, or when dead. The particle
    /// effect plays only when healing is applied.
    /// </summary>
    public void Heal(int amount)
    {
        if (amount <= 0)
        {
            return;
        }

        if (healthComponent.currentHealth.CurrentValue == healthComponent.maxHealth.Value)
        {
            return;
        }

        if (variables.isDead.Value)
        {
            return;
        }

        healthComponent.Heal(amount);

        healingEffectParticleSystem.Play();
    }

    public void EnableCanPassthrough()
    {
        variables.canPassThrough.Value = true;
    }

    public void DisableCanPassthrough()
    {
        variables.canPassThrough.Value = false;
    }

    /// <summary>
    /// WireParts runs first, before anything here subscribes to it.
    /// </summary>
    public void Start()
    {
        WireParts();

        rb = GetComponentInParent<Rigidbody>();
        capsuleCollider.Value = GetComponentInParent<CapsuleCollider>();
        // Bits are ORed in, so existing constraints stay and the body is kept on its Z plane.
        rb.constraints |= RigidbodyConstraints.FreezePositionZ;

        Observable.NextFrame().Subscribe(_ => { }).AddTo(this);

        var footStepTrailEvents = animationHandler.OnAnimationEventUnitObservable(spineEvents.footStepTrailEvent);
        footStepTrailEvents.Where(_ => footStepTrailPrefab != null && footStepTrailSpawner != null).Subscribe(_ =>
        {
            var footStepTrail = Instantiate(footStepTrailPrefab);
            footStepTrail.transform.position = footStepTrailSpawner.position;
            // The trail faces along the character's facing. Flip 1 gives an X rotation of -90, and
            // flip -1 gives 90.
            footStepTrail.transform.rotation = Quaternion.Euler(animationHandler.GetFlip() * -90, 90, 0);
        }).AddTo(this);
        var jumpTrailEvents = animationHandler.OnAnimationEventUnitObservable(spineEvents.jumpTrailEvent);

        jumpTrailEvents.Where(_ => jumpTrailPrefab != null && footStepTrailSpawner != null).Subscribe(_ =>
        {
            // This one is created through the VContainer resolver, unlike the footstep trail
            // above.
            var jumpTrail = ObjectResolver.Instantiate(jumpTrailPrefab);
            jumpTrail.transform.position = footStepTrailSpawner.position;
        }).AddTo(this);

        // Sets or clears only the X and Y freeze bits, leaving the Z lock from above untouched.
        variables.freezeMovement.Subscribe(freezeMovement =>
        {
            RigidbodyConstraints rigidbodyConstraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY;

            if (freezeMovement)
            {
                rb.constraints |= rigidbodyConstraints;
            }
            else
            {
                rb.constraints &= ~rigidbodyConstraints;
            }
        }).AddTo(this);

        // Instant kill wins first. A juggle hit starts a juggle only when the character can be
        // juggled, and otherwise it is a normal hit.
        CharacterEvents.Hit
            .Select(hit => hit.isInstantKill ? CharacterEvent.StartInstantDeath :
                hit.startJuggle && variables.canBeJuggled.Value ? CharacterEvent.StartJuggleRise : CharacterEvent.StartHit)
            .Subscribe(e => { StateMachine.TriggerEvent(e, true); }).AddTo(this);

        // Do runs before the subscriber, so the block count is already raised when
        // StartBlockSuccess is triggered.
        blockedDamageReactiveProperty
            .Do(_ => variables.successfulBlocks.Value++)
            .Subscribe(_ => { StateMachine.TriggerEvent(CharacterEvent.StartBlockSuccess); })
            .AddTo(this);

        // Removed again in OnDestroy.
        characterActor.OnWallHit += OnWallHit;
    }

    private void OnWallHit(Contact hit)
    {
    }

    /// <summary>
    /// Returns if Start has not yet set rb. Otherwise it clears the X and Y freeze bits and leaves
    /// variables.freezeMovement unchanged.
    /// </summary>
    public void UnlockMovement()
    {
        if (!rb)
        {
            return;
        }

        RigidbodyConstraints rigidbodyConstraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY;

        rb.constraints &= ~rigidbodyConstraints;
    }

    public void InitializeStateEventTriggers()
    {
        // Fires each time isGrounded emits true, raising CharacterEvents.Land before the Land
        // state event.
        landEventTrigger = variables.isGrounded.Where(isGrounded => isGrounded).Do(_ => CharacterEvents.Land.OnNext(Unit.Default)).Select(_ => CharacterEvent.Land);

        // Samples vertical velocity every FixedUpdate and pairs each sample with the one before.
        // It fires at the apex of an airborne arc, for example 0.4 then -0.1. The first sample has
        // no pair, so it never fires on that step.
        Observable<CharacterEvent> fallEventTriggerApex = Observable.EveryUpdate(UnityFrameProvider.FixedUpdate)
            .Select(_ => characterActor.VerticalVelocity.y)
            .Pairwise().Where(pair =>
                characterActor.PreviousState == CharacterActorState.NotGrounded &&
                characterActor.CurrentState == CharacterActorState.NotGrounded &&
                pair.Previous > 0 && pair.Current < 0)
            .Do(_ => debugInfo.logger.Log("fallEventTriggerApex"))
            .Select(_ => CharacterEvent.StartFall);

        // Fires on the step the actor goes from stable or unstable grounded to not grounded. It
        // never fires while alwaysNotGrounded is set.
        Observable<CharacterEvent> fallEventTriggerStartedFalling = Observable.EveryUpdate(UnityFrameProvider.FixedUpdate)
            .Where(_ =>
            {
                var wasGrounded = characterActor.PreviousState is CharacterActorState.StableGrounded or CharacterActorState.UnstableGrounded;
                var isNotGrounded = characterActor.CurrentState is CharacterActorState.NotGrounded;
                var startedFalling = wasGrounded && isNotGrounded;
                if (characterActor.alwaysNotGrounded)
                {
                    return false;
                }

                return startedFalling;
            })
            .Do(_ => debugInfo.logger.Log("fallEventTriggerStartedFalling"))
            .Select(_ => CharacterEvent.StartFall);

        fallEventTrigger = Observable.Merge(fallEventTriggerApex, fallEventTriggerStartedFalling);

        // Any non-zero direction while grounded raises StartRunning. Stopping also needs direction
        // input to be enabled.
        startRunningEventTrigger = HorizontalMovementInput
            .Where(input => input != 0 && variables.isGrounded.Value)
            .Select(_ => CharacterEvent.StartRunning);

        stopMovementEventTrigger = HorizontalMovementInput
            .Where(input => input == 0 && variables.isGrounded.Value && variables.isDirectionInputEnabled.Value)
            .Select(_ => CharacterEvent.StopMovement);

        stopJumpEventTrigger = input[GamePlayAction.Jump].Released()
            .Where(_ => variables.isJumpInputEnabled.Value)
            .Select(_ => CharacterEvent.StopJump);

        startAttackEventTrigger = input[GamePlayAction.PrimaryAttack].Pressed()
            .Select(_ => CharacterEvent.StartAttack);

        startBlockEventTrigger = input[GamePlayAction.Block].Pressed()
            .Select(_ => CharacterEvent.StartBlock);

        // Input is polled before the direction is read. No direction gives a backwards dash, and
        // grounding picks ground versus air.
        startDashEventTrigger = input[GamePlayAction.Dash].Pressed()
            .Select(_ =>
            {
                input.Poll();
                if (HorizontalMovementInput.Value == 0)
                {
                    return variables.isGrounded.Value ? CharacterEvent.StartGroundDashBackwards : CharacterEvent.StartAirDashBackwards;
                }

                return variables.isGrounded.Value ? CharacterEvent.StartGroundDash : CharacterEvent.StartAirDash;
            });

        // The combo-special button raises the same StartAttack event as the primary attack.
        startAttackComboSpecialEventTrigger = input[GamePlayAction.AttackComboSpecial].Pressed().Select(_ => CharacterEvent.StartAttack);

        startDeadEventTrigger = variables.isDead.Where(isDead => isDead)
            .Select(_ => CharacterEvent.StartDead);

        List<Observable<CharacterEvent>> characterEventObservables = new List<Observable<CharacterEvent>>
        {
            landEventTrigger,
            fallEventTrigger,
            startRunningEventTrigger,
            stopMovementEventTrigger,
            stopJumpEventTrigger,
            startAttackEventTrigger,
            startBlockEventTrigger,
            startDashEventTrigger,
            startAttackComboSpecialEventTrigger,
            startDeadEventTrigger
        };

        // Every trigger goes straight to the state machine, and each subscription ends with this
        // component.
        characterEventObservables.ForEach(e =>
        {
            e.Subscribe(StateMachine.TriggerEvent).AddTo(this);
        });
    }

    /// <summary>
    /// Ledge rays run first, so the foot flags read by the jump logic are fresh for this frame.
    /// </summary>
    protected void Update()
    {
        IsOnLedge();

        if (StateMachine.CurrentState.CurrentValue == CharacterState.JuggleFall)
        {
            spineJuggleFallRotate.JuggleFallRotateSpine();
        }
        else
        {
            spineSlopeRotation.SlopeRotateSpine();
        }

        // A one-way platform counts as ground. The land trigger listens to this property.
        variables.isGrounded.Value = characterActor.IsGrounded || characterActor.IsGroundAOneWayPlatform;
        variables.ground.Value = characterActor.GroundObject;
    }

    /// <summary>
    /// Non-null while a walk-off fall has started and its jump deduction is still pending.
    /// </summary>
    private IDisposable _coyoteTimer;

    /// <summary>
    /// Cancels any pending coyote deduction and refills jumps to maxJumps plus extraJumps.
    /// </summary>
    public void ResetJumps()
    {
        _coyoteTimer?.Dispose();
        _coyoteTimer = null;
        variables.jumpsLeft.Value = constants.maxJumps.Value + variables.extraJumps.Value;
    }

    public enum JumpMoment
    {
        FallStart,
        Rise
    }

    /// <summary>
    /// Clamps jumpsLeft down to max plus extra first. With maxJumps 2, extraJumps 0 and 3 jumps
    /// left, it becomes 2.
    /// </summary>
    public void DecreaseJumps(JumpMoment moment)
    {
        int maxAllowed = constants.maxJumps.Value + variables.extraJumps.Value;

        if (variables.jumpsLeft.Value > maxAllowed)
        {
            variables.jumpsLeft.Value = maxAllowed;
        }

        switch (moment)
        {
            // Starting a fall arms one timer, and only if jumps remain. After coyoteTimeSeconds it
            // takes one jump, so a late jump can't use the ground jump.
            case JumpMoment.FallStart:
                if (_coyoteTimer == null && variables.jumpsLeft.Value > 0)
                {
                    _coyoteTimer = Observable.Timer(TimeSpan.FromSeconds(variables.coyoteTimeSeconds.Value))
                        .Subscribe(_ =>
                        {
                            variables.jumpsLeft.Value = Mathf.Max(0, variables.jumpsLeft.Value - 1);
                            _coyoteTimer = null;
                        })
                        .AddTo(this);
                }

                break;
            // A jump takes exactly one jump. If the coyote timer is pending it is cancelled, so
            // jumping inside the window costs 1, not 2. With max 2, walking off and jumping in
            // time goes 2 to 1, and one air jump then reaches 0.
            case JumpMoment.Rise:
                if (variables.jumpsLeft.Value <= 0)
                {
                    return; // We can't jump if no jumps are left
                }

                if (_coyoteTimer != null)
                {
                    _coyoteTimer.Dispose();
                    _coyoteTimer = null;
                    variables.jumpsLeft.Value = Mathf.Max(0, variables.jumpsLeft.Value - 1);
                }
                else
                {
                    variables.jumpsLeft.Value = Mathf.Max(0, variables.jumpsLeft.Value - 1);
                }
                break;
        }
    }

    /// <summary>
    /// Refills dashes to maxDash plus extraDashes.
    /// </summary>
    public void ResetDashes()
    {
        variables.dashLeft.Value = constants.maxDash.Value + variables.extraDashes.Value;
    }

    /// <summary>
    /// Casts two downward rays from points offset by xOffset left and right and raised by yOffset.
    /// A foot is on an edge when the first mask finds nothing, and on environment when the second
    /// mask hits.
    /// </summary>
    private void IsOnLedge()
    {
        var rayLength = ledgeDetection.RayLength;
        var leftFootPosition = characterActor.Position + Vector3.up * ledgeDetection.yOffset + Vector3.left * ledgeDetection.xOffset;
        var rightFootPosition = characterActor.Position + Vector3.up * ledgeDetection.yOffset + Vector3.right * ledgeDetection.xOffset;
        variables.isLeftFootOnEdge.Value = !Physics.Raycast(leftFootPosition, Vector3.down, rayLength, 1280);
        variables.isRightFootOnEdge.Value = !Physics.Raycast(rightFootPosition, Vector3.down, rayLength, 1280);

        variables.isLeftFootOnEnvironment.Value = Physics.Raycast(leftFootPosition, Vector3.down, rayLength, 1024);
        variables.isRightFootOnEnvironment.Value = Physics.Raycast(rightFootPosition, Vector3.down, rayLength, 1024);

        // Editor lines are red over an edge and green over ground.
        Debug.DrawLine(leftFootPosition, leftFootPosition + Vector3.down * rayLength, variables.isLeftFootOnEdge.Value ? Color.red : Color.green);
        Debug.DrawLine(rightFootPosition, rightFootPosition + Vector3.down * rayLength, variables.isRightFootOnEdge.Value ? Color.red : Color.green);
    }

    public void CallEvent(CharacterEvent characterEvent) => StateMachine.TriggerEvent(characterEvent);

    /// <summary>
    /// Enum.Parse is case-sensitive and throws if the name matches no CharacterEvent.
    /// </summary>
    public void CallEvent(string characterEvent)
    {
        var ce = (CharacterEvent)Enum.Parse(typeof(CharacterEvent), characterEvent);
        StateMachine.TriggerEvent(ce);
    }

    /// <summary>
    /// Runs TeleportBehaviour once from the inspector context menu, resolved through VContainer.
    /// </summary>
    [ContextMenu("Teleport/Run Once")]
    public void TeleportBehaviourMethod()
    {
        ObjectResolver.Resolve<TeleportBehaviour>().OnStart();
    }

    LookingDirection lastNonStraightLookDirection;
    /// <summary>
    /// Starts at negative infinity, so the first look test is always outside the delay window.
    /// </summary>
    float lastNonStraightLookTime = float.NegativeInfinity;

    [Header("DEVELOPMENT")]
    public float bonusSpeedInitial = 10f;
    public float bonusSpeedDecay = 10f;
    public float decayDurationSeconds = 1f;
    public float decaySign = 1f;
    public int decayIntervals = 10;

    /// <summary>
    /// Unhooks the wall-hit handler added in Start.
    /// </summary>
    void OnDestroy()
    {
        characterActor.OnWallHit -= OnWallHit;
    }
}
