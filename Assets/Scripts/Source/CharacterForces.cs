/*
 * Keeps a shared list of timed external forces and sums them into one vector on each Run.
 * AddExternalForce stamps each force with Time.time, so Run's time argument must use the same
 * clock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VContainer;

public class ExternalForcesSystem
{
    /// <summary>
    /// VContainer injects Data, and the list inside it holds every active force.
    /// </summary>
    [Inject] public Data _Data;

    public void AddExternalForce(ExternalForce externalForce)
    {
        ExternalForceWithStartTime pair = new ExternalForceWithStartTime
        {
            externalForce = externalForce,
            startTime = Time.time
        };
        _Data.externalForces.Add(pair);
    }

    public Vector3 Run(float time, Vector3 position)
    {
        Vector3 totalForce = Vector3.zero;
        foreach (var forcePairStartTime in _Data.externalForces)
        {
            var e = forcePairStartTime.externalForce;
            // normalized time [0..1] based on the element's own timeline
            float durationSeconds = e.DurationSeconds;
            // For a start of 2.0, a duration of 0.5 and a time of 2.25: (2.25−2.0)/0.5 = 0.5.
            float normalizedTime = Mathf.Clamp01((time - forcePairStartTime.startTime) / durationSeconds);
            totalForce += e.GetForceAt(position, normalizedTime);
        }

        // Removal runs after summing. An entry at exactly its duration stays and is evaluated at
        // 1, then is dropped on a later call.
        _Data.externalForces.RemoveAll(
            pair => time - pair.startTime > pair.externalForce.DurationSeconds);
        return totalForce;
    }

    [System.Serializable]
    public class Data
    {
        public List<ExternalForceWithStartTime> externalForces = new();
    }

    [System.Serializable]
    public class ExternalForceWithStartTime
    {
        public ExternalForce externalForce;
        public float startTime;
    }
}
