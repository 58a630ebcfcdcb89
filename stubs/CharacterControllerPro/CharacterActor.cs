// Stand-in for Character Controller Pro's CharacterActor (Lightbug.CharacterControllerPro.Core). Each fixed step, after
// the scripts' FixedUpdate (where the states set its velocity), the actor moves by its velocity (or to the position given
// to Move), stopped by non-trigger colliders ahead of its body and standing on the first non-trigger collider under its
// feet (Position is the feet). It applies no gravity itself: the states do. The axes frozen on its Rigidbody don't move.
using System;
using System.Linq;
using Lightbug.Utilities;
using UnityEngine;

namespace Lightbug.CharacterControllerPro.Core
{
    public enum CharacterActorState { NotGrounded, StableGrounded, UnstableGrounded }

    /// <summary>A contact with a collider: where, its normal, and what was touched.</summary>
    public struct Contact
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider collider;
        public GameObject gameObject;
    }

    [DefaultExecutionOrder(100)]
    public class CharacterActor : MonoBehaviour
    {
        [Tooltip("Never grounded while set.")]
        public bool alwaysNotGrounded;
        [Tooltip("Walking into a dynamic rigidbody pushes it.")]
        public bool canPushDynamicRigidbodies = true;
        [Tooltip("Steeper ground (degrees) is unstable.")]
        public float slopeLimit = 55f;
        [Tooltip("How far below the feet ForceGrounded finds ground.")]
        public float stepDownDistance = 0.5f;
        public LayerMask oneWayPlatformsLayerMask;

        Vector3? _moveTarget;
        int _ignoreGroundSteps;
        bool _wallContact;
        Rigidbody _body;

        public Vector3 Position { get => transform.position; set => transform.position = value; }
        public Vector3 Up => transform.up;
        public Vector3 Velocity { get; set; }

        /// <summary>The velocity along Up; setting it keeps the planar part.</summary>
        public Vector3 VerticalVelocity
        {
            get => Vector3.Project(Velocity, Up);
            set => Velocity = Vector3.ProjectOnPlane(Velocity, Up) + value;
        }

        public CharacterActorState CurrentState { get; private set; }
        /// <summary>The state at the previous fixed step.</summary>
        public CharacterActorState PreviousState { get; private set; }
        public bool IsGrounded => CurrentState != CharacterActorState.NotGrounded;
        public GameObject GroundObject { get; private set; }
        public Vector3 GroundVelocity => GroundObject != null && GroundObject.GetComponentInParent<Rigidbody>() is { } rb ? rb.velocity : Vector3.zero;
        public bool IsGroundAOneWayPlatform => IsGrounded && CustomUtilities.BelongsToLayerMask(GroundObject.layer, oneWayPlatformsLayerMask);

        /// <summary>Raised when the body starts touching a wall.</summary>
        public event Action<Contact> OnWallHit;

        /// <summary>Moves the actor to the position at this fixed step, instead of by its velocity.</summary>
        public void Move(Vector3 position) => _moveTarget = position;

        public void Teleport(Vector3 position)
        {
            _moveTarget = null;
            Position = position;
        }

        /// <summary>Makes the body take the transform's current pose (a pending Move is dropped).</summary>
        public void SyncBody()
        {
            _moveTarget = null;
            Physics.SyncTransforms();
        }

        /// <summary>Stands the actor on ground within stepDownDistance below its feet, if any.</summary>
        public void ForceGrounded()
        {
            if (alwaysNotGrounded) return;
            float lift = CharacterConstants.ColliderMinBottomOffset;
            if (Cast(Position + Up * lift, -Up, lift + stepDownDistance, false, out var hit)) Land(hit);
        }

        /// <summary>Leaves the ground now and ignores ground contacts for the given number of fixed steps.</summary>
        public void ForceNotGrounded(int ignoreGroundContactFrames = 0)
        {
            _ignoreGroundSteps = ignoreGroundContactFrames;
            CurrentState = CharacterActorState.NotGrounded;
            GroundObject = null;
        }

        void Awake()
        {
            _body = GetComponentInParent<Rigidbody>();
            if (_body) _body.useGravity = false;
        }

        void FixedUpdate()
        {
            PreviousState = CurrentState;
            var up = Up;
            var start = Position;
            var delta = _moveTarget.HasValue ? _moveTarget.Value - start : Velocity * Time.fixedDeltaTime;
            _moveTarget = null;
            if (_body)
            {
                var c = _body.constraints;
                delta = new Vector3((c & RigidbodyConstraints.FreezePositionX) != 0 ? 0 : delta.x,
                    (c & RigidbodyConstraints.FreezePositionY) != 0 ? 0 : delta.y, (c & RigidbodyConstraints.FreezePositionZ) != 0 ? 0 : delta.z);
            }

            var vertical = Vector3.Project(delta, up);
            var end = start + Walls(delta - vertical) + vertical;

            bool ignoreGround = _ignoreGroundSteps > 0;
            if (ignoreGround) _ignoreGroundSteps--;
            float rise = Vector3.Dot(vertical, up);
            float lift = CharacterConstants.ColliderMinBottomOffset;
            float snap = IsGrounded ? CharacterConstants.GroundCheckDistance : CharacterConstants.SkinWidth;
            if (!alwaysNotGrounded && !ignoreGround && rise <= 0 &&
                Cast(end + up * (lift - rise), -up, lift - rise + snap, false, out var hit))
            {
                Position = end;
                Land(hit);
                return;
            }
            Position = end;
            CurrentState = CharacterActorState.NotGrounded;
            GroundObject = null;
        }

        void Land(RaycastHit hit)
        {
            Position += Up * Vector3.Dot(hit.point - Position, Up);
            GroundObject = hit.collider.gameObject;
            CurrentState = Vector3.Angle(hit.normal, Up) <= slopeLimit ? CharacterActorState.StableGrounded : CharacterActorState.UnstableGrounded;
            if (Vector3.Dot(Velocity, Up) < 0) VerticalVelocity = Vector3.zero;
        }

        /// <summary>The planar displacement left after the walls ahead of the body's centre; a wall stops the velocity into it.</summary>
        Vector3 Walls(Vector3 planar)
        {
            var body = GetComponentsInChildren<Collider>().FirstOrDefault(c => !c.isTrigger);
            if (body == null || planar.sqrMagnitude < 1e-12f) { _wallContact = false; return planar; }
            var bounds = body.bounds;
            var dir = planar.normalized;
            float half = Vector3.Scale(bounds.extents, dir).magnitude, distance = planar.magnitude, skin = CharacterConstants.SkinWidth;
            if (!Cast(bounds.center, dir, half + distance + skin, true, out var hit)) { _wallContact = false; return planar; }

            var other = hit.collider.attachedRigidbody;
            if (canPushDynamicRigidbodies && other != null && !other.isKinematic)
                other.AddForce(Vector3.Project(Velocity - other.velocity, dir), ForceMode.VelocityChange);
            if (Vector3.Dot(Velocity, dir) > 0) Velocity -= Vector3.Project(Velocity, dir);
            if (!_wallContact)
                OnWallHit?.Invoke(new Contact { point = hit.point, normal = hit.normal, collider = hit.collider, gameObject = hit.collider.gameObject });
            _wallContact = true;
            return dir * Mathf.Min(distance, Mathf.Max(0f, hit.distance - half - skin));
        }

        /// <summary>The nearest non-trigger collider along the ray, the actor's own colliders (and, for walls, one-way platforms) left out.</summary>
        bool Cast(Vector3 origin, Vector3 dir, float maxDistance, bool walls, out RaycastHit hit)
        {
            hit = default;
            bool found = false;
            foreach (var c in Physics.LiveColliders())
            {
                int layer = c.gameObject.layer;
                if (c.isTrigger || c.transform.IsChildOf(transform) || !CustomUtilities.BelongsToLayerMask(layer, Physics.DefaultRaycastLayers) ||
                    (walls && CustomUtilities.BelongsToLayerMask(layer, oneWayPlatformsLayerMask))) continue;
                var shape = c.WorldShape();
                if (!shape.Raycast(origin, dir, maxDistance, out float d) || (found && d >= hit.distance)) continue;
                var p = origin + dir * d;
                hit = new RaycastHit { collider = c, distance = d, point = p, normal = shape.Normal(p) };
                found = true;
            }
            return found;
        }
    }
}
