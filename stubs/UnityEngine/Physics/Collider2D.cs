// Stand-in for UnityEngine.Collider2D, BoxCollider2D and Rigidbody2D: 2D shapes in the XY plane (Z ignored), for 2D triggers.
namespace UnityEngine
{
    public abstract partial class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
        public Rigidbody2D attachedRigidbody => gameObject.GetComponentInParent<Rigidbody2D>();
        public Bounds bounds => WorldShape().Bounds();

        internal bool Live => isActiveAndEnabled;
        internal abstract Shape WorldShape();
        internal Vector3 FlatCenter { get { var c = transform.TransformPoint(m_Offset); return new Vector3(c.x, c.y, 0f); } }
    }

    public partial class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Vector2 size { get => m_Size; set => m_Size = value; }

        internal override Shape WorldShape()
        {
            var s = transform.lossyScale;
            return Shape.Box(FlatCenter, new Vector3(m_Size.x * s.x, m_Size.y * s.y, 1f) * 0.5f, Quaternion.Euler(0, 0, transform.eulerAngles.z));
        }
    }

    /// <summary>Only marks a 2D body: a 2D trigger pair needs one on either side.</summary>
    public partial class Rigidbody2D : Component
    {
    }
}
