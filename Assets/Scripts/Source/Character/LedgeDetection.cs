/*
 * Stores tunable ray length and x/y offsets, with no logic.
 */
using UnityEngine;

public class LedgeDetection : MonoBehaviour
{
    public float RayLength = 1.1f;
    public float xOffset = 0.5f;
    public float yOffset = 0.5f;
}
