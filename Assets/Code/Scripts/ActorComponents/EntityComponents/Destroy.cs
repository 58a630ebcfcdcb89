/*
 * Destroys its own GameObject time seconds after DestroyGameObject is called.
 */
using UnityEngine;

public class Destroy : MonoBehaviour
{
    public float time = 1;

    public void DestroyGameObject()
    {
        Destroy(gameObject, time);
    }
}
