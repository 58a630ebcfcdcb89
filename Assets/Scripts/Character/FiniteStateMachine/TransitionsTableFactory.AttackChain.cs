/*
 * Builds the character state machine's transitions for chained ground attacks and their hold
 * variants, returned as one list. GetAttackChainTransitions runs its local GenerateTransitions
 * twice: first over the chain settings held in this partial class's fields, then over a temporary
 * two-step chain of AttackSlide and Attack2, after which the fields are put back. For each chain
 * position the local function wires four states (the attack, its hold state, and the hold's
 * success and fail states) to exits such as Healing, Crouch, Run, Fall, Idle, the launcher and
 * crouch attacks, and the next attack in the chain. Guards are lambdas, so they read the shared
 * conditions member and the per-character state data each time they are invoked, not when the list
 * is built.
 */
using System.Collections.Generic;
using System.Linq;

public partial class TransitionsTableFactory
{
    
    /// <summary>
    /// Temporarily swaps the chain fields for the second pass and restores them before returning,
    /// so the override is visible only while this method runs.
    /// </summary>
    private IEnumerable<Transition<CharacterState, CharacterEvent, CharacterStateData>> GetAttackChainTransitions()
    {
        List<Transition<CharacterState, CharacterEvent, CharacterStateData>> transitions = new();

        // cache attack settings
        var originalChainStates = chainAttackState.ToList();
        // ToList copies the current lists, so the fields are restored as new list instances
        // holding the same elements as before.
        var originalChainEvents = chainAttackEvent.ToList();
        var originalMaxChain = maxAttackChain;

        // C# lets a local function be called above its declaration; this first pass sees the
        // unmodified chain fields.
        GenerateTransitions();

        // override attack settings
        chainAttackState = new List<CharacterState> { CharacterState.AttackSlide, CharacterState.Attack2 };
        // Only the attack states, their end events and the chain length are overridden; the hold,
        // success and fail arrays keep their contents, so in this pass AttackSlide uses the hold
        // entries at position 0 and Attack2 those at position 1.
        chainAttackEvent = new List<CharacterEvent> { CharacterEvent.EndAttackSlide, CharacterEvent.EndAttack_2 };
        // With two states and a length of 2, position 0 links AttackSlide to Attack2 and position
        // 1 gets no onward link.
        maxAttackChain = 2;
        
        // Appends to the captured transitions list and reads the chain fields at the moment it is
        // called, which is what lets the two calls produce different chains. chainAttackEvent and
        // every hold array must have at least chainAttackState.Count entries, or the indexing
        // below throws.
        void GenerateTransitions()
        {
            for (var index = 0; index < chainAttackState.Count; index++)
            {
                // A C# for-loop variable is shared across iterations, so lambdas capturing index
                // would all see its final value; copying it into idx gives each iteration's guards
                // their own position.
                int idx = index;
                var attackState = chainAttackState[index];
                var attackEvent = chainAttackEvent[index];
                var holdState = chainAttackHoldState[index];
                var holdEvent = chainAttackHoldEvent[index];
                var successState = chainAttackHoldSuccessState[index];
                var successEvent = chainAttackHoldSuccessEvent[index];
                var failState = chainAttackHoldFailState[index];
                var failEvent = chainAttackHoldFailEvent[index];

                // START ATTACK 1
                if (idx == 0)
                {
                    // Only position 0 also requires currentEnergy to be at least
                    // energyNeededForHoldAttack. Three triggers enter the hold state:
                    // AttackInterruptible, AttackHeld (which additionally needs
                    // AttackInterruptibleWithoutIgnore), and the attack's own end event; each
                    // needs AttackHeld, AttackDown and AttackHoldUnlocked of at least idx, here 0.
                    transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(attackState)
                        .To(holdState).On(CharacterEvent.AttackInterruptible).When(state => conditions.AttackHeld && conditions.AttackDown && idx <= conditions.AttackHoldUnlocked && state.energyComponent.currentEnergy.CurrentValue >= state.variables.energyNeededForHoldAttack.CurrentValue));
                    transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(attackState)
                        .To(holdState).On(CharacterEvent.AttackHeld).When(state => conditions.AttackHeld && conditions.AttackDown && conditions.AttackInterruptibleWithoutIgnore && idx <= conditions.AttackHoldUnlocked && state.energyComponent.currentEnergy.CurrentValue >= state.variables.energyNeededForHoldAttack.CurrentValue));
                    transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(attackState)
                        .To(holdState).On(attackEvent).When(state => conditions.AttackHeld && conditions.AttackDown && idx <= conditions.AttackHoldUnlocked && state.energyComponent.currentEnergy.CurrentValue >= state.variables.energyNeededForHoldAttack.CurrentValue));
                }
                else
                {
                    // Later positions use the same three triggers without the energy check;
                    // position 1 needs AttackHoldUnlocked of at least 1, position 2 at least 2.
                    transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(attackState)
                        .To(holdState).On(CharacterEvent.AttackInterruptible).When(_ => conditions.AttackHeld && conditions.AttackDown && idx <= conditions.AttackHoldUnlocked));
                    transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(attackState)
                        .To(holdState).On(CharacterEvent.AttackHeld).When(_ => conditions.AttackHeld && conditions.AttackDown && conditions.AttackInterruptibleWithoutIgnore && idx <= conditions.AttackHoldUnlocked));
                    transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(attackState)
                        .To(holdState).On(attackEvent).When(_ => conditions.AttackHeld && conditions.AttackDown && idx <= conditions.AttackHoldUnlocked));
                }
                
                // When the attack's end event fires, the guarded exits to Healing, Crouch, Run and
                // Fall depend on conditions, while the transition to Idle carries no guard at all.
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(attackState)
                    .To(CharacterState.Healing).On(attackEvent).When(_ => conditions.HealingCompound));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(attackState)
                    .To(CharacterState.Crouch).On(attackEvent).When(_ => conditions.Crouch));
                // Running can cut into an attack through StartRunning or MovementInterruptible
                // only while MovementInterruptible holds; at the end event Movement alone is
                // enough.
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(attackState)
                    .To(CharacterState.Run).On(CharacterEvent.StartRunning).When(_ => conditions.Movement && conditions.MovementInterruptible));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(attackState)
                    .To(CharacterState.Run).On(CharacterEvent.MovementInterruptible).When(_ => conditions.Movement && conditions.MovementInterruptible));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(attackState)
                    .To(CharacterState.Run).On(attackEvent).When(_ => conditions.Movement));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(attackState)
                    .To(CharacterState.Fall).On(attackEvent).When(_ => conditions.Fall));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(attackState)
                    .To(CharacterState.Idle).On(attackEvent));
                // Crouch attack mid-chain: on StartAttack it requires the attackInterruptible
                // flag, while on the AttackInterruptible event it requires wasAttackPressed
                // instead; both need AttacksCrouchUnlocked of at least 1, Crouch and grounding.
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(attackState)
                    .To(CharacterState.AttackCrouch1).On(CharacterEvent.StartAttack).When(state => state.variables.attackInterruptible.Value && 1 <= conditions.AttacksCrouchUnlocked && conditions.Crouch && state.variables.isGrounded.Value));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(attackState)
                    .To(CharacterState.AttackCrouch1).On(CharacterEvent.AttackInterruptible).When(state => 1 <= conditions.AttacksCrouchUnlocked && state.variables.wasAttackPressed.Value && conditions.Crouch && state.variables.isGrounded.Value));
                // Same pairing as the crouch attack, StartAttack with attackInterruptible or
                // AttackInterruptible with wasAttackPressed, routes to the launcher when the up
                // input is down and the character is grounded.
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(attackState)
                    .To(CharacterState.AttackLauncher).On(CharacterEvent.StartAttack).When(state => state.variables.attackInterruptible.Value && conditions.IsUpInputActionDown && state.variables.isGrounded.Value));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(attackState)
                    .To(CharacterState.AttackLauncher).On(CharacterEvent.AttackInterruptible).When(state => conditions.IsUpInputActionDown && state.variables.wasAttackPressed.Value && state.variables.isGrounded.Value));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(attackState)
                    .To(CharacterState.AttackLauncher).On(CharacterEvent.StartAttack).When(state => state.variables.attackInterruptible.Value && conditions.IsUpInputActionDown && state.variables.isGrounded.Value));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(attackState)
                    .To(CharacterState.AttackLauncher).On(CharacterEvent.AttackInterruptible).When(state => conditions.IsUpInputActionDown && state.variables.wasAttackPressed.Value && state.variables.isGrounded.Value));


                // An onward link is added only while the next position is inside maxAttackChain,
                // which must not exceed chainAttackState.Count or the next line indexes past the
                // end. With maxAttackChain 3, positions 0 and 1 get links and position 2 does not.
                if (idx + 1 < maxAttackChain)
                {
                    CharacterState nextAttackState = chainAttackState[idx + 1];
                    // Unlock requirement grows with position: from position 0 the second attack
                    // needs AttacksUnlocked of at least 2, from position 1 the third needs at
                    // least 3.
                    transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(attackState)
                        .To(nextAttackState).On(CharacterEvent.StartAttack).When(_ => conditions.AttackChain && conditions.AttacksUnlocked >= idx + 2));
                }
                
                // The hold state exits on its own end event to Healing, Crouch, Run, Fall or,
                // unguarded, Idle, and can break into the launcher or AttackSlide through the same
                // StartAttack and AttackInterruptible pairing used above.
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(holdState)
                    .To(CharacterState.Healing).On(holdEvent).When(_ => conditions.HealingCompound));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(holdState)
                    .To(CharacterState.Crouch).On(holdEvent).When(_ => conditions.Crouch));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(holdState)
                    .To(CharacterState.Run).On(holdEvent).When(_ => conditions.Movement));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(holdState)
                    .To(CharacterState.Fall).On(holdEvent).When(_ => conditions.Fall));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(holdState)
                    .To(CharacterState.AttackLauncher).On(CharacterEvent.StartAttack).When(state => state.variables.attackInterruptible.Value && conditions.IsUpInputActionDown && state.variables.isGrounded.Value));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(holdState)
                    .To(CharacterState.AttackLauncher).On(CharacterEvent.AttackInterruptible).When(state => conditions.IsUpInputActionDown && state.variables.wasAttackPressed.Value && state.variables.isGrounded.Value));
                // AttackSlide entry additionally needs the AttackSlide condition and grounding;
                // this is how the second pass's AttackSlide chain is reached from any hold,
                // success or fail state.
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(holdState)
                    .To(CharacterState.AttackSlide).On(CharacterEvent.StartAttack).When(state => state.variables.attackInterruptible.Value && state.variables.isGrounded.Value && conditions.AttackSlide));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(holdState)
                    .To(CharacterState.AttackSlide).On(CharacterEvent.AttackInterruptible).When(state => state.variables.wasAttackPressed.Value && state.variables.isGrounded.Value && conditions.AttackSlide));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(holdState)
                    .To(CharacterState.Idle).On(holdEvent));

                
                // The success state gets the same exit set as the hold state, keyed to
                // successEvent.
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(successState)
                    .To(CharacterState.Healing).On(successEvent).When(_ => conditions.HealingCompound));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(successState)
                    .To(CharacterState.Crouch).On(successEvent).When(_ => conditions.Crouch));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(successState)
                    .To(CharacterState.Run).On(successEvent).When(_ => conditions.Movement));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(successState)
                    .To(CharacterState.Fall).On(successEvent).When(_ => conditions.Fall));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(successState)
                    .To(CharacterState.AttackLauncher).On(CharacterEvent.StartAttack).When(state => state.variables.attackInterruptible.Value && conditions.IsUpInputActionDown && state.variables.isGrounded.Value));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(successState)
                    .To(CharacterState.AttackLauncher).On(CharacterEvent.AttackInterruptible).When(state => conditions.IsUpInputActionDown && state.variables.wasAttackPressed.Value && state.variables.isGrounded.Value));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(successState)
                    .To(CharacterState.AttackSlide).On(CharacterEvent.StartAttack).When(state => state.variables.attackInterruptible.Value && state.variables.isGrounded.Value && conditions.AttackSlide));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(successState)
                    .To(CharacterState.AttackSlide).On(CharacterEvent.AttackInterruptible).When(state => state.variables.wasAttackPressed.Value && state.variables.isGrounded.Value && conditions.AttackSlide));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(successState)
                    .To(CharacterState.Idle).On(successEvent));
                
                // The fail state also gets that exit set, keyed to failEvent.
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(failState)
                    .To(CharacterState.Healing).On(failEvent).When(_ => conditions.HealingCompound));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(failState)
                    .To(CharacterState.Crouch).On(failEvent).When(_ => conditions.Crouch));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(failState)
                    .To(CharacterState.Run).On(failEvent).When(_ => conditions.Movement));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(failState)
                    .To(CharacterState.Fall).On(failEvent).When(_ => conditions.Fall));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(failState)
                    .To(CharacterState.AttackLauncher).On(CharacterEvent.StartAttack).When(state => state.variables.attackInterruptible.Value && conditions.IsUpInputActionDown && state.variables.isGrounded.Value));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(failState)
                    .To(CharacterState.AttackLauncher).On(CharacterEvent.AttackInterruptible).When(state => conditions.IsUpInputActionDown && state.variables.wasAttackPressed.Value && state.variables.isGrounded.Value));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(failState)
                    .To(CharacterState.AttackSlide).On(CharacterEvent.StartAttack).When(state => state.variables.attackInterruptible.Value && state.variables.isGrounded.Value && conditions.AttackSlide));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(failState)
                    .To(CharacterState.AttackSlide).On(CharacterEvent.AttackInterruptible).When(state => state.variables.wasAttackPressed.Value && state.variables.isGrounded.Value && conditions.AttackSlide));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(failState)
                    .To(CharacterState.Idle).On(failEvent));
                
                // Releasing the attack decides the outcome: AttackReleased leads to success if
                // AttackHeld still reports true and to fail otherwise. The two guards are mutually
                // exclusive on AttackHeld, and both are off while
                // IgnoreAttackHoldSuccessAndFailure is set, leaving the hold state to its other
                // exits.
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(holdState)
                    .To(successState).On(CharacterEvent.AttackReleased).When(_ => conditions.AttackHeld && !conditions.IgnoreAttackHoldSuccessAndFailure));
                transitions.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>.From(holdState)
                    .To(failState).On(CharacterEvent.AttackReleased).When(_ => !conditions.AttackHeld && !conditions.IgnoreAttackHoldSuccessAndFailure));
            }
        }
        
        // Second pass over the overridden chain; its transitions are appended after the first
        // pass's in the same list.
        GenerateTransitions();
        
        // restore
        chainAttackState = originalChainStates;
        // Restoring here means later transition builders in this factory see the original chain
        // again.
        chainAttackEvent = originalChainEvents;
        maxAttackChain = originalMaxChain;
        
        // Holds the transitions of both passes, first pass first.
        return transitions;
    }


}
