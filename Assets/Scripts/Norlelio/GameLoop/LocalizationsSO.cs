using UnityEngine;

// The localizations asset MasterSceneLifetimeScope registers.
public class LocalizationsSO : ScriptableObject
{
}
