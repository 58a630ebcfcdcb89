/*
 * Builds the transitions that leave each crouch attack in a chain. For each state, the matching
 * entry of the event array leads out to Healing, Crouch, Run, Fall or Idle. StartAttack and the
 * AttackInterruptible event can branch into a launcher or slide attack, or into the next crouch
 * attack once enough are unlocked. Guards read conditions and the CharacterStateData at evaluation
 * time, so a table built once still reflects later changes.
 */
using System.Collections.Generic;
using R3;
using UnityEngine;

public partial class TransitionsTableFactory
{
    /// <summary>
    /// chainAttackCrouchEvent must have at least as many entries as chainAttackCrouchState, and
    /// maxAttackCrouchChain must not exceed the state count, or the indexing below throws.
    /// </summary>
    public static IEnumerable<Transition<CharacterState, CharacterEvent, CharacterStateData>> GetAttacksCrouchTransitions(
        CharacterState[] chainAttackCrouchState,
        CharacterEvent[] chainAttackCrouchEvent,
        int maxAttackCrouchChain,
        CharacterConditions conditions
    )
    {
        return Build();

        // Build returns a filled list rather than yielding, so every transition is created when
        // the factory is called.
        IEnumerable<Transition<CharacterState, CharacterEvent, CharacterStateData>> Build()
        {
            var list = new List<Transition<CharacterState, CharacterEvent, CharacterStateData>>();
            for (var i = 0; i < chainAttackCrouchState.Length; i++)
            {
                var state = chainAttackCrouchState[i];
                var evt = chainAttackCrouchEvent[i];

                list.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>
                    .From(state)
                    .To(CharacterState.Healing)
                    .On(evt)
                    .When(_ => conditions.HealingCompound));

                list.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>
                    .From(state)
                    .To(CharacterState.Crouch)
                    .On(evt)
                    .When(_ => conditions.Crouch));

                list.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>
                    .From(state)
                    .To(CharacterState.Run)
                    .On(evt)
                    .When(_ => conditions.Movement));

                list.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>
                    .From(state)
                    .To(CharacterState.Fall)
                    .On(evt)
                    .When(_ => conditions.Fall));

                // This is the only exit on evt with no guard; the guarded Healing, Crouch, Run and
                // Fall exits are listed before it.
                list.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>
                    .From(state)
                    .To(CharacterState.Idle)
                    .On(evt));

                // Inside When, state is the CharacterStateData passed to the guard, not the loop's
                // CharacterState.
                list.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>
                    .From(state)
                    .To(CharacterState.AttackLauncher)
                    .On(CharacterEvent.StartAttack)
                    .When(state => state.variables.attackInterruptible.Value && conditions.IsUpInputActionDown && state.variables.isGrounded.Value)
                );

                // On the AttackInterruptible event, a buffered press (wasAttackPressed) takes the
                // place of the attackInterruptible flag that is checked on StartAttack.
                list.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>
                    .From(state)
                    .To(CharacterState.AttackLauncher)
                    .On(CharacterEvent.AttackInterruptible)
                    .When(state => conditions.IsUpInputActionDown && state.variables.wasAttackPressed.Value && state.variables.isGrounded.Value)
                );

                list.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>
                    .From(state)
                    .To(CharacterState.AttackSlide)
                    .On(CharacterEvent.StartAttack)
                    .When(state => state.variables.attackInterruptible.Value && state.variables.isGrounded.Value && conditions.AttackSlide)
                );

                list.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>
                    .From(state)
                    .To(CharacterState.AttackSlide)
                    .On(CharacterEvent.AttackInterruptible)
                    .When(state => state.variables.wasAttackPressed.Value && state.variables.isGrounded.Value && conditions.AttackSlide)
                );

                // Chaining stops at maxAttackCrouchChain; with a value of 3, the third state gets
                // no link onward.
                if (i + 1 < maxAttackCrouchChain)
                {
                    var next = chainAttackCrouchState[i + 1];
                    // Copied because a for-loop variable is shared by all closures; capturing i
                    // directly would make every guard read its final value.
                    var idx = i;

                    // Moving from chain slot i to slot i+1 needs i+2 attacks unlocked, so going
                    // from the first attack (i = 0) to the second needs 2.
                    list.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>
                        .From(state)
                        .To(next)
                        .On(CharacterEvent.StartAttack)
                        .When(state => conditions.AttackInterruptible
                                       && conditions.AttacksCrouchUnlocked >= idx + 2
                                       && conditions.Crouch
                                       && state.variables.isGrounded.Value));

                    list.Add(Transition<CharacterState, CharacterEvent, CharacterStateData>
                        .From(state)
                        .To(next)
                        .On(CharacterEvent.AttackInterruptible)
                        .When(state => state.variables.wasAttackPressed.Value
                                       && conditions.AttacksCrouchUnlocked >= idx + 2
                                       && conditions.Crouch
                                       && state.variables.isGrounded.Value));
                }
            }

            return list;
        }
    }
}
