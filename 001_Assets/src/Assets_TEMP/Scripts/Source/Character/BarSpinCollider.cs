using UnityEngine;

/// <summary>The character's collider that meets spin bars (CharacterStateData.barSpinCollider).</summary>
public class BarSpinCollider : MonoBehaviour
{
}
