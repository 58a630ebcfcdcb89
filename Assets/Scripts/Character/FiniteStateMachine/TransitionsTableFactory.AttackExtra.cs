/*
 * Supplies boolean predicates that decide when the character state machine may leave its attack
 * states, and builds the exit transitions for the extra attack states. Most predicates ignore
 * their argument and read flags from the shared `conditions` member; others also read
 * per-character flags from `state.variables`, so their result depends on both.
 * BuildAttackExtraTransitions walks `attackExtraState` and `attackExtraEvent` in parallel and, for
 * each pair, emits four guarded transitions (Healing, Crouch, Run, Fall) and then one to Idle with
 * no guard. The First-to-Fifth groups of predicates repeat the same checks under different name
 * prefixes.
 */
using System.Collections.Generic;

    public partial class TransitionsTableFactory
    {
        private sealed partial class AttackExtraRules
        {
            /// <summary>
            /// The argument is unused, so the result is whatever `conditions.Crouch` holds when the
            /// machine evaluates the guard, not a value captured when the transition was built.
            /// </summary>
            internal bool CrouchCondition(CharacterStateData data)
            {
                return conditions.Crouch;
            }

            internal bool MovementCondition(CharacterStateData data)
            {
                return conditions.Movement;
            }

            internal bool FallCondition(CharacterStateData data)
            {
                return conditions.Fall;
            }

            /// <summary>
            /// All three must hold: the shared crouch flag, the attack marked interruptible, and
            /// the character on the ground. For example, crouch held while airborne gives false
            /// because `isGrounded` is false.
            /// </summary>
            internal bool CrouchAttackInterruptCondition(CharacterStateData state)
            {
                return conditions.Crouch && state.variables.attackInterruptible.Value && state.variables.isGrounded.Value;
            }

            /// <summary>
            /// Same shape as CrouchAttackInterruptCondition, but it keys on a buffered attack press
            /// (`wasAttackPressed`) instead of interruptibility, so a crouch input plus a pressed
            /// attack passes even when the attack is not interruptible.
            /// </summary>
            internal bool CrouchAttackPressedCondition(CharacterStateData state)
            {
                return conditions.Crouch && state.variables.wasAttackPressed.Value && state.variables.isGrounded.Value;
            }

            /// <summary>
            /// The per-character flags are tested first; `&amp;&amp;` short-circuits, so
            /// `conditions.AttackSlide` is read only when the attack is interruptible and grounded.
            /// </summary>
            internal bool SlideAttackInterruptCondition(CharacterStateData state)
            {
                return state.variables.attackInterruptible.Value && state.variables.isGrounded.Value && conditions.AttackSlide;
            }

            /// <summary>
            /// Pressed counterpart of SlideAttackInterruptCondition: `wasAttackPressed` replaces
            /// `attackInterruptible`, and the grounded and slide checks are unchanged.
            /// </summary>
            internal bool SlideAttackPressedCondition(CharacterStateData state)
            {
                return state.variables.wasAttackPressed.Value && state.variables.isGrounded.Value && conditions.AttackSlide;
            }

            /// <summary>
            /// This jump check is gated by `AttackInterruptible`, whereas the Second to Fifth jump
            /// checks are gated by `JumpInterruptible`.
            /// </summary>
            internal bool AttackJumpCondition(CharacterStateData data)
            {
                return conditions.Jump && conditions.AttackInterruptible;
            }

            internal bool AttackDashCondition(CharacterStateData data)
            {
                return conditions.Dash && conditions.AttackInterruptible;
            }

            /// <summary>
            /// Its body matches AttackDashCondition, but it is a separate method, so editing one
            /// leaves the other's behaviour unchanged.
            /// </summary>
            internal bool AttackDashAltCondition(CharacterStateData data)
            {
                return conditions.Dash && conditions.AttackInterruptible;
            }

            /// <summary>
            /// Passes unless the character's `ignoreFallEvent` flag is set, and then only while the
            /// attack is interruptible.
            /// </summary>
            internal bool AttackFallEventCondition(CharacterStateData state)
            {
                return !state.variables.ignoreFallEvent.Value && conditions.AttackInterruptible;
            }

            /// <summary>
            /// Unlike AttackFallEventCondition, this uses the live grounded flag rather than a fall
            /// event, so it also catches leaving the ground without one.
            /// </summary>
            internal bool AttackNotGroundedCondition(CharacterStateData state)
            {
                return !state.variables.isGrounded.Value && conditions.AttackInterruptible;
            }

            /// <summary>
            /// No interruptibility check, so it returns true during any part of the attack in which
            /// `GroundBlock` is set.
            /// </summary>
            internal bool AttackGroundBlockCondition(CharacterStateData data)
            {
                return conditions.GroundBlock;
            }

            /// <summary>
            /// Stricter variant of AttackGroundBlockCondition: ground block passes only once the
            /// attack is interruptible.
            /// </summary>
            internal bool AttackGroundBlockInterruptibleCondition(CharacterStateData data)
            {
                return conditions.GroundBlock && conditions.AttackInterruptible;
            }

            internal bool AttackGroundBlockAltCondition(CharacterStateData data)
            {
                return conditions.GroundBlock;
            }

            internal bool AttackAirBlockCondition(CharacterStateData data)
            {
                return conditions.AirBlock && conditions.AttackInterruptible;
            }

            /// <summary>
            /// Airborne, staggerable and interruptible must all hold; being grounded alone makes it
            /// false.
            /// </summary>
            internal bool AttackAirStaggerCondition(CharacterStateData state)
            {
                return !state.variables.isGrounded.Value && state.variables.canBeStaggered.Value && conditions.AttackInterruptible;
            }

            /// <summary>
            /// Omits the grounded check, so it is also true in the air whenever
            /// AttackAirStaggerCondition is true.
            /// </summary>
            internal bool AttackStaggerCondition(CharacterStateData state)
            {
                return state.variables.canBeStaggered.Value && conditions.AttackInterruptible;
            }

            internal IEnumerable<Transition<CharacterState, CharacterEvent, CharacterStateData>> BuildAttackExtraTransitions()
            {
                // A new list is built on every call; transitions are not cached, only their guard
                // delegates are.
                var transitions = new List<Transition<CharacterState, CharacterEvent, CharacterStateData>>();
                // Both arrays are read with the same index, so `attackExtraEvent` needs at least
                // as many entries as `attackExtraState` or indexing throws. An empty state array
                // yields an empty list; two states yield ten transitions.
                for (int index = 0; index < attackExtraState.Length; index++)
                {
                    CharacterState extraState = attackExtraState[index];
                    CharacterEvent extraEvent = attackExtraEvent[index];

                    // The `??` assignment turns the method group into a delegate once, stores it
                    // in `cachedHealingCondition`, and reuses that instance for every later state
                    // and every later call.
                    transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>
                        .From(new[] { extraState })
                        .To(new[] { CharacterState.Healing })
                        .On(new[] { extraEvent })
                        .When(cachedHealingCondition ?? (cachedHealingCondition = ExtraHealingCondition)));

                    // Uses ExtraCrouchCondition, not CrouchCondition; both read
                    // `conditions.Crouch`, but only this one is cached in `cachedCrouchCondition`.
                    transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>
                        .From(new[] { extraState })
                        .To(new[] { CharacterState.Crouch })
                        .On(new[] { extraEvent })
                        .When(cachedCrouchCondition ?? (cachedCrouchCondition = ExtraCrouchCondition)));

                    // The target is Run although the guard is the movement flag.
                    transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>
                        .From(new[] { extraState })
                        .To(new[] { CharacterState.Run })
                        .On(new[] { extraEvent })
                        .When(cachedMovementCondition ?? (cachedMovementCondition = ExtraMovementCondition)));

                    transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>
                        .From(new[] { extraState })
                        .To(new[] { CharacterState.Fall })
                        .On(new[] { extraEvent })
                        .When(cachedFallCondition ?? (cachedFallCondition = ExtraFallCondition)));

                    // No When clause, unlike the four transitions above it; it is added last for
                    // the same state and event.
                    transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>
                        .From(new[] { extraState })
                        .To(new[] { CharacterState.Idle })
                        .On(new[] { extraEvent }));
                }
                // The concrete List is returned typed as IEnumerable, so callers receive a fresh
                // sequence on each call.
                return transitions;
            }

            /// <summary>
            /// Reads the compound healing flag from `conditions`; the argument is unused.
            /// </summary>
            internal bool ExtraHealingCondition(CharacterStateData data)
            {
                return conditions.HealingCompound;
            }

            internal bool ExtraCrouchCondition(CharacterStateData data)
            {
                return conditions.Crouch;
            }

            internal bool ExtraMovementCondition(CharacterStateData data)
            {
                return conditions.Movement;
            }

            internal bool ExtraFallCondition(CharacterStateData data)
            {
                return conditions.Fall;
            }

            /// <summary>
            /// Gated by `JumpInterruptible`; the dash, fall and block checks in this group are
            /// gated by `AttackInterruptible`.
            /// </summary>
            internal bool SecondJumpCondition(CharacterStateData data)
            {
                return conditions.Jump && conditions.JumpInterruptible;
            }

            /// <summary>
            /// Body identical to AttackDashCondition.
            /// </summary>
            internal bool SecondDashCondition(CharacterStateData data)
            {
                return conditions.Dash && conditions.AttackInterruptible;
            }

            /// <summary>
            /// Same body as SecondDashCondition.
            /// </summary>
            internal bool SecondDashAltCondition(CharacterStateData data)
            {
                return conditions.Dash && conditions.AttackInterruptible;
            }

            /// <summary>
            /// Same rule as AttackFallEventCondition: the character's `ignoreFallEvent` must be
            /// clear and the attack interruptible.
            /// </summary>
            internal bool SecondFallEventCondition(CharacterStateData state)
            {
                return !state.variables.ignoreFallEvent.Value && conditions.AttackInterruptible;
            }

            /// <summary>
            /// Reads the live `isGrounded` flag, so walking off a ledge satisfies it without any
            /// fall event.
            /// </summary>
            internal bool SecondNotGroundedCondition(CharacterStateData state)
            {
                return !state.variables.isGrounded.Value && conditions.AttackInterruptible;
            }

            /// <summary>
            /// Passes regardless of interruptibility; compare
            /// SecondGroundBlockInterruptibleCondition below.
            /// </summary>
            internal bool SecondGroundBlockCondition(CharacterStateData data)
            {
                return conditions.GroundBlock;
            }

            internal bool SecondGroundBlockInterruptibleCondition(CharacterStateData data)
            {
                return conditions.GroundBlock && conditions.AttackInterruptible;
            }

            internal bool SecondGroundBlockAltCondition(CharacterStateData data)
            {
                return conditions.GroundBlock;
            }

            /// <summary>
            /// Air block requires interruptibility; there is no air counterpart that skips it.
            /// </summary>
            internal bool SecondAirBlockCondition(CharacterStateData data)
            {
                return conditions.AirBlock && conditions.AttackInterruptible;
            }

            /// <summary>
            /// Airborne, staggerable and interruptible must all hold.
            /// </summary>
            internal bool SecondAirStaggerCondition(CharacterStateData state)
            {
                return !state.variables.isGrounded.Value && state.variables.canBeStaggered.Value && conditions.AttackInterruptible;
            }

            /// <summary>
            /// No grounded check, so it also passes in the air.
            /// </summary>
            internal bool SecondStaggerCondition(CharacterStateData state)
            {
                return state.variables.canBeStaggered.Value && conditions.AttackInterruptible;
            }

            /// <summary>
            /// Same `JumpInterruptible` gate as SecondJumpCondition.
            /// </summary>
            internal bool ThirdJumpCondition(CharacterStateData data)
            {
                return conditions.Jump && conditions.JumpInterruptible;
            }

            internal bool ThirdDashCondition(CharacterStateData data)
            {
                return conditions.Dash && conditions.AttackInterruptible;
            }

            internal bool ThirdDashAltCondition(CharacterStateData data)
            {
                return conditions.Dash && conditions.AttackInterruptible;
            }

            /// <summary>
            /// Fall event not ignored and attack interruptible, same as the other FallEvent
            /// predicates.
            /// </summary>
            internal bool ThirdFallEventCondition(CharacterStateData state)
            {
                return !state.variables.ignoreFallEvent.Value && conditions.AttackInterruptible;
            }

            internal bool ThirdNotGroundedCondition(CharacterStateData state)
            {
                return !state.variables.isGrounded.Value && conditions.AttackInterruptible;
            }

            /// <summary>
            /// Ground block alone; ThirdGroundBlockInterruptibleCondition adds the interruptible
            /// requirement.
            /// </summary>
            internal bool ThirdGroundBlockCondition(CharacterStateData data)
            {
                return conditions.GroundBlock;
            }

            internal bool ThirdGroundBlockInterruptibleCondition(CharacterStateData data)
            {
                return conditions.GroundBlock && conditions.AttackInterruptible;
            }

            internal bool ThirdGroundBlockAltCondition(CharacterStateData data)
            {
                return conditions.GroundBlock;
            }

            internal bool ThirdAirBlockCondition(CharacterStateData data)
            {
                return conditions.AirBlock && conditions.AttackInterruptible;
            }

            /// <summary>
            /// All three flags must be true: not grounded, staggerable, interruptible.
            /// </summary>
            internal bool ThirdAirStaggerCondition(CharacterStateData state)
            {
                return !state.variables.isGrounded.Value && state.variables.canBeStaggered.Value && conditions.AttackInterruptible;
            }

            internal bool ThirdStaggerCondition(CharacterStateData state)
            {
                return state.variables.canBeStaggered.Value && conditions.AttackInterruptible;
            }

            /// <summary>
            /// Same jump rule as the Second and Third groups.
            /// </summary>
            internal bool FourthJumpCondition(CharacterStateData data)
            {
                return conditions.Jump && conditions.JumpInterruptible;
            }

            internal bool FourthDashCondition(CharacterStateData data)
            {
                return conditions.Dash && conditions.AttackInterruptible;
            }

            internal bool FourthDashAltCondition(CharacterStateData data)
            {
                return conditions.Dash && conditions.AttackInterruptible;
            }

            /// <summary>
            /// Reads the per-character `ignoreFallEvent` and the shared interruptible flag.
            /// </summary>
            internal bool FourthFallEventCondition(CharacterStateData state)
            {
                return !state.variables.ignoreFallEvent.Value && conditions.AttackInterruptible;
            }

            internal bool FourthNotGroundedCondition(CharacterStateData state)
            {
                return !state.variables.isGrounded.Value && conditions.AttackInterruptible;
            }

            internal bool FourthGroundBlockCondition(CharacterStateData data)
            {
                return conditions.GroundBlock;
            }

            /// <summary>
            /// Ground block plus interruptibility.
            /// </summary>
            internal bool FourthGroundBlockInterruptibleCondition(CharacterStateData data)
            {
                return conditions.GroundBlock && conditions.AttackInterruptible;
            }

            internal bool FourthGroundBlockAltCondition(CharacterStateData data)
            {
                return conditions.GroundBlock;
            }

            internal bool FourthAirBlockCondition(CharacterStateData data)
            {
                return conditions.AirBlock && conditions.AttackInterruptible;
            }

            /// <summary>
            /// Air stagger requires the character to be off the ground as well as staggerable.
            /// </summary>
            internal bool FourthAirStaggerCondition(CharacterStateData state)
            {
                return !state.variables.isGrounded.Value && state.variables.canBeStaggered.Value && conditions.AttackInterruptible;
            }

            internal bool FourthStaggerCondition(CharacterStateData state)
            {
                return state.variables.canBeStaggered.Value && conditions.AttackInterruptible;
            }

            /// <summary>
            /// Jump check gated by `JumpInterruptible`, as in the other numbered groups.
            /// </summary>
            internal bool FifthJumpCondition(CharacterStateData data)
            {
                return conditions.Jump && conditions.JumpInterruptible;
            }

            internal bool FifthDashCondition(CharacterStateData data)
            {
                return conditions.Dash && conditions.AttackInterruptible;
            }

            internal bool FifthDashAltCondition(CharacterStateData data)
            {
                return conditions.Dash && conditions.AttackInterruptible;
            }

            internal bool FifthFallEventCondition(CharacterStateData state)
            {
                return !state.variables.ignoreFallEvent.Value && conditions.AttackInterruptible;
            }

            /// <summary>
            /// True while the character is not grounded and the attack is interruptible.
            /// </summary>
            internal bool FifthNotGroundedCondition(CharacterStateData state)
            {
                return !state.variables.isGrounded.Value && conditions.AttackInterruptible;
            }

            internal bool FifthGroundBlockCondition(CharacterStateData data)
            {
                return conditions.GroundBlock;
            }

            internal bool FifthGroundBlockInterruptibleCondition(CharacterStateData data)
            {
                return conditions.GroundBlock && conditions.AttackInterruptible;
            }

            /// <summary>
            /// Same body as FifthGroundBlockCondition.
            /// </summary>
            internal bool FifthGroundBlockAltCondition(CharacterStateData data)
            {
                return conditions.GroundBlock;
            }

            internal bool FifthAirBlockCondition(CharacterStateData data)
            {
                return conditions.AirBlock && conditions.AttackInterruptible;
            }

            /// <summary>
            /// All three conditions must hold, as in the earlier AirStagger predicates.
            /// </summary>
            internal bool FifthAirStaggerCondition(CharacterStateData state)
            {
                return !state.variables.isGrounded.Value && state.variables.canBeStaggered.Value && conditions.AttackInterruptible;
            }

            /// <summary>
            /// Staggerable and interruptible; the grounded flag is not consulted.
            /// </summary>
            internal bool FifthStaggerCondition(CharacterStateData state)
            {
                return state.variables.canBeStaggered.Value && conditions.AttackInterruptible;
            }
        }
    }
