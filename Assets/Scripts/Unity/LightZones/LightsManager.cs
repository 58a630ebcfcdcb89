/*
 * Exposes the Light that LightZones tweens when a zone is triggered.
 */
using UnityEngine;

public class LightsManager : MonoBehaviour
{
    public Light MainLight;
}
