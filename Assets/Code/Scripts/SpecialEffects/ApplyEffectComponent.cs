/*
 * Builds a new slow effect from the serialized amount and duration and applies it to an
 * IDamageable on the given collider's own GameObject; colliders without one are ignored.
 */
using UnityEngine;

public class ApplyEffectComponent : MonoBehaviour
{
    [Header("Slow")]
    [SerializeField] float slowAmount = 0.5f;
    [SerializeField] float slowDuration = 5f;
    
    public void ApplySlowEffect(Collider collider)
    {
        var damageable = collider.GetComponent<IDamageable>();
        
        if (damageable == null)
        {
            return;
        }
        
        var effect = new SlowEffect
        {
            Duration = slowDuration,
            SlowAmount = slowAmount
        };
        
        damageable.ApplyEffect(effect);
    }
}
