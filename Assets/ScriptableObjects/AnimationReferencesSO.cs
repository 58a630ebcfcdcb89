/*
 * Generic serializable data for an enum-keyed animation setup: one animation reference per state,
 * plus transition animations between states, collected in an abstract ScriptableObject that
 * concrete subclasses bind to their own state enum.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

[Serializable]
public class AnimationTransition<State> where State: Enum {
    public bool fromAny;
    public List<State> fromAnyExcept;
    public State from;
    public State to;
    public AnimationReferenceAsset transition;
}

[Serializable]
public class StateAnimationReference<State> where State:Enum {
    public State state;
    public AnimationReferenceAsset animationReferenceAsset;
}

public abstract class AnimationReferencesSO<State>: ScriptableObject where State: Enum {
    public List<StateAnimationReference<State>> stateAnimationReferences = new();
    public List<AnimationTransition<State>> animationTransitions = new();
}
