using UnityEngine;

// The level's parts that LevelLifetimeScope registers, in the form its registration needs; their own jobs come with the combat
// (CombatDirector), map (MapMaskUpdater) and quest issues.

/// <summary>Hands out the attack tokens, so that only so many enemies attack at once.</summary>
public class CombatDirector : MonoBehaviour
{
}

/// <summary>Paints the level's revealed areas into the map mask.</summary>
public class MapMaskUpdater : MonoBehaviour
{
}

/// <summary>The rune quest's objects in the level.</summary>
public class RuneQuest_References : MonoBehaviour
{
}

/// <summary>A one-way platform, kept in the level's Registry.</summary>
public class OWPComponent : MonoBehaviour
{
}

/// <summary>An object that belongs to a dimension, kept in the level's Registry.</summary>
public class DimensionTag : MonoBehaviour
{
}
