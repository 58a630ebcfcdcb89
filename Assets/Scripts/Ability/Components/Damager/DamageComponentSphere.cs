using System.Collections.Generic;
using UnityEngine;

/// <summary>A damage volume that is a sphere or an ellipsoid (its OverlapSphereQuery).</summary>
public class DamageComponentSphere : DamageComponentBase
{
    [SerializeField] private OverlapSphereQuery overlapSphereQuery;

    public OverlapSphereQuery GetOverlapSphereQuery() => overlapSphereQuery;

    public override DamageComponentTriggerInfo Trigger(List<Collider> ignoreColliders) =>
        ApplyDamage(overlapSphereQuery.Query(-1), ignoreColliders);
}
