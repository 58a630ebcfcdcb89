/*
 * Condition that adds up the live enemy lists of every injected spawner and succeeds only while
 * that total stays below maxEnemies. A null or empty spawner list logs a warning and fails.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime.Tasks;
using VContainer;
using TooltipAttribute = BehaviorDesigner.Runtime.Tasks.TooltipAttribute;

public class MaxSpawnedEnemiesCondition : Conditional
{
    [Tooltip("Maximum number of alive enemies allowed")]
    [Min(0)]
    public int maxEnemies = 3;

    [Inject]
    public IReadOnlyList<EnemySpawner> EnemySpawners;

    public override TaskStatus OnUpdate()
    {
        if (EnemySpawners == null || EnemySpawners.Count == 0)
        {
            Debug.LogWarning("MaxSpawnedEnemiesCondition: No EnemySpawners found!", Owner);
            return TaskStatus.Failure;
        }

        var totalAlive = EnemySpawners.Sum(spawner => spawner.enemies.Count);
        
        Debug.Log($"MaxSpawnedEnemiesCondition: TotalAlive={totalAlive}, MaxEnemies={maxEnemies}, " +
                  $"SpawnersCount={EnemySpawners.Count}, Result={totalAlive < maxEnemies}", Owner);

        // For example, maxEnemies 3 with spawners holding 2 and 1 enemies gives a total of 3, so
        // the task fails; a maxEnemies of 0 always fails.
        if (totalAlive >= maxEnemies)
        {
            return TaskStatus.Failure;
        }

        return TaskStatus.Success;
    }
}
