/*
 * A waypoint with fixed or random wait settings, plus a list type built from an array of
 * waypoints.
 */
using System.Collections.Generic;
using UnityEngine;

public class PatrolPoint : MonoBehaviour
{
    public bool randomWaitTime;
    public float waitTime = 1f;
    public float minRandomWaitTime = 0.5f;
    public float maxRandomWaitTime = 1.5f;
}

public class PatrolPoints : List<PatrolPoint>
{
    public PatrolPoints(PatrolPoint[] points) : base(points)
    {
    }
}
