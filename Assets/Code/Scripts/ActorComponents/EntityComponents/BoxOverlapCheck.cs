/*
 * Tests whether a BoxCollider's box, placed in world space, overlaps any collider on the chosen
 * layers that carries the target tag, firing onOverlap and returning true at the first such hit.
 */
using UnityEngine;
using UnityEngine.Events;

public class BoxOverlapCheck : MonoBehaviour
{
    [SerializeField] private BoxCollider boxCollider;
    [SerializeField] private string targetTag;
    [SerializeField] private LayerMask layerMask;
    
    public UnityEvent onOverlap = new();
    
    

    public bool CheckOverlapBox()
    {
        // Получаем мировые координаты центра коллайдера
        Vector3 worldCenter = boxCollider.transform.TransformPoint(boxCollider.center);

        // Получаем размеры коллайдера с учетом масштабирования объекта
        Vector3 halfExtents = Vector3.Scale(boxCollider.size, boxCollider.transform.lossyScale) * 0.5f;

        // Получаем ориентацию коллайдера
        Quaternion rotation = boxCollider.transform.rotation;
        
        Collider[] colliders = Physics.OverlapBox(worldCenter, halfExtents, rotation, layerMask); // Проверка пересечения
        
        // The loop stops at the first tagged collider, so onOverlap fires at most once per call
        // however many colliders match.
        foreach (Collider col in colliders)
        {
            if (col.CompareTag(targetTag))
            {
                onOverlap?.Invoke();
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Runs the same check but discards its result.
    /// </summary>
    public void CheckOverLapAnimationEvent()
    {
        CheckOverlapBox();
    }
}
