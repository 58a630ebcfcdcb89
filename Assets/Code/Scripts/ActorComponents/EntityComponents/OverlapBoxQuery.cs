/*
 * Finds non-trigger colliders inside an oriented box centred at a local offset from this
 * transform.
 */
using UnityEngine;

public class OverlapBoxQuery : MonoBehaviour
{
    public Vector3 halfExtents = new Vector3(1f, 1f, 1f);

    [SerializeField] private Vector3 localOffset = Vector3.zero;

    /// <summary>
    /// The offset goes through TransformPoint and so follows the transform's scale, but halfExtents
    /// is used unscaled, in world units.
    /// </summary>
    public Vector3 WorldCenter => transform.TransformPoint(localOffset);
    public Vector3 LocalOffset => localOffset;
    public Quaternion WorldRotation => transform.rotation;

    public Collider[] Query(LayerMask mask)
    {
        return Physics.OverlapBox(WorldCenter, halfExtents, WorldRotation, mask, QueryTriggerInteraction.Ignore);
    }
    
    public int QueryNonAlloc(Collider[] results, LayerMask mask)
    {
        return Physics.OverlapBoxNonAlloc(WorldCenter, halfExtents, results, WorldRotation, mask, QueryTriggerInteraction.Ignore);
    }
}
