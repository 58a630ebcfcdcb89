using UnityEngine;

// The level's camera-zone manager, registered by LevelLifetimeScope (nothing in the scripts calls it).
public class CameraZoneManager : MonoBehaviour
{
}
