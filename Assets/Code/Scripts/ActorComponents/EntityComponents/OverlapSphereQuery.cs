/*
 * Finds non-trigger colliders near a point offset from this transform, either inside a plain
 * sphere of radius or inside an ellipsoid of radii that turns with the transform. Ellipsoid mode
 * first runs a box overlap that uses radii as half extents. It then keeps only the colliders whose
 * closest point to the centre lies inside the ellipsoid.
 */
using System;
using UnityEngine;

public class OverlapSphereQuery : MonoBehaviour
{
    [Min(0)] public float radius = 3f;

    [SerializeField]
    private bool useEllipsoid;

    public Vector3 radii = Vector3.one;

    [SerializeField] private Vector3 localOffset = Vector3.zero;

    public Vector3 WorldCenter => transform.TransformPoint(localOffset);
    public Vector3 LocalOffset => localOffset;
    public Quaternion WorldRotation => transform.rotation;
    public bool UseEllipsoid => useEllipsoid;

    /// <summary>
    /// This is read only in ellipsoid mode, where it equals radii, so radius has no effect there.
    /// </summary>
    private Vector3 EffectiveRadii => useEllipsoid ? radii : Vector3.one * radius;

    public Collider[] Query(LayerMask mask)
    {
        if (!useEllipsoid)
        {
            return Physics.OverlapSphere(WorldCenter, radius, mask, QueryTriggerInteraction.Ignore);
        }

        // The box encloses the ellipsoid, so every collider that touches the ellipsoid is among
        // the candidates.
        var candidates = Physics.OverlapBox(WorldCenter, EffectiveRadii, WorldRotation, mask, QueryTriggerInteraction.Ignore);

        return FilterEllipsoid(candidates);
    }

    public int QueryNonAlloc(Collider[] results, LayerMask mask)
    {
        if (!useEllipsoid)
        {
            return Physics.OverlapSphereNonAlloc(WorldCenter, radius, results, mask, QueryTriggerInteraction.Ignore);
        }

        var count = Physics.OverlapBoxNonAlloc(WorldCenter, EffectiveRadii, results, WorldRotation, mask, QueryTriggerInteraction.Ignore);

        return FilterEllipsoidNonAlloc(results, count);
    }

    /// <summary>
    /// Moves the kept hits to the front of the same array, then copies that prefix into a new array
    /// of exactly the kept length.
    /// </summary>
    private Collider[] FilterEllipsoid(Collider[] hits)
    {
        var filteredCount = 0;
        for (var i = 0; i < hits.Length; i++)
        {
            if (IsInsideEllipsoid(hits[i]))
                hits[filteredCount++] = hits[i];
        }

        var result = new Collider[filteredCount];
        Array.Copy(hits, result, filteredCount);
        return result;
    }

    /// <summary>
    /// Filters in place and returns the new count; slots past that count still hold earlier
    /// entries.
    /// </summary>
    private int FilterEllipsoidNonAlloc(Collider[] hits, int hitCount)
    {
        int filteredCount = 0;
        for (var i = 0; i < hitCount; i++)
        {
            if (IsInsideEllipsoid(hits[i]))
                hits[filteredCount++] = hits[i];
        }

        return filteredCount;
    }

    private bool IsInsideEllipsoid(Collider collider)
    {
        var center = WorldCenter;
        var rotation = WorldRotation;
        var r = EffectiveRadii;

        // If the centre is already inside the collider, this returns the centre itself, which then
        // counts as inside.
        var closest = collider.ClosestPoint(center);

        var local = Quaternion.Inverse(rotation) * (closest - center);

        // Example: radii (2,1,1) and a local point of (1.5,0.5,0) give 0.5625 + 0.25 = 0.8125,
        // which is at most 1, so the collider is kept.
        var normalized = (local.x * local.x) / (r.x * r.x)
                         + (local.y * local.y) / (r.y * r.y)
                         + (local.z * local.z) / (r.z * r.z);

        return normalized <= 1f;
    }
}
