/*
 * Indexes expanded transitions by source state and then by event, each key holding an ordered list
 * of destinations with optional conditions. The constructor expands every Transition into
 * SimpleTransitions and stores each through AddTransition. GetNextState walks both dictionaries
 * and picks the first destination whose condition passes for the given global state, while
 * GetSelfTransitions and ToGraphvizDot only read the same index. The stored CharacterConditions is
 * only updated here, never read by lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class TransitionsTable<TState, TEvent, TGlobalState> where TState : struct, Enum where TEvent : struct, Enum
{
    /// <summary>
    /// Destination lists keep insertion order and duplicates, so earlier-added transitions win in
    /// GetNextState.
    /// </summary>
    private Dictionary<TState, Dictionary<TEvent, List<(TState toState, Predicate<TGlobalState> condition)>>>
        transitions;

    private CharacterConditions characterConditions;

    public TransitionsTable(List<Transition<TState, TEvent, TGlobalState>> transitions,
        CharacterConditions characterConditions)
    {
        this.transitions = new();
        this.characterConditions = characterConditions;
        // All expansions are collected before any is added; each SimpleTransition becomes one list
        // entry.
        foreach (var transition in transitions.SelectMany(transition => transition.Expand()).ToList())
        {
            AddTransition(transition);
        }
    }

    public void UpdateCharacterConditions(CharacterStateData characterStateData)
    {
        characterConditions.UpdateCharacterStateData(characterStateData);
    }

    public IEnumerable<(TState from, TEvent trigger, TState to)> GetSelfTransitions()
    {
        foreach (var outer in transitions)
        {
            var fromState = outer.Key;
            foreach (var inner in outer.Value)
            {
                var triggerEvent = inner.Key;
                foreach (var t in inner.Value)
                {
                    var toState = t.toState;
                    // EqualityComparer is used because == is not defined for a generic enum type
                    // parameter.
                    if (EqualityComparer<TState>.Default.Equals(fromState, toState))
                        yield return (fromState, triggerEvent, toState);
                }
            }
        }
    }

    /// <summary>
    /// Returns null when the state has no events, the event has no entry, or no condition passes;
    /// example: entries [(B, false condition), (C, no condition)] give C.
    /// </summary>
    public TState? GetNextState(TGlobalState globalState, TState currentState, TEvent currentEvent)
    {
        if (!transitions.TryGetValue(currentState, out var eventBook))
        {
            return null;
        }

        if (!eventBook.TryGetValue(currentEvent, out var destinations))
        {
            return null;
        }

        if (destinations.Count == 0)
        {
            return null;
        }

        // Conditions run lazily in list order and stop at the first pass; the cast to TState?
        // makes FirstOrDefault yield null instead of the enum's default.
        return destinations
            .Where(transition => transition.condition is null || transition.condition(globalState))
            .Select(transition => (TState?)transition.toState)
            .FirstOrDefault();
    }

    /// <summary>
    /// Emits one DOT edge per stored entry, labeled with the event name plus a marker when a
    /// condition exists.
    /// </summary>
    public string ToGraphvizDot()
    {
        var dot = new StringBuilder();
        dot.AppendLine("digraph G {");

        foreach (var fromState in transitions.Keys)
        {
            var events = transitions[fromState];
            foreach (var eventKey in events.Keys)
            {
                var targetStates = events[eventKey];
                foreach (var (toState, condition) in targetStates)
                {
                    dot.AppendLine(
                        $"    \"{fromState}\" -> \"{toState}\" [label=\"{eventKey} {(condition is null ? "" : "with condition")}\"];");
                }
            }
        }

        dot.AppendLine("}");
        return dot.ToString();
    }

    /// <summary>
    /// Creates the inner dictionary and list on first use; entries are appended without any
    /// duplicate check.
    /// </summary>
    private void AddTransition(SimpleTransition<TState, TEvent, TGlobalState>
        transition)
    {
        if (!transitions.TryGetValue(transition.FromState, out var eventBook))
        {
            eventBook = new Dictionary<TEvent, List<(TState toState, Predicate<TGlobalState> condition)>>();
            transitions.Add(transition.FromState, eventBook);
        }

        if (!eventBook.TryGetValue(transition.Event, out var destinations))
        {
            destinations = new List<(TState toState, Predicate<TGlobalState> condition)>();
            eventBook.Add(transition.Event, destinations);
        }


        destinations.Add((transition.ToState, transition.Condition));
    }
}
