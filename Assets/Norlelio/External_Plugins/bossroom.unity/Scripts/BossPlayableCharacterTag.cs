/*
 * Component holding one public PlayableCharacterController reference, which Unity serializes and
 * shows in the inspector.
 */
using Lightbug.CharacterControllerPro.Implementation;
using UnityEngine;

public class BossPlayableCharacterTag : MonoBehaviour
{
    public PlayableCharacterController playableCharacterController;
}
