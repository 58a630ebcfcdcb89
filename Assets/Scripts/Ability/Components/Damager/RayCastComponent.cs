/*
 * Casts a ray from this object's position along a serialized direction. On a hit that passes the
 * tag filter, it raises onHit with the hit point and returns true; the animation-event wrapper
 * discards that result.
 */
using UnityEngine;
using UnityEngine.Events;

public class RayCastComponent : MonoBehaviour
{
    [SerializeField] private string targetTag;
    [SerializeField] private LayerMask layerMask;
    [SerializeField] private float distance;
    [SerializeField] private Vector3 direction;

    public UnityEvent<Vector3> onHit = new UnityEvent<Vector3>();

    public bool CheckRayCast()
    {
        Vector3 origin = transform.position;
        RaycastHit hit;

        bool didHit = Physics.Raycast(origin, direction, out hit, distance, layerMask);
        Debug.DrawRay(origin, direction * distance, Color.red, 1f);
        if (didHit && hit.collider != null)
        {
            // An empty targetTag accepts any collider on the layer mask.
            if (targetTag == string.Empty || hit.collider.CompareTag(targetTag))
            {
                onHit?.Invoke(hit.point);
                return true;
            }
        }

        return false;
    }

    public void CheckRayCastAnimationEvent()
    {
        CheckRayCast();
    }
}
