// Stand-in for UnityEngine.Rigidbody: velocity integrated on fixed steps (gravity, forces, constraints); MovePosition/MoveRotation applied at the next step.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
        /// <summary>
        /// In this stub the rotation flags change nothing, since no angular motion is simulated; in
        /// Unity they lock the body's rotation about each axis.
        /// </summary>
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112,
        FreezeAll = 126
    }

    public partial class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1f;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] RigidbodyConstraints m_Constraints;

        Vector3 _force, _velocityChange;
        Vector3? _movePosition;
        Quaternion? _moveRotation;

        public Vector3 velocity { get; set; }
        public float mass { get => m_Mass; set => m_Mass = value; }
        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public RigidbodyConstraints constraints { get => m_Constraints; set => m_Constraints = value; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void MovePosition(Vector3 position) => _movePosition = position;
        public void MoveRotation(Quaternion rot) => _moveRotation = rot;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: _force += force / m_Mass; break;
                case ForceMode.Acceleration: _force += force; break;
                case ForceMode.Impulse: _velocityChange += force / m_Mass; break;
                default: _velocityChange += force; break;
            }
        }

        /// <summary>As PhysX: pushes away from the explosion point (lowered by upwardsModifier for the direction), falling off linearly to zero at the radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            // Distance and direction are taken from the body's position, whereas Unity measures to
            // the nearest point of the body's colliders, and the force there also turns the body.
            var centre = position;
            float dist = Vector3.Distance(centre, explosionPosition);
            if (explosionRadius > 0f && dist > explosionRadius) return;
            var dir = (centre - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
            float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            AddForce(dir * explosionForce * falloff, mode);
        }

        internal void Step(float dt)
        {
            if (_moveRotation.HasValue) { rotation = _moveRotation.Value; _moveRotation = null; }
            if (_movePosition.HasValue) { position = _movePosition.Value; _movePosition = null; }
            if (m_IsKinematic) { _force = _velocityChange = Vector3.zero; return; }
            var v = velocity + _velocityChange + _force * dt;
            if (m_UseGravity) v += Physics.gravity * dt;
            _force = _velocityChange = Vector3.zero;
            v = new Vector3(Frozen(RigidbodyConstraints.FreezePositionX) ? 0 : v.x, Frozen(RigidbodyConstraints.FreezePositionY) ? 0 : v.y,
                Frozen(RigidbodyConstraints.FreezePositionZ) ? 0 : v.z);
            velocity = v;
            // The body moves straight through any collider, unlike Unity, where contacts stop or
            // deflect it.
            if (v != Vector3.zero) position += v * dt;
        }

        bool Frozen(RigidbodyConstraints c) => (m_Constraints & c) != 0;
    }
}
