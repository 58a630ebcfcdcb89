using UnityEngine;

/// <summary>A state's projectile spawner: spawns on the state's spawnProjectile_N event.</summary>
public abstract class AbstractProjectileSpawner : MonoBehaviour
{
    public abstract void SpawnProjectile();

    /// <summary>Whether the target can be reached from here (the ranged attack asks before shooting).</summary>
    public abstract bool IsThereOptimalAngle();
}
