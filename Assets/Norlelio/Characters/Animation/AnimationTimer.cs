using System;
using UnityEngine;

namespace Norlelio.Characters.Animation
{
    /// <summary>
    /// How long the animation of a group of states has played (CharacterSkeletonAnimationHandler's timers, read by the
    /// transition rules): over when none of the states is the current one, or when the current one has played its duration.
    /// </summary>
    public class AnimationTimer
    {
        private readonly CharacterState[] states;
        private readonly Func<CharacterState> currentState;
        private readonly Func<CharacterState, float> enteredAt;
        private readonly Func<CharacterState, float> duration;
        private readonly Func<bool> interruptible;

        public AnimationTimer(CharacterState[] states, Func<CharacterState> currentState, Func<CharacterState, float> enteredAt,
            Func<CharacterState, float> duration, Func<bool> interruptible)
        {
            this.states = states;
            this.currentState = currentState;
            this.enteredAt = enteredAt;
            this.duration = duration;
            this.interruptible = interruptible;
        }

        /// <summary>
        /// Membership uses Array.IndexOf with default equality, and the current state is read anew
        /// on every call.
        /// </summary>
        public bool IsPlaying => Array.IndexOf(states, currentState()) >= 0;

        /// <summary>
        /// A timer whose states are not current counts as over.
        /// </summary>
        public bool IsOverTime() => IsOverTime(true);

        /// <param name="whenNotPlaying">the answer when none of the timer's states is the current one</param>
        public bool IsOverTime(bool whenNotPlaying)
        {
            if (!IsPlaying)
                return whenNotPlaying;
            var state = currentState();
            // Timed from when the current state was entered, not the group. Entered at 2.0 with
            // duration 0.5, it is over from Time.time 2.5 on.
            return Time.time - enteredAt(state) >= duration(state);
        }

        /// <summary>Over, and the other timer over too.</summary>
        public bool IsOverTime(bool whenNotPlaying, AnimationTimer then, bool thenWhenNotPlaying) =>
            IsOverTime(whenNotPlaying) && then.IsOverTime(thenWhenNotPlaying);

        /// <summary>The animation is playing and has reached the point where the chain may be cut.</summary>
        public bool IsChainInterrupted() => IsPlaying && interruptible();
    }
}
