/*
 * Every frame, checks for a Space press and spawns an unparented copy of the prefab at
 * spawnPoint's position and rotation.
 */
using UnityEngine;

public class InstantiateOnSpace : MonoBehaviour
{
    public GameObject prefab;
    public Transform spawnPoint;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Instantiate(prefab, spawnPoint.position, spawnPoint.rotation);
        }
    }
}
