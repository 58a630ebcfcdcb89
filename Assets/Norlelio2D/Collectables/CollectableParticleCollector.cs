/*
 * Holds force-field and collider references and forwards each value passed to CollectParticle to
 * ParticleCollected subscribers.
 */
using UnityEngine;
using R3;

public class CollectableParticleCollector : MonoBehaviour
{
    [SerializeField] public ParticleSystemForceField ForceField;
    [SerializeField] public Collider Collider;

    public Observable<int> ParticleCollected => particleCollected;

    public void CollectParticle(int value)
    {
        particleCollected.OnNext(value);
    }

    private Subject<int> particleCollected = new();
}
