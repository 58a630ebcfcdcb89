/*
 * Each SlopeRotateSpine call raycasts down from just above the character and eases the spine's
 * world rotation toward a tilt built from the ground normal.
 */
using System;
using Lightbug.CharacterControllerPro.Core;
using UnityEngine;

public class SpineSlopeRotation : MonoBehaviour
{
    [SerializeField] private Transform spineGameObjectTransform;
    [SerializeField] private CharacterActor characterActor;
    /// <summary>
    /// SlopeRotateSpine checks this field, not the component's own enabled state.
    /// </summary>
    public bool enabled;
    public float maxSlopeAngle = 45f;
    public float rotationSpeed = 10f;
    public float rotationFactor = 0.5f;

    public void SlopeRotateSpine()
    {
        if (!enabled) return;
        Vector3 origin = characterActor.Position + Vector3.up * 0.1f;
        float maxDist = 1.1f;
        RaycastHit hit;
        // Only colliders in the layer bit 1024 count. A miss gives a normal of up and a 0° tilt.
        Vector3 normal = Physics.Raycast(origin, -Vector3.up, out hit, maxDist, 1024)
            ? hit.normal
            : Vector3.up;
        float slopeAngle = Mathf.Acos(Vector3.Dot(normal, Vector3.up)) * Mathf.Rad2Deg;
        // A 30° slope with factor 0.5 gives 15°, below the default 45°, so the tilt applies.
        slopeAngle *= rotationFactor;
        // At or above the limit the rotation is left unchanged, not clamped.
        if (slopeAngle < maxSlopeAngle)
        {
            Vector3 cross = Vector3.Cross(Vector3.up, normal);
            cross.Normalize();
            Quaternion rot = Quaternion.AngleAxis(slopeAngle, cross);
            spineGameObjectTransform.rotation = Quaternion.Slerp(spineGameObjectTransform.rotation, rot,
                Time.deltaTime * rotationSpeed);
        }
    }
}
