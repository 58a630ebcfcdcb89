/*
 * Shared observable list of particle systems; Add accepts duplicates, and Remove drops only the
 * first matching entry.
 */
using ObservableCollections;
using UnityEngine;

public class ParticleSystemManager
{
    public ObservableList<ParticleSystem> particleSystems = new();

    public void RegisterParticleSystem(ParticleSystem particleSystem)
    {
        particleSystems.Add(particleSystem);
    }

    public void UnregisterParticleSystem(ParticleSystem particleSystem)
    {
        particleSystems.Remove(particleSystem);
    }

}
