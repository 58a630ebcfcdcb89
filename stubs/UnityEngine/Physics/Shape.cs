// Stand-in for PhysX's geometry: every collider and query volume is a convex core (point, segment or oriented box) grown by a radius.
using System;

namespace UnityEngine
{
    internal sealed class Shape
    {
        public Vector3 A, B;            // point: A == B; segment: A..B
        public Vector3 Half;            // oriented box half extents (zero for point/segment)
        public Quaternion Rot = Quaternion.identity;
        public float Radius;
        bool IsBox => Half != Vector3.zero;

        public static Shape Box(Vector3 center, Vector3 half, Quaternion rot) =>
            new Shape { A = center, B = center, Half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z)), Rot = rot };
        public static Shape Sphere(Vector3 center, float r) => new Shape { A = center, B = center, Radius = Math.Abs(r) };
        public static Shape Capsule(Vector3 a, Vector3 b, float r) => new Shape { A = a, B = b, Radius = Math.Abs(r) };

        public Vector3 Center => (A + B) * 0.5f;

        /// <summary>Closest point of the core (without the radius) to p.</summary>
        public Vector3 CoreClosest(Vector3 p)
        {
            if (IsBox)
            {
                var l = Quaternion.Inverse(Rot) * (p - A);
                l = new Vector3(Mathf.Clamp(l.x, -Half.x, Half.x), Mathf.Clamp(l.y, -Half.y, Half.y), Mathf.Clamp(l.z, -Half.z, Half.z));
                return A + Rot * l;
            }
            var ab = B - A;
            float len2 = ab.sqrMagnitude;
            if (len2 < 1e-12f) return A;
            return A + ab * Mathf.Clamp01(Vector3.Dot(p - A, ab) / len2);
        }

        /// <summary>The point itself when inside, else the closest point on the surface.</summary>
        public Vector3 Closest(Vector3 p)
        {
            var c = CoreClosest(p);
            var d = p - c;
            float m = d.magnitude;
            return m <= Radius ? p : c + d / m * Radius;
        }

        /// <summary>Signed-ish distance from p to the surface (negative or zero inside).</summary>
        public float Distance(Vector3 p) => (p - CoreClosest(p)).magnitude - Radius;

        /// <summary>Overlap of two convex shapes: closest points of the cores by alternating projection, compared with the radii.</summary>
        public bool Overlaps(Shape o)
        {
            var p = CoreClosest(o.Center);
            var q = o.CoreClosest(p);
            float limit = Radius + o.Radius + 1e-4f;
            for (int i = 0; i < 48; i++)
            {
                if ((p - q).magnitude <= limit) return true;
                var np = CoreClosest(q);
                var nq = o.CoreClosest(np);
                if ((np - p).sqrMagnitude < 1e-12f && (nq - q).sqrMagnitude < 1e-12f) break;
                p = np; q = nq;
            }
            return (p - q).magnitude <= limit;
        }

        /// <summary>Ray cast by sphere tracing; a ray starting inside does not hit (as in PhysX).</summary>
        public bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out float distance)
        {
            distance = 0;
            float t = 0, d = Distance(origin);
            if (d <= 0) return false;
            for (int i = 0; i < 256 && t <= maxDistance; i++)
            {
                d = Distance(origin + dir * t);
                if (d < 1e-4f) { distance = t; return true; }
                t += d;
            }
            return false;
        }

        public Vector3 Normal(Vector3 p)
        {
            if (IsBox && Radius == 0)
            {
                var l = Quaternion.Inverse(Rot) * (p - A);
                float ax = Math.Abs(l.x) / Math.Max(Half.x, 1e-6f), ay = Math.Abs(l.y) / Math.Max(Half.y, 1e-6f), az = Math.Abs(l.z) / Math.Max(Half.z, 1e-6f);
                var n = ax >= ay && ax >= az ? new Vector3(Math.Sign(l.x), 0, 0) : ay >= az ? new Vector3(0, Math.Sign(l.y), 0) : new Vector3(0, 0, Math.Sign(l.z));
                return Rot * n;
            }
            return (p - CoreClosest(p)).normalized;
        }

        public Bounds Bounds()
        {
            var b = new Bounds(A, Vector3.zero);
            b.Encapsulate(B);
            if (IsBox)
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(A + Rot * new Vector3((i & 1) == 0 ? -Half.x : Half.x, (i & 2) == 0 ? -Half.y : Half.y, (i & 4) == 0 ? -Half.z : Half.z));
            b.Expand(Radius * 2);
            return b;
        }
    }
}
