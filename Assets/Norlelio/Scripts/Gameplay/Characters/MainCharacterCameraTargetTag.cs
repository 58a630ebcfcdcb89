/*
 * Empty component with no members; attaching it only marks a GameObject.
 */
using UnityEngine;

public class MainCharacterCameraTargetTag : MonoBehaviour
{
}
