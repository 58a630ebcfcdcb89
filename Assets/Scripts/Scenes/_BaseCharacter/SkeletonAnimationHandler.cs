using System;
using System.Linq;
using R3;
using Spine;
using Spine.Unity;
using UnityEngine;
using Animation = Spine.Animation;
using AnimationState = Spine.AnimationState;

/// <summary>
/// Plays a state's animation (from its AnimationReferencesSO) on the skeleton, flips the skeleton, and turns the
/// skeleton's Spine events and completions into observables.
/// </summary>
public class SkeletonAnimationHandler<TState> : MonoBehaviour where TState : Enum
{
    public SkeletonAnimation skeletonAnimation;
    public AnimationReferencesSO<TState> animationReferences;

    private TState currentState;
    private bool hasState;

    /// <summary>
    /// The first reference listed for the state wins. Gives null when the state has no reference or
    /// its asset is empty.
    /// </summary>
    public Animation GetAnimationForState(TState state) => animationReferences.stateAnimationReferences
        .FirstOrDefault(reference => reference.state.Equals(state))?.animationReferenceAsset?.Animation;

    /// <summary>Plays the state's animation on the track, after the transition animation from the last state when there is one;
    /// continuing keeps the time the previous animation had reached.</summary>
    public TrackEntry PlayAnimationForState(TState state, int layer, bool loop, bool continuePrevious = false)
    {
        var animation = GetAnimationForState(state);
        // Chosen from the state played before this call, first match wins; the first call ever
        // gets none. fromAny matches any previous state except those in fromAnyExcept, and a null
        // list excludes none.
        var transition = hasState
            ? animationReferences.animationTransitions.FirstOrDefault(t => t.to.Equals(state) &&
                (t.fromAny ? t.fromAnyExcept == null || !t.fromAnyExcept.Contains(currentState) : t.from.Equals(currentState)))
            : null;
        // The state is recorded even when it has no animation, so the next transition is chosen
        // from it.
        currentState = state;
        hasState = true;
        if (animation == null)
        {
            return null;
        }

        var animationState = skeletonAnimation.AnimationState;
        // Read before SetAnimation replaces the entry; 0 when the track is empty.
        var previousTime = animationState.GetCurrent(layer)?.TrackTime ?? 0;
        if (transition?.transition != null && !continuePrevious)
        {
            // The transition plays once, then the state's animation is queued. With a delay of 0,
            // Spine starts it at the transition's end, less any mix time. The queued entry is
            // returned, not the transition's.
            animationState.SetAnimation(layer, transition.transition.Animation, false);
            return animationState.AddAnimation(layer, animation, loop, 0);
        }

        var entry = animationState.SetAnimation(layer, animation, loop);
        // Continuing skips any transition and restarts the new animation at the old entry's track
        // time.
        if (continuePrevious)
        {
            entry.TrackTime = previousTime;
        }

        return entry;
    }

    /// <summary>Applies the animation now (as Spine's Update(0)), instead of at the next frame.</summary>
    public void ForceUpdate() => skeletonAnimation.Update(0);

    /// <summary>
    /// Reads track 0 only, whatever layer was played.
    /// </summary>
    public TrackEntry GetCurrentTrackEntry() => skeletonAnimation.AnimationState.GetCurrent(0);

    public Animation GetCurrentAnimation() => GetCurrentTrackEntry()?.Animation;

    public int GetFlip() => skeletonAnimation.Skeleton.ScaleX < 0 ? -1 : 1;

    /// <summary>Faces right (1) or left (-1); 0 keeps the facing.</summary>
    public void SetFlip(int flip)
    {
        if (flip == 0)
        {
            return;
        }

        // Keeps the scale's size and sets only its sign. For example, ScaleX 1.5 with a flip of -3
        // gives -1.5.
        skeletonAnimation.Skeleton.ScaleX = Mathf.Abs(skeletonAnimation.Skeleton.ScaleX) * Math.Sign(flip);
    }

    /// <summary>
    /// Each subscription adds its own handler to AnimationState.Event and removes it on dispose. It
    /// sees events from every track and keeps only those with this name.
    /// </summary>
    public Observable<EventData> OnAnimationEvent(string eventName) =>
        Observable.FromEvent<AnimationState.TrackEntryEventDelegate, EventData>(
                handler => (_, e) => handler(e.Data),
                handler => skeletonAnimation.AnimationState.Event += handler,
                handler => skeletonAnimation.AnimationState.Event -= handler)
            .Where(data => data.Name == eventName);

    public Observable<Unit> OnAnimationEventUnitObservable(string eventName) => OnAnimationEvent(eventName).AsUnitObservable();

    /// <summary>Each time the state's animation completes (a loop's end, or a one-shot's end).</summary>
    public Observable<Unit> WhenAnimationComplete(TState state) =>
        Observable.FromEvent<AnimationState.TrackEntryDelegate, TrackEntry>(
                handler => entry => handler(entry),
                handler => skeletonAnimation.AnimationState.Complete += handler,
                handler => skeletonAnimation.AnimationState.Complete -= handler)
            .Where(entry => entry.Animation == GetAnimationForState(state))
            .AsUnitObservable();
}
