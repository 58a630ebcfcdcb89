/*
 * Fluent builder that collects Transition objects into a public list and records an optional
 * initial state; each method returns the builder so calls chain. The list has the type
 * TransitionsTable's constructor takes.
 */
using System;
using System.Collections.Generic;

public class TransitionsTableBuilder<TGlobalState, TState, TEvent> where TState : struct, Enum
    where TEvent : struct, Enum
{
    public List<Transition<TState, TEvent, TGlobalState>> transitions = new List<Transition<TState, TEvent, TGlobalState>>();
    /// <summary>
    /// Stays null until InitialState is called; later calls overwrite it.
    /// </summary>
    public TState? initialState = null;

    public TransitionsTableBuilder<TGlobalState, TState, TEvent> Add(Transition<TState, TEvent, TGlobalState> transition)
    {
        transitions.Add(transition);
        return this;
    }

    public TransitionsTableBuilder<TGlobalState, TState, TEvent> Add(
        Func<IEnumerable<Transition<TState, TEvent, TGlobalState>>> func)
    {
        transitions.AddRange(func());
        return this;
    }

    public TransitionsTableBuilder<TGlobalState, TState, TEvent> Transition(TState fromState, TState toState,
        TEvent @event)
    {
        
        // global:: is needed because inside this class the name Transition resolves to these
        // methods.
        transitions.Add(global::Transition<TState, TEvent, TGlobalState>.From(fromState).To(toState).On(@event));
        return this;
    }

    public TransitionsTableBuilder<TGlobalState, TState, TEvent> Transition(TState fromState, TState toState)
    {
        // Built without On, so no event is set here.
        transitions.Add(global::Transition<TState, TEvent, TGlobalState>.From(fromState).To(toState));
        return this;
    }

    public TransitionsTableBuilder<TGlobalState, TState, TEvent> InitialState(TState initialState)
    {
        this.initialState = initialState;
        return this;
    }
}
