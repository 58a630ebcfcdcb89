// Stand-in for the physics simulation step: after the scripts' FixedUpdate, rigidbodies move and trigger pairs raise
// OnTriggerEnter/Stay/Exit (and the 2D forms) on the MonoBehaviours of both objects (and of the body's object).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class Physics
    {
        static readonly HashSet<(Collider, Collider)> _pairs = new();
        static readonly HashSet<(Collider2D, Collider2D)> _pairs2D = new();

        [ModuleInitializer]
        internal static void Hook()
        {
            EngineLoop.PhysicsStep += Simulate;
            EngineLoop.WorldReset += () => { _pairs.Clear(); _pairs2D.Clear(); };
        }

        static void Simulate()
        {
            foreach (var rb in GameObject.AllGameObjects.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.ComponentsRaw.OfType<Rigidbody>()).Where(r => !r._destroyed))
                rb.Step(Time.fixedDeltaTime);

            var colliders = LiveColliders().ToList();
            // Only trigger pairs are handled: solid colliders neither stop bodies nor raise
            // OnCollisionEnter/Stay/Exit here, whereas Unity resolves contacts and sends those
            // messages.
            Triggers(colliders, _pairs, c => c.isTrigger, c => c.attachedRigidbody != null, (a, b) => a.WorldShape().Overlaps(b.WorldShape()),
                c => c.attachedRigidbody, "");
            var colliders2D = GameObject.AllGameObjects.ToArray().SelectMany(g => g.ComponentsRaw.OfType<Collider2D>()).Where(c => c.Live).ToList();
            Triggers(colliders2D, _pairs2D, c => c.isTrigger, c => c.attachedRigidbody != null, (a, b) => a.WorldShape().Overlaps(b.WorldShape()),
                c => c.attachedRigidbody, "2D");
        }

        static void Triggers<T>(List<T> live, HashSet<(T, T)> pairs, Func<T, bool> trigger, Func<T, bool> hasBody, Func<T, T, bool> overlaps,
            Func<T, Component> body, string suffix) where T : Component
        {
            var now = new HashSet<(T, T)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    T a = live[i], b = live[j];
                    if (a.gameObject == b.gameObject || !(trigger(a) || trigger(b)) || !(hasBody(a) || hasBody(b))) continue;
                    var ba = body(a); var bb = body(b);
                    if (ba != null && ba == bb) continue;
                    if (overlaps(a, b)) now.Add(pairs.Contains((b, a)) ? (b, a) : (a, b));
                }
            foreach (var p in pairs.ToList())
                if (!now.Contains(p)) { pairs.Remove(p); Send(p, "OnTriggerExit" + suffix, body); }
            foreach (var p in now)
                Send(p, (pairs.Add(p) ? "OnTriggerEnter" : "OnTriggerStay") + suffix, body);
        }

        static void Send<T>((T a, T b) p, string message, Func<T, Component> body) where T : Component
        {
            SendTo(p.a, p.b, message, body);
            SendTo(p.b, p.a, message, body);
        }

        static void SendTo<T>(T self, T other, string message, Func<T, Component> body) where T : Component
        {
            var targets = new List<GameObject>();
            if (self && self.gameObject) targets.Add(self.gameObject);
            var owner = self ? body(self) : null;
            if (owner != null && !targets.Contains(owner.gameObject)) targets.Add(owner.gameObject);
            foreach (var go in targets)
                foreach (var mb in go.GetComponents<MonoBehaviour>())
                    Lifecycle.Send(mb, message, other);
        }
    }
}
