// Stand-in for Unity's Splines package (UnityEngine.Splines): a SplineContainer holding a Spline of Bezier knots, and
// SplineUtility.EvaluatePosition, the point at a normalized t along the curve (t spread over the segments by length).
using System.Collections.Generic;
using Unity.Mathematics;

namespace UnityEngine.Splines
{
    public struct BezierKnot
    {
        /// <summary>
        /// Unlike Unity's BezierKnot, which also has a Rotation that turns its tangents, this stub
        /// has none, so tangents are added to the position unrotated.
        /// </summary>
        public float3 Position, TangentIn, TangentOut;

        /// <summary>Tangents are offsets from the knot (zero: the segment runs straight).</summary>
        public BezierKnot(float3 position, float3 tangentIn = default, float3 tangentOut = default)
        {
            Position = position;
            TangentIn = tangentIn;
            TangentOut = tangentOut;
        }
    }

    /// <summary>
    /// Unlike Unity's Spline, this stub has no Closed flag, so the curve never joins the last knot
    /// back to the first.
    /// </summary>
    public class Spline
    {
        readonly List<BezierKnot> _knots = new();
        public int Count => _knots.Count;
        public BezierKnot this[int index] => _knots[index];
        public void Add(BezierKnot knot) => _knots.Add(knot);
    }

    public class SplineContainer : MonoBehaviour
    {
        public Spline Spline { get; set; } = new Spline();
    }

    public static class SplineUtility
    {
        const int Samples = 16;

        public static float3 EvaluatePosition(Spline spline, float t)
        {
            if (spline == null || spline.Count == 0) return default;
            if (spline.Count == 1) return spline[0].Position;
            int segments = spline.Count - 1;
            var lengths = new float[segments];
            float total = 0;
            for (int i = 0; i < segments; i++)
            {
                Vector3 prev = spline[i].Position;
                for (int s = 1; s <= Samples; s++)
                {
                    var p = Segment(spline, i, s / (float)Samples);
                    lengths[i] += (p - prev).magnitude;
                    prev = p;
                }
                total += lengths[i];
            }
            float along = Mathf.Clamp01(t) * total;
            for (int i = 0; i < segments; i++)
            {
                if (along <= lengths[i] || i == segments - 1)
                    return Segment(spline, i, lengths[i] > 0 ? Mathf.Clamp01(along / lengths[i]) : 0);
                along -= lengths[i];
            }
            return spline[segments].Position;
        }

        static Vector3 Segment(Spline spline, int i, float u)
        {
            Vector3 p0 = spline[i].Position, p3 = spline[i + 1].Position;
            Vector3 p1 = p0 + (Vector3)spline[i].TangentOut, p2 = p3 + (Vector3)spline[i + 1].TangentIn;
            float v = 1 - u;
            return p0 * (v * v * v) + p1 * (3 * v * v * u) + p2 * (3 * v * u * u) + p3 * (u * u * u);
        }
    }
}
