/*
 * On Awake, fast-forwards the particle system to a random point within its duration, including
 * children, and plays it, so copies start out of step.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using R3;
using System;
using R3.Triggers;

public class ParticleEffectRanzomizer : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem torchFlame;
    private void Awake()
    {
        float particleTime = UnityEngine.Random.Range(0f, torchFlame.main.duration);
        torchFlame.time = particleTime;
        torchFlame.Simulate(particleTime, true, false);
        torchFlame.Play();
    }
}
