using UnityEngine;

/// <summary>The character's attachment hider, registered in its scope (CharacterLifetimeScope).</summary>
public class AttachmentHider : MonoBehaviour
{
}
