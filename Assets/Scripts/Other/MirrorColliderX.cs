using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class MirrorColliderX : MonoBehaviour
{
    /// <summary>
    /// Runs once per component lifetime, so only one mirror is added.
    /// </summary>
    void Start()
    {
        BoxCollider original = GetComponent<BoxCollider>();
        Debug.Log("Original enabled at Start: " + original.enabled);

        // Add a new BoxCollider programmatically to mirror the original
        BoxCollider mirror = gameObject.AddComponent<BoxCollider>();

        // Copy size but mirror center along X axis
        mirror.size = original.size;
        // Negating center.x mirrors across the local YZ plane, e.g. center (0.5, 1, 0) becomes
        // (-0.5, 1, 0).
        mirror.center = new Vector3(-original.center.x, original.center.y, original.center.z);

        // Keep trigger state and other properties same
        mirror.isTrigger = original.isTrigger;

        Debug.Log("Original enabled after adding mirror: " + original.enabled);
    }
}
