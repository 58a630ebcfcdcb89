using UnityEngine;

// The scene's deep-link handler, registered by MasterSceneLifetimeScope and injected into MasterSceneManager.
public class DeepLink : MonoBehaviour
{
}
