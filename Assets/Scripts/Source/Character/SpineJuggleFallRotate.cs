using Lightbug.CharacterControllerPro.Core;
using UnityEngine;

/// <summary>
/// Rolls the model about its local Z toward sideways motion. Its X and Y angles are kept as they
/// are.
/// </summary>
[DisallowMultipleComponent]
public class SpineJuggleFallRotate : MonoBehaviour
{
    [Header("Refs")]
    [SerializeField]
    private Transform spineGameObjectTransform; // the transform your model logic acts on

    [SerializeField] private CharacterActor characterActor;

    [Header("Velocity → Roll (Z only)")]
    [Tooltip("Max absolute roll in degrees.")]
    public float rollMax = 30f;

    [Tooltip("Scales banking strength from velocity.")]
    public float rollWeight = 1f;

    [Tooltip("Higher = snappier response.")]
    public float followSmooth = 10f;

    [Tooltip("Below this horizontal speed, return to base pose.")]
    public float deadSpeed = 0.1f;

    // --- cached bases ---
    float _baseRollZ;
    float _rollVel; // SmoothDampAngle stores change rate here

    void Awake()
    {
        // The rest roll is read once; a roll changed on the transform after Awake is not picked
        // up.
        _baseRollZ = spineGameObjectTransform.localEulerAngles.z;
    }

    /// <summary>
    /// Call once per frame: the smoothing steps by Time.deltaTime.
    /// </summary>
    public void JuggleFallRotateSpine()
    {
        Vector3 vel = characterActor.Velocity;

        // Project velocity onto the ground plane to remove pitch/weapon/slope influence
        Vector3 planeVel = Vector3.ProjectOnPlane(vel, transform.up);

        float targetZ = _baseRollZ; // default: base pose (no roll)

        // Compares squared lengths, so no square root is needed.
        if (planeVel.sqrMagnitude >= deadSpeed * deadSpeed)
        {
            // Use the TRUE bank angle as a vector:
            // x: right-component, z: forward/back-component
            float x = Vector3.Dot(planeVel, transform.right);
            // Abs folds backward motion onto forward, so only the sideways part sets the sign. The
            // epsilon keeps z above 0, which holds the angle within -90..90. For example, x 1 and
            // z 1 give -45, clamped to -30 by default.
            float z = Mathf.Abs(Vector3.Dot(planeVel, transform.forward)) + 1e-6f;

            // Angle (deg) = atan2(right, forward/back) -> -30 at 50%L@+z, +30 at 50%R@-z
            float angleZdeg = -Mathf.Atan2(x, z) * Mathf.Rad2Deg;

            // Scale by strength and clamp
            angleZdeg *= rollWeight;
            angleZdeg = Mathf.Clamp(angleZdeg, -rollMax, rollMax);

            // Wraps into -180..180; a base of 350 plus 20 gives 10.
            targetZ = NormalizeAngle(_baseRollZ + angleZdeg);
        }

        DampenZ(targetZ);
    }

    void DampenZ(float targetZ)
    {
        // SmoothDampAngle expects smoothTime (seconds to reach target), not "follow" per se.
        // Convert 'followSmooth' into a smoothTime: higher followSmooth -> smaller smoothTime
        float smoothTime = followSmooth <= 0f ? 0.0001f : (1f / followSmooth);

        Vector3 e = spineGameObjectTransform.localEulerAngles;
        // followSmooth 10 gives a smoothTime of 0.1 s, and 0 or less gives 0.0001 s, which is
        // nearly a snap. _rollVel carries over between calls.
        float nextZ =
            Mathf.SmoothDampAngle(e.z, targetZ, ref _rollVel, smoothTime, Mathf.Infinity, Time.deltaTime);

        spineGameObjectTransform.localEulerAngles = new Vector3(e.x, e.y, nextZ);
    }

    static float NormalizeAngle(float angle)
    {
        // C#'s % keeps the sign, so -370 becomes -10 here.
        angle %= 360f;
        if (angle > 180f) angle -= 360f;
        if (angle < -180f) angle += 360f;
        return angle;
    }
}
