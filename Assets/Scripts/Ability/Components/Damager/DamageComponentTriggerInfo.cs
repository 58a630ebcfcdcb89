using UnityEngine;

public enum TakeDamageResultType
{
    NotBlocked,
    Blocked
}

/// <summary>What one damageable made of a damage.</summary>
public class TakeDamageResult
{
    public readonly TakeDamageResultType type;
    public readonly IDamageable damageable;

    public TakeDamageResult(TakeDamageResultType type, IDamageable damageable)
    {
        this.type = type;
        this.damageable = damageable;
    }
}

/// <summary>The outcome of a damage component's trigger: each damageable's result and the colliders hit.</summary>
public class DamageComponentTriggerInfo
{
    public readonly TakeDamageResult[] TakeDamageResults;
    public readonly Collider[] Hits;

    public DamageComponentTriggerInfo(TakeDamageResult[] takeDamageResults, Collider[] hits)
    {
        TakeDamageResults = takeDamageResults;
        Hits = hits;
    }
}
