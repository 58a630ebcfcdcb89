/*
 * Builds the transition table for a character state machine as an array of StateTransition
 * entries. Create first lists fixed rules for the movement, hit, fall and block states, using
 * shared predicates over the per-character variables. It then appends repeated groups whose counts
 * come from the machine's conditions: air jumps, air dashes, air attacks, attack chains, crouch
 * attacks and charged holds with their success and fail outcomes. Static helpers map a loop index
 * to the matching state or event through fixed lookup arrays, so each count must stay within its
 * array's length.
 */
using System;
using System.Collections.Generic;
using R3;

public class TransitionsTableFactory
{
    /// <summary>
    /// Holds no state, so Create depends only on the machine passed to it and builds a fresh table
    /// on each call.
    /// </summary>
    public TransitionsTableFactory()
    {
    }

    /// <summary>
    /// Maps a chain position to its attack state: positions 0 to 4 give AttackExtra1 to
    /// AttackExtra5, and positions 5 to 11 give AttackChain1 to AttackChain7. For example, index 6
    /// fails the index &lt; 5 test and reads chain slot 6 - 5 = 1, which is AttackChain2. An index
    /// of 12 or more throws ArgumentOutOfRangeException from the list indexer, and a negative index
    /// throws IndexOutOfRangeException. The result is a one-element array, which the loops in
    /// Create iterate over.
    /// </summary>
    private static CharacterState[] CreateAttackState(int index, CharacterConditions conditions)
    {
        var attackExtraState = new[] { CharacterState.AttackExtra1, CharacterState.AttackExtra2, CharacterState.AttackExtra3, CharacterState.AttackExtra4, CharacterState.AttackExtra5 };
        var chainAttackState = new List<CharacterState>() { CharacterState.AttackChain1, CharacterState.AttackChain2, CharacterState.AttackChain3, CharacterState.AttackChain4, CharacterState.AttackChain5, CharacterState.AttackChain6, CharacterState.AttackChain7 };
        var maxAttackChain = conditions.AttacksUnlocked;

        return index < attackExtraState.Length ? new[] { attackExtraState[index] } : new[] { chainAttackState[index - attackExtraState.Length] };
    }

    /// <summary>
    /// Event counterpart of CreateAttackState with the same split at 5. Both tables must keep the
    /// same order so that one index yields the event and the state of the same attack; for example,
    /// index 2 gives AttackExtra3 in both.
    /// </summary>
    private static CharacterEvent[] CreateAttackEvent(int index, CharacterConditions conditions)
    {
        var attackExtraEvent = new[] { CharacterEvent.AttackExtra1, CharacterEvent.AttackExtra2, CharacterEvent.AttackExtra3, CharacterEvent.AttackExtra4, CharacterEvent.AttackExtra5 };
        var chainAttackEvent = new List<CharacterEvent> { CharacterEvent.AttackChain1, CharacterEvent.AttackChain2, CharacterEvent.AttackChain3, CharacterEvent.AttackChain4, CharacterEvent.AttackChain5, CharacterEvent.AttackChain6, CharacterEvent.AttackChain7 };
        var maxAttackChain = conditions.AttacksUnlocked;

        return index < attackExtraEvent.Length ? new[] { attackExtraEvent[index] } : new[] { chainAttackEvent[index - attackExtraEvent.Length] };
    }

    /// <summary>
    /// Five-entry lookup: indexes 0 to 4 give ChargedAttackHold1 to ChargedAttackHold5, and any
    /// other index throws IndexOutOfRangeException. The hold event, success and fail helpers use
    /// the same range and order, so one index picks matching entries across all of them.
    /// </summary>
    private static CharacterState[] CreateAttackHoldState(int index)
    {
        var chainAttackHoldState = new[]
            { CharacterState.ChargedAttackHold1, CharacterState.ChargedAttackHold2, CharacterState.ChargedAttackHold3, CharacterState.ChargedAttackHold4, CharacterState.ChargedAttackHold5 };

        return new[] { chainAttackHoldState[index] };
    }

    /// <summary>
    /// Event side of CreateAttackHoldState. Index j here must line up with hold state j, because
    /// Create adds the event and the state for the same j together.
    /// </summary>
    private static CharacterEvent[] CreateAttackHoldEvent(int index)
    {
        var chainAttackHoldEvent = new[]
            { CharacterEvent.ChargedAttackHold1, CharacterEvent.ChargedAttackHold2, CharacterEvent.ChargedAttackHold3, CharacterEvent.ChargedAttackHold4, CharacterEvent.ChargedAttackHold5 };

        return new[] { chainAttackHoldEvent[index] };
    }

    /// <summary>
    /// Outcome state for a completed hold. Create reaches it from CreateAttackHoldState at the same
    /// index, so the two arrays must stay aligned.
    /// </summary>
    private static CharacterState[] CreateAttackHoldSuccessState(int index)
    {
        var chainAttackHoldSuccessState = new[]
            { CharacterState.ChargedAttackHoldSuccess1, CharacterState.ChargedAttackHoldSuccess2, CharacterState.ChargedAttackHoldSuccess3, CharacterState.ChargedAttackHoldSuccess4, CharacterState.ChargedAttackHoldSuccess5 };

        return new[] { chainAttackHoldSuccessState[index] };
    }

    /// <summary>
    /// Event that moves hold state j to success state j. It is limited to five entries, as the
    /// state array is.
    /// </summary>
    private static CharacterEvent[] CreateAttackHoldSuccessEvent(int index)
    {
        var chainAttackHoldSuccessEvent = new[]
        {
            CharacterEvent.ChargedAttackHoldSuccess1, CharacterEvent.ChargedAttackHoldSuccess2, CharacterEvent.ChargedAttackHoldSuccess3, CharacterEvent.ChargedAttackHoldSuccess4,
            CharacterEvent.ChargedAttackHoldSuccess5
        };

        return new[] { chainAttackHoldSuccessEvent[index] };
    }

    /// <summary>
    /// Outcome state for a failed hold, indexed exactly like the success states.
    /// </summary>
    private static CharacterState[] CreateAttackHoldFailState(int index)
    {
        var chainAttackHoldFailState = new[] { CharacterState.ChargedAttackHoldFail1, CharacterState.ChargedAttackHoldFail2, CharacterState.ChargedAttackHoldFail3, CharacterState.ChargedAttackHoldFail4, CharacterState.ChargedAttackHoldFail5 };

        return new[] { chainAttackHoldFailState[index] };
    }

    /// <summary>
    /// Event that moves hold state j to fail state j. Indexes 5 and above throw.
    /// </summary>
    private static CharacterEvent[] CreateAttackHoldFailEvent(int index)
    {
        var chainAttackHoldFailEvent = new[] { CharacterEvent.ChargedAttackHoldFail1, CharacterEvent.ChargedAttackHoldFail2, CharacterEvent.ChargedAttackHoldFail3, CharacterEvent.ChargedAttackHoldFail4, CharacterEvent.ChargedAttackHoldFail5 };

        return new[] { chainAttackHoldFailEvent[index] };
    }

    /// <summary>
    /// Has only two entries, so a MaxAttackCrouchChain above 2 makes Create throw when it reaches
    /// index 2.
    /// </summary>
    private static CharacterState[] CreateAttackCrouchState(int index, CharacterConditions conditions)
    {
        var chainAttackCrouchState = new[] { CharacterState.CrouchAttackHold1, CharacterState.CrouchAttackHold2 };
        var maxAttackCrouchChain = conditions.AttacksCrouchUnlocked;

        return new[] { chainAttackCrouchState[index] };
    }

    /// <summary>
    /// Event partner of CreateAttackCrouchState. Index 0 gives CrouchAttackHold1 and index 1 gives
    /// CrouchAttackHold2.
    /// </summary>
    private static CharacterEvent[] CreateAttackCrouchEvent(int index, CharacterConditions conditions)
    {
        var chainAttackCrouchEvent = new[] { CharacterEvent.CrouchAttackHold1, CharacterEvent.CrouchAttackHold2 };
        var maxAttackCrouchChain = conditions.AttacksCrouchUnlocked;

        return new[] { chainAttackCrouchEvent[index] };
    }


    /// <summary>
    /// The lambdas below keep a reference to conditions, so they read its current values whenever
    /// they are evaluated. Loop counts, leading boolean arguments and the Idle/Run choices for
    /// Finish are read once, while this method runs.
    /// </summary>
    public StateTransition<CharacterState>[] Create(CharacterStateMachine characterStateMachine)
    {
        var conditions = characterStateMachine.conditions;

        // Hit rule shared by all the fixed states: the character must not be ignoring hits and
        // must be Vulnerable. takeGroundHit adds a grounded check and takeFall adds a not-grounded
        // check, so whenever takeFall holds, takeHit also holds. Each predicate reads the reactive
        // values through .Value at the moment it is called.
        Predicate<CharacterStateData> takeHit = state => state.variables.ignoreHit.Value is false && state.variables.invulnerable.Value == CharacterInvulnerableStates.Vulnerable;

        Predicate<CharacterStateData> takeGroundHit = state => state.variables.ignoreHit.Value is false && state.variables.invulnerable.Value == CharacterInvulnerableStates.Vulnerable && state.variables.isGrounded.Value;

        Predicate<CharacterStateData> takeFall = state => state.variables.ignoreHit.Value is false && state.variables.invulnerable.Value == CharacterInvulnerableStates.Vulnerable && state.variables.isGrounded.Value is false;

        // A stagger needs ground contact and canBeStaggered. Unlike the hit predicates, it does
        // not look at ignoreHit or invulnerability.
        Predicate<CharacterStateData> takeDown = state => state.variables.isGrounded.Value && state.variables.canBeStaggered.Value;

        // True only when fall events are not ignored, isGroundOWP is set and neither foot is on
        // the environment. It serves as the validateTransition for Idle's first Fall entry and as
        // a plain predicate for the Fall-to-Landed entry.
        Predicate<CharacterStateData> ignoreFallTransition = state => state.variables.ignoreFallEvent.Value is false && state.variables.isGroundOWP.Value && state.variables.isLeftFootOnEnvironment.Value is false &&
                                                                     state.variables.isRightFootOnEnvironment.Value is false;

        // fallTransition and dashTransition test the same flag. They are separate values, so
        // changing one leaves the other as it is.
        Predicate<CharacterStateData> fallTransition = state => state.variables.ignoreFallEvent.Value is false;
        Predicate<CharacterStateData> dashTransition = state => state.variables.ignoreFallEvent.Value is false;

        // Fixed entries, grouped by source state. Within each group, the Hit entry with takeFall
        // sits directly before the one with takeHit, and both share the same source and event.
        // Idle's two CrouchAttackHold1 entries take AttacksCrouchUnlocked >= 1 as a leading
        // boolean that is fixed at build time. Run tests the same condition inside its lambdas, so
        // it is re-checked on every evaluation.
        StateTransition<CharacterState>[] states =
        {
            new(CharacterState.Idle, CharacterEvent.Hit, takeFall),
            new(CharacterState.Idle, CharacterEvent.Hit, takeHit),
            new(CharacterState.Idle, CharacterEvent.Fall, fallTransition, validateTransition: ignoreFallTransition),
            new(CharacterState.Idle, CharacterEvent.Jump, state => state.variables.isGrounded.Value),
            new(CharacterState.Idle, CharacterEvent.StaggerFall, takeDown),
            new(CharacterState.Idle, CharacterEvent.Fall, fallTransition, validateTransition: state => state.variables.isGrounded.Value is false),
            new(conditions.AttacksCrouchUnlocked >= 1, CharacterState.Idle, CharacterEvent.CrouchAttackHold1, state => state.variables.attackInterruptible.Value && state.variables.isGrounded.Value && conditions.Crouch),
            new(conditions.AttacksCrouchUnlocked >= 1, CharacterState.Idle, CharacterEvent.CrouchAttackHold1, state => state.variables.wasAttackPressed.Value && conditions.Crouch && state.variables.isGrounded.Value),

            new(CharacterState.Run, CharacterEvent.Hit, takeFall),
            new(CharacterState.Run, CharacterEvent.Hit, takeHit),
            new(CharacterState.Run, CharacterEvent.Fall, fallTransition, validateTransition: state => state.variables.isGrounded.Value is false),
            new(CharacterState.Run, CharacterEvent.Jump, state => state.variables.isGrounded.Value),
            new(CharacterState.Run, CharacterEvent.Hit, takeGroundHit),
            new(CharacterState.Run, CharacterEvent.StaggerFall, takeDown),
            new(CharacterState.Run, CharacterEvent.AttackSlide, state => state.variables.attackInterruptible.Value && state.variables.isGrounded.Value && conditions.AttackSlide),
            new(CharacterState.Run, CharacterEvent.AttackSlide, state => state.variables.wasAttackPressed.Value && state.variables.isGrounded.Value && conditions.AttackSlide),
            new(CharacterState.Run, CharacterEvent.AttackChain1, state => state.variables.wasAttackPressed.Value && state.variables.isGrounded.Value && conditions.IsUpInputActionDown),
            new(CharacterState.Run, CharacterEvent.AttackChain1, state => state.variables.attackInterruptible.Value && state.variables.isGrounded.Value && conditions.IsUpInputActionDown),
            new(CharacterState.Run, CharacterEvent.CrouchAttackHold1, state => state.variables.attackInterruptible.Value && conditions.AttacksCrouchUnlocked >= 1 && conditions.Crouch && state.variables.isGrounded.Value),
            new(CharacterState.Run, CharacterEvent.CrouchAttackHold1, state => conditions.AttacksCrouchUnlocked >= 1 && state.variables.wasAttackPressed.Value && conditions.Crouch && state.variables.isGrounded.Value),

            new(CharacterState.Jump, CharacterEvent.Fall, fallTransition),
            new(CharacterState.Jump, CharacterEvent.Hit, takeFall),
            new(CharacterState.Jump, CharacterEvent.Hit, takeHit),

            new(CharacterState.Fall, CharacterEvent.Landed, ignoreFallTransition),
            new(CharacterState.Fall, CharacterEvent.Landed, state => state.variables.isGrounded.Value),
            new(CharacterState.Fall, CharacterEvent.Hit, takeFall),
            new(CharacterState.Fall, CharacterEvent.Hit, takeHit),
            new(CharacterState.Fall, CharacterEvent.AttackChain1),

            new(CharacterState.HealingCompound, CharacterEvent.Jump, state => state.variables.isGrounded.Value),
            new(CharacterState.HealingCompound, CharacterEvent.Crouch, state => state.variables.isGrounded.Value),
            new(CharacterState.HealingCompound, CharacterEvent.Movement, state => state.variables.isGrounded.Value),
            new(CharacterState.HealingCompound, CharacterEvent.Fall, fallTransition, validateTransition: state => state.variables.isGrounded.Value is false),
            new(CharacterState.HealingCompound, CharacterEvent.Hit, takeFall),
            new(CharacterState.HealingCompound, CharacterEvent.Hit, takeHit),
            new(CharacterState.HealingCompound, CharacterEvent.StaggerFall, takeDown),

            new(CharacterState.Crouch, CharacterEvent.Jump, state => state.variables.isGrounded.Value),
            new(CharacterState.Crouch, CharacterEvent.Fall, fallTransition, validateTransition: state => state.variables.isGrounded.Value is false),
            new(CharacterState.Crouch, CharacterEvent.Movement, state => state.variables.isGrounded.Value),
            new(CharacterState.Crouch, CharacterEvent.Hit, takeFall),
            new(CharacterState.Crouch, CharacterEvent.Hit, takeHit),

            new(CharacterState.GroundBlock, CharacterEvent.Movement, _ => conditions.Movement && conditions.MovementInterruptible),
            new(CharacterState.GroundBlock, CharacterEvent.Jump),
            new(CharacterState.GroundBlock, CharacterEvent.Fall, fallTransition),
            new(CharacterState.GroundBlock, CharacterEvent.Hit, takeFall),
            new(CharacterState.GroundBlock, CharacterEvent.Hit, takeHit),

            new(CharacterState.AirBlock, CharacterEvent.Landed),
            new(CharacterState.AirBlock, CharacterEvent.Movement, _ => conditions.Movement && conditions.MovementInterruptible),
            new(CharacterState.AirBlock, CharacterEvent.DashFall, dashTransition),
            new(CharacterState.AirBlock, CharacterEvent.Hit, takeFall),
            new(CharacterState.AirBlock, CharacterEvent.Hit, takeHit)
        };

        // Adds one event per allowed air jump as an offset from AirJump in the enum's underlying
        // value. For example, a MaxAirJumps of 2 adds AirJump and AirJump + 1 from both Idle and
        // Run. A count of zero or less adds nothing. Each Add result is assigned back to states.
        for (var i = 0; i < conditions.MaxAirJumps; i++)
        {
            {
                var j = i;
                states = states.Add(new StateTransition<CharacterState>(CharacterState.Idle, CharacterEvent.AirJump + j, "AirJump"));
                states = states.Add(new StateTransition<CharacterState>(CharacterState.Run, CharacterEvent.AirJump + j, "AirJump"));
            }
        }

        // Same events from the airborne Jump and Fall states. As a separate loop, it places every
        // Idle/Run air-jump entry before the Jump/Fall ones.
        for (var i = 0; i < conditions.MaxAirJumps; i++)
        {
            {
                var j = i;
                states = states.Add(new StateTransition<CharacterState>(CharacterState.Jump, CharacterEvent.AirJump + j, "AirJump"));
                states = states.Add(new StateTransition<CharacterState>(CharacterState.Fall, CharacterEvent.AirJump + j, "AirJump"));
            }
        }

        // Air dashes follow the air-jump pattern and are counted by MaxAirDashes: the ground
        // states come first, and the next loop adds Jump and Fall.
        for (var i = 0; i < conditions.MaxAirDashes; i++)
        {
            {
                var j = i;
                states = states.Add(new StateTransition<CharacterState>(CharacterState.Idle, CharacterEvent.AirDash + j, "AirDash"));
                states = states.Add(new StateTransition<CharacterState>(CharacterState.Run, CharacterEvent.AirDash + j, "AirDash"));
            }
        }

        for (var i = 0; i < conditions.MaxAirDashes; i++)
        {
            {
                var j = i;
                states = states.Add(new StateTransition<CharacterState>(CharacterState.Jump, CharacterEvent.AirDash + j, "AirDash"));
                states = states.Add(new StateTransition<CharacterState>(CharacterState.Fall, CharacterEvent.AirDash + j, "AirDash"));
            }
        }

        // For each air attack, adds seven entries from Jump, Fall, GroundBlock and AirBlock. The
        // lambdas capture only conditions, never j, so every iteration gets identical predicates
        // and only the event offset changes. The first AirBlock entry tests
        // conditions.GroundBlock, and the second tests AirBlock together with AttackInterruptible.
        for (var i = 0; i < conditions.MaxAirAttacks; i++)
        {
            {
                var j = i;
                states = states.Add(new StateTransition<CharacterState>(CharacterState.Jump, CharacterEvent.AirAttack + j, _ => conditions.Jump && conditions.AttackInterruptible, "AirAttack"));
                states = states.Add(new StateTransition<CharacterState>(CharacterState.Fall, CharacterEvent.AirAttack + j, state => state.variables.ignoreFallEvent.Value is false && conditions.AttackInterruptible, "AirAttack"));
                states = states.Add(new StateTransition<CharacterState>(CharacterState.Fall, CharacterEvent.AirAttack + j, state => state.variables.isGrounded.Value is false && conditions.AttackInterruptible, "AirAttack"));
                states = states.Add(new StateTransition<CharacterState>(CharacterState.GroundBlock, CharacterEvent.AirAttack + j, _ => conditions.GroundBlock, "AirAttack"));
                states = states.Add(new StateTransition<CharacterState>(CharacterState.GroundBlock, CharacterEvent.AirAttack + j, _ => conditions.GroundBlock && conditions.AttackInterruptible, "AirAttack"));
                states = states.Add(new StateTransition<CharacterState>(CharacterState.AirBlock, CharacterEvent.AirAttack + j, _ => conditions.GroundBlock, "AirAttack"));
                states = states.Add(new StateTransition<CharacterState>(CharacterState.AirBlock, CharacterEvent.AirAttack + j, _ => conditions.AirBlock && conditions.AttackInterruptible, "AirAttack"));
            }
        }

        // Adds two more Fall entries per air attack. Both require canBeStaggered and
        // AttackInterruptible, and the first also requires the character to be airborne.
        for (var i = 0; i < conditions.MaxAirAttacks; i++)
        {
            {
                var j = i;
                states = states.Add(new StateTransition<CharacterState>(CharacterState.Fall, CharacterEvent.AirAttack + j, state => state.variables.isGrounded.Value is false && state.variables.canBeStaggered.Value && conditions.AttackInterruptible, "AirAttack"));
                states = states.Add(new StateTransition<CharacterState>(CharacterState.Fall, CharacterEvent.AirAttack + j, state => state.variables.canBeStaggered.Value && conditions.AttackInterruptible, "AirAttack"));
            }
        }

        // Builds the attack chain for positions 0 through MaxAirAttackChain - 1. A count above 12
        // makes CreateAttackState throw. Each attack is entered from Idle or Run by its event,
        // without a predicate.
        for (var i = 0; i < conditions.MaxAirAttackChain; i++)
        {
            var j = i;
            var attackstate = CreateAttackState(j, conditions);
            var attackEvent = CreateAttackEvent(j, conditions);
            for (var attackStateIndex = 0; attackStateIndex < attackstate.Length; attackStateIndex++)
            {
                states = states.Add(new StateTransition<CharacterState>(CharacterState.Idle, attackEvent[attackStateIndex]));
                states = states.Add(new StateTransition<CharacterState>(CharacterState.Run, attackEvent[attackStateIndex]));
                // The leading booleans are fixed here. With AttacksUnlocked set to 3, 1 + j < 3 is
                // true for j = 0 and j = 1, and false for j = 2. The next entry's 0 < 1 + j is
                // true for every non-negative j. The two entries differ only in whether
                // wasAttackPressed must be set or clear.
                states = states.Add(new StateTransition<CharacterState>(1 + j < conditions.AttacksUnlocked, attackstate[attackStateIndex], state => state.variables.wasAttackPressed.Value));
                states = states.Add(new StateTransition<CharacterState>(0 < 1 + j, attackstate[attackStateIndex], state => state.variables.wasAttackPressed.Value is false));
                // Finish leads to Idle when MovementInterruptible is true at build time and to Run
                // otherwise. The choice is made once and is not re-read later.
                states = states.Add(new StateTransition<CharacterState>(lastState: attackstate[attackStateIndex], state: conditions.MovementInterruptible ? CharacterState.Idle : CharacterState.Run, triggeringEvent: CharacterEvent.Finish));
            }

            // For the attack's events, adds AnyState entries targeting Fall, Jump and AirBlock,
            // each with a predicate that returns false for every input.
            foreach (var currentState in new[] { CharacterState.Fall, CharacterState.Jump, CharacterState.AirBlock })
            {
                foreach (var eventCharacter in attackEvent)
                {
                    states = states.Add(new StateTransition<CharacterState>(State.AnyState, currentState, eventCharacter, _ => false));
                }
            }
        }

        // Crouch attacks: a MaxAttackCrouchChain above 2 throws in CreateAttackCrouchState. Each
        // crouch attack is entered from Idle or Crouch, gets an entry whose only predicate checks
        // that the character is grounded, and finishes to Idle or Run by the same build-time
        // choice the chain uses.
        for (var i = 0; i < conditions.MaxAttackCrouchChain; i++)
        {
            var j = i;
            var attackCrouchState = CreateAttackCrouchState(j, conditions);
            var attackCrouchEvent = CreateAttackCrouchEvent(j, conditions);
            for (var attackStateIndex = 0; attackStateIndex < attackCrouchState.Length; attackStateIndex++)
            {
                states = states.Add(new StateTransition<CharacterState>(CharacterState.Idle, attackCrouchEvent[attackStateIndex]));
                states = states.Add(new StateTransition<CharacterState>(CharacterState.Crouch, attackCrouchEvent[attackStateIndex]));
                states = states.Add(new StateTransition<CharacterState>(true, attackCrouchState[attackStateIndex], state => state.variables.isGrounded.Value));
                states = states.Add(new StateTransition<CharacterState>(lastState: attackCrouchState[attackStateIndex], state: conditions.MovementInterruptible ? CharacterState.Idle : CharacterState.Run, triggeringEvent: CharacterEvent.Finish));
            }
        }

        // Charged hold j (from 0 to 4) is entered from Idle, Run, Jump and GroundBlock without a
        // predicate, and from Fall only when fall events are not ignored.
        for (var i = 0; i < conditions.MaxAttackChargedHold; i++)
        {
            var j = i;
            var attackstate = CreateAttackHoldState(j);
            var attackEvent = CreateAttackHoldEvent(j);
            for (var attackStateIndex = 0; attackStateIndex < attackstate.Length; attackStateIndex++)
            {
                states = states.Add(new StateTransition<CharacterState>(CharacterState.Idle, attackEvent[attackStateIndex]));
                states = states.Add(new StateTransition<CharacterState>(CharacterState.Run, attackEvent[attackStateIndex]));
                states = states.Add(new StateTransition<CharacterState>(CharacterState.Jump, attackEvent[attackStateIndex]));
                states = states.Add(new StateTransition<CharacterState>(CharacterState.Fall, attackEvent[attackStateIndex], state => state.variables.ignoreFallEvent.Value is false));
                states = states.Add(new StateTransition<CharacterState>(CharacterState.GroundBlock, attackEvent[attackStateIndex]));
                // This overload takes the hold state, a grounded predicate and GroundBlock in that
                // order, which differs from the named lastState/state/triggeringEvent form used
                // for Finish.
                states = states.Add(new StateTransition<CharacterState>(attackstate[attackStateIndex], state => state.variables.isGrounded.Value, CharacterState.GroundBlock));
            }

            foreach (var currentState in new[] { CharacterState.Fall, CharacterState.AirBlock })
            {
                foreach (var eventCharacter in attackEvent)
                {
                    // Unlike the chain's AnyState entries, these carry no predicate.
                    states = states.Add(new StateTransition<CharacterState>(State.AnyState, currentState, eventCharacter));
                }
            }
        }

        // Success outcome j is reached from hold state j by success event j, fetched again through
        // CreateAttackHoldState(j) at the same index. This loop runs on its own count, not on
        // MaxAttackChargedHold, and a count above 5 throws.
        for (var i = 0; i < conditions.MaxAttackChargedHoldSuccess; i++)
        {
            var j = i;
            var attackstate = CreateAttackHoldSuccessState(j);
            var attackEvent = CreateAttackHoldSuccessEvent(j);
            for (var attackStateIndex = 0; attackStateIndex < attackstate.Length; attackStateIndex++)
            {
                states = states.Add(new StateTransition<CharacterState>(CreateAttackHoldState(j)[attackStateIndex], attackEvent[attackStateIndex]));
                states = states.Add(new StateTransition<CharacterState>(lastState: attackstate[attackStateIndex], state: conditions.MovementInterruptible ? CharacterState.Idle : CharacterState.Run, triggeringEvent: CharacterEvent.Finish));
            }
        }

        // Fail outcomes mirror the success ones: hold j moves to fail j by fail event j, and
        // Finish then leads to Idle or Run.
        for (var i = 0; i < conditions.MaxAttackChargedHoldFail; i++)
        {
            var j = i;
            var attackstate = CreateAttackHoldFailState(j);
            var attackEvent = CreateAttackHoldFailEvent(j);
            for (var attackStateIndex = 0; attackStateIndex < attackstate.Length; attackStateIndex++)
            {
                states = states.Add(new StateTransition<CharacterState>(CreateAttackHoldState(j)[attackStateIndex], attackEvent[attackStateIndex]));
                states = states.Add(new StateTransition<CharacterState>(lastState: attackstate[attackStateIndex], state: conditions.MovementInterruptible ? CharacterState.Idle : CharacterState.Run, triggeringEvent: CharacterEvent.Finish));
            }
        }

        // Returns the fixed entries together with every group appended by the loops above.
        return states;
    }
}
