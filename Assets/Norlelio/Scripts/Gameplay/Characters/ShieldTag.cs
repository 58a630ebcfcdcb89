using UnityEngine;

/// <summary>Marks a shield's collider (PlayableCharacterController tracks the shields its activator touches).</summary>
public class ShieldTag : MonoBehaviour
{
}
