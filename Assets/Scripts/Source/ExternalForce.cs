using System;
using UnityEngine;

/// <summary>A push added to a character for a while (a damage's knock, a wind): the force, scaled over its duration by the curve.</summary>
[Serializable]
public class ExternalForce
{
    public Vector3 force;
    public float durationSeconds = 1;
    /// <summary>
    /// The default curve is 1 from start to end, so the whole force applies throughout.
    /// </summary>
    public AnimationCurve curve = AnimationCurve.Constant(0, 1, 1);

    public float DurationSeconds => durationSeconds;

    public Vector3 GetForceAt(Vector3 position, float normalizedTime) => force * curve.Evaluate(normalizedTime);
}
