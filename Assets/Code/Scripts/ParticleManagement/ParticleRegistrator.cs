/*
 * Keeps a particle system listed in the shared ParticleSystemManager for as long as this object
 * lives; the manager must already be injected when Awake runs.
 */
using UnityEngine;
using VContainer;

public class ParticleRegistrator : MonoBehaviour
{
    [Inject] public ParticleSystemManager ParticleSystemManager;

    [SerializeField] private ParticleSystem particleSystem;

    void Awake()
    {
        ParticleSystemManager.RegisterParticleSystem(particleSystem);
    }

    void OnDestroy()
    {
        ParticleSystemManager.UnregisterParticleSystem(particleSystem);
    }
}
