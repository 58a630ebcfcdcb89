// Stand-in for UnityEngine.ParticleSystem and ParticleSystemForceField: nothing is drawn, but particles are points simulated
// on the engine's frames (before LateUpdate). Play emits a burst of main.maxParticles particles at the system's position, each
// living main.duration seconds; gravity (Physics.gravity * main.gravityModifierMultiplier), the external forces of the
// influencing force fields (a pull of `gravity` towards the field's centre within `endRange`), and with the collision module
// on, non-trigger colliders stop them. The trigger module notes the particles entering its colliders' bounds and, with
// enter = Callback, calls OnParticleTrigger on the system's MonoBehaviours (Get/SetTriggerParticles read and write them back);
// a particle whose remainingLifetime is 0 dies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ParticleSystemGameObjectFilter { LayerMask, List, LayerMaskAndList }
    public enum ParticleSystemOverlapAction { Ignore, Kill, Callback }
    public enum ParticleSystemTriggerEventType { Inside, Outside, Enter, Exit }

    public class ParticleSystemForceField : Behaviour
    {
        public float gravity;
        public float endRange = 1f;
    }

    public partial class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
            internal bool inTrigger;
        }

        // The modules are views onto their system, as in Unity: a copy set on still changes the system.
        public struct MainModule
        {
            readonly ParticleSystem s;
            internal MainModule(ParticleSystem s) => this.s = s;
            public float duration { get => s._duration; set => s._duration = value; }
            public int maxParticles { get => s._maxParticles; set => s._maxParticles = value; }
            public float gravityModifierMultiplier { get => s._gravityModifier; set => s._gravityModifier = value; }
        }

        public struct ExternalForcesModule
        {
            readonly ParticleSystem s;
            internal ExternalForcesModule(ParticleSystem s) => this.s = s;
            public bool enabled { get => s._forcesEnabled; set => s._forcesEnabled = value; }
            public ParticleSystemGameObjectFilter influenceFilter { get => s._influenceFilter; set => s._influenceFilter = value; }
            public void AddInfluence(ParticleSystemForceField field) { if (!s._influences.Contains(field)) s._influences.Add(field); }
            public void RemoveInfluence(ParticleSystemForceField field) => s._influences.Remove(field);
        }

        public struct TriggerModule
        {
            readonly ParticleSystem s;
            internal TriggerModule(ParticleSystem s) => this.s = s;
            public bool enabled { get => s._triggerEnabled; set => s._triggerEnabled = value; }
            public ParticleSystemOverlapAction enter { get => s._enter; set => s._enter = value; }
            public void AddCollider(Component collider) { if (!s._triggerColliders.Contains(collider)) s._triggerColliders.Add(collider); }
            public void RemoveCollider(Component collider) => s._triggerColliders.Remove(collider);
        }

        public struct CollisionModule
        {
            readonly ParticleSystem s;
            internal CollisionModule(ParticleSystem s) => this.s = s;
            public bool enabled { get => s._collisionEnabled; set => s._collisionEnabled = value; }
        }

        [SerializeField] float _duration = 5f;
        [SerializeField] int _maxParticles = 1000;
        [SerializeField] float _gravityModifier;
        bool _forcesEnabled, _triggerEnabled, _collisionEnabled, _playing;
        ParticleSystemGameObjectFilter _influenceFilter = ParticleSystemGameObjectFilter.LayerMask;
        ParticleSystemOverlapAction _enter = ParticleSystemOverlapAction.Ignore;
        readonly List<ParticleSystemForceField> _influences = new();
        readonly List<Component> _triggerColliders = new();
        readonly List<Particle> _particles = new();
        readonly List<int> _entered = new();

        public MainModule main => new(this);
        public ExternalForcesModule externalForces => new(this);
        public TriggerModule trigger => new(this);
        public CollisionModule collision => new(this);

        public float time { get; set; }
        public bool isPlaying => _playing;
        public int particleCount => _particles.Count;

        public void Play()
        {
            if (!_playing && _particles.Count == 0) Emit();
            _playing = true;
        }

        /// <summary>Runs the system t seconds at once and leaves it paused, as Unity's Simulate does.</summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            // withChildren is ignored, so child systems are not simulated along with this one as
            // they are in Unity.
            if (restart) { _particles.Clear(); time = 0; }
            if (_particles.Count == 0) Emit();
            _playing = false;
            Step(t);
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, _particles.Count);
            for (int i = 0; i < n; i++) particles[i] = _particles[i];
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            _particles.Clear();
            for (int i = 0; i < size; i++) _particles.Add(particles[i]);
        }

        public int GetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> particles)
        {
            particles.Clear();
            // Only the Enter list is kept; Inside, Outside and Exit always give an empty list
            // here, while Unity fills all four.
            if (type == ParticleSystemTriggerEventType.Enter) particles.AddRange(_entered.Select(i => _particles[i]));
            return particles.Count;
        }

        public void SetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> particles)
        {
            if (type != ParticleSystemTriggerEventType.Enter) return;
            for (int i = 0; i < Math.Min(particles.Count, _entered.Count); i++) _particles[_entered[i]] = particles[i];
        }

        void Emit()
        {
            // Every particle appears at once, at rest and with the system's duration as its
            // lifetime, whereas Unity emits over time at the emission rate with a start speed and
            // start lifetime.
            for (int i = 0; i < _maxParticles; i++)
                _particles.Add(new Particle { position = transform.position, remainingLifetime = _duration });
        }

        void Step(float dt)
        {
            time += dt;
            var colliders = _collisionEnabled ? Physics.LiveColliders().Where(c => !c.isTrigger).ToList() : null;
            // Any filter other than List takes every active force field with no layer check, while
            // Unity matches LayerMask and LayerMaskAndList against the module's influence mask.
            var fields = !_forcesEnabled ? new List<ParticleSystemForceField>()
                : (_influenceFilter == ParticleSystemGameObjectFilter.List ? _influences : FindObjectsOfType<ParticleSystemForceField>().ToList())
                    .Where(f => f && f.isActiveAndEnabled).ToList();
            var triggers = _triggerEnabled ? _triggerColliders.Where(c => c && c.gameObject.activeInHierarchy).ToList() : new List<Component>();
            _entered.Clear();
            for (int i = 0; i < _particles.Count; i++)
            {
                var p = _particles[i];
                var v = p.velocity + Physics.gravity * (_gravityModifier * dt);
                foreach (var f in fields)
                {
                    var to = f.transform.position - p.position;
                    if (to.magnitude <= f.endRange && to.magnitude > 0) v += to.normalized * (f.gravity * dt);
                }
                var next = p.position;
                for (int axis = 0; axis < 3; axis++)
                {
                    var moved = next;
                    moved[axis] += v[axis] * dt;
                    // A particle reaching a solid collider's bounds only loses its speed on that
                    // axis, with no bounce and no regard for the collider's real shape; Unity's
                    // collision module bounces particles off the collider surface.
                    if (colliders != null && colliders.Any(c => c.bounds.Contains(moved))) v[axis] = 0;
                    else next = moved;
                }
                p.position = next;
                p.velocity = v;
                p.remainingLifetime -= dt;
                bool inside = triggers.Any(c => Bounds(c).Contains(p.position));
                if (inside && !p.inTrigger)
                {
                    if (_enter == ParticleSystemOverlapAction.Kill) p.remainingLifetime = 0;
                    else if (_enter == ParticleSystemOverlapAction.Callback) _entered.Add(i);
                }
                p.inTrigger = inside;
                _particles[i] = p;
            }
            if (_entered.Count > 0) gameObject.SendMessage("OnParticleTrigger", null, SendMessageOptions.DontRequireReceiver);
            _entered.Clear();
            _particles.RemoveAll(p => p.remainingLifetime <= 0);
            if (_particles.Count == 0 && time >= _duration) _playing = false;
        }

        static Bounds Bounds(Component c) => c is Collider c3 ? c3.bounds : c is Collider2D c2 ? c2.bounds : new Bounds(c.transform.position, Vector3.zero);

        [ModuleInitializer]
        internal static void Hook() => EngineLoop.PreLateUpdate += () =>
        {
            foreach (var ps in FindObjectsOfType<ParticleSystem>().Where(p => p._playing)) ps.Step(Time.deltaTime);
        };
    }
}
