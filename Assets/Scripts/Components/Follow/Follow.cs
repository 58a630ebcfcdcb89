/*
 * Moves this object each frame toward the target's position plus offset, in Update or LateUpdate
 * depending on useLateUpdate. With useCharacterDataTarget set, the target follows the injected
 * character state's reactive target; SetTarget and the inspector can also set it. With no target,
 * the follower either stops or heads for the world origin. Far jumps snap, a zero smoothTime moves
 * instantly, and otherwise SmoothDamp is used. Arrival events fire once per entry into
 * reachedDistance, and changing the target or offset re-arms them.
 */
using System;
using R3;
using UnityEngine;
using UnityEngine.Events;
using VContainer;
using Object = System.Object;

public sealed class Follow : MonoBehaviour
{
    // ---- Source selection -----------------------------------------------------
    [Header("Target Source")]
    [SerializeField] private bool useCharacterDataTarget = true;  
    [SerializeField] private bool goToZeroIfNoTarget;
    public Vector3 offset = Vector3.zero;

    // ---- Follow style ---------------------------------------------------------
    [Header("Follow Settings")]
    public Transform target;
    [Min(0)] [SerializeField] private float smoothTime = 0.3f;   // 0 = snap
    [Min(0)] [SerializeField] private float maxSpeed   = 0f;     // clamp (optional)
    [Min(0)] [SerializeField] private float snapDistance = 0f;   // 0 = disabled
    [SerializeField] private bool  useLateUpdate = true;

    // ---- Orientation ----------------------------------------------------------
    [Header("Look At")]
    [Tooltip("If enabled, the follower will rotate on Z to face the target.")]
    [SerializeField] private bool lookAtZ = false;

    // ---- Events ---------------------------------------------------------------
    [Header("Arrival")]
    [Tooltip("Distance within which the target is considered reached.")]
    [Min(0)] [SerializeField] private float reachedDistance = 0.05f;
    [Tooltip("Invoked once when entering the reachedDistance threshold.")]
    public UnityEvent onTargetReached;

    // ---- State ---------------------------------------------------------------
    private Vector3 _velocity = Vector3.zero;
    private IDisposable _targetSub;
    private bool _wasReached;

    [Inject]
    public void Construct(IObjectResolver resolver)
    {
        // With the flag off, no CharacterStateData is resolved, and target stays as set in the
        // inspector or by SetTarget.
        if (!useCharacterDataTarget) return;
        var state = resolver.Resolve<CharacterStateData>();
        // Each new target from the state re-arms the arrival events; AddTo ties the subscription
        // to this object's lifetime.
        _targetSub = state.target.Subscribe(
            (t) =>
            {
                target = t;
                ResetReachedState();
            }
        ).AddTo(this);
    }

    public event Action<Transform> TargetReached;

    private void Update()
    {
        if (!useLateUpdate)
            TickFollow(Time.deltaTime);
    }

    private void LateUpdate()
    {
        if (useLateUpdate)
            TickFollow(Time.deltaTime);
    }
    /// <summary>
    /// Re-arming means a new target already within reachedDistance still fires the arrival events
    /// on the next tick.
    /// </summary>
    public void SetTarget(Transform newTarget)
    {
        target = newTarget;
        ResetReachedState();
    }

    public void SetOffsetY(float y)
    {
        offset.y = y;
        ResetReachedState();
    }
    // ---- Core -----------------------------------------------------------------
    private void TickFollow(float dt)
    {
        Vector3 targetPos;

        if (target != null)
            targetPos = target.position;
        else if (goToZeroIfNoTarget)
            targetPos = Vector3.zero;
        else
            return; // no target + don’t go to zero → stop following

        Vector3 desiredPos = targetPos + offset;

        // Snap if far and snapping enabled
        if (snapDistance > 0f && (transform.position - desiredPos).sqrMagnitude > snapDistance * snapDistance)
        {
            transform.position = desiredPos;
            _velocity = Vector3.zero;
            MaybeFireReached(desiredPos);
            return;
        }

        if (smoothTime <= 0f)
        {
            transform.position = desiredPos;
            _velocity = Vector3.zero;
        }
        else
        {
            // A maxSpeed of 0 means no cap.
            float max = (maxSpeed <= 0f) ? Mathf.Infinity : maxSpeed;
            transform.position = Vector3.SmoothDamp(
                transform.position,
                desiredPos,
                ref _velocity,
                smoothTime,
                max,
                dt
            );
        }

        // Optional z-rotation toward target
        if (lookAtZ && target != null)
        {
            // Faces the target itself, not the offset point; a target straight above gives 90
            // degrees.
            Vector3 dir = (target.position - transform.position);
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Euler(0f, 0f, angle);
        }

        MaybeFireReached(desiredPos);
    }

    /// <summary>
    /// Latches on entering the threshold and unlatches on leaving, so each entry fires the events
    /// once. With goToZeroIfNoTarget and no target, TargetReached receives null.
    /// </summary>
    private void MaybeFireReached(Vector3 desired)
    {
        bool close = (transform.position - desired).sqrMagnitude <= reachedDistance * reachedDistance;

        if (close && !_wasReached)
        {
            _wasReached = true;
            onTargetReached?.Invoke();
            TargetReached?.Invoke(target);
        }
        else if (!close && _wasReached)
        {
            _wasReached = false;
        }
    }

    private void ResetReachedState()
    {
        _wasReached = false;
    }

    private void OnDisable()
    {
        // Drops leftover velocity so that re-enabling starts from rest.
        _velocity = Vector3.zero;
    }
}
