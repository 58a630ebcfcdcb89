/*
 * Plays a particle burst that registered collectors pull in and absorb. Awake turns collision,
 * external forces and the trigger off. Play turns collision on at once and enables forces and the
 * trigger after startDelayMs, so particles scatter before homing in. Each collector supplies a
 * force field and a trigger collider. OnParticleTrigger kills particles that enter a collector and
 * credits valuePerParticle for each one.
 */
using System;
using System.Collections.Generic;
using R3;
using UnityEngine;
using VContainer;

public class CollectableParticles : MonoBehaviour
{
    [Inject] public ParticleSystemManager ParticleSystemManager;
    [Inject] public IObjectResolver ObjectResolver;

    [SerializeField] private ParticleSystem ps;
    [SerializeField] private int valuePerParticle = 1;
    [SerializeField] private float startDelayMs = 1000;
    [SerializeField] private bool lockZAxis = true;
    [SerializeField] private bool disableGravityAfterTimer;
    [SerializeField] private bool addMainCharacterCollector;

    [SerializeField] private List<CollectableParticleCollector> collectors = new List<CollectableParticleCollector>();

    private ParticleSystem.ExternalForcesModule externalForces;
    private ParticleSystem.TriggerModule triggerModule;
    private ParticleSystem.CollisionModule collisionModule;
    private ParticleSystem.MainModule mainModule;

    private ParticleSystem.Particle[] m_Particles;
    List<ParticleSystem.Particle> particles = new List<ParticleSystem.Particle>();

    private void Awake()
    {
        // Module structs write through to ps, so these cached copies can be changed later by Play
        // and by the collector methods.
        mainModule = ps.main;

        externalForces = ps.externalForces;
        externalForces.enabled = false;
        // The List filter limits external forces to the force fields added by AddCollector.
        externalForces.influenceFilter = ParticleSystemGameObjectFilter.List;

        triggerModule = ps.trigger;
        triggerModule.enabled = false;
        // Callback makes Unity call OnParticleTrigger whenever particles enter a registered
        // collider.
        triggerModule.enter = ParticleSystemOverlapAction.Callback;


        collisionModule = ps.collision;
        collisionModule.enabled = false;

        // If the main character cannot be resolved, the exception is swallowed and no collector is
        // added. Resolution is attempted even when the flag is off.
        try
        {
            var characterController = ObjectResolver.Resolve<MainCharacterPlayableCharacterController>();
            if (addMainCharacterCollector)
                AddCollector(characterController.PlayableCharacterController.collectableParticleCollector);
        }
        catch
        // ReSharper disable once EmptyGeneralCatchClause
        {
        }
    }

    public bool HasAnyCollector()
    {
        return collectors.Count > 0;
    }

    public void AddCollector(CollectableParticleCollector collector)
    {
        // Duplicates are ignored, so each collector's force field and collider are registered only
        // once.
        if (collectors.Contains(collector))
            return;

        collectors.Add(collector);
        externalForces.AddInfluence(collector.ForceField);
        triggerModule.AddCollider(collector.Collider);
    }

    public void RemoveCollector(CollectableParticleCollector collector)
    {
        if (!collectors.Remove(collector))
            return;

        externalForces.RemoveInfluence(collector.ForceField);
        triggerModule.RemoveCollider(collector.Collider);
    }

    private void LateUpdate()
    {
        if (!lockZAxis)
            return;

        // The buffer is grown to maxParticles so that GetParticles can return every live particle.
        if (m_Particles == null || m_Particles.Length < ps.main.maxParticles)
            m_Particles = new ParticleSystem.Particle[ps.main.maxParticles];

        var numParticlesAlive = ps.GetParticles(m_Particles);

        for (int i = 0; i < numParticlesAlive; i++)
        {
            var vel = m_Particles[i].velocity;
            vel.z = 0;
            m_Particles[i].velocity = vel;
        }

        ps.SetParticles(m_Particles, numParticlesAlive);
    }

    public void Play()
    {
        ps.Play();
        collisionModule.enabled = true;

        // The timer is tied to this component, so a destroyed emitter never enables the deferred
        // modules.
        Observable.Timer(TimeSpan.FromMilliseconds(startDelayMs))
            .Subscribe(_ =>
            {
                externalForces.enabled = true;

                triggerModule.enabled = true;

                if (disableGravityAfterTimer)
                    mainModule.gravityModifierMultiplier = 0;
            })
            .AddTo(this);
    }

    void OnParticleTrigger()
    {
        particles.Clear();

        var triggerParticlesCount = ps.GetTriggerParticles(ParticleSystemTriggerEventType.Enter, particles);

        for (var i = 0; i < triggerParticlesCount; i++)
        {
            var particle = particles[i];

            particles[i] = CollectParticle(particle);
        }

        // Update the trigger particles
        ps.SetTriggerParticles(ParticleSystemTriggerEventType.Enter, particles);
    }

    /// <summary>
    /// Checks collectors in list order against each collider's world bounds box. The first
    /// collector that contains the particle gets valuePerParticle, and zero lifetime removes the
    /// particle, so 10 collected particles at value 1 credit 10. Particles outside every box pass
    /// through unchanged.
    /// </summary>
    ParticleSystem.Particle CollectParticle(ParticleSystem.Particle p)
    {
        foreach (var collector in collectors)
        {
            if (collector.Collider.bounds.Contains(p.position))
            {
                p.remainingLifetime = 0;
                collector.CollectParticle(valuePerParticle);
                break;
            }
        }

        return p;
    }
}
