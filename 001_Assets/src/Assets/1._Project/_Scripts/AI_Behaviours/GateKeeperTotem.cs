using UnityEngine;

/// <summary>A gate keeper's totem; the character's scope keeps the list of its spawned totems (ShouldSpawnTotemCondition counts them).</summary>
public class GateKeeperTotem : MonoBehaviour
{
}
