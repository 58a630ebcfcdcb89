using UnityEngine;

// A camera zone of a level (a child of its cameras object); LevelLifetimeScope registers those not excluded here.
public class CameraZone : MonoBehaviour
{
    /// <summary>
    /// False by default, so every zone is registered unless this is set.
    /// </summary>
    public bool excludeFromCameraZoneManager;
}
