using UnityEngine;

/// <summary>The character's collider that meets grips (CharacterStateData.gripCollider).</summary>
public class GripCollider : MonoBehaviour
{
}
