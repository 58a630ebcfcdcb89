using UnityEngine;

/// <summary>The enemies alive in the gameplay (character scopes add and remove their non-main characters).</summary>
public class EnemiesRegistry : Registry<MonoBehaviour>
{
    public void RegisterEnemy(MonoBehaviour enemy) => Add(enemy);

    public void UnregisterEnemy(MonoBehaviour enemy) => Remove(enemy);
}
