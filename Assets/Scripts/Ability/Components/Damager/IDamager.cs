/*
 * Contract for hit components: fire a hit skipping given colliders, or stop.
 */
using System.Collections.Generic;
using Lofelt.NiceVibrations;
using UnityEngine;

public interface IDamager
{
    DamageComponentTriggerInfo Trigger(List<Collider> ignoreColliders);

    void Stop();
}
